namespace Ixdalin.Access.Api.Constants
{
    /// <summary>
    /// Keys for defining command type properties
    /// </summary>
    public static class CommandTypePropertiesKeys
    {
        /// <summary>
        /// Required permission name
        /// </summary>
        public const string RequiredPermissionName = "CommandTypePropertiesKeys.RequiredPermissionName";
    }
}
