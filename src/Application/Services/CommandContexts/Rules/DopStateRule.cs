namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.Constants;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
    using Ixdalin.Access.Api.Models.ContextualCommands;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Rule for update the digital output command status based on connection and states.
    /// </summary>
    /// <seealso cref="ICommandRule" />
    public class DopStateRule : ICommandRule
    {
        private readonly ILogger<DopStateRule> _logger;
        private readonly IContextStateProvider _contextStateProvider;
        private readonly IContextDeviceProvider _contextDeviceProvider;

        /// <summary>
        /// Initializes new instance of <see cref="DopStateRule"/>.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="contextStateProvider">Provider for getting a state.</param>
        /// <param name="contextDeviceProvider">device provided.</param>
        public DopStateRule(ILogger<DopStateRule> logger, IContextStateProvider contextStateProvider, IContextDeviceProvider contextDeviceProvider)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._contextStateProvider = contextStateProvider ?? throw new ArgumentNullException(nameof(contextStateProvider));
            this._contextDeviceProvider = contextDeviceProvider ?? throw new ArgumentNullException(nameof(contextDeviceProvider));
        }

        /// <summary>
        /// Validate the possible commands of digital output device.
        /// </summary>
        /// <param name="context">Context of validation.</param>
        public async Task ApplyAsync(CommandRuleContext context)
        {
            _ = context ?? throw new ArgumentNullException(nameof(context));
            if (context.DeviceType.DeviceFamily != DeviceFamilies.DigitalOutput)
            {
                return;
            }

            // Same connection-first order as the door rule: the parent connection and the entrance
            // parent are checked before the signal state.
            if (context.Device.Properties.TryGetValue("parentmac", out var parentMacId))
            {
                // Check if connection is online
                if (parentMacId != null)
                {
                    var isOffline = await this._contextStateProvider.IsOfflineAsync(parentMacId, context.UserContext);

                    if (isOffline)
                    {
                        // All commands are disabled
                        context.SetNotAllowed(ReasonType.Transient);
                        return;
                    }
                }
            }

            var dop = context.Device;

            // Only need the logic for dops that have parents. This will exclude virtual/external dops
            if (!string.IsNullOrEmpty(dop.ParentDeviceId))
            {
                // Get entrance
                var entrance = await this._contextDeviceProvider.GetAsync(dop.ParentDeviceId, context.UserContext);

                // Check entrance
                if (entrance == null)
                {
                    // A missing parent device is only logged, and the signal state is still
                    // evaluated.
                    this._logger.LogWarning("DOP {dopId} is missing entrance", dop.Id);
                }
                else
                {
                    // Get entrance's parent
                    var entranceParentId = entrance.ParentDeviceId;

                    if (!string.IsNullOrEmpty(entranceParentId) && await this._contextStateProvider.IsOfflineAsync(entranceParentId, context.UserContext))
                    {
                        // All commands are disabled
                        context.SetNotAllowed(ReasonType.Transient);
                        return;
                    }
                }
            }

            // Check LAC signal's state
            var resultStates = await this._contextStateProvider.GetStatesAsync(context.Device.Id, context.UserContext);
            var states = resultStates?.ToList();

            // Without states, no set or clear filtering is applied and the commands keep their
            // current status.
            if (states == null || states.Count == 0)
            {
                this._logger.LogError("Failed to get states for DOP {deviceId}!", context.Device.Id);
                return;
            }

            // Check LAC signal's state whether it's "SIGNAL_SET"
            foreach (var state in states)
            {
                // A set signal leaves only the clear command, and a not-set signal leaves only the
                // set command. The first LacSignal state decides and ends the rule.
                if (state.TypeId == StateTypeIds.TypeLacSignal && state.Value == StateValues.ValueSignalSet)
                {
                    context.SetNotAllowed(ReasonType.Transient, ct => ct.Id != CommandTypes.ClearDigitalOutput);
                    return;
                }
                else if (state.TypeId == StateTypeIds.TypeLacSignal && state.Value == StateValues.ValueSignalNotSet)
                {
                    context.SetNotAllowed(ReasonType.Transient, ct => ct.Id != CommandTypes.SetDigitalOutput);
                    return;
                }
            }
        }
    }
}
