namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    /// Ids of the command types that the rules decide on.
    /// </summary>
    public static class CommandTypes
    {
        public const string DoorRestoreConfiguration = "DoorRestoreConfiguration";
        public const string DoorUnblock = "DoorUnblock";
        public const string DisableManualModeDoor = "DisableManualModeDoor";
        public const string DisablePermanentOpen = "DisablePermanentOpen";
        public const string SetDigitalOutput = "SetDigitalOutput";
        public const string ClearDigitalOutput = "ClearDigitalOutput";
        public const string SecureSendKey = "SecureSendKey";
        public const string MacSwitch = "MacSwitch";
        public const string MacEnableAccessSequenceMonitoring = "MacEnableAccessSequenceMonitoring";
        public const string MacDisableAccessSequenceMonitoring = "MacDisableAccessSequenceMonitoring";
    }
}
