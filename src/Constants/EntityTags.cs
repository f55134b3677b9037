namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    ///     Tags for entity.
    /// </summary>
    public static class EntityTags
    {
        /// <summary>
        ///     Entity is integration.
        /// </summary>
        public const string Integration = "Integration";
    }
}
