namespace BridaRex.Utils
{
    /// <summary>
    /// Identifiers of the values kept in CfgStore.
    /// </summary>
    public class ConsoleConfigIds
    {
        public enum CONFIG_IDS { IS_VIRTUALMACHINE, IS_LAPTOP, HAS_MULTIPLECARDGRAPHICS };
    }
}
