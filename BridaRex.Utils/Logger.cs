using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using NdkCoreApiLib;
using BridaRex.Utils;
using BridaRex.HomeCommon.Model;
namespace BridaRex.Utils
{
    public class Logger
    {

        public class Areas
        {
            public const string NDK_OBJECT_AREA = "NDK_OBJECT_AREA";
            public const string LANG_MODEL_AREA = "LANG_MODEL_AREA";
            public const string CONVERTERS_AREA = "CONVERTERS_AREA";
            public const string CONTROLS_AREA = "CONTROLS_AREA";
            public const string HOME_MODEL_AREA = "HOME_MODEL_AREA";
            public const string GENERIC_AREA = "GENERIC_AREA";
            public const string FOLDER_DIALOG_AREA = "FOLDER_DIALOG_MODEL_AREA";
            public const string TUNEUP_CONFIG_AREA = "TUNEUP_CONFIG_AREA";
            public const string USB_VACCINE_AREA = "USB_VACCINE_AREA";
            public const string PROCESS_MONITOR_AREA = "PROCESS_MONITOR_AREA";
            public const string WHITEMARK_AREA = "WHITEMARK_AREA";
            public const string PRODUCTINFO_AREA = "PRODUCTINFO_AREA";
            public const string REPORTS_WIFI_AREA = "REPORTS_WIFI_AREA";
            public const string QUARANTINE_AREA = "QUARANTINE_AREA";
            public const string WIFI_AUDIT_AREA = "WIFI_AUDIT_AREA";
            public const string TUNEUP_CLEANUP_AREA = "TUNEUP_CLEANUP_AREA";
            public const string TUNEUP_PROGRAM_STARTUP = "TUNEUP_PROGRAM_STARTUP";
            public const string REPORTS_AREA = "REPORTS_AREA";
            public const string GENERAL_CONFIG_AREA = "GENERAL_CONFIG_AREA";
            public const string CONFIG_FIREWALL = "CONFIG_FIREWALL";
            public const string CONFIG_AV = "CONFIG_AV";
            public const string CONFIG_DATASHIELD_AREA = "CONFIG_DATASHIELD_AREA";
            public const string CONFIG_APPCONTROL = "CONFIG_APPCONTROL";
            public const string SCAN_AREA = "SCAN_AREA";
            public const string PARENTAL_CONTROL_AREA = "PARENTAL_CONTROL_AREA";
            public const string AV_AREA = "AV_AREA";
            public const string FIRST_LAUNCH_AREA = "FIRST_LAUNCH_AREA";
            public const string ANALYSIS_AREA = "ANALYSIS_AREA";
            public const string WIZARD_MY_ACC_AREA = "WIZARD_MY_ACC_AREA"; 
            public const string GLOBAL_MODEL_DATA = "GLOBAL_MODEL_DATA";
            public const string LICENSE_MODEL_AREA = "LICENSE_MODEL_AREA";
            public const string DASHBOARD_DATASHIELD = "DASHBOARD_DATASHIELD";
            public const string DASHBOARD_APPCONTROL = "DASHBOARD_APPCONTROL";
            public const string DASHBOARD_WIFI_AREA = "DASHBOARD_WIFI_AREA";
            public const string DASHBOARD_HOME = "DASHBOARD_HOME";
            public const string PANELS_GENERIC_AREA = "PANELS_GENERIC_AREA";
            public const string RESOURCE_LOADER_AREA = "RESOURCE_LOADER_AREA";
            public const string ALERTS_AREA = "ALERTS_AREA";
            public const string TROUBLESHOOTING_AREA = "TROUBLESHOOTING_AREA";
            public const string MARKUP_EXTENSIONS = "MARKUP_EXTENSIONS";
            public const string GOOGLE_TRACKER = "GOOGLE_TRACKER";
            public const string PROT_STATUS = "PROT_STATUS";
            public const string AUTHENTICATION= "AUTHENTICATION";
            // Section ( VPN )
            public const string VPN_CLIENT_AREA = "VPN_CLIENT_AREA";
            public const string CONFIG_VPN = "CONFIG_VPN";
            public const string DASHBOARD_VPN = "DASHBOARD_VPN";
            public const string GLOBAL_MODEL_VPN = "GLOBAL_MODEL_VPN";
            public const string RENEW_SPLASH = "RENEW_SPLASH";
            public const string CAMPAIGN_INFO = "CAMPAIGN_INFO";
            public const string INAPP_AREA = "INAPP_AREA";
            public const string PATCH_MGMT_AREA = "PATCH_MGMT_AREA";
            public const string VPN_UTILS = "VPN_UTILS";
            public const string TIME_UTILS = "TIME_UTILS";
            // End section ( VPN )
        }

        public enum LogLevel { Critical, Error, Warning, Information, Verbose };

        #region Constructor,destructor and Variables

        // Singleton object
        private static Logger _log = null;
        private static readonly object _logLock = new object();

        // Singleton Access.
        public static Logger GetLogger()
        {
            // Locked, so that only the first caller builds the Logger.
            lock (_logLock)
            {
                if (_log == null)
                    return _log = new Logger();
                else
                    return _log;
            }
        }

        // Private variables 
        System.IO.StreamWriter writer = null;   // Stream object to be allocated in case logging to a file is requested
        /// <summary>
        /// This starts as the construction time and is the reference for the time-based flush in
        /// Trace.
        /// </summary>
        private long tickcount = Environment.TickCount; // used to decide when is neccessary to flush the file.
        private bool enabled = false;    // flag to check if something as to be written to TraceStream and to Logger.  
        private LogLevel traceLevel = LogLevel.Verbose;

        // Constructor
        private Logger()
        {
            // Check status
            enabled = IsEnabled();

            // Only proceed if debugging is enabled.
            if (enabled)
                ProcessDebugInfo();
        }

        // Destructor
        ~Logger()
        {
            // The file is closed here, or at process exit by the handler that ProcessOption adds.
            if (writer != null)
            {
                try
                {
                    // Close the underlying file/stream
                    writer.Close();
                    writer.Dispose();
                }
                catch { }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This is fixed at construction, so changing the registry value needs a restart to take
        /// effect.
        /// </summary>
        public bool LogsEnabled
        {
            get { return enabled; }
        }

        // Trace a message
        public void TraceMessage(string area, LogLevel level, string message, params object[] args)
        {
            Trace(area, message, level, args);
        }

        public void TraceStringMap(string area, LogLevel level, INDKStringMap mapData)
        {
            if (enabled && mapData != null)
            {
                // Levels are ordered from Critical (0) to Verbose (4). A message passes when its
                // level is at or below traceLevel, so "fl:Warning" keeps Critical, Error and
                // Warning.
                if (!(traceLevel < level))
                {
                    try
                    {
                        // Frame 1 here is the caller of TraceStringMap. File and line only resolve
                        // when debug symbols are present, otherwise they come back null and 0.
                        StackTrace st = new StackTrace(new StackFrame(1, true));
                        StackFrame sf = st.GetFrame(0);
                        string fileName = System.IO.Path.GetFileName(sf.GetFileName());


                        int count = mapData.Count;
                        for (int i = 0; i < count; i++)
                        {
                            string message;

                            string value = null;
                            // Each COM read is wrapped so that a failed GetElementAt or GetKeyAt
                            // leaves value or key null. The pair is still printed instead of the
                            // whole dump stopping.
                            COMUtils.CallMethod(() =>
                            {
                                value = mapData.GetElementAt(i).ToString();
                            }, false);

                            string key = null;

                            COMUtils.CallMethod(() =>
                            {
                                key = mapData.GetKeyAt(i).ToString();
                            }, false);

                            message = String.Format("key: {0} value: {1}", key, value);
                            uint threadId = BridaRex.Utils.NativeUtils.NativeMethods.GetCurrentThreadId();
                            string sFormat = String.Format("[PID: {0}; TID: {1}] '{2}' ------DEBUG INFO------ Area: '{3}', TraceLevel:'{4}' File: '{5}', Function: '{6}', Line: '{7}' \n",
                                                 Process.GetCurrentProcess().Id, threadId, message, area, level.ToString(), fileName, sf.GetMethod().Name, sf.GetFileLineNumber());

                            // Map lines go only to the debug trace, never to the log file, and
                            // their line breaks are kept.
                            System.Diagnostics.Trace.Write(sFormat);
                        }
                    }
                    catch (System.Exception) { }
                }
            }
        }

        // Check wether logging is enabled.
        public static bool IsEnabled()
        {
            bool ret = false;

            RegistryKey key;

            // Only the 64-bit or the 32-bit install path is opened, chosen by the OS bitness and
            // not by the process.
            if (Environment.Is64BitOperatingSystem)   // Win 64 and 32 share Process architecture. there are two possible locations for the key if we are on a win 64 operating system.
                key = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, false);
            else
                key = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, false);

            if (key != null)
            {
                // Only the value's existence matters here, and an empty value still turns logging
                // on. ProcessDebugInfo then ignores it unless it is a string.
                ret = (key.GetValue(RegistryKeys.Debug) != null);
                key.Close();
            }

            return ret;
        }
        #endregion

        #region Impementation


        private void ProcessDebugInfo()
        {
            // Determine debug options are on the system. 
            // Guess instalation path used
            RegistryKey key;
            if (Environment.Is64BitOperatingSystem)   // Win 64 and 32 share Process architecture. there are two possible locations for the key if we are on a win 64 operating system.
                key = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, false);
            else
                key = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, false);

            // is key present?
            if (key != null)
            {
                // key present, check options.
                string value = key.GetValue(RegistryKeys.Debug) as string;
                key.Close();

                // Options are split on '|' and handled left to right, so a later "fl:" overrides
                // an earlier one. Prefixes are not case sensitive, and unknown options are
                // ignored.
                if (value != null)
                {
                    // parse options, there can be many separated by '|'.
                    // supported options: 
                    //         'fl' details to what level will the calls get recorded.
                    //   default value:  Verbose 
                    //   supported values: - Critical
                    //                     - Error
                    //                     - Warning
                    //                     - Information
                    //                     - Verbose
                    //
                    //         'sp' when present, opens a physical file in the given folder to store a copy of the trace.

                    string[] options = value.Split("|".ToCharArray());
                    foreach (string option in options)
                    {
                        ProcessOption(option);
                    }
                }
            }
        }


        private void ProcessOption(string option)
        {

            if (option.ToLower().StartsWith("fl:"))
            {
                // mandatory options trace parse detail required.
                try
                {
                    // If the text after "fl:" doesn't parse, traceLevel keeps its value.
                    LogLevel level;
                    if (Enum.TryParse(option.Substring(3), true, out level))
                        traceLevel = level;
                }
                catch { }
            }
            else
           if (option.ToLower().StartsWith("sp:")) // Saves to a physical File
            {
                // mandatory option log to file, a writer will take care of the rest.
                try
                {
                    // The name is folder, process name, 12-hour time with AM/PM and a GUID. For
                    // example "C:\logs" becomes C:\logs\Console_03-05-2024 02_07_PM_<guid>.log.
                    // The GUID keeps concurrent processes from clashing, and any failure leaves
                    // writer null, so logging stays trace-only.
                    string logPath = option.Substring(3) + "\\" + Process.GetCurrentProcess().ProcessName + "_" + DateTime.Now.ToString("MM-dd-yyyy hh_mm_tt") + "_" + Guid.NewGuid().ToString() + ".log";
                    // A second "sp:" option replaces writer without closing the first stream.
                    writer = System.IO.File.CreateText(logPath);
                    writer.AutoFlush = false;
                    // The finalizer may not run at process exit, so the file is closed then.
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => { lock (writer) writer.Close(); };
                }
                catch { }
            }
        }

        private void Trace(string area, string trace, LogLevel level, params object[] _params)
        {

            // Only trace if enabled
            if (enabled && !(traceLevel < level))
            {
                try
                {
                    // Frame 2 skips this method and the public wrapper, so file, method and line
                    // name the caller of TraceMessage. Calling Trace by another route would report
                    // the wrong frame.
                    StackTrace st = new StackTrace(new StackFrame(2, true));
                    StackFrame sf = st.GetFrame(0);
                    string fileName = System.IO.Path.GetFileName(sf.GetFileName());
                    
                    string message;
                    // Without arguments the text is used as is, so braces in a plain message don't
                    // throw. With arguments, a bad format makes String.Format throw, the catch
                    // swallows it and the entry is lost.
                    if (_params.Length != 0)
                        message = String.Format(trace, _params);
                    else
                        message = trace;

                    uint threadId = BridaRex.Utils.NativeUtils.NativeMethods.GetCurrentThreadId();
                    string sFormat = String.Format("[PID: {0}; TID: {1}] '{2}' ------DEBUG INFO------ Area: '{3}', TraceLevel:'{4}' File: '{5}', Function: '{6}', Line: '{7}' \n",
                                         Process.GetCurrentProcess().Id, threadId, message, area, level.ToString(), fileName, sf.GetMethod().Name, sf.GetFileLineNumber());

                    // The format string ends in "\n" and the message may contain line breaks.
                    // Stripping both CR and LF keeps each entry on one line, and WriteLine adds
                    // the single line ending for the trace and the file.
                    sFormat = sFormat.Replace("\n", "");
                    sFormat = sFormat.Replace("\r", "");
                    // Emit trace event
                    System.Diagnostics.Trace.WriteLine(sFormat);

                    // write the message to a file if a File has been created and is open for writing.
                    if (writer != null)
                    {
                        // Locked, since several threads may log at once.
                        lock (writer)
                        {
                            writer.WriteLine(sFormat);
                            // Environment.TickCount wraps to a negative value after about 24.9 days of
                            // uptime. Resetting tickcount when it is ahead of the clock keeps the
                            // difference below from staying negative and never flushing.
                            if (tickcount > Environment.TickCount) tickcount = Environment.TickCount;
                            // The file is flushed only after more than 10000 ms have passed since
                            // tickcount, and tickcount is never moved forward, so once that gap is
                            // reached every later line flushes. Lines written before then stay
                            // buffered because AutoFlush is off.
                            if (Environment.TickCount - tickcount > 10000)
                                writer.Flush();
                        }
                    }
                }
                catch (System.Exception) { }

            }
        }
        #endregion


    }
}
