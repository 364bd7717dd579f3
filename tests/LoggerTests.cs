/*
 * Checks the Logger against a temporary log folder named in the registry. With Warning and Debug
 * configured, the tests expect a Warning message to reach trace listeners with a debug-info suffix
 * naming area, level, file and calling function, a Verbose message to be dropped, and a string map
 * to be traced as key/value lines. Messages are expected in the log file, but maps are not. A
 * second test expects HasNvidiaOptimus to answer false and trace 'NvApi not exist'. Each check
 * runs in a fresh AppDomain and hands its results back through domain data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BridaRex.HomeCommon.Model;
using BridaRex.Utils;
using Microsoft.Win32;
using NdkCoreApiLib;
using Xunit;

namespace BridaRex.Tests
{
    /// <summary>
    /// Turns logging on in the registry for each test, which then traces in a fresh AppDomain
    /// because the Logger reads the registry once per process.
    /// </summary>
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// The install key depends on OS bitness: on a 64-bit OS the value goes under WOW6432Node.
        /// </summary>
        private static string installPath = Environment.Is64BitOperatingSystem ? RegistryKeys.InstalationPath64 : RegistryKeys.InstalationPath32;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public LoggerTests()
        {
            Directory.CreateDirectory(folder);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(installPath))
            {
                // Uses the format RegistryKeys.Debug describes, with two fl: levels and sp: naming
                // the folder. It has to be written before the fresh domain creates its Logger.
                key.SetValue(RegistryKeys.Debug, "fl:Warning|fl:Debug|sp:" + folder);
            }
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(installPath))
            {
                // Passing false tolerates a value that is already gone. The folder is then deleted
                // recursively, together with any log file written into it.
                key.DeleteValue(RegistryKeys.Debug, false);
            }
            Directory.Delete(folder, true);
        }

        private static StringWriter Listen()
        {
            StringWriter output = new StringWriter();
            // Trace.Listeners is static and therefore per AppDomain, so this listener stays inside
            // the fresh domain that calls it.
            Trace.Listeners.Add(new TextWriterTraceListener(output));
            return output;
        }

        static void TraceMessagesAndMap()
        {
            StringWriter output = Listen();
            Logger logger = Logger.GetLogger();
            logger.TraceMessage(Logger.Areas.GENERIC_AREA, Logger.LogLevel.Warning, "Disk {0} low", "C");
            // Verbose is expected to be dropped under this configuration, as the DoesNotContain
            // check asserts.
            logger.TraceMessage(Logger.Areas.GENERIC_AREA, Logger.LogLevel.Verbose, "Dropped");
            INDKStringMap map = (INDKStringMap)NDKProxy.getInstance().getObject("Ndk.StringMap");
            map.SetElement("color", "red");
            logger.TraceStringMap(Logger.Areas.GENERIC_AREA, Logger.LogLevel.Error, map);
            // The log file is flushed only once more than 10 seconds have passed since the Logger
            // was made.
            Thread.Sleep(10500);
            // This Critical message, written after the wait, is what the test looks for in the
            // file as evidence of the flush.
            logger.TraceMessage(Logger.Areas.GENERIC_AREA, Logger.LogLevel.Critical, "Flushed");
            // The captured text is a string, so it can pass back to the creating domain through
            // SetData.
            AppDomain.CurrentDomain.SetData("trace", output.ToString());
        }

        [Fact]
        public void TraceWritesTheFormattedLineToListenersAndTheLogFile()
        {
            AppDomain domain = Fresh.Run(TraceMessagesAndMap);
            string trace = (string)domain.GetData("trace");
            // The data is read before unloading, because it can't be read after the domain is
            // gone.
            AppDomain.Unload(domain);

            Assert.Contains("'Disk C low' ------DEBUG INFO------ Area: 'GENERIC_AREA', TraceLevel:'Warning' File: ", trace);
            // Requires the recorded function to be the caller, TraceMessagesAndMap, and requires
            // the map line to come after the message line.
            Assert.Matches(@"'Disk C low'.* Function: 'TraceMessagesAndMap'.*\n.*'key: color value: red'.* Function: 'TraceMessagesAndMap'", trace);
            Assert.DoesNotContain("Dropped", trace);
            Assert.Contains("'key: color value: red' ------DEBUG INFO------ Area: 'GENERIC_AREA', TraceLevel:'Error'", trace);
            // Assert.Single fails unless the folder holds exactly one .log file.
            string log = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*.log")));
            Assert.Contains("'Disk C low'", log);
            Assert.Contains("'Flushed'", log);
            Assert.DoesNotContain("key: color", log);
        }

        static void CheckNvidiaOptimus()
        {
            StringWriter output = Listen();
            // The bool is boxed and crosses the domain boundary as data.
            AppDomain.CurrentDomain.SetData("optimus", OSUtils.HasNvidiaOptimus());
            AppDomain.CurrentDomain.SetData("trace", output.ToString());
        }

        [Fact]
        public void HasNvidiaOptimusIsFalseWithoutTheNvidiaLibrary()
        {
            AppDomain domain = Fresh.Run(CheckNvidiaOptimus);
            Assert.False((bool)domain.GetData("optimus"));
            Assert.Contains("'NvApi not exist'", (string)domain.GetData("trace"));
            AppDomain.Unload(domain);
        }
    }
}
