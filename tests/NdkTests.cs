/*
 * Checks NDKProxy and NDKUtils against the stub kit. Handing the proxy a plain object, or a
 * catalog that cannot be read, is expected to leave it uninitialized. A later getInstance with a
 * readable catalog is expected to initialize it, start the services, create objects by catalog
 * name and give null for unlisted names. Further tests check GetApplicationContext's interface
 * query. They also check that cloneCollection copies nested lists and maps in key order and
 * returns null once a nested list holds null.
 */
using System;
using System.Collections;
using System.Linq;
using BridaRex.Utils;
using NdkApiLib;
using NdkCoreApiLib;
using PSUAApiLib;
using Xunit;

namespace BridaRex.Tests
{
    public class NdkTests
    {
        static void InitializeTwice()
        {
            AppDomain current = AppDomain.CurrentDomain;
            // new object() does not implement INDKApplicationContext, so the proxy is expected to
            // stay uninitialized.
            current.SetData("unmanaged", NDKProxy.getInstanceFromManaged(new object(), null).Initialized);
            // The stub context throws when the catalog file is missing from the application
            // folder, and the proxy is expected to report not initialized instead of letting the
            // exception escape.
            current.SetData("missing", NDKProxy.getInstance("missing.dat").Initialized);
            // BridaRex.dat must sit in the test base directory and list Ndk.List but not
            // Ndk.Unknown.
            NDKProxy proxy = NDKProxy.getInstance("BridaRex.dat");
            current.SetData("initialized", proxy.Initialized);
            // Running is static state in this fresh domain, so true means initialization called
            // Start here.
            current.SetData("running", UAServiceManager.Running);
            current.SetData("list", proxy.getObject("Ndk.List") is INDKList);
            // The stub throws COMException for an unlisted name, and getObject is expected to turn
            // that into null.
            current.SetData("unknown", proxy.getObject("Ndk.Unknown"));
        }

        [Fact]
        public void GetInstanceRetriesUntilTheCatalogLoadsAndStartsTheServices()
        {
            AppDomain domain = Fresh.Run(InitializeTwice);
            Assert.False((bool)domain.GetData("unmanaged"));
            Assert.False((bool)domain.GetData("missing"));
            Assert.True((bool)domain.GetData("initialized"));
            Assert.True((bool)domain.GetData("running"));
            Assert.True((bool)domain.GetData("list"));
            Assert.Null(domain.GetData("unknown"));
            // The domain stays loaded, as Mono aborts when unloading one that made a COM wrapper.
        }

        [Fact]
        public void GetApplicationContextQueriesTheContextInterface()
        {
            NDKApplicationContextClass context = new NDKApplicationContextClass();
            // The same instance comes back, because the context object itself implements the
            // interface.
            Assert.Same(context, NDKUtils.GetApplicationContext(context));
            // An object without the interface gives null, not an exception.
            Assert.Null(NDKUtils.GetApplicationContext(new object()));
        }

        [Fact]
        public void CloneCollectionCopiesNestedCollectionsAndFailsOnNull()
        {
            // Runs in the runner's own domain rather than a fresh one, so the process-wide proxy
            // may already exist there.
            NDKProxy proxy = NDKProxy.getInstance();
            INDKList list = (INDKList)proxy.getObject("Ndk.List");
            list.Add(1);
            list.Add("two");
            INDKVariantMap variants = (INDKVariantMap)proxy.getObject("Ndk.VariantMap");
            variants.SetElement(3, "three");
            INDKStringMap map = (INDKStringMap)proxy.getObject("Ndk.StringMap");
            map.SetElement("list", list);
            map.SetElement("variants", variants);
            map.SetElement("name", "value");

            INDKStringMap copy = (INDKStringMap)NDKUtils.cloneCollection(map);

            Assert.NotSame(map, copy);
            // The stub map keeps insertion order, and the copy is expected to keep the same key
            // order.
            Assert.Equal(new object[] { "list", "variants", "name" }, new[] { copy.GetKeyAt(0), copy.GetKeyAt(1), copy.GetKeyAt(2) });
            // The nested list is a new object, not a shared reference, but it keeps its elements
            // and their order.
            Assert.NotSame(list, copy.GetElementAt(0));
            Assert.Equal(new object[] { 1, "two" }, ((IEnumerable)copy.GetElementAt(0)).Cast<object>());
            // A variant map enumerates INDKPair entries, and Single also requires exactly one of
            // them.
            INDKPair pair = Assert.Single((IEnumerable)copy.GetElementAt(1)) as INDKPair;
            Assert.NotSame(variants, copy.GetElementAt(1));
            Assert.Equal(new object[] { 3, "three" }, new[] { pair.First, pair.Second });
            Assert.Equal("value", copy.GetElementAt(2));

            // A null inside a nested list makes the whole clone come back null.
            list.Add(null);
            Assert.Null(NDKUtils.cloneCollection(map));
        }
    }
}
