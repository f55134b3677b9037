/*
 * For a main access controller, limits threat-level commands to the levels that are currently
 * active, and disables the command for the level the controller already reports. Active levels
 * come from the threat level service, and the current level comes from the device's
 * "MAC_THREAT_LEVEL" state. Both sides use the ids "MacDeactivateThreatLevel" and
 * "MacActivateThreatLevel-NN".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
using Ixdalin.Access.Api.Extensions;
using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.Ace.Services;
using Ixdalin.Ace.Services.Configurations;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    public class ThreatLevelRule : ICommandRule
    {
        private const string MacThreatLevel = "MAC_THREAT_LEVEL";

        private readonly ILogger<ThreatLevelRule> _logger;
        private readonly IContextStateProvider _contextStateProvider;
        private readonly IThreatLevelService _threatLevelService;

        public ThreatLevelRule(ILogger<ThreatLevelRule> logger,
            IContextStateProvider contextStateProvider,
            IThreatLevelService threatLevelService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _contextStateProvider = contextStateProvider ?? throw new ArgumentNullException(nameof(contextStateProvider));
            _threatLevelService = threatLevelService ?? throw new ArgumentNullException(nameof(threatLevelService));
        }

        public async Task ApplyAsync(CommandRuleContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (context.DeviceType.DeviceFamily != DeviceFamilies.MainAccessController)
            {
                return;
            }

            var activeCommands = await GetActiveCommandsAsync().ConfigureAwait(false);

            // The list always holds the deactivate id, so a count of 1 means no level is active,
            // and every threat-level command is marked Offline.
            if (activeCommands.Count == 1)
            {
                context.SetNotAllowed(ReasonType.Offline, ct => ct.IsThreatLevelCommand());
                return;
            }
            // For example, with only level 3 active the list is deactivate plus
            // "MacActivateThreatLevel-03", so "MacActivateThreatLevel-05" is marked Offline.
            context.SetNotAllowed(ReasonType.Offline, ct => ct.IsThreatLevelCommand() && !activeCommands.Contains(ct.Id));
            var threatLevel = await GetMacThreatLevelAsync(context).ConfigureAwait(false);

            // The -1 returned after a parse failure ends here; that path has already disabled
            // every threat-level command. Other out-of-range values keep only the Offline marks.
            if (threatLevel < 0 || threatLevel > 15)
            {
                _logger.LogWarning("Invalid threat level value (not within 0-15): {threatLevel}", threatLevel);
                return;
            }

            // Zero is also what a missing state yields, and at that level deactivating is
            // disabled.
            if (threatLevel == 0)
            {
                context.SetNotAllowed(ReasonType.UnsupportedByDevice, ct => ct.Id == "MacDeactivateThreatLevel");
                return;
            }

            // D2 pads the level to two digits, so 7 becomes "MacActivateThreatLevel-07", matching
            // the ids built in GetActiveCommandsAsync; this stops the current level from being
            // activated again.
            var disableCommandId = $"MacActivateThreatLevel-{threatLevel:D2}";
            context.SetNotAllowed(ReasonType.UnsupportedByDevice, ct => ct.Id == disableCommandId);
        }

        private async Task<List<string>> GetActiveCommandsAsync()
        {
            var query = new ThreatLevelDomainQuery { IsActive = true };
            var threatLevels = (await _threatLevelService.QueryAsync(query)).ToList();

            var enableCommands = new List<string>
            {
                "MacDeactivateThreatLevel"
            };

            enableCommands.AddRange(
                threatLevels.Select(state => $"MacActivateThreatLevel-{state.Number:D2}"));

            return enableCommands;
        }

        /// <summary>
        /// Returns 0 when there is no threat level state, -1 when the value is empty or not an
        /// integer, and otherwise the parsed value unchecked, which may fall outside 0-15.
        /// </summary>
        private async Task<int> GetMacThreatLevelAsync(CommandRuleContext context)
        {
            var stateOrNull = await _contextStateProvider.GetStatesAsync(context.Device.Id, context.UserContext)
                .ConfigureAwait(false);

            var macThreatLevelState = stateOrNull?.FirstOrDefault(e => e.TypeId == MacThreatLevel);

            if (macThreatLevelState == null)
            {
                _logger.LogInformation("No MAC threat level state found: {deviceId}", context.Device.Id);
                return 0;
            }

            var threatLevelString = macThreatLevelState.Value;

            if (string.IsNullOrEmpty(threatLevelString) || !int.TryParse(threatLevelString, out var threatLevel))
            {
                _logger.LogWarning("Failed to parse threat level: {threatLevelString}", threatLevelString ?? "<null>");
                context.SetNotAllowed(ReasonType.UnsupportedByDevice, ct => ct.IsThreatLevelCommand());
                return -1;
            }

            return threatLevel;
        }
    }
}
