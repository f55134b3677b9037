namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for event categories
    /// </summary>
    public static class EventCategories
    {
        /// <summary>
        /// Access granted event
        /// </summary>
        public const string AccessGranted = "EventCategories.AccessGranted";

        /// <summary>
        /// Access granted and not entered event
        /// </summary>
        public const string AccessGrantedDidNotEnter = "EventCategories.AccessGranted.DidNotEnter";

        /// <summary>
        /// Access denied event
        /// </summary>
        public const string AccessDenied = "EventCategories.AccessDenied";

        /// <summary>
        /// Access denied because blacklisted event
        /// </summary>
        public const string AccessDeniedBlacklisted = "EventCategories.AccessDenied.Blacklisted";

        /// <summary>
        /// Access denied because of unknown card event
        /// </summary>
        public const string AccessDeniedUnknownCard = "EventCategories.AccessDenied.UnknownCard";

        /// <summary>
        /// Access denied because of invalid time model
        /// </summary>
        public const string AccessDeniedInvalidTimeModel = "EventCategories.AccessDenied.InvalidTimeModel";

        /// <summary>
        /// Access denied because credential holder doesn't have the required authorization event
        /// </summary>
        public const string AccessDeniedNotAuthorized = "EventCategories.AccessDenied.NotAuthorized";

        /// <summary>
        ///     Access denied by external access request.
        /// </summary>
        public const string AccessRequestDenied = "EventCategories.AccessDenied.AccessRequestDenied";

        /// <summary>
        /// Access denied because external access request timed out.
        /// </summary>
        public const string AccessRequestTimeout = "EventCategories.AccessDenied.AccessRequestTimeout";

        /// <summary>
        /// Access denied due to screening required
        /// </summary>
        public const string AccessDeniedScreeningRequired = "EventCategories.AccessDenied.ScreeningRequired";

        /// <summary>
        /// Access requested from device
        /// </summary>
        public const string AccessRequest = "EventCategories.AccessRequest";
        
        /// <summary>
        /// Device state change
        /// </summary>
        public const string DeviceStateChanged = "EventCategories.DeviceStateChanged";

        /// <summary>
        /// Credential holder change
        /// </summary>
        public const string CredentialHolderChanged = "EventCategories.CredentialHolderChanged";

        /// <summary>
        /// Maintenance event
        /// </summary>
        public const string Maintenance = "EventCategories.Maintenance";

        /// <summary>
        /// Warning
        /// </summary>
        public const string Warning = "EventCategories.Warning";

        /// <summary>
        /// Alarm event
        /// </summary>
        public const string Alarm = "EventCategories.Alarm";

        /// <summary>
        /// Door unauthorized user identified event
        /// </summary>
        public const string AlarmDoorOpenUnauthorized = "EventCategories.Alarm.DoorOpenUnauthorized";

        /// <summary>
        /// Door open event
        /// </summary>
        public const string AlarmDoorOpenTooLong = "EventCategories.Alarm.OpenTooLong";

        /// <summary>
        /// Threat event
        /// </summary>
        public const string Threat = "EventCategories.Threat";
    }
}
