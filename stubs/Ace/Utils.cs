// Stand-in for the maker's access engine services library: the data the engine holds, read from a
// JSON data file, and the paging and division filter its queries share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Ixdalin.Ace.Services.Models;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.Ace.Services.Models.Credentials;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.MessageState;

namespace Ixdalin.Ace.Services.Utils
{
    /// <summary>The engine's data: the configuration of a site, its people and the live states of its entities.</summary>
    public class AceData
    {
        public List<Device> Devices { get; set; } = new();
        public List<DeviceType> DeviceTypes { get; set; } = new();
        public List<Area> Areas { get; set; } = new();
        public List<CommandType> CommandTypes { get; set; } = new();
        public List<Models.Events.EventType> EventTypes { get; set; } = new();
        public List<Models.Configurations.ThreatLevel> ThreatLevels { get; set; } = new();
        public List<Models.Configurations.OssSoCard> OssSoCards { get; set; } = new();
        public List<CredentialHolder> CredentialHolders { get; set; } = new();
        public List<CredentialHolderPhoto> CredentialHolderPhotos { get; set; } = new();
        public List<Credential> Credentials { get; set; } = new();

        /// <summary>The states of each entity, by entity id.</summary>
        public Dictionary<string, List<StateValue>> States { get; set; } = new();

        public static AceData Load(string path) =>
            JsonSerializer.Deserialize<AceData>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public static class QueryExtensions
    {
        /// <summary>Null divisions filter nothing; otherwise the division must be one of them.</summary>
        public static bool Includes(this IReadOnlyList<string> divisionIds, string divisionId) =>
            divisionIds == null || divisionIds.Contains(divisionId);

        /// <summary>
        /// The page that starts at the query's cursor (an offset) and holds at most PageSize items;
        /// its next cursor is null when nothing follows.
        /// </summary>
        public static TResponse ToPage<T, TResponse>(this IEnumerable<T> items, PagedDomainQuery query)
            where TResponse : QueryResponse<T>, new()
        {
            var offset = string.IsNullOrEmpty(query.Cursor) ? 0 : int.Parse(query.Cursor);
            var rest = items.Skip(offset).ToList();
            var count = Math.Min(query.PageSize ?? rest.Count, rest.Count);
            return new TResponse
            {
                Results = rest.Take(count).ToList(),
                NextCursor = count < rest.Count ? (offset + count).ToString() : null
            };
        }
    }
}
