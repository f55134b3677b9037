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
    /// Rule for update the access controller command status based on connection and states.
    /// </summary>
    /// <seealso cref="ICommandRule" />
    public class LacStateRule : ICommandRule
    {
        private readonly ILogger<LacStateRule> _logger;
        private readonly IContextStateProvider _contextStateProvider;

        /// <summary>
        /// Initializes new instance of <see cref="LacStateRule"/>
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="contextStateProvider">provider for getting a state.</param>
        public LacStateRule(ILogger<LacStateRule> logger, IContextStateProvider contextStateProvider)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._contextStateProvider = contextStateProvider ?? throw new ArgumentNullException(nameof(contextStateProvider));
        }

        /// <summary>
        /// Validate the possible commands of Access controller device.
        /// </summary>
        /// <param name="context">Context of validation.</param>
        public async Task ApplyAsync(CommandRuleContext context)
        {
            _ = context ?? throw new ArgumentNullException(nameof(context));
            if (context.DeviceType.DeviceFamily != DeviceFamilies.AccessController)
            {
                return;
            }

            // Check if connection is online
            if (context.Device.Properties.TryGetValue("parentmac", out var parentMacId))
            {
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

            var resultStates = await this._contextStateProvider.GetStatesAsync(context.Device.Id, context.UserContext);
            var states = resultStates?.ToList();

            if (states == null || states.Count == 0)
            {
                this._logger.LogError("Failed to get states for LAC {id}!", context.Device.Id);
                return;
            }

            // Enable/Disable lac connection commands according to the connection state value
            foreach (var state in states)
            {
                // An offline Connection state disables all commands and ends the rule, so the TLS
                // check below cannot re-allow SecureSendKey.
                if (state.TypeId == StateTypeIds.TypeConnection && state.Value == StateValues.ValueOffline)
                {
                    context.SetNotAllowed(ReasonType.Transient);
                    return;
                }
            }

            // Enable/Disable secure send key command according to the TLS connection and provision timeout value.
            foreach (var state in states.Where(state => state.TypeId == StateTypeIds.TypeLacTLSConnection))
            {
                // The property key is looked up in lowercase, "provisiontimeout". When the key is
                // missing, the same literal used in the comparison below is substituted, so a
                // missing timeout counts as matching.
                if (!context.Device.Properties.TryGetValue("ProvisionTimeout".ToLowerInvariant(), out var timeout))
                {
                    timeout = "20000101000000W";
                }

                // SecureSendKey is allowed only when the TLS connection is faulted and the timeout
                // equals that literal. With several TLS states, the last one processed decides.
                if (state.Value == StateValues.ValueFaulted && timeout == "20000101000000W")
                {
                    context.SetAllowed(ct => ct.Id == CommandTypes.SecureSendKey);
                }
                else
                {
                    context.SetNotAllowed(ReasonType.Transient, ct => ct.Id == CommandTypes.SecureSendKey);
                }
            }
        }
    }
}
