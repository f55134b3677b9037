namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Constants
{
    /// <summary>
    /// Entrance devices group type constants
    /// </summary>
    public static class EntranceConstants
    {
        /// <summary>
        /// Codes are matched as plain strings; the inline notes are the only description of each
        /// code.
        /// </summary>
        public static string[] DeviceGroupTypesNotSupported = new string[] { "01r" /*wigand-reader*/, "06a"/*digital-cl-in*/, "06c" /*digital-cl-out*/ };
        public static string[] DeviceGroupTypesIds = new string[] { "10a" /*DelDRingLockAll*/, "10b" /*DelDRingIn*/, "10e" /*DelDRingInDop*/, "14a" /*SDelDRingLockAll*/, "14b" /*SDelDRingIn*/ };
        /// <summary>
        /// Codes 10b, 10e and 14b also appear in DeviceGroupTypesIds, so those group types are in
        /// both lists.
        /// </summary>
        public static string[] DeviceGroupTypesNoGrantAccessOut = new string[] { "01b" /*wiegand-reader-out*/, "03b" /*osdp-reader-out*/, "07a", "07c" /*digital-reader-out*/, "10b" /*DelDRingIn*/, "10e" /*DelDRingInDop*/, "14b" /*SDelDRingIn*/ };
    }
}
