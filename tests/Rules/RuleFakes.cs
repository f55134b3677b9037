/*
 * In-memory implementations of the four provider interfaces the command rules depend on, plus the
 * Rule helpers that build devices, command types and contexts and read results back. Tests fill
 * the public collections before running a rule. Id lookups return null when nothing matches, and a
 * missing state list comes back empty. Tests import Rule with using static, so they call Device,
 * Command and Context without qualification and use Of, Allowed and Reasons as extension methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts;
using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Access.Api.Tests.Rules
{
    internal class FakeStates : IContextStateProvider
    {
        /// <summary>
        /// Membership alone drives IsOfflineAsync and IsArmed, and the user context is ignored.
        /// </summary>
        public HashSet<string> Offline { get; } = new();
        public HashSet<string> Armed { get; } = new();
        public Dictionary<string, List<State>> States { get; } = new();

        /// <summary>
        /// Replaces any earlier list for the entity instead of appending. For example, Set("MAC",
        /// ("ASM", "ON")) stores one State with SourceId MAC, TypeId ASM and Value ON.
        /// </summary>
        public void Set(string entityId, params (string TypeId, string Value)[] states) =>
            States[entityId] = states.Select(s => new State { SourceId = entityId, TypeId = s.TypeId, Value = s.Value }).ToList();

        public Task<bool> IsOfflineAsync(string deviceId, UserContext userContext) => Task.FromResult(Offline.Contains(deviceId));

        public Task<bool> IsArmed(string areaId, UserContext userContext) => Task.FromResult(Armed.Contains(areaId));

        /// <summary>
        /// An unknown device gets a new empty list rather than null.
        /// </summary>
        public Task<IReadOnlyCollection<State>> GetStatesAsync(string deviceId, UserContext userContext) =>
            Task.FromResult<IReadOnlyCollection<State>>(States.TryGetValue(deviceId, out var states) ? states : new List<State>());
    }

    internal class FakeDevices : IContextDeviceProvider
    {
        public List<Device> Devices { get; } = new();
        public bool RedundantMac { get; set; }

        public Task<bool> HasRedundantMacAsync(UserContext userContext) => Task.FromResult(RedundantMac);

        /// <summary>
        /// Returns the first device with a matching id, or null if none matches.
        /// </summary>
        public Task<Device> GetAsync(string deviceId, UserContext userContext) => Task.FromResult(Devices.FirstOrDefault(d => d.Id == deviceId));
    }

    internal class FakeAreas : IContextAreaProvider
    {
        public List<Area> Areas { get; } = new();

        /// <summary>
        /// grantedDivisions is ignored, so division filtering for areas is not exercised through
        /// this fake.
        /// </summary>
        public Task<Area> GetAsync(string areaId, IReadOnlyList<string> grantedDivisions) => Task.FromResult(Areas.FirstOrDefault(a => a.Id == areaId));
    }

    internal class FakeClaims : IContextClaimsProvider
    {
        public HashSet<string> Granted { get; } = new();

        /// <summary>
        /// Only the claim type counts, and the user context is ignored.
        /// </summary>
        public Task<bool> HasClaimAsync(string claimType, UserContext userContext) => Task.FromResult(Granted.Contains(claimType));
    }

    internal static class Rule
    {
        /// <summary>
        /// Properties is always a new dictionary, empty when no tuples are given. Repeating a key
        /// makes ToDictionary throw ArgumentException.
        /// </summary>
        public static Device Device(string id, string deviceTypeId = null, string parentId = null, params (string Key, string Value)[] properties) =>
            new Device { Id = id, DeviceTypeId = deviceTypeId, ParentDeviceId = parentId, Properties = properties.ToDictionary(p => p.Key, p => p.Value) };

        /// <summary>
        /// The permission goes under the RequiredPermissionName property key. When permission is
        /// null, no key is added.
        /// </summary>
        public static CommandType Command(string id, string category = null, string direction = null, string permission = null)
        {
            var command = new CommandType { Id = id, Category = category, Direction = direction };
            if (permission != null)
            {
                command.Properties["CommandTypePropertiesKeys.RequiredPermissionName"] = permission;
            }

            return command;
        }

        /// <summary>
        /// Uses a default UserContext and wraps each command type in a CommandInfo in the order
        /// given, which is the order Allowed and Reasons report.
        /// </summary>
        public static CommandRuleContext Context(Device device, string deviceTypeId, string family, params CommandType[] commands) =>
            new(new UserContext(), device, new DeviceType { Id = deviceTypeId, DeviceFamily = family }, commands.Select(c => new CommandInfo(c)).ToList());

        /// <summary>
        /// Commands built from bare ids have no category, direction or permission.
        /// </summary>
        public static CommandRuleContext Context(Device device, string deviceTypeId, string family, params string[] commandIds) =>
            Context(device, deviceTypeId, family, commandIds.Select(id => Command(id)).ToArray());

        /// <summary>
        /// Single throws when the id is missing or appears twice, so a typo fails the test loudly.
        /// </summary>
        public static CommandInfo Of(this CommandRuleContext context, string commandTypeId) =>
            context.Commands.Single(c => c.CommandTypeId == commandTypeId);

        public static string[] Allowed(this CommandRuleContext context) =>
            context.Commands.Where(c => c.CanExecute).Select(c => c.CommandTypeId).ToArray();

        public static ReasonType[] Reasons(this CommandRuleContext context) =>
            context.Commands.Select(c => c.ReasonType).ToArray();
    }
}
