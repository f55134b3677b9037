/*
 * Sets door command availability from connectivity, entrance and area state, and the door's
 * reported states. Checks run in order, and the first one that disables everything returns: the
 * "parentmac" controller offline, the entrance's parent offline, or an armed destination area for
 * entrance types in DeviceGroupTypesIds. Next the restore-configuration command is toggled from
 * the "modeoverride" property. The door's states are then scanned for a locked bolt or a blocked,
 * manual or permanent-open mode, each leaving only its exit command plus restore configuration. If
 * none match, the exit commands are disabled.
 */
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
    /// Rule for update the door command status based on connection and states.
    /// </summary>
    /// <seealso cref="ICommandRule" />
    public class DoorStateRule : ICommandRule
    {
        private readonly ILogger<DoorStateRule> _logger;
        private readonly IContextStateProvider _contextStateProvider;
        private readonly IContextDeviceProvider _contextDeviceProvider;

        /// <summary>
        /// Initializes new instance of <see cref="DoorStateRule"/>.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="contextStateProvider">State provided.</param>
        /// <param name="contextDeviceProvider">device provided.</param>
        public DoorStateRule(ILogger<DoorStateRule> logger, IContextStateProvider contextStateProvider, IContextDeviceProvider contextDeviceProvider)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._contextStateProvider = contextStateProvider ?? throw new ArgumentNullException(nameof(contextStateProvider));
            this._contextDeviceProvider = contextDeviceProvider ?? throw new ArgumentNullException(nameof(contextDeviceProvider));
        }

        /// <inheritdoc />
        public async Task ApplyAsync(CommandRuleContext context)
        {
            _ = context ?? throw new ArgumentNullException(nameof(context));

            // Check if it door
            if (context.DeviceType.DeviceFamily != DeviceFamilies.Door)
            {
                return;
            }

            // If the property is absent or null, the controller offline check is skipped rather
            // than treated as offline.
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

            var door = context.Device;

            // Only need the logic for doors that have parents. This will exclude virtual/external doors
            if (!string.IsNullOrEmpty(door.ParentDeviceId))
            {
                // Get entrance
                var entrance = await this._contextDeviceProvider.GetAsync(door.ParentDeviceId, context.UserContext);

                // Check entrance
                if (entrance == null)
                {
                    // A missing entrance is only logged; evaluation continues to the restore and
                    // state checks.
                    this._logger.LogWarning("Door {doorId} is missing entrance", door.Id);
                }
                else
                {
                    // Get entrance's parent
                    var entranceParentId = entrance.ParentDeviceId;

                    // The && short-circuit means the offline lookup runs only for a non-empty
                    // entrance parent id.
                    if (!string.IsNullOrEmpty(entranceParentId) && await this._contextStateProvider.IsOfflineAsync(entranceParentId, context.UserContext))
                    {
                        // All commands are disabled
                        context.SetNotAllowed(ReasonType.Transient);
                        return;
                    }

                    // Check if it is entrance devices(SoftLock/Toilet)
                    if (EntranceConstants.DeviceGroupTypesIds.Contains(entrance.DeviceTypeId))
                    {
                        // A failed lookup leaves the id null, which the IsNullOrEmpty test below
                        // treats as no area, so no armed check is made.
                        entrance.Properties.TryGetValue("areadest", out var areaDestId);

                        if (!string.IsNullOrEmpty(areaDestId) && await this._contextStateProvider.IsArmed(areaDestId, context.UserContext))
                        {
                            // All commands are disabled
                            context.SetNotAllowed(ReasonType.Transient);
                            return;
                        }
                    }
                }
            }

            // Check door restore configuration command
            var doorRestoreConfigurationCommand = context.Commands.FirstOrDefault(cmd => cmd.CommandTypeId == CommandTypes.DoorRestoreConfiguration);

            // FirstOrDefault updates only the first restore-configuration command if several share
            // the type id.
            if (doorRestoreConfigurationCommand != null)
            {
                context.Device.Properties.TryGetValue("modeoverride", out var modeOverride);

                // Only the exact string "1" allows restore. An absent property gives null and
                // disables it. The state branches below exclude DoorRestoreConfiguration from
                // their filters, so this verdict survives them.
                if (modeOverride == "1")
                {
                    doorRestoreConfigurationCommand.SetAllowed();
                }
                else
                {
                    doorRestoreConfigurationCommand.SetNotAllowed(ReasonType.Transient);
                }
            }

            // Check door state
            var resultStates = await this._contextStateProvider.GetStatesAsync(context.Device.Id, context.UserContext);
            // The null-conditional keeps a null provider result as null, so the check below
            // catches it instead of throwing.
            var states = resultStates?.ToList();

            if (states == null || states.Count == 0)
            {
                // Returning here skips the final line, so the unblock, manual and permanent-open
                // exit commands keep their current state.
                this._logger.LogError("Failed to get states for door {deviceId}!", context.Device.Id);
                return;
            }

            // If door is blocked, no commands should show except restore configuration and unblock.
            foreach (var state in states)
            {
                // States are taken in list order, and the first disabling state wins. Example:
                // [mode=Block, bolt=Locked] hits Block first, so DoorUnblock stays allowed.
                switch (state.TypeId)
                {
                    case StateTypeIds.TypeDoorBolt:

                        // If locked, no commands should show expect restore configuration.
                        if (state.Value == StateValues.ValueLocked)
                        {
                            // The filter uses ct.Id, so every command except
                            // DoorRestoreConfiguration is disabled, including DoorUnblock.
                            context.SetNotAllowed(ReasonType.Transient, ct => ct.Id != CommandTypes.DoorRestoreConfiguration);
                            return;
                        }

                        break;
                    case StateTypeIds.TypeDeviceMode:

                        // If blocked, no commands should show expect restore configuration and unblock door.
                        if (state.Value == StateValues.ValueBlock)
                        {
                            context.SetNotAllowed(ReasonType.Transient, ct => ct.Id != CommandTypes.DoorUnblock && ct.Id != CommandTypes.DoorRestoreConfiguration);
                            return;
                        }
                        else if (state.Value == StateValues.ValueManual)
                        {
                            context.SetNotAllowed(ReasonType.Transient, ct => ct.Id != CommandTypes.DisableManualModeDoor && ct.Id != CommandTypes.DoorRestoreConfiguration);
                            return;
                        }
                        else if (state.Value == StateValues.ValuePermOpen)
                        {
                            context.SetNotAllowed(ReasonType.Transient, ct => ct.Id != CommandTypes.DisablePermanentOpen && ct.Id != CommandTypes.DoorRestoreConfiguration);
                            return;
                        }

                        break;
                }
            }

            // Reached only when no locked, blocked, manual or permanent-open state was found. The
            // three commands that leave those modes have nothing to undo, so they are disabled.
            // Example: mode is normal and bolt unlocked.
            context.SetNotAllowed(ReasonType.Transient, ct => ct.Id == CommandTypes.DisablePermanentOpen || ct.Id == CommandTypes.DoorUnblock || ct.Id == CommandTypes.DisableManualModeDoor);
        }
    }
}
