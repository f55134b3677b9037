namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    ///     Keys for defining credential holder properties.
    /// </summary>
    public static class CredentialHolderPropertiesKeys
    {
        /// <summary>
        ///     Sex property key.
        /// </summary>
        public const string Sex = "CredentialHolderPropertiesKeys.Sex";

        /// <summary>
        ///     BirthDate property key.
        /// </summary>
        public const string BirthDate = "CredentialHolderPropertiesKeys.BirthDate";

        /// <summary>
        ///     CompanyName property key.
        /// </summary>
        public const string CompanyName = "CredentialHolderPropertiesKeys.CompanyName";

        /// <summary>
        ///     Roles property key.
        /// </summary>
        public const string Roles = "CredentialHolderPropertiesKeys.PersClass";
    }
}
