namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for state value type categories
    /// </summary>
    public static class StateValueTypeCategories
    {
        /// <summary>
        /// Connection online state value type category
        /// </summary>
        public const string ConnectionOnline = "StateValueTypeCategories.ConnectionOnline";

        /// <summary>
        /// Connection offline state value type category
        /// </summary>
        public const string ConnectionOffline = "StateValueTypeCategories.ConnectionOffline";

        /// <summary>
        /// Door state unknown state value type category
        /// </summary>
        public const string DoorStateUnknown = "StateValueTypeCategories.DoorStateUnknown";

        /// <summary>
        /// Door state open state value type category
        /// </summary>
        public const string DoorStateOpen = "StateValueTypeCategories.DoorStateOpen";

        /// <summary>
        /// Door state closed state value type category
        /// </summary>
        public const string DoorStateClosed = "StateValueTypeCategories.DoorStateClosed";

        /// <summary>
        /// Door state locked state value type category
        /// </summary>
        public const string DoorStateLocked = "StateValueTypeCategories.DoorStateLocked";

        /// <summary>
        /// Door state unlocked state value type category
        /// </summary>
        public const string DoorStateUnlocked = "StateValueTypeCategories.DoorStateUnlocked";

        /// <summary>
        /// Door mode normal state value type category
        /// </summary>
        public const string DoorModeNormal = "StateValueTypeCategories.DoorModeNormal";

        /// <summary>
        /// Door mode permanent open state value type category
        /// </summary>
        public const string DoorModePermanentOpen = "StateValueTypeCategories.DoorModePermanentOpen";

        /// <summary>
        /// Door mode manual state value type category
        /// </summary>
        public const string DoorModeManual = "StateValueTypeCategories.DoorModeManual";

        /// <summary>
        /// Door mode blocked state value type category
        /// </summary>
        public const string DoorModeBlocked = "StateValueTypeCategories.DoorModeBlocked";

        /// <summary>
        /// Digital input set state value type category
        /// </summary>
        public const string DigitalInputSet = "StateValueTypeCategories.DigitalInputSet";

        /// <summary>
        /// Digital input not set state value type category
        /// </summary>
        public const string DigitalInputNotSet = "StateValueTypeCategories.DigitalInputNotSet";

        /// <summary>
        ///     Digital output set state value type category
        /// </summary>
        public const string DigitalOutputSet = "StateValueTypeCategories.DigitalOutputSet";

        /// <summary>
        ///     Digital output not set state value type category
        /// </summary>
        public const string DigitalOutputNotSet = "StateValueTypeCategories.DigitalOutputNotSet";

        /// <summary>
        ///     Alarm state value type category
        /// </summary>
        public const string Alarm = "StateValueTypeCategories.Alarm";
    }
}
