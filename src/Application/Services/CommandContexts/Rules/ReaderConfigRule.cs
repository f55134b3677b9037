namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.Constants;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
    using Ixdalin.Ace.Services.Models.Configurations;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Rule for the possible commands on a reader depending on its entrance type(SoftLock/Toilet/Secure).
    /// </summary>
    /// <seealso cref="ICommandRule" />
    public class ReaderConfigRule : ICommandRule
    {
        private readonly ILogger<ReaderConfigRule> _logger;
        private readonly IContextDeviceProvider _contextDeviceProvider;

        /// <summary>
        /// Initializes new instance of <see cref="ReaderConfigRule"/>.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="contextDeviceProvider">Provider for getting a device.</param>
        public ReaderConfigRule(ILogger<ReaderConfigRule> logger, IContextDeviceProvider contextDeviceProvider)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._contextDeviceProvider = contextDeviceProvider ?? throw new ArgumentNullException(nameof(contextDeviceProvider));
        }

        /// <summary>
        /// Validate commands for reader devices.
        /// </summary>
        /// <param name="context">Context of validation.</param>
        public async Task ApplyAsync(CommandRuleContext context)
        {
            _ = context ?? throw new ArgumentNullException(nameof(context));

            // Check if it reader
            if (context.DeviceType.DeviceFamily != DeviceFamilies.Reader)
            {
                return;
            }

            // Only need the logic for readers that have parents. This will exclude virtual/external readers
            if (string.IsNullOrEmpty(context.Device.ParentDeviceId))
            {
                return;
            }

            // If its input is direct button, disable all commands
            if (context.DeviceType.Id == "BUTTON")
            {
                context.SetNotAllowed(ReasonType.DoesNotApply);
                return;
            }

            var reader = context.Device;

            // Get entrance
            Device entrance = await this._contextDeviceProvider.GetAsync(reader.ParentDeviceId, context.UserContext);

            // Check entrance
            if (entrance == null)
            {
                this._logger.LogWarning("Reader {readerId} is missing entrance", reader.Id);
                return;
            }

            // Softlock and toilet entrance doesn't support remote unlock
            if (EntranceConstants.DeviceGroupTypesNotSupported.Contains(entrance.DeviceTypeId))
            {
                context.SetNotAllowed(ReasonType.NotConfigured);
                return;
            }
        }
    }
}
