using System;
using System.Linq;
using BridaRex.Utils;
using NdkCoreApiLib;

namespace BridaRex.Example
{
    /// <summary>
    /// Does the host program's part: gets the native context, copies and traces a collection, and
    /// prints what OSUtils answers about this machine.
    /// </summary>
    class Program
    {
        static void Main()
        {
            CopyAndTraceMap(NDKProxy.getInstance());

            Console.WriteLine("IsWin10_OrHigher: {0}", OSUtils.IsWin10_OrHigher());
            Console.WriteLine("IsRunningUnderVirtualMachine: {0}", OSUtils.IsRunningUnderVirtualMachine());
            Console.WriteLine("IsLaptop: {0}", OSUtils.IsLaptop());
            Console.WriteLine("HasMultipleGraphicCards: {0}", OSUtils.HasMultipleGraphicCards());
            Console.WriteLine("HasNvidiaOptimus: {0}", OSUtils.HasNvidiaOptimus());
            Console.WriteLine("GetTaskbarHeight: {0}", OSUtils.GetTaskbarHeight());
            Console.WriteLine("GetBrowserVersion: {0}", OSUtils.GetBrowserVersion());
            Console.WriteLine("GetNetFrameworkVersion: {0}", OSUtils.GetNetFrameworkVersion());
        }

        /// <summary>
        /// Copies a string map holding a list, prints the copy and traces the map.
        /// </summary>
        static void CopyAndTraceMap(NDKProxy proxy)
        {
            INDKList list = (INDKList)proxy.getObject("Ndk.List");
            list.Add("first");
            list.Add("second");
            INDKStringMap map = (INDKStringMap)proxy.getObject("Ndk.StringMap");
            map.SetElement("name", "example");
            map.SetElement("items", list);

            INDKStringMap copy = (INDKStringMap)NDKUtils.cloneCollection(map);
            for (int i = 0; i < copy.Count; i++)
            {
                object value = copy.GetElementAt(i);
                INDKList items = value as INDKList;
                Console.WriteLine("{0} = {1}", copy.GetKeyAt(i), items == null ? value : string.Join(", ", items.Cast<object>()));
            }
            Logger.GetLogger().TraceStringMap(Logger.Areas.GENERIC_AREA, Logger.LogLevel.Information, map);
        }
    }
}
