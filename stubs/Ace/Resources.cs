// Stand-in for the maker's access engine services library: its string resources.
namespace Ixdalin.Ace.Services.Properties
{
    /// <summary>
    /// Fixed English text here; a resx-generated Resources class reads each string through its
    /// ResourceManager for the current UI culture.
    /// </summary>
    public static class Resources
    {
        public static string ReasonType_Allowed => "The command can be executed.";
        public static string ReasonType_NotValidForDeviceType => "The command is not valid for this device type.";
        public static string ReasonType_NotValidForConfiguration => "The command is not valid for the device's configuration.";
        public static string ReasonType_NotValidForDeviceState => "The command is not valid in the device's current state.";
        public static string ReasonType_NoPermission => "You have no permission to execute this command.";
        public static string ReasonType_Transient => "The command is not available in the device's current state.";
        public static string ReasonType_NotConfigured => "The command is not configured for this device.";
        public static string ReasonType_DoesNotApply => "The command does not apply to this device.";
        public static string ReasonType_Disabled => "The command is disabled.";
        public static string ReasonType_UnsupportedByDevice => "The device does not support the command now.";
        public static string ReasonType_Offline => "The command is offline.";
    }
}
