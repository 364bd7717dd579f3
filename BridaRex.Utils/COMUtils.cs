using System;

namespace BridaRex.Utils
{
    /// <summary>
    /// Runs calls into the native components and turns their exceptions into HRESULT codes.
    /// </summary>
    public class COMUtils
    {
        /// <summary>
        /// Returns 0 (S_OK) when the call succeeds, else the HRESULT of the exception it threw,
        /// which is traced unless log is false.
        /// </summary>
        public static int CallMethod(Action method, bool log = true)
        {
            try
            {
                method();
                return 0;
            }
            catch (Exception ex)
            {
                if (log)
                    Logger.GetLogger().TraceMessage(Logger.Areas.GENERIC_AREA, Logger.LogLevel.Error, "Error calling method. HRESULT {0}: {1}", ex.HResult, ex.Message);
                return ex.HResult;
            }
        }

        public static bool FAILED(int hr)
        {
            return hr < 0;
        }
    }
}
