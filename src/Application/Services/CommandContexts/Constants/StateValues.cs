namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Constants
{
    /// <summary>
    /// Device states
    /// </summary>
    public static class StateValues
    {
        /// <summary>
        /// Normal
        /// </summary>
        public const string ValueNormal = "NORMAL";

        /// <summary>
        /// Blocked
        /// </summary>
        public const string ValueBlock = "BLOCK";

        /// <summary>
        /// Manual
        /// </summary>
        public const string ValueManual = "MANUAL";

        /// <summary>
        /// Permanent open
        /// </summary>
        public const string ValuePermOpen = "PERM_OPEN";

        /// <summary>
        /// Locked
        /// </summary>
        public const string ValueLocked = "LOCKED";

        /// <summary>
        /// Alert
        /// </summary>
        public const string ValueAlert = "ALERT";

        /// <summary>
        /// Ok
        /// </summary>
        public const string ValueOk = "OK";

        /// <summary>
        /// Armed
        /// </summary>
        public const string ValueArmed = "ARMED";

        /// <summary>
        /// Online
        /// </summary>
        public const string ValueOnline = "ONLINE";

        /// <summary>
        /// Offline
        /// </summary>
        public const string ValueOffline = "OFFLINE";

        /// <summary>
        /// Off
        /// </summary>
        public const string ValueOff = "OFF";

        /// <summary>
        /// On
        /// </summary>
        public const string ValueOn = "ON";

        /// <summary>
        /// Slave
        /// </summary>
        public const string ValueSlave = "SLAVE";

        /// <summary>
        /// Open
        /// </summary>
        public const string ValueOpen = "OPEN";

        /// <summary>
        /// Closed
        /// </summary>
        public const string ValueClosed = "CLOSED";

        /// <summary>
        /// Enabled
        /// </summary>
        public const string ValueEnabled = "ENABLED";

        /// <summary>
        /// Disabled
        /// </summary>
        public const string ValueDisabled = "DISABLED";

        /// <summary>
        /// Dop set
        /// </summary>
        public const string ValueDopSet = "DOP_SET";

        /// <summary>
        /// Dop not set
        /// </summary>
        public const string ValueDopNotSet = "DOP_NOT_SET";

        /// <summary>
        /// Signal set
        /// </summary>
        public const string ValueSignalSet = "SIGNAL_SET";

        /// <summary>
        /// Signal not set
        /// </summary>
        public const string ValueSignalNotSet = "SIGNAL_NOT_SET";

        /// <summary>
        ///     Device faulted
        /// </summary>
        public const string ValueFaulted = "FAULTED";
    }
}
