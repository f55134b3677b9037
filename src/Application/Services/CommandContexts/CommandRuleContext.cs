using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.Ace.Services.Models.Configurations;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    ///     Command rule context
    /// </summary>
    public class CommandRuleContext
    {
        /// <summary>Gets the user.</summary>
        /// <value>The user.</value>
        public UserContext UserContext { get; }

        /// <summary>Gets the device.</summary>
        /// <value>The device.</value>
        public Device Device { get; }

        /// <summary>Gets the type of the device.</summary>
        /// <value>The type of the device.</value>
        public DeviceType DeviceType { get; }

        /// <summary>Gets the commands.</summary>
        /// <value>The commands.</value>
        public IEnumerable<CommandInfo> Commands { get; }

        /// <summary>Gets all not executable.</summary>
        /// <value>All not executable.</value>
        public bool AllNotExecutable => Commands.All(e => !e.CanExecute);

        /// <summary>Initializes a new instance of the <see cref="CommandRuleContext" /> class.</summary>
        /// <exception cref="System.ArgumentNullException">deviceCommands</exception>
        public CommandRuleContext(UserContext userContext, Device device, DeviceType deviceType, IEnumerable<CommandInfo> commands)
        {
            // Every argument is required; a null value throws instead of producing a partly built
            // context.
            Device     = device ?? throw new ArgumentNullException(nameof(device));
            DeviceType = deviceType ?? throw new ArgumentNullException(nameof(deviceType));
            Commands   = commands ?? throw new ArgumentNullException(nameof(commands));
            UserContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
        }

        /// <summary>Sets command state to not allowed.</summary>
        /// <param name="reasonType">The type of the reason.</param>
        /// <param name="selector">The condition selector to run certain rule for part of the commands</param>
        /// <exception cref="System.InvalidOperationException">
        ///     'ReasonType.Allowed' is valid for 'NotAllowed'
        /// </exception>
        public void SetNotAllowed(ReasonType reasonType, Func<CommandType, bool> selector = null)
        {
            if (reasonType == ReasonType.Allowed)
            {
                throw new InvalidOperationException("'ReasonType.Allowed' is valid for 'NotAllowed'");
            }

            foreach (var command in Commands)
            {
                if (selector == null || selector(command.CommandType))
                {
                    command.SetNotAllowed(reasonType);
                }
            }
        }

        /// <summary>
        /// sets command state to allowed.
        /// </summary>
        /// <param name="selector">The condition selector to run certain rule for part of the commands</param>
        public void SetAllowed(Func<CommandType, bool> selector = null)
        {
            foreach (var command in Commands)
            {
                if (selector == null || selector(command.CommandType))
                {
                    command.SetAllowed();
                }
            }
        }
    }
}
