namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    /// Device families, as device types name them.
    /// </summary>
    public static class DeviceFamilies
    {
        /// <summary>
        /// Door
        /// </summary>
        public const string Door = "DeviceFamilies.Door";

        /// <summary>
        /// Reader
        /// </summary>
        public const string Reader = "DeviceFamilies.Reader";

        /// <summary>
        /// Digital output
        /// </summary>
        public const string DigitalOutput = "DeviceFamilies.DigitalOutput";

        /// <summary>
        /// Local access controller
        /// </summary>
        public const string AccessController = "DeviceFamilies.AccessController";

        /// <summary>
        /// Main access controller
        /// </summary>
        public const string MainAccessController = "DeviceFamilies.MainAccessController";
    }
}
