namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for state type categories
    /// </summary>
    public static class StateTypeCategories
    {
        /// <summary>
        /// Connection state type category
        /// </summary>
        public const string ConnectionState = "StateTypeCategories.ConnectionState";

        /// <summary>
        /// Door state type category
        /// </summary>
        public const string DoorState = "StateTypeCategories.DoorState";

        /// <summary>
        /// Door mode state type category
        /// </summary>
        public const string DoorMode = "StateTypeCategories.DoorMode";

        /// <summary>
        /// Digital input state type category
        /// </summary>
        public const string DigitalInputState = "StateTypeCategories.DigitalInputState";

        /// <summary>
        ///     Digital output state type category
        /// </summary>
        public const string DigitalOutputState = "StateTypeCategories.DigitalOutputState";
    }
}
