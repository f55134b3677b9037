// Stand-in for the maker's access engine services library: the service interfaces, and one
// implementation that answers them from a JSON data file (see AceData).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Ace.Services.Commands;
using Ixdalin.Ace.Services.Configurations;
using Ixdalin.Ace.Services.Credentials;
using Ixdalin.Ace.Services.Events;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.Ace.Services.Models.Credentials;
using Ixdalin.Ace.Services.Models.Events;
using Ixdalin.Ace.Services.Utils;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Ace.Services.Configurations
{
    public interface IDeviceService
    {
        Task<DeviceDomainQueryResponse> QueryAsync(DeviceDomainQuery query);

        /// <summary>Whether a device of type REDUNDANT_MAC lies within the query's divisions.</summary>
        Task<bool> HasRedundantMacAsync(DeviceConfigurationDomainQuery query);
    }

    public interface IDeviceTypeService
    {
        Task<DeviceTypeDomainQueryResponse> QueryAsync(DeviceTypeDomainQuery query);
    }

    public interface IAreaService
    {
        Task<AreaDomainQueryResponse> QueryAsync(AreaDomainQuery query);
    }

    public interface IThreatLevelService
    {
        Task<IEnumerable<Models.Configurations.ThreatLevel>> QueryAsync(ThreatLevelDomainQuery query);
    }

    public interface IOssSoCardService
    {
        Task<OssSoCardDomainQueryResponse> QueryAsync(OssSoCardDomainQuery query);
    }
}

namespace Ixdalin.Ace.Services.Commands
{
    public interface ICommandTypeService
    {
        Task<CommandTypeDomainQueryResponse> QueryAsync(CommandTypeDomainQuery query);
    }
}

namespace Ixdalin.Ace.Services.Events
{
    public interface IEventTypeService
    {
        Task<EventTypeDomainQueryResponse> QueryAsync(EventTypeDomainQuery query);
    }
}

namespace Ixdalin.Ace.Services.Credentials
{
    public interface ICredentialHolderService
    {
        Task<CredentialHolderDomainQueryResponse> QueryAsync(CredentialHolderDomainQuery query);

        /// <summary>The holder's photo, or null when it has none or lies outside the divisions.</summary>
        Task<CredentialHolderPhoto> GetPhotoAsync(string credentialHolderId, IEnumerable<string> divisionIds);
    }

    public interface ICredentialService
    {
        Task<CredentialDomainQueryResponse> QueryAsync(CredentialDomainQuery query);
    }
}

namespace Ixdalin.Ace.Services
{
    /// <summary>Answers every engine service from the data file.</summary>
    public class AceDataServices : IDeviceService, IDeviceTypeService, IAreaService, IThreatLevelService,
        IOssSoCardService, ICommandTypeService, IEventTypeService, ICredentialHolderService, ICredentialService
    {
        private readonly AceData _data;

        public AceDataServices(AceData data)
        {
            _data = data;
        }

        public Task<DeviceDomainQueryResponse> QueryAsync(DeviceDomainQuery query) =>
            Task.FromResult(_data.Devices
                .Where(d => (query.DeviceId == null || d.Id == query.DeviceId) && query.DivisionIds.Includes(d.DivisionId))
                .ToPage<Device, DeviceDomainQueryResponse>(query));

        public Task<bool> HasRedundantMacAsync(DeviceConfigurationDomainQuery query) =>
            Task.FromResult(_data.Devices.Any(d => d.DeviceTypeId == "REDUNDANT_MAC" && query.DivisionIds.Includes(d.DivisionId)));

        public Task<DeviceTypeDomainQueryResponse> QueryAsync(DeviceTypeDomainQuery query) =>
            Task.FromResult(_data.DeviceTypes
                .Where(t => query.DeviceTypeId == null || t.Id == query.DeviceTypeId)
                .ToPage<DeviceType, DeviceTypeDomainQueryResponse>(query));

        public Task<AreaDomainQueryResponse> QueryAsync(AreaDomainQuery query) =>
            Task.FromResult(_data.Areas
                .Where(a => (query.AreaId == null || a.Id == query.AreaId) && query.DivisionIds.Includes(a.DivisionId))
                .ToPage<Area, AreaDomainQueryResponse>(query));

        public Task<IEnumerable<Models.Configurations.ThreatLevel>> QueryAsync(ThreatLevelDomainQuery query) =>
            Task.FromResult(_data.ThreatLevels.Where(l => query.IsActive == null || l.IsActive == query.IsActive));

        public Task<OssSoCardDomainQueryResponse> QueryAsync(OssSoCardDomainQuery query) =>
            Task.FromResult(_data.OssSoCards.ToPage<Models.Configurations.OssSoCard, OssSoCardDomainQueryResponse>(query));

        public Task<CommandTypeDomainQueryResponse> QueryAsync(CommandTypeDomainQuery query) =>
            Task.FromResult(_data.CommandTypes
                .Where(c => query.Id == null || c.Id == query.Id)
                .ToPage<CommandType, CommandTypeDomainQueryResponse>(query));

        public Task<EventTypeDomainQueryResponse> QueryAsync(EventTypeDomainQuery query) =>
            Task.FromResult(_data.EventTypes.ToPage<Models.Events.EventType, EventTypeDomainQueryResponse>(query));

        public Task<CredentialHolderDomainQueryResponse> QueryAsync(CredentialHolderDomainQuery query) =>
            Task.FromResult(_data.CredentialHolders.ToPage<CredentialHolder, CredentialHolderDomainQueryResponse>(query));

        public Task<CredentialHolderPhoto> GetPhotoAsync(string credentialHolderId, IEnumerable<string> divisionIds)
        {
            var holder = _data.CredentialHolders.FirstOrDefault(h => h.Id == credentialHolderId && divisionIds.Contains(h.DivisionId));
            return Task.FromResult(holder == null ? null : _data.CredentialHolderPhotos.FirstOrDefault(p => p.CredentialHolderId == holder.Id));
        }

        public Task<CredentialDomainQueryResponse> QueryAsync(CredentialDomainQuery query) =>
            Task.FromResult(_data.Credentials.ToPage<Credential, CredentialDomainQueryResponse>(query));
    }
}
