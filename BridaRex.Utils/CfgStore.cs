using System.Collections.Concurrent;

namespace BridaRex.Utils
{
    /// <summary>
    /// Process-wide store of the console's configuration values, keyed by their identifiers.
    /// </summary>
    public class CfgStore
    {
        private static ConcurrentDictionary<ConsoleConfigIds.CONFIG_IDS, object> values = new ConcurrentDictionary<ConsoleConfigIds.CONFIG_IDS, object>();

        /// <summary>
        /// Returns null for a value that was never set.
        /// </summary>
        public static object getValue(ConsoleConfigIds.CONFIG_IDS id)
        {
            object value;
            values.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Stores the value; null clears it.
        /// </summary>
        public static void setValue(ConsoleConfigIds.CONFIG_IDS id, object value)
        {
            if (value == null)
                values.TryRemove(id, out value);
            else
                values[id] = value;
        }
    }
}
