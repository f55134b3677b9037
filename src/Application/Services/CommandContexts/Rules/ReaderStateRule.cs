/*
 * Decides which commands are allowed on a Reader-family device, based on its device type, whether
 * its parent MAC and entrance are offline, its reported states, and the MAC's access sequence
 * monitoring setting. The checks run in a fixed order, and several of them end the rule early
 * after marking the context not allowed, so later checks only refine commands once the earlier
 * ones have passed. The state provider supplies online status and states, and the device provider
 * resolves the parent device and the MAC.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Application.Services.CommandContexts.Constants;
using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    public class ReaderStateRule : ICommandRule
    {
        private readonly ILogger<ReaderStateRule> _logger;
        private readonly IContextStateProvider _contextStateProvider;
        private readonly IContextDeviceProvider _contextDeviceProvider;

        public ReaderStateRule(ILogger<ReaderStateRule> logger, IContextStateProvider contextStateProvider,
            IContextDeviceProvider contextDeviceProvider)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _contextStateProvider = contextStateProvider ?? throw new ArgumentNullException(nameof(contextStateProvider));
            _contextDeviceProvider = contextDeviceProvider ?? throw new ArgumentNullException(nameof(contextDeviceProvider));
        }

        public async Task ApplyAsync(CommandRuleContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (context.DeviceType.DeviceFamily != DeviceFamilies.Reader)
            {
                return;
            }

            // OSDPSendKey commands on a device type whose id starts with neither "OSDP" nor
            // "LCTSL" are disabled before any early return below, so they stay disabled even when
            // the rule stops at an offline check.
            var OSDPCommands = context.Commands.Where(cmd => cmd.CommandTypeId == "OSDPSendKey");

            foreach (var OSDPCommand in OSDPCommands)
            {
                if (!context.DeviceType.Id.StartsWith("OSDP") && !context.DeviceType.Id.StartsWith("LCTSL"))
                {
                    OSDPCommand.SetNotAllowed(ReasonType.Disabled);
                }                
            }

            // If the "parentmac" property is absent, macId stays null, the MAC offline check is
            // skipped, and IsMacAsmEnabledAsync later returns false.
            context.Device.Properties.TryGetValue("parentmac", out string macId);
            if (macId != null)
            {
                var macIsOffline = await _contextStateProvider.IsOfflineAsync(macId, context.UserContext).ConfigureAwait(false);
                if (macIsOffline)
                {
                    context.SetNotAllowed(ReasonType.UnsupportedByDevice);
                    return;
                }
            }

            var reader = context.Device;

            // The reader's parent device is resolved, and that parent's own ParentDeviceId is
            // treated as the entrance; a missing parent is only logged, and the rule continues.
            var parent = !string.IsNullOrEmpty(reader.ParentDeviceId)
                ? await _contextDeviceProvider.GetAsync(reader.ParentDeviceId, context.UserContext).ConfigureAwait(false) : null;

            if (parent == null)
            {
                _logger.LogWarning("Reader {readerId} is missing entrance", reader.Id);
            }
            else
            {
                var entranceId = parent.ParentDeviceId;

                // When there is no entrance id, the result is false by short-circuit and the state
                // provider is not called.
                var entranceIsOffline = !string.IsNullOrEmpty(entranceId)
                    && await _contextStateProvider.IsOfflineAsync(entranceId, context.UserContext).ConfigureAwait(false);

                if (entranceIsOffline)
                {
                    context.SetNotAllowed(ReasonType.UnsupportedByDevice);
                    return;
                }
            }

            // ReaderRestoreConfiguration is allowed only when "modeoverride" is exactly "1". The
            // offline, block and manual branches below exclude this command from their predicates,
            // so this decision survives them.
            var restoreCommand = context.Commands.FirstOrDefault(cmd => cmd.CommandTypeId == "ReaderRestoreConfiguration");
            if (restoreCommand != null)
            {
                context.Device.Properties.TryGetValue("modeoverride", out string modeOverride);
                if (modeOverride == "1")
                {
                    restoreCommand.SetAllowed();
                }
                else
                {
                    restoreCommand.SetNotAllowed(ReasonType.UnsupportedByDevice);
                }
            }

            var stateOrNull = await _contextStateProvider.GetStatesAsync(context.Device.Id, context.UserContext);
            var states = stateOrNull?.ToList();

            // Second OSDPSendKey pass. The device type check repeats, and then both properties
            // default to "0" when they are missing. The command stays enabled only when
            // "osdpscenabled" is "1" and "osdpscsendkey" is "0". For example, "1" and "1" gives
            // Disabled.
            foreach (var OSDPCommand in context.Commands.Where(cmd => cmd.CommandTypeId == "OSDPSendKey"))
            {
                if (!context.DeviceType.Id.StartsWith("OSDP") && !context.DeviceType.Id.StartsWith("LCTSL"))
                {

                    OSDPCommand.SetNotAllowed(ReasonType.Disabled);
                    continue;
                }

                if (!context.Device.Properties.TryGetValue("osdpscenabled", out string enableSC))
                {
                    enableSC = "0";
                }

                if (!context.Device.Properties.TryGetValue("osdpscsendkey", out string SCSendKey))
                {
                    SCSendKey = "0";
                }

                if (enableSC != "1" || SCSendKey != "0")
                {
                    OSDPCommand.SetNotAllowed(ReasonType.Disabled);
                    continue;
                }

                // Each OSDP send-key state sets the result, so with several such states the last
                // one decides: ValueOn allows the command and any other value disallows it. With
                // no such state, or no states at all, the command keeps its earlier status.
                foreach (var state in states?.Where(state => state.TypeId == StateTypeIds.TypeReaderOSDPSendKey) ?? Enumerable.Empty<State>())
                {
                    if (state.Value == StateValues.ValueOn)
                    {
                        OSDPCommand.SetAllowed();
                        continue;
                    }

                    OSDPCommand.SetNotAllowed(ReasonType.UnsupportedByDevice);
                }
            }

            // This runs after the OSDP handling, so those decisions stand even when no states are
            // available; only the checks below are skipped.
            if (states == null || states.Count == 0)
            {
                _logger.LogError("Failed to get states for reader {deviceId}!", context.Device.Id);
                return;
            }

            // The first offline connection state, or the first block or manual mode state, ends
            // the rule, so the order of the states decides which of these wins.
            foreach (var state in states)
            {
                switch (state.TypeId)
                {
                    case StateTypeIds.TypeConnection:
                        if (state.Value == StateValues.ValueOffline)
                        {
                            // An offline reader blocks everything except ReaderRestoreConfiguration
                            // and ends the rule.
                            context.SetNotAllowed(ReasonType.UnsupportedByDevice, ct => ct.Id != "ReaderRestoreConfiguration");
                            return;
                        }
                        break;

                    case StateTypeIds.TypeDeviceMode:
                        if (state.Value == StateValues.ValueBlock)
                        {
                            context.SetNotAllowed(ReasonType.UnsupportedByDevice,
                                ct => ct.Id != "ReaderUnblock" && ct.Id != "ReaderRestoreConfiguration");
                            return;
                        }

                        if (state.Value == StateValues.ValueManual)
                        {
                            context.SetNotAllowed(ReasonType.UnsupportedByDevice,
                                ct => ct.Id != "DisableManualMode" && ct.Id != "ReaderRestoreConfiguration");
                            return;
                        }

                        break;
                }
            }

            // Reached only when the reader is online and neither blocked nor in manual mode, so
            // the commands that unblock or leave manual mode are disabled.
            context.SetNotAllowed(ReasonType.UnsupportedByDevice,
                ct => ct.Id == "DisableManualMode" || ct.Id == "ReaderUnblock");

            // When the MAC setting is off or unknown, both access sequence monitoring commands are
            // disabled and the rule ends.
            var isMacAsmEnabled = await IsMacAsmEnabledAsync(context, macId);
            if (!isMacAsmEnabled)
            {
                context.SetNotAllowed(ReasonType.UnsupportedByDevice,
                    ct => ct.Id == "EnableAccessSequenceMonitoring" || ct.Id == "DisableAccessSequenceMonitoring");
                return;
            }

            // With monitoring on, Enable is disabled; otherwise Disable is disabled, which leaves
            // only the command that changes the current mode.
            var asmState = states.Any(e => e.TypeId == StateTypeIds.TypeAsm && e.Value == StateValues.ValueOn);
            if (asmState)
            {
                context.SetNotAllowed(ReasonType.UnsupportedByDevice,
                    ct => ct.Id == "EnableAccessSequenceMonitoring");
            }
            else
            {
                context.SetNotAllowed(ReasonType.UnsupportedByDevice,
                    ct => ct.Id == "DisableAccessSequenceMonitoring");
            }
        }

        /// <summary>
        /// True only when macId is non-empty, the MAC resolves, and its "accsmon" property parses
        /// to a non-zero integer. For example, "1" gives true, while "0" or "abc" gives false. A
        /// MAC that is missing or unconfigured is logged only at trace level.
        /// </summary>
        private async Task<bool> IsMacAsmEnabledAsync(CommandRuleContext context, string macId)
        {
            if (string.IsNullOrEmpty(macId))
            {
                _logger.LogError("Failed to get parent MAC id from reader ({reader}) parameters", context.Device.Id);
                return false;
            }

            var mac = await _contextDeviceProvider.GetAsync(macId, context.UserContext)
                .ConfigureAwait(false);

            if (mac == null || !mac.Properties.TryGetValue("accsmon", out string macAsmString) ||
                macAsmString == null)
            {
                _logger.LogTrace("Failed to get parameter 'ACCSMON' of MAC, it is not configured yet.");
                return false;
            }

            return int.TryParse(macAsmString, out var macAsm) && macAsm != 0;
        }
    }
}
