namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    using System;
    using System.Threading.Tasks;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Rule for the possible commands on MAC device depending on system configuration.
    /// </summary>
    /// <seealso cref="ICommandRule" />
    public class MacConfigRule : ICommandRule
    {
        private readonly ILogger<MacConfigRule> _logger;
        private readonly IContextDeviceProvider _contextDeviceProvider;

        /// <summary>
        /// Initializes new instance of <see cref="MacConfigRule"/>.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="contextDeviceProvider">Provider for getting a device.</param>
        public MacConfigRule(ILogger<MacConfigRule> logger, IContextDeviceProvider contextDeviceProvider)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._contextDeviceProvider = contextDeviceProvider ?? throw new ArgumentNullException(nameof(contextDeviceProvider));
        }

        /// <summary>
        /// Validate commands for MAC devices.
        /// </summary>
        /// <param name="context">Context of validation.</param>
        public async Task ApplyAsync(CommandRuleContext context)
        {
            _ = context ?? throw new ArgumentNullException(nameof(context));

            if (context.DeviceType.DeviceFamily != DeviceFamilies.MainAccessController)
            {
                return;
            }

            // Check if it is redundant mac
            if (context.DeviceType.Id == "REDUNDANT_MAC")
            {
                // A device of type "REDUNDANT_MAC" gets no commands at all.
                context.SetNotAllowed(ReasonType.DoesNotApply);
                return;
            }

            // Check if there is a redundant mac
            var hasRedundantMac = await this._contextDeviceProvider.HasRedundantMacAsync(context.UserContext);
            if (!hasRedundantMac)
            {
                context.SetNotAllowed(ReasonType.NotConfigured, ct => ct.Id == CommandTypes.MacSwitch);
            }
        }
    }
}
