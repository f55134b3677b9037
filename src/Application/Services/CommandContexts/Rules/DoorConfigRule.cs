/*
 * Limits grant-access commands on a door to the direction set on its entrance's readers.
 * ApplyAsync goes from the door to its parent entrance through the device provider. From there it
 * reaches the entrance's destination area through the area provider and gathers that area's
 * devices whose parent is the same entrance. It reads their directions with GetDirections. When
 * exactly one of in/out is found, commands granting access the other way are marked not allowed.
 * Entrance types in the constant lists end the rule earlier, and a missing entrance or area only
 * logs a warning.
 */
namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Rules
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Ixdalin.Ace.Services.Models.Configurations;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.Constants;
    using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
    using Ixdalin.Access.Api.Extensions;
    using Ixdalin.MessageBroker.Contracts.Payloads;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Rule for the possible commands on a door depending on its entrance (direction) and
    /// destination area (direction).
    /// </summary>
    /// <seealso cref="ICommandRule" />
    public class DoorConfigRule : ICommandRule
    {
        private readonly ILogger<DoorConfigRule> _logger;
        private readonly IContextDeviceProvider _contextDeviceProvider;
        private readonly IContextAreaProvider _contextAreaProvider;

        /// <summary>
        /// Initializes new instance of <see cref="DoorConfigRule"/>.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="contextDeviceProvider">Provider for getting a device.</param>
        /// <param name="contextAreaProvider">Provider for getting an area.</param>
        public DoorConfigRule(ILogger<DoorConfigRule> logger, IContextDeviceProvider contextDeviceProvider, IContextAreaProvider contextAreaProvider)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._contextDeviceProvider = contextDeviceProvider ?? throw new ArgumentNullException(nameof(contextDeviceProvider));
            this._contextAreaProvider = contextAreaProvider ?? throw new ArgumentNullException(nameof(contextAreaProvider));
        }

        /// <summary>
        /// Validate commands for door devices.
        /// </summary>
        /// <param name="context">Context of validation.</param>
        public async Task ApplyAsync(CommandRuleContext context)
        {
            // The discard assignment exists only to throw on a null context before any member is
            // read.
            _ = context ?? throw new ArgumentNullException(nameof(context));

            // Check if it door
            if (context.DeviceType.DeviceFamily != DeviceFamilies.Door)
            {
                return;
            }

            // Only need the logic for doors that have parents. This will exclude virtual/external doors
            if (string.IsNullOrEmpty(context.Device.ParentDeviceId))
            {
                return;
            }

            var door = context.Device;

            // Get entrance
            var entrance = await this._contextDeviceProvider.GetAsync(door.ParentDeviceId, context.UserContext);

            // Check entrance
            if (entrance == null)
            {
                this._logger.LogWarning("Door {doorId} is missing entrance", door.Id);
                return;
            }

            // Entrance types in this list get SetNotAllowed with no filter and return before any
            // direction logic runs.
            if (EntranceConstants.DeviceGroupTypesNotSupported.Contains(entrance.DeviceTypeId))
            {
                context.SetNotAllowed(ReasonType.NotConfigured);
                return;
            }

            // Only outbound grant-access commands are marked DoesNotApply here. Returning skips
            // the direction check, so inbound commands keep whatever state they had.
            if (EntranceConstants.DeviceGroupTypesNoGrantAccessOut.Contains(entrance.DeviceTypeId))
            {
                context.SetNotAllowed(ReasonType.DoesNotApply, commandType => commandType.IsGrantAccessOutboundCommand());
                return;
            }

            // Get destination area
            entrance.Properties.TryGetValue("areadest", out var areaDestinationId);

            // A missing "areadest" property leaves the id null, so the area stays null and the
            // warning below is logged.
            Area directionArea = null;
            if (!string.IsNullOrEmpty(areaDestinationId))
            {
                // The lookup is limited to the user's granted divisions, so an area outside them
                // comes back null and is handled like a missing one.
                directionArea = await this._contextAreaProvider.GetAsync(areaDestinationId, context.UserContext.GrantedDivisionIds());
            }

            // Check area
            if (directionArea == null)
            {
                this._logger.LogWarning("Entrance {entranceId} is missing destination area", entrance.Id);
                return;
            }

            // Get readers
            var readers = new List<Device>();

            // Each device of the area is fetched in turn with a separate await.
            foreach (var readerId in directionArea.DeviceIds)
            {
                var reader = await this._contextDeviceProvider.GetAsync(readerId, context.UserContext);

                if (reader == null)
                {
                    this._logger.LogWarning("Failed to get reader: {readerId} is missing entrance", readerId);
                    continue;
                }

                // Filter out readers which aren't part of this entrance (in / out)
                if (reader.ParentDeviceId != entrance.Id)
                {
                    // The area can hold devices of other entrances; only those whose parent is
                    // this entrance count.
                    continue;
                }

                readers.Add(reader);
            }

            // With no matching readers there is no direction to go by, so every command is left
            // unchanged.
            if (readers.Count == 0)
            {
                return;
            }

            // Get directions
            var directions = GetDirections(readers).Where(e => e == DeviceParameterConstants.DirectionIn || e == DeviceParameterConstants.DirectionOut).Distinct().ToList();

            // Only evaluate if there is one direction
            if (directions.Count == 0 || directions.Count >= 2)
            {
                // Example: directions [in, in] become [in] after Distinct and are evaluated. [in,
                // out] gives two and returns, leaving both grant-access kinds as they were.
                return;
            }

            // Evaluate grant access
            foreach (var cmd in context.Commands)
            {
                // Example: a single "out" direction disables inbound grant-access commands, and a
                // single "in" disables outbound ones.
                if ((directions[0] == DeviceParameterConstants.DirectionOut && cmd.CommandType.IsGrantAccessInboundCommand()) ||
                    (directions[0] == DeviceParameterConstants.DirectionIn && cmd.CommandType.IsGrantAccessOutboundCommand()))
                {
                    cmd.SetNotAllowed(ReasonType.NotConfigured);
                }
            }
        }

        /// <summary>
        /// Returns the raw "devdirct" values, skipping missing or empty ones. Duplicates and
        /// unknown values are kept, and the caller filters them.
        /// </summary>
        private static List<string> GetDirections(IEnumerable<Device> devices)
        {
            var directions = new List<string>();

            foreach (var item in devices)
            {
                if (item.Properties.TryGetValue("devdirct", out var direction) && !string.IsNullOrEmpty(direction))
                {
                    directions.Add(direction);
                }
            }

            return directions;
        }
    }
}
