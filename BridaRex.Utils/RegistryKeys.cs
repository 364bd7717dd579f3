namespace BridaRex.HomeCommon.Model
{
    /// <summary>
    /// The program's install key under HKEY_LOCAL_MACHINE, and the names of its values.
    /// </summary>
    public class RegistryKeys
    {
        public const string InstalationPath64 = @"SOFTWARE\WOW6432Node\BridaRex";
        public const string InstalationPath32 = @"SOFTWARE\BridaRex";
        /// <summary>
        /// Holds the logging options, for example "fl:Warning|sp:C:\logs".
        /// </summary>
        public const string Debug = "Debug";
    }
}
