/*
 * Keeps one shared NDK application context and creates objects from it by name. getInstance makes
 * its own context, loads a catalog once and starts the UA.ServiceManager services.
 * getInstanceFromManaged instead adopts a context taken from an existing COM object. Both work on
 * the same static instance and its flags, and getObject needs one of them to have set a context
 * first.
 */
using System;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using PSUAApiLib;
using NdkCoreApiLib;
using NdkApiLib;

namespace BridaRex.Utils
{
    public class NDKProxy
    {
        #region Singleton
        static private NDKProxy NDKProxySingleton = new NDKProxy();
        static private readonly object NDKProxyLock = new object();

        public NDKProxy() { }

        /// <summary>
        /// Services are stopped only if this proxy loaded the catalog itself, so a context adopted
        /// through getInstanceFromManaged is left running. A failed stop is only logged.
        /// </summary>
        ~NDKProxy()
        {
            if (mInitializedCatalog)
            {
                IUAServiceManager servManager = getObject("UA.ServiceManager") as IUAServiceManager;
                if (servManager != null)
                {
                    int hr = COMUtils.CallMethod(() =>
                    {
                        servManager.Stop();
                    });

                    if (COMUtils.FAILED(hr))
                        Logger.GetLogger().TraceMessage("NDK_OBJECT_AREA", Logger.LogLevel.Critical, @"Error stopping services.");
                }
            }
        }
        public bool Initialized
        {
            get { return mInitialized; }
        }
        #endregion Singleton

        #region Instance
        /// <summary>
        /// Once the catalog has loaded, any later catalog argument is ignored, because
        /// mInitializedCatalog skips that step. A retry then repeats only the service start.
        /// </summary>
        static public NDKProxy getInstance (string catalog = "BridaRex.dat")
        {
            // If initialization failed, every call retries it, since Initialized stays false. The
            // lock lets one caller at a time initialize.
            lock (NDKProxyLock)
            {
                if (!NDKProxySingleton.Initialized)
                    NDKProxySingleton.Initialize(catalog);
            }

            return NDKProxySingleton;
        }

        /// <summary>
        /// Takes no lock. If the caller is not on the dispatcher thread, the context is fetched
        /// synchronously on that thread, and Initialized is checked again there, since another call
        /// may have set it meanwhile.
        /// </summary>
        static public NDKProxy getInstanceFromManaged(Object managed, Dispatcher dispatcher)
        {
            if (!NDKProxySingleton.Initialized)
            {
                if (dispatcher == null)
                {
                    NDKProxySingleton.SetAppCtx(NDKUtils.GetApplicationContext(managed));
                }
                else
                {
                    if (dispatcher.CheckAccess())
                        NDKProxySingleton.SetAppCtx(NDKUtils.GetApplicationContext(managed));
                    else
                        dispatcher.Invoke(new Action<object>((mng) =>
                        {
                            if (!NDKProxySingleton.Initialized)
                                NDKProxySingleton.SetAppCtx(NDKUtils.GetApplicationContext(mng));

                        }), managed);
                }
            }

            return NDKProxySingleton;
        }

        /// <summary>
        /// Marks the proxy ready as soon as a context is present, without loading a catalog or
        /// starting services. A null context leaves it unready, so a later getInstance creates its
        /// own context.
        /// </summary>
        private void SetAppCtx (INDKApplicationContext appCtx)
        {
            app = appCtx;
            mInitialized = appCtx != null;
        }

        #region Private
        /// <summary>
        /// Each step is guarded, so a retry resumes where the last attempt stopped. For example, if
        /// the catalog loads but the service manager comes back null, the next call skips
        /// app.Initialize and asks for the manager again. Every exception, including the
        /// COMException for a failed start, is logged below and yields false.
        /// </summary>
        private bool Initialize(string catalog = "BridaRex.dat" )
        {
            if (!mInitialized)
            {
                try
                {
                    if (app == null)
                    {
                        app = new NDKApplicationContextClass();
                    }

                    if (app != null && !mInitializedCatalog)
                    {
                        app.Initialize(catalog);
                        mInitializedCatalog = true;
                    }

                    if (mInitializedCatalog)
                    {
                        IUAServiceManager servManager = getObject("UA.ServiceManager") as IUAServiceManager;
                        if (servManager != null)
                        {
                            int hr = COMUtils.CallMethod(() => 
                            {
                                servManager.Start();
                            });

                            if (COMUtils.FAILED(hr))
                            {
                                Logger.GetLogger().TraceMessage("NDK_OBJECT_AREA", Logger.LogLevel.Critical, @"Error starting services.");
                                throw new COMException("Error starting services", hr);                              
                            }

                            mInitialized = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger logger = Logger.GetLogger();
                    string AssemblyName = (System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
                    logger.TraceMessage("NDK_OBJECT_AREA", Logger.LogLevel.Critical, @"{0} couldn't load NDK successfully due to the following reason: {1}", AssemblyName, ex.Message.ToString());
                }
            }
            return mInitialized;
        }
        #endregion Private
        #endregion Instance

        #region Getter
        /// <summary>
        /// Returns null when the object cannot be created or no context has been set yet, because
        /// Get on a null app throws inside the try. Callers must check for null.
        /// </summary>
        public object getObject (string objName)
        {
            try
            {
                return app.Get(objName);
            }
            catch (Exception)
            {
                Logger logger = Logger.GetLogger();
                logger.TraceMessage("NDK_OBJECT_AREA", Logger.LogLevel.Error, @"Error creating: {0}",objName);
                return null;
            }

        }
        #endregion Getter

        #region Data members
        private INDKApplicationContext app = null;
        private bool mInitialized = false;
        /// <summary>
        /// Set only after this proxy loaded a catalog. It also tells the finalizer to stop the
        /// services.
        /// </summary>
        private bool mInitializedCatalog = false;

        #endregion Data members

    }
}
