// Stand-in for the maker's message contracts library: the request, response, command and fact
// interfaces that the service consumes, answers, sends and publishes.
using System;
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse
{
    /// <summary>A message meant for one domain; the bus filter lets only its own domain through.</summary>
    public interface IDomainMessage
    {
        string DomainId { get; }
    }

    public interface IUserRequest : IDomainMessage
    {
        UserContext UserContext { get; }
    }

    public interface IPagedRequest : IUserRequest
    {
        /// <summary>The next cursor of the previous page; null for the first page.</summary>
        string Cursor { get; }

        /// <summary>Null for all that remains.</summary>
        int? PageSize { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Areas
{
    public interface IAreasRequest : IPagedRequest { }

    public interface IAreasResponse
    {
        IList<AreaPayload> Areas { get; }
        PagingResponse PagingResponse { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.AreaTypes
{
    public interface IAreaTypesRequest : IDomainMessage { }

    public interface IAreaTypesResponse
    {
        IList<AreaType> AreaTypes { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes
{
    public interface ICommandTypesRequest : IPagedRequest { }

    public interface ICommandTypesResponse
    {
        IList<CommandType> CommandTypes { get; }
        PagingResponse PagingResponse { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands
{
    public interface IContextualDeviceCommandsRequest : IUserRequest
    {
        string DeviceId { get; }
    }

    public interface IContextualAreaCommandsRequest : IUserRequest
    {
        string AreaId { get; }
    }

    public interface IContextualCommandsResponse
    {
        IList<ContextualCommand> ContextualCommands { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.CardHolderImages
{
    public interface ICredentialHolderImageRequest
    {
        string CredentialHolderId { get; }
        UserContext UserContext { get; }
        int? MaxWidth { get; }
        int? MaxHeight { get; }
    }

    public interface ICredentialHolderImageResponse
    {
        /// <summary>Null when there is no photo to give.</summary>
        Image Image { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.CredentialHolders
{
    public interface ICredentialHolderRequest : IPagedRequest { }

    public interface ICredentialHolderResponse
    {
        IList<CredentialHolder> CredentialHolders { get; }
        PagingResponse PagingResponse { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Credentials
{
    public interface ICredentialRequest : IPagedRequest { }

    public interface ICredentialResponse
    {
        IList<Credential> Credentials { get; }
        PagingResponse PagingResponse { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes
{
    public interface IDeviceTypesRequest : IPagedRequest { }

    public interface IDeviceTypesResponse
    {
        IList<DeviceType> DeviceTypes { get; }
        PagingResponse PagingResponse { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Devices
{
    public interface IDevicesRequest : IPagedRequest { }

    public interface IDevicesResponse
    {
        IList<Device> Devices { get; }
        PagingResponse PagingResponse { get; }
    }

    public interface IDevicesRedundantMacRequest : IUserRequest { }

    public interface IDevicesRedundantMacResponse
    {
        bool? HasRedundantMac { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes
{
    public interface IEventTypesRequest : IPagedRequest { }

    public interface IEventTypesResponse
    {
        IList<EventType> EventTypes { get; }
        PagingResponse PagingResponse { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Cards
{
    public interface IOssSoCardsRequest : IPagedRequest { }

    public interface IOssSoCardsResponse
    {
        IList<OssSoCard> Cards { get; }
        PagingResponse PagingResponse { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels
{
    public interface IThreatLevelsRequest : IUserRequest { }

    public interface IThreatLevelsResponse
    {
        IList<ThreatLevel> ThreatLevels { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Commands
{
    /// <summary>A command sent to be executed on a device; this service only registers its client.</summary>
    public interface ICommandExecutionRequest { }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.MessageState
{
    public class EntityReference
    {
        public string EntityId { get; set; }
    }

    public class StateValue
    {
        public string TypeId { get; set; }

        public string Value { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }

    /// <summary>One state of one entity.</summary>
    public class EntityState
    {
        public EntityReference Entity { get; set; }

        public StateValue StateValue { get; set; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.States
{
    using Ixdalin.MessageBroker.Contracts.RequestResponse.MessageState;

    /// <summary>Asks the state service for the states of the given entities.</summary>
    public interface IStatesRequest
    {
        IList<string> EntityIds { get; }
        UserContext UserContext { get; }
    }

    public class StatesRequest : IStatesRequest
    {
        public IList<string> EntityIds { get; set; }

        public UserContext UserContext { get; set; }
    }

    public interface IStatesResponse
    {
        IList<EntityState> States { get; }
    }
}

namespace Ixdalin.MessageBroker.Contracts.Commands.Versions
{
    /// <summary>Asks every service to publish its version facts.</summary>
    public interface ISendVersionCommand { }
}

namespace Ixdalin.MessageBroker.Contracts.Facts.Versions
{
    public interface IVersionFact
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        bool IsApi { get; }
        string Version { get; }
        string ProductVersion { get; }
    }
}
