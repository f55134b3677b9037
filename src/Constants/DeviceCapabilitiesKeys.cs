namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for check device capabilities
    /// </summary>
    public static class DeviceCapabilitiesKeys
    {
        /// <summary>
        /// Property of Device.Capabilities
        /// </summary>
        public const string ManualAuthorization = "DeviceCapabilitiesKeys.ManualAuthorization";
    }
}
