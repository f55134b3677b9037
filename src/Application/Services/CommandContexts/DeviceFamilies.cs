namespace Ixdalin.Access.Api.Application.Services.CommandContexts
{
    /// <summary>
    /// Device families, as device types name them.
    /// </summary>
    public static class DeviceFamilies
    {
        public const string Door = "DeviceFamilies.Door";
        public const string Reader = "DeviceFamilies.Reader";
        public const string DigitalOutput = "DeviceFamilies.DigitalOutput";
        public const string AccessController = "DeviceFamilies.AccessController";
        public const string MainAccessController = "DeviceFamilies.MainAccessController";
    }
}
