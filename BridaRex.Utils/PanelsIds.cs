/*
 * Defines string constants, named as panel identifiers plus GROUP_START and GROUP_END, each
 * spelled exactly like its constant name. Keeping them in one class lets code share one spelling
 * instead of repeating string literals.
 */
namespace BridaRex.Utils
{
    /// <summary>
    /// Because these are const fields, their values are copied at compile time into every assembly
    /// that uses them. Changing a value requires rebuilding those assemblies, not just this one.
    /// </summary>
    public class PanelsIds
    {
        public const string MAIN = "MAIN";
        public const string SCAN = "SCAN";
        public const string AV = "AV";
        public const string PCOP_AVFW = "PCOP_AVFW";
        public const string ANTITHEFT = "ANTITHEFT";
        public const string PARENT_CONTROL = "PARENT_CONTROL";
        public const string USB = "USB";
        public const string SAFE_BROWSING = "SAFE_BROWSING";
        public const string PROCESS_MONITOR = "PROCESS_MONITOR";
        public const string APP_CONTROL = "APP_CONTROL";
        public const string FIREWALL = "FIREWALL";
        public const string WIFI = "WIFI";
        public const string DATA_SHIELD = "DATA_SHIELD";
        public const string RESCUE_KIT = "RESCUE_KIT";
        public const string TUNE_UP = "TUNE_UP";
        public const string BACKUP_ONLINE = "BACKUP_ONLINE";
        public const string VIRTUAL_KEYBOARD = "VIRTUAL_KEYBOARD";
        public const string SECURE_DELETE = "SECURE_DELETE";
        public const string FILE_ENCRYPTION = "FILE_ENCRYPTION";
        public const string PASS_MNG = "PASS_MNG";
        public const string CLOUD_DRIVE = "CLOUD_DRIVE";
        public const string MULTI_DEVICES = "MULTI_DEVICES";
        public const string SUPPORT = "SUPPORT";
        public const string MY_PRODUCTS = "MY_PRODUCTS";
        public const string VPN = "VPN";
        public const string PREMIUM_SERVICES = "PREMIUM_SERVICES";
        public const string UPSELLING = "UPSELLING";
        public const string PATCH_MGMT = "PATCH_MGMT";
        public const string DARK_WEB_SCANNER = "DARK_WEB_SCANNER";
        public const string LAST_ANALYSIS_INFO = "LAST_ANALYSIS_INFO";
        public const string GROUP_START = "GROUP_START";
        public const string GROUP_END = "GROUP_END";
    }
}
