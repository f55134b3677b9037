// Stand-in for the maker's access engine services library: the engine's models, queries and query
// responses, with only the members the service uses.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Ace.Services.Models
{
    public abstract class PagedDomainQuery
    {
        /// <summary>The next cursor of the previous page; null for the first page.</summary>
        public string Cursor { get; set; }

        /// <summary>Null for all that remains.</summary>
        public int? PageSize { get; set; }
    }

    public abstract class QueryResponse<T>
    {
        public IList<T> Results { get; set; } = new List<T>();

        /// <summary>Null on the last page.</summary>
        public string NextCursor { get; set; }
    }
}

namespace Ixdalin.Ace.Services.Models.Configurations
{
    public enum AreaType
    {
        Area,
        AreaWithLockOnly,
        OccupanciAreaWithDualAuthMan,
        OccupanciAreaWithDualAuthScan
    }

    public class Area
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DivisionId { get; set; }
        public IList<string> DeviceIds { get; set; } = new List<string>();
    }

    public class ThreatLevel
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class OssSoCard
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class DeviceDomainQuery : PagedDomainQuery
    {
        public string DeviceId { get; set; }

        /// <summary>Only devices of these divisions; null for no division filter.</summary>
        public IReadOnlyList<string> DivisionIds { get; set; }
    }

    public class DeviceDomainQueryResponse : QueryResponse<Device> { }

    public class DeviceQueryResponse : QueryResponse<Device> { }

    public class DeviceConfigurationDomainQuery
    {
        public IReadOnlyList<string> DivisionIds { get; set; }
    }

    public class DeviceTypeDomainQuery : PagedDomainQuery
    {
        public string DeviceTypeId { get; set; }
    }

    public class DeviceTypeDomainQueryResponse : QueryResponse<DeviceType> { }

    public class DeviceTypeQueryResponse : QueryResponse<DeviceType> { }

    public class AreaDomainQuery : PagedDomainQuery
    {
        public string AreaId { get; set; }

        public IReadOnlyList<string> DivisionIds { get; set; }
    }

    public class AreaDomainQueryResponse : QueryResponse<Area> { }

    public class AreaQueryResponse : QueryResponse<Area> { }

    public class ThreatLevelDomainQuery
    {
        /// <summary>Only active (true) or inactive (false) levels; null for all.</summary>
        public bool? IsActive { get; set; }
    }

    public class OssSoCardDomainQuery : PagedDomainQuery { }

    public class OssSoCardDomainQueryResponse : QueryResponse<OssSoCard> { }

    public class OssSoCardQueryResponse : QueryResponse<OssSoCard> { }
}

namespace Ixdalin.Ace.Services.Models.Commands
{
    public class CommandTypeDomainQuery : PagedDomainQuery
    {
        public string Id { get; set; }
    }

    public class CommandTypeDomainQueryResponse : QueryResponse<CommandType> { }

    public class CommandTypeQueryResponse : QueryResponse<CommandType> { }
}

namespace Ixdalin.Ace.Services.Models.Events
{
    public class EventType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
    }

    public class EventTypeDomainQuery : PagedDomainQuery { }

    public class EventTypeDomainQueryResponse : QueryResponse<EventType> { }

    public class EventTypeQueryResponse : QueryResponse<EventType> { }
}

namespace Ixdalin.Ace.Services.Models.Credentials
{
    public class CredentialHolderDomainQuery : PagedDomainQuery { }

    public class CredentialHolderDomainQueryResponse : QueryResponse<CredentialHolder> { }

    public class CredentialHolderQueryResponse : QueryResponse<CredentialHolder> { }

    public class CredentialDomainQuery : PagedDomainQuery { }

    public class CredentialDomainQueryResponse : QueryResponse<Credential> { }

    public class CredentialQueryResponse : QueryResponse<Credential> { }

    public class CredentialHolderPhoto
    {
        public string CredentialHolderId { get; set; }

        /// <summary>The stored type, e.g. "image/png".</summary>
        public string ImageType { get; set; }

        /// <summary>The image file's bytes (base64 in the data file).</summary>
        public byte[] Image { get; set; }
    }
}
