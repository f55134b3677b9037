/*
 * Works out which commands a user may run on one device, and why. QueryAsync has
 * CreateContextAsync look up the device, queried together with the user's granted division ids,
 * then its device type, then a command type for each of that type's command ids. Each command type
 * is wrapped in a CommandInfo that starts out allowed. The injected ICommandRule instances then
 * run in order against the shared CommandRuleContext and mark commands not allowed, and each
 * CommandInfo is finally turned into a CommandStatus. A missing user context, device or device
 * type yields null instead of a context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Access.Api.Extensions;
using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.Ace.Services.Commands;
using Ixdalin.Ace.Services.Configurations;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    /// Service to query device command context information.
    /// </summary>
    public class DeviceCommandContextService : IDeviceCommandContextService
    {
        /// <summary>
        /// These command type ids are left out of every context, so no status is ever returned for
        /// them. Matching uses exact, case-sensitive string equality, so an id that differs only in
        /// case is kept.
        /// </summary>
        private static readonly string[] _skippedCommands = new[]
        {
            "GetMacState",
            "GetDigitalInput",
            "GetDigitalOutput",
            "GetDeviceStatus",
            "ReaderReplyAccessDenied",
            "ReaderReplyAccessGranted",
            "MacActivateThreatLevel"
        };

        private readonly ILogger<DeviceCommandContextService> _logger;
        private readonly IDeviceService _deviceService;
        private readonly IDeviceTypeService _deviceTypeService;
        private readonly ICommandTypeService _commandTypeService;
        /// <summary>
        /// Materialized once in the constructor, so the rules run in the same order on every query.
        /// </summary>
        private readonly ICommandRule[] _rules;

        /// <summary>Initializes a new instance of the <see cref="DeviceCommandContextService" /> class.</summary>
        /// <exception cref="System.ArgumentNullException">
        /// logger
        /// or deviceService
        /// or deviceTypeService
        /// or commandTypeService
        /// or rules
        /// </exception>
        /// <exception cref="System.ArgumentException">rules</exception>
        public DeviceCommandContextService(
            ILogger<DeviceCommandContextService> logger,
            IDeviceService deviceService,
            IDeviceTypeService deviceTypeService,
            ICommandTypeService commandTypeService, IEnumerable<ICommandRule> rules)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            _deviceTypeService = deviceTypeService ?? throw new ArgumentNullException(nameof(deviceTypeService));
            _commandTypeService = commandTypeService ?? throw new ArgumentNullException(nameof(commandTypeService));
            _rules = rules?.ToArray() ?? throw new ArgumentNullException(nameof(rules));

            // At least one rule is required. With an empty sequence, every command would stay
            // allowed, so it throws here instead.
            if (_rules.Length == 0)
            {
                throw new ArgumentException(nameof(rules));
            }
        }

        /// <summary>Asynchronously queries the device command context.</summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="userContext">The user context</param>
        /// <returns>Task&lt;DeviceCommandContext&gt; of Device Command Context</returns>
        public async Task<DeviceCommandContext> QueryAsync(string deviceId, UserContext userContext)
        {
            if (userContext is null)
            {
                _logger.LogError("Cannot query context without a valid user context.");
                return null;
            }

            var context = await CreateContextAsync(deviceId, userContext);
            if (context == null)
            {
                _logger.LogWarning("Failed to create command context for {deviceId}", deviceId);
                return null;
            }

            // Rules run in array order. CommandInfo.SetNotAllowed ignores commands that are
            // already not allowed, so the first rule to deny a command fixes its ReasonType and
            // text, unless a later rule resets it with SetAllowed.
            foreach (var rule in _rules)
            {
                await rule.ApplyAsync(context);

                // Once no command can execute, the remaining rules are skipped. All is true for an
                // empty list, so for a device type whose command ids are all skipped or unknown,
                // the loop stops after the first rule and an empty status list is returned.
                if (context.AllNotExecutable)
                {
                    break;
                }
            }

            return new DeviceCommandContext(deviceId, context.Commands.Select(e => e.AsCommandStatus()));
        }

        /// <summary>
        /// Returns null when the device or its device type cannot be found. An unknown command type
        /// only drops that one command and is logged.
        /// </summary>
        private async Task<CommandRuleContext> CreateContextAsync(string deviceId, UserContext userContext)
        {
            var device = await GetDeviceAsync(deviceId, userContext);
            if (device == null)
            {
                _logger.LogError("Unknown device: {deviceId}", deviceId);
                return null;
            }

            var deviceType = await GetDeviceTypeAsync(device.DeviceTypeId);
            if (deviceType == null)
            {
                _logger.LogError("Unknown device type: {deviceTypeId}", device.DeviceTypeId);
                return null;
            }

            var commandInfos = new List<CommandInfo>();

            // A command id listed twice on the device type yields two separate CommandInfo
            // entries.
            foreach (var commandTypeId in deviceType.CommandTypeIds)
            {
                if (_skippedCommands.Contains(commandTypeId))
                {
                    continue;
                }

                var commandType = await GetCommandTypeAsync(commandTypeId);

                if (commandType == null)
                {
                    _logger.LogError("Unknown command type: {commandTypeId}", commandTypeId);

                    continue;
                }

                var commandInfo = new CommandInfo(commandType);
                commandInfo.SetAllowed();

                commandInfos.Add(commandInfo);
            }

            return new CommandRuleContext(
                userContext,
                device,
                deviceType,
                commandInfos);
        }

        /// <summary>
        /// Each of these lookups takes the first non-null entry in Results, or null when there is
        /// none, and callers treat null as not found.
        /// </summary>
        private async Task<CommandType> GetCommandTypeAsync(string commandTypeId)
        {
            var query = new CommandTypeDomainQuery
            {
                Id = commandTypeId,
            };

            var response = await _commandTypeService.QueryAsync(query);

            return response.Results.FirstOrDefault(c => c != null);
        }

        private async Task<Device> GetDeviceAsync(string deviceId, UserContext userContext)
        {
            var query = new DeviceDomainQuery
            {
                DeviceId    = deviceId,
                DivisionIds = userContext.GrantedDivisionIds(),
            };

            var response = await _deviceService.QueryAsync(query);
            return response.Results.FirstOrDefault(c => c != null);
        }

        private async Task<DeviceType> GetDeviceTypeAsync(string deviceTypeId)
        {
            var query = new DeviceTypeDomainQuery
            {
                DeviceTypeId = deviceTypeId,
            };

            var response = await _deviceTypeService.QueryAsync(query);
            return response.Results.FirstOrDefault(c => c != null);
        }
    }
}
