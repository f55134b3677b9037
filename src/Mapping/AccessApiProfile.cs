/*
 * Declares every AutoMapper map that the consumers resolve through the single IMapper registered
 * in Program. A request such as IAreasRequest becomes its domain query, and the engine service
 * answers with a domain response. That response is mapped to a query response by member name,
 * carrying Results and NextCursor, and each result is then mapped to its bus payload. A pair with
 * no map here fails only when Map is first called for it. In AreasRequestConsumer such a failure
 * is logged and rethrown to the requester.
 */
using AutoMapper;
using Ixdalin.Access.Api.Extensions;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.Ace.Services.Models.Credentials;
using Ixdalin.Ace.Services.Models.Events;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Areas;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Cards;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CredentialHolders;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Credentials;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
using Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels;

namespace Ixdalin.Access.Api.Mapping
{
    /// <summary>
    /// Maps each bus request to its domain query (its cursor and page size by name, the user's
    /// granted divisions where the query is limited to them), each domain response to its query
    /// response, and each engine model to its bus payload.
    /// </summary>
    public class AccessApiProfile : Profile
    {
        public AccessApiProfile()
        {
            // GrantedDivisionIds gives an empty list, not null, when the user has no granted
            // divisions. The query then matches no device at all, rather than dropping the
            // division filter. The two maps below build DivisionIds the same way.
            CreateMap<IDevicesRequest, DeviceDomainQuery>()
                .ForMember(q => q.DivisionIds, o => o.MapFrom(r => r.UserContext.GrantedDivisionIds()));
            CreateMap<IDevicesRedundantMacRequest, DeviceConfigurationDomainQuery>()
                .ForMember(q => q.DivisionIds, o => o.MapFrom(r => r.UserContext.GrantedDivisionIds()));
            CreateMap<IAreasRequest, AreaDomainQuery>()
                .ForMember(q => q.DivisionIds, o => o.MapFrom(r => r.UserContext.GrantedDivisionIds()));
            CreateMap<IDeviceTypesRequest, DeviceTypeDomainQuery>();
            CreateMap<ICommandTypesRequest, CommandTypeDomainQuery>();
            CreateMap<IEventTypesRequest, EventTypeDomainQuery>();
            CreateMap<IThreatLevelsRequest, ThreatLevelDomainQuery>();
            CreateMap<ICredentialHolderRequest, CredentialHolderDomainQuery>();
            CreateMap<ICredentialRequest, CredentialDomainQuery>();
            CreateMap<IOssSoCardsRequest, OssSoCardDomainQuery>();

            CreateMap<DeviceDomainQueryResponse, DeviceQueryResponse>();
            CreateMap<DeviceTypeDomainQueryResponse, DeviceTypeQueryResponse>();
            CreateMap<AreaDomainQueryResponse, AreaQueryResponse>();
            CreateMap<CommandTypeDomainQueryResponse, CommandTypeQueryResponse>();
            CreateMap<EventTypeDomainQueryResponse, EventTypeQueryResponse>();
            CreateMap<CredentialHolderDomainQueryResponse, CredentialHolderQueryResponse>();
            CreateMap<CredentialDomainQueryResponse, CredentialQueryResponse>();
            CreateMap<OssSoCardDomainQueryResponse, OssSoCardQueryResponse>();

            CreateMap<Area, AreaPayload>();
            // These names are qualified because both imported namespaces declare EventType,
            // ThreatLevel and OssSoCard, so the short names would be ambiguous.
            CreateMap<Ace.Services.Models.Events.EventType, MessageBroker.Contracts.Payloads.EventType>();
            CreateMap<Ace.Services.Models.Configurations.ThreatLevel, MessageBroker.Contracts.Payloads.ThreatLevel>();
            CreateMap<Ace.Services.Models.Configurations.OssSoCard, MessageBroker.Contracts.Payloads.OssSoCard>();
        }
    }
}
