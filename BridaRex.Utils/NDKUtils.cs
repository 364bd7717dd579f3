/*
 * Copies NDK collections and obtains an NDK application context from a COM object. cloneCollection
 * builds an empty list or map of the source's kind through the shared NDKProxy. It then copies
 * every element into it, recursing into nested collections. GetApplicationContext queries a
 * managed object's COM identity for the context interface, and NDKProxy.getInstanceFromManaged
 * adopts the result.
 */
using NdkApiLib;
using NdkCoreApiLib;
using System;
using System.Runtime.InteropServices;

namespace BridaRex.Utils
{
    public class NDKUtils
    {
        /// <summary>
        /// Returns null when the source is not a list, string map or variant map, when any value is
        /// null, or when anything throws. A null value inside a nested collection also makes the
        /// whole copy null. Example: a list [1, map{"a":2}] yields a new list holding 1 and a fresh
        /// copy of the map.
        /// </summary>
        public static INDKCollection cloneCollection (INDKCollection _col)
        {
            INDKCollection clon = null;
            try
            {
                NDKProxy ndkProxy = NDKProxy.getInstance();

                if (_col is INDKList)
                {
                    clon = ndkProxy.getObject("Ndk.List") as INDKCollection;
                }
                else if (_col is INDKStringMap)
                {
                    clon = ndkProxy.getObject("Ndk.StringMap") as INDKCollection;
                }
                else if (_col is INDKVariantMap)
                {
                    clon = ndkProxy.getObject("Ndk.VariantMap") as INDKCollection;
                }

                // iterate
                System.Collections.IEnumerator iter = _col.GetEnumerator();
                if (iter != null)
                {
                    iter.Reset();
                    while (iter.MoveNext())
                    {
                        // Map elements arrive as pairs that carry a key and a value. List elements
                        // are the values themselves and leave key null, which routes them to the
                        // list branch below.
                        INDKPair pair = iter.Current as INDKPair;
                        object key = null;
                        object value = null;
                        if (pair != null)
                        {
                            COMUtils.CallMethod(() => 
                            {
                                key = pair.First;
                            });

                            COMUtils.CallMethod(() => 
                            {
                                value = pair.Second;
                            });

                            value = pair.Second;
                        }
                        else
                        {
                            value = iter.Current;
                        }

                        if (value is INDKCollection)
                            value = cloneCollection(value as INDKCollection);

                        if (value == null)
                            return null;

                       
                        // An element whose shape does not match the clone is skipped without
                        // error. Examples are a keyed pair when the clone is a list, or a plain
                        // value when the clone is a map.
                        if (key != null)
                        {
                            if (clon is INDKStringMap)
                            {
                                INDKStringMap strMap = clon as INDKStringMap;
                                COMUtils.CallMethod(() => {
                                    strMap.SetElement(key as string, value);
                                });           
                            }
                            else if (clon is INDKVariantMap)
                            {
                                INDKVariantMap varMap = clon as INDKVariantMap;
                                COMUtils.CallMethod(() => {
                                    varMap.SetElement(key, value);
                                });
                            }
                        }
                        else
                        {
                            if (clon is INDKList)
                            {
                                INDKList list = clon as INDKList;
                                COMUtils.CallMethod(() => {
                                    list.Add(value);
                                });
                            }
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // On an exception no partly filled clone is returned.
                BridaRex.Utils.Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Error cloning results: " + ex.Message.ToString());
                clon = null;
            }

            return clon;
        }

        /// <summary>
        /// Returns null, after logging, when the object does not support the context interface or
        /// when anything throws, such as for a null argument. GetIUnknownForObject and
        /// QueryInterface each add a reference to the pointer they return, so each pointer is
        /// released once the runtime wrapper has been obtained.
        /// </summary>
        public static INDKApplicationContext GetApplicationContext (object managed)
        {
            INDKApplicationContext appCtx = null;
            try
            {
                IntPtr IUnknown = Marshal.GetIUnknownForObject(managed);
                if (IUnknown != IntPtr.Zero)
                {
                    // The interface identifier comes from the GUID attribute on the interop type.
                    Guid iid = typeof(INDKApplicationContext).GUID;
                    IntPtr ptr = IntPtr.Zero;
                    int hr = Marshal.QueryInterface(IUnknown, ref iid, out ptr);

                    if (ptr != IntPtr.Zero)
                    {
                        appCtx = Marshal.GetObjectForIUnknown(ptr) as INDKApplicationContext;
                        Marshal.Release(ptr);
                    }
                    else
                    {
                        BridaRex.Utils.Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Error getting application context: " + hr);
                    }

                    Marshal.Release(IUnknown);
                }
            }
            catch (Exception ex)
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Error getting application context: " + ex.Message.ToString());
            }
            return appCtx;
        }
    }
}
