#region Usings

using System;
using Ixdalin.Ace.Services.Models.Commands;
using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.Ace.Services.Properties;
using Ixdalin.MessageBroker.Contracts.Payloads;

#endregion

namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    ///     Command Information
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// Set once when the instance is created and reported unchanged, so it marks when
        /// evaluation began, not when the last rule ran.
        /// </summary>
        public DateTimeOffset EvaluatedOn { get; set; } = DateTimeOffset.UtcNow;
        /// <summary>
        /// A new instance always starts as allowed; rules can only narrow it afterwards.
        /// </summary>
        public CommandInfo(CommandType commandType)
        {
            CommandType = commandType ?? throw new ArgumentNullException(nameof(commandType));
            SetAllowed();
        }

        /// <summary>
        ///     Gets the command type identifier.
        /// </summary>
        /// <value>
        ///     The command type identifier.
        /// </value>
        public string CommandTypeId => CommandType.Id;

        /// <summary>
        ///     Gets the type of the command.
        /// </summary>
        /// <value>
        ///     The type of the command.
        /// </value>
        public CommandType CommandType { get; }

        /// <summary>Gets the reason text.</summary>
        /// <value>The reason text.</value>
        public string ReasonText { get; private set; }

        /// <summary>Gets a value indicating whether this <see cref="CommandInfo" /> can execute.</summary>
        /// <value>
        ///   <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </value>
        public bool CanExecute { get; private set; }

        /// <summary>Gets the reason type.</summary>
        /// <value>The type of the reason.</value>
        public ReasonType ReasonType { get; private set; }

        /// <summary>
        /// Resets all three fields together so the reason text and reason type always match
        /// CanExecute.
        /// </summary>
        public void SetAllowed()
        {
            ReasonText = Resources.ReasonType_Allowed;
            CanExecute = true;
            ReasonType = ReasonType.Allowed;
        }

        /// <summary>
        /// The first denial wins: once a command is not allowed, later calls keep the original
        /// reason. For example, a command denied for device type stays NotValidForDeviceType even
        /// if a later rule reports NoPermission.
        /// </summary>
        public void SetNotAllowed(ReasonType reasonType)
        {
            // Allowed cannot be recorded as a denial reason; use SetAllowed to allow a command
            // again.
            if (reasonType == ReasonType.Allowed)
            {
                throw new InvalidOperationException("'ReasonType.Allowed' is valid for 'NotAllowed'");
            }

            if (!CanExecute)
            {
                return;
            }

            ReasonText = GetReasonText(reasonType);
            CanExecute = false;
            ReasonType = reasonType;
        }

        /// <summary>Returns a new <see cref="CommandStatus" /> based on this instance.</summary>
        /// <returns>The command status</returns>
        public CommandStatus AsCommandStatus()
        {
            return new CommandStatus
            {
                CommandTypeId = CommandType.Id,
                CanExecute = CanExecute,
                ReasonType = ReasonType,
                ReasonText = ReasonText,
                EvaluatedOn = EvaluatedOn,
            };
        }

        /// <summary>
        /// Every reason type has its resource text here; a value added to ReasonType needs a case
        /// and a resource entry of its own, or it throws.
        /// </summary>
        private static string GetReasonText(ReasonType reasonType)
        {
            return reasonType switch
            {
                ReasonType.Allowed                 => Resources.ReasonType_Allowed,
                ReasonType.NotValidForDeviceType   => Resources.ReasonType_NotValidForDeviceType,
                ReasonType.NotValidForConfiguration => Resources.ReasonType_NotValidForConfiguration,
                ReasonType.NotValidForDeviceState  => Resources.ReasonType_NotValidForDeviceState,
                ReasonType.NoPermission            => Resources.ReasonType_NoPermission,
                ReasonType.Transient               => Resources.ReasonType_Transient,
                ReasonType.NotConfigured           => Resources.ReasonType_NotConfigured,
                ReasonType.DoesNotApply            => Resources.ReasonType_DoesNotApply,
                ReasonType.Disabled                => Resources.ReasonType_Disabled,
                ReasonType.UnsupportedByDevice     => Resources.ReasonType_UnsupportedByDevice,
                ReasonType.Offline                 => Resources.ReasonType_Offline,
                _                                  => throw new ArgumentOutOfRangeException(nameof(reasonType), reasonType, "Unknown reason type"),
            };
        }
    }
}
