namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    /// Ids of the command types that the rules decide on.
    /// </summary>
    public static class CommandTypes
    {
        /// <summary>
        /// Restore the configured door mode
        /// </summary>
        public const string DoorRestoreConfiguration = "DoorRestoreConfiguration";

        /// <summary>
        /// Unblock the door
        /// </summary>
        public const string DoorUnblock = "DoorUnblock";

        /// <summary>
        /// End the manual mode of the door
        /// </summary>
        public const string DisableManualModeDoor = "DisableManualModeDoor";

        /// <summary>
        /// End the permanent open mode of the door
        /// </summary>
        public const string DisablePermanentOpen = "DisablePermanentOpen";

        /// <summary>
        /// Set the digital output
        /// </summary>
        public const string SetDigitalOutput = "SetDigitalOutput";

        /// <summary>
        /// Clear the digital output
        /// </summary>
        public const string ClearDigitalOutput = "ClearDigitalOutput";

        /// <summary>
        /// Send the key of the secure (TLS) connection
        /// </summary>
        public const string SecureSendKey = "SecureSendKey";

        /// <summary>
        /// Switch to the redundant main access controller
        /// </summary>
        public const string MacSwitch = "MacSwitch";

        /// <summary>
        /// Enable access sequence monitoring
        /// </summary>
        public const string MacEnableAccessSequenceMonitoring = "MacEnableAccessSequenceMonitoring";

        /// <summary>
        /// Disable access sequence monitoring
        /// </summary>
        public const string MacDisableAccessSequenceMonitoring = "MacDisableAccessSequenceMonitoring";
    }
}
