namespace Ixdalin.Access.Api.Configuration
{
    /// <summary>
    ///     Command permissions.
    /// </summary>
    public enum CommandPermission
    {
        /// <summary>
        ///     For uninitialized value.
        /// </summary>
        None,
        /// <summary>
        ///     Permission to execute door command.
        /// </summary>
        Door,
        /// <summary>
        ///     Permission to execute reader command.
        /// </summary>
        Reader,
        /// <summary>
        ///     Permission to execute controller command.
        /// </summary>
        Controller,
        /// <summary>
        ///     Permission to execute system command.
        /// </summary>
        System,
        /// <summary>
        ///     Permission to execute special door command.
        /// </summary>
        SpecialDoor,
        /// <summary>
        ///     Permission to execute dip dop command.
        /// </summary>
        DipDop,
        /// <summary>
        ///     Permission to execute asm command.
        /// </summary>
        IntrusionControl
    }
}
