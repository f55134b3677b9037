namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for defining parameters of a command
    /// </summary>
    public static class CommandParameterKeys
    {
        /// <summary>
        /// Id of the primary (slave) device
        /// </summary>
        public const string PrimaryDeviceId = "CommandParameterKeys.PrimaryDeviceId";

        /// <summary>
        /// Id of the secondary (auxiliary) device
        /// </summary>
        public const string SecondaryDeviceId = "CommandParameterKeys.SecondaryDeviceId";

        /// <summary>
        /// Id of credential holder
        /// </summary>
        public const string CredentialHolderId = "CommandParameterKeys.CredentialHolderId";

        /// <summary>
        /// Id of credential
        /// </summary>
        public const string CredentialId = "CommandParameterKeys.CredentialId";

        /// <summary>
        /// Area id to set attendance for
        /// </summary>
        public const string AreaId = "CommandParameterKeys.AreaId";


        /// <summary>
        /// Parking area flag
        /// </summary>
        public const string IsParkingAreaFlag = "CommandParameterKeys.IsParkingAreaFlag";

        /// <summary>
        /// Property used to save result from CommandContextMiddleware
        /// </summary>
        public const string AdditionalCheckInfo = "AdditionalCheckInfo";

        /// <summary>
        /// Correlation identifier
        /// </summary>
        public const string CorrelationId = "CommandParameterKeys.CorrelationId";

        /// <summary>
        /// Expiration date and time for short lived credentials
        /// </summary>
        public const string ExpirationTime = "CommandParameterKeys.ExpirationTime";

        /// <summary>
        /// Not before date and time for short lived credentials
        /// </summary>
        public const string NotBeforeTime = "CommandParameterKeys.NotBeforeTime";

        /// <summary>
        ///     Parameter for intrusion command which defines asm duration.
        /// </summary>
        public const string AsmDuration = "CommandParameterKeys.AsmDuration";

        /// <summary>
        /// Parameter to pass a given threat level down stream.
        /// </summary>
        public const string ThreatLevel = "CommandParameterKeys.ThreatLevel";

    }
}
