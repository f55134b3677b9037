namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for command categories
    /// </summary>
    public static class CommandCategories
    {
        /// <summary>
        /// Command to grant access for one access
        /// </summary>
        public const string SingleAccess = "CommandCategories.SingleAccess";

        /// <summary>
        /// Command to grant access for one access of a special entry handling type
        /// </summary>
        public const string SingleAccessExtended = "CommandCategories.SingleAccessExtended";

        /// <summary>
        /// Command to grant access
        /// </summary>
        public const string GrantAccess = "CommandCategories.GrantAccess";

        /// <summary>
        /// Command to deny access
        /// </summary>
        public const string DenyAccess = "CommandCategories.DenyAccess";

        /// <summary>
        /// Command category for door mode change
        /// </summary>
        public const string ChangeDoorMode = "CommandCategories.ChangeDoorMode";

        /// <summary>
        ///     Command for DIP-DOP set
        /// </summary>
        public const string SetDigitalOutput = "CommandCategories.SetDigitalOutput";

        /// <summary>
        ///     Command for DIP-DOP clear
        /// </summary>
        public const string ClearDigitalOutput = "CommandCategories.ClearDigitalOutput";
    }
}
