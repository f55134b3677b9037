namespace Ixdalin.Access.Api.Application.Services.CommandContexts.Constants
{
    /// <summary>
    /// Type ids for device states
    /// </summary>
    public static class StateTypeIds
    {
        /// <summary>
        /// Device mode
        /// </summary>
        public const string TypeDeviceMode = "DEVICE_MODE";

        /// <summary>
        /// Door bolt
        /// </summary>
        public const string TypeDoorBolt = "DOOR_BOLT";

        /// <summary>
        /// Door state
        /// </summary>
        public const string TypeDoor = "DOOR";

        /// <summary>
        /// DOP supervision
        /// </summary>
        public const string TypeDop = "DOP";

        /// <summary>
        /// Anti-Tamper supervision
        /// </summary>
        public const string TypeTamper = "TAMPER";

        /// <summary>
        /// Readers
        /// </summary>
        public const string TypeReaderIds = "READER_IDS";

        /// <summary>
        /// Areas
        /// </summary>
        public const string TypeAreaIds = "AREA_IDS";

        /// <summary>
        /// Connection state
        /// </summary>
        public const string TypeConnection = "CONNECTION";

        /// <summary>
        /// Type Access Security Management
        /// </summary>
        public const string TypeAsm = "ASM";

        /// <summary>
        /// Mode mac
        /// </summary>
        public const string TypeMacMode = "MAC_MODE";

        /// <summary>
        /// Lac signal
        /// </summary>
        public const string TypeLacSignal = "LAC_SIGNAL";

        /// <summary>
        /// Device Threat Level.
        /// </summary>
        public const string TypeMacThreatLevel = "MAC_THREAT_LEVEL";

        /// <summary>
        /// Lac TLS connection
        /// </summary>
        public const string TypeLacTLSConnection = "LAC_TLS_CONNECTION";

        /// <summary>
        /// Reader OSDP enter key
        /// </summary>
        public const string TypeReaderOSDPSendKey = "READER_OSDP_SENDKEY";
    }
}
