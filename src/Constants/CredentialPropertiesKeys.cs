namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    ///     Keys for defining credential properties.
    /// </summary>
    public static class CredentialPropertiesKeys
    {
        /// <summary>
        ///     CredentialNo property key.
        /// </summary>
        public const string CredentialNo = "CredentialPropertiesKeys.CredentialNo";

        /// <summary>
        ///     CodeData property key.
        /// </summary>
        public const string CodeData = "CredentialHolderPropertiesKeys.CodeData";
        
        /// <summary>
        ///     CredentialHolderId property key.
        /// </summary>
        public const string CredentialHolderId = "CredentialPropertiesKeys.CredentialHolderId";

        /// <summary>
        ///     ValidFromDate property key.
        /// </summary>
        public const string ValidFromDate = "CredentialPropertiesKeys.ValidFromDate";

        /// <summary>
        ///     ValidUntilDate property key.
        /// </summary>
        public const string ValidUntilDate = "CredentialPropertiesKeys.ValidUntilDate";
    }
}
