namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Constants
{
    /// <summary>
    /// Parameter constants for door module.
    /// </summary>
    public static class DeviceParameterConstants
    {
        /// <summary>
        /// Direction in value.
        /// </summary>
        public const string DirectionIn = "I";

        /// <summary>
        /// Direction out value.
        /// </summary>
        public const string DirectionOut = "O";
    }
}
