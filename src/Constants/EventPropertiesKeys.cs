namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for defining event properties
    /// </summary>
    public static class EventPropertiesKeys
    {
        /// <summary>
        /// Expiration time property key
        /// </summary>
        public const string ExpirationTime = "EventPropertiesKeys.ExpirationTime";

        /// <summary>
        /// Not before time property key
        /// </summary>
        public const string NotBeforeTime = "EventPropertiesKeys.NotBeforeTime";

        /// <summary>
        /// Display text property key
        /// </summary>
        public const string DisplayText = "EventPropertiesKeys.DisplayText";

        /// <summary>
        /// Credential holder id property key
        /// </summary>
        public const string CredentialHolderId = "EventPropertiesKeys.CredentialHolderId";

        /// <summary>
        /// Credential id property key
        /// </summary>
        public const string CredentialId = "EventPropertiesKeys.CredentialId";

        /// <summary>
        /// First name that associated to credential holder who was involved in event.
        /// </summary>
        public const string FirstName = "EventPropertiesKeys.FirstName";

        /// <summary>
        /// Last name that associated to credential holder who was involved in event.
        /// </summary>
        public const string LastName = "EventPropertiesKeys.LastName";

    }
}
