namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.Constants;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Rule for update the Mac device command status based on connection and states.
    /// </summary>
    /// <seealso cref="ICommandRule" />
    public class MacStateRule : ICommandRule
    {
        private readonly ILogger<MacStateRule> _logger;
        private readonly IContextStateProvider _contextStateProvider;

        /// <summary>
        /// Initializes new instance of <see cref="MacStateRule"/>.
        /// </summary>
        /// <param name="logger">logger.</param>
        /// <param name="contextStateProvider">Provider for getting a state.</param>
        public MacStateRule(ILogger<MacStateRule> logger, IContextStateProvider contextStateProvider)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._contextStateProvider = contextStateProvider ?? throw new ArgumentNullException(nameof(contextStateProvider));
        }

        /// <summary>
        /// Validate the possible commands for Mac device.
        /// </summary>
        /// <param name="context">Context of validation.</param>
        public async Task ApplyAsync(CommandRuleContext context)
        {
            _ = context ?? throw new ArgumentNullException(nameof(context));
            if (context.DeviceType.DeviceFamily != DeviceFamilies.MainAccessController)
            {
                return;
            }

            var resultStates = await this._contextStateProvider.GetStatesAsync(context.Device.Id, context.UserContext);
            var states = resultStates?.ToList();

            // Without states nothing is changed, including the fallback ASM check at the end.
            if (states == null || states.Count == 0)
            {
                this._logger.LogError("Failed to get states for MAC {deviceId}!", context.Device.Id);
                return;
            }

            // The checks are ordered per state, and the first match returns. A state list with ASM
            // on ahead of an offline Connection therefore only disables the enable command.
            foreach (var state in states)
            {
                if (state.TypeId == StateTypeIds.TypeConnection && state.Value == StateValues.ValueOffline)
                {
                        // All commands are disabled
                        context.SetNotAllowed(ReasonType.Transient);
                        return;
                }

                if (state.TypeId == StateTypeIds.TypeMacMode && state.Value == StateValues.ValueSlave)
                {
                        // All commands are disabled
                        context.SetNotAllowed(ReasonType.Transient);
                        return;
                }

                // Each ASM value disables only the command that would set the value it already
                // has.
                if (state.TypeId == StateTypeIds.TypeAsm && state.Value == StateValues.ValueOn)
                {
                        // Disable to enable
                        context.SetNotAllowed(ReasonType.Transient, ct => ct.Id == CommandTypes.MacEnableAccessSequenceMonitoring);
                        return;
                }

                if (state.TypeId == StateTypeIds.TypeAsm && state.Value == StateValues.ValueOff)
                {
                        // Disable to disable
                        context.SetNotAllowed(ReasonType.Transient, ct => ct.Id == CommandTypes.MacDisableAccessSequenceMonitoring);
                        return;
                }
            }

            // If no state reports ASM, disable the command that disables it
            if (states.All(x => x.TypeId != StateTypeIds.TypeAsm))
            {
                // Reached only when no state returned early; with no ASM state at all, the disable
                // command is blocked.
                context.SetNotAllowed(ReasonType.Transient, ct => ct.Id == CommandTypes.MacDisableAccessSequenceMonitoring);
            }
        }
    }
}
