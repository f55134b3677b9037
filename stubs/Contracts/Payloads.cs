// Stand-in for the maker's message contracts library: the payloads that the requests and replies
// carry, with only the members the service uses.
using System;
using System.Collections.Generic;

namespace Ixdalin.MessageBroker.Contracts.Payloads
{
    /// <summary>The user on whose behalf a request is made.</summary>
    public class UserContext
    {
        /// <summary>Granted divisions, by division id.</summary>
        public IDictionary<string, string> GrantedDivisions { get; set; } = new Dictionary<string, string>();

        public IList<Claim> Claims { get; set; } = new List<Claim>();
    }

    public class Claim
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }

    public class PagingResponse
    {
        public PagingResponse(string nextCursor = null)
        {
            NextCursor = nextCursor;
        }

        /// <summary>Sent back to get the next page; null on the last page.</summary>
        public string NextCursor { get; }
    }

    public enum ReasonType
    {
        Allowed,
        NotValidForDeviceType,
        NotValidForConfiguration,
        NotValidForDeviceState,
        NoPermission,
        Transient,
        NotConfigured,
        DoesNotApply,
        Disabled,
        UnsupportedByDevice,
        Offline
    }

    public class CommandType
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>One of the command categories, e.g. "CommandCategories.GrantAccess".</summary>
        public string Category { get; set; }

        /// <summary>"I" (inbound), "O" (outbound) or null.</summary>
        public string Direction { get; set; }

        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class Device
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DeviceTypeId { get; set; }

        public string ParentDeviceId { get; set; }

        public string DivisionId { get; set; }

        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class DeviceType
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DeviceFamily { get; set; }

        public IList<string> CommandTypeIds { get; set; } = new List<string>();
    }

    public class AreaType
    {
        public AreaType(string id, string domainId, string name, string description, string areaFamily,
            IList<string> tags, IDictionary<string, string> properties, IList<string> capabilities,
            IList<string> stateTypeIds, IList<string> commandTypeIds, IList<string> eventTypeIds)
        {
            Id = id;
            DomainId = domainId;
            Name = name;
            Description = description;
            AreaFamily = areaFamily;
            Tags = tags;
            Properties = properties;
            Capabilities = capabilities;
            StateTypeIds = stateTypeIds;
            CommandTypeIds = commandTypeIds;
            EventTypeIds = eventTypeIds;
        }

        public string Id { get; }
        public string DomainId { get; }
        public string Name { get; }
        public string Description { get; }
        public string AreaFamily { get; }
        public IList<string> Tags { get; }
        public IDictionary<string, string> Properties { get; }
        public IList<string> Capabilities { get; }
        public IList<string> StateTypeIds { get; }
        public IList<string> CommandTypeIds { get; }
        public IList<string> EventTypeIds { get; }
    }

    /// <summary>An area in the areas reply.</summary>
    public class AreaPayload
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DivisionId { get; set; }

        public IList<string> DeviceIds { get; set; }
    }

    public class EventType
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }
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

    public class CredentialHolder
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DivisionId { get; set; }
    }

    public class Credential
    {
        public string Id { get; set; }

        public string CredentialHolderId { get; set; }

        public string CredentialNo { get; set; }
    }

    public class Image
    {
        public Image(string imageType, byte[] data)
        {
            ImageType = imageType;
            Data = data;
        }

        /// <summary>The stored type, e.g. "image/png".</summary>
        public string ImageType { get; }

        public byte[] Data { get; }
    }

    public class ContextualCommand
    {
        public ContextualCommand(string commandTypeId, bool canExecute, ReasonType reasonType, string reasonText,
            DateTimeOffset evaluatedOn)
        {
            CommandTypeId = commandTypeId;
            CanExecute = canExecute;
            ReasonType = reasonType;
            ReasonText = reasonText;
            EvaluatedOn = evaluatedOn;
        }

        public string CommandTypeId { get; }
        public bool CanExecute { get; }
        public ReasonType ReasonType { get; }
        public string ReasonText { get; }
        public DateTimeOffset EvaluatedOn { get; }
    }
}
