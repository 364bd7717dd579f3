/*
 * Checks that QueueTask.Run calls its delegate with the listener queue and parameters it was built
 * with, and that Run completes without throwing when the delegate is null. Also checks that
 * LogFolder.ChangePermissions leaves a logs folder in some subfolder of the common application
 * data folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using NdkCoreApiLib;
using PSUANetUtils.COM.Classes;
using Xunit;

namespace BridaRex.Tests
{
    public class PSUANetUtilsTests
    {
        [Fact]
        public async Task QueueTaskRunsItsDelegateWithListenersAndParameters()
        {
            ConcurrentQueue<INDKListener> listeners = new ConcurrentQueue<INDKListener>();
            object parameters = new object();
            object[] seen = null;
            QueueTask task = new QueueTask((queue, p) =>
            {
                seen = new object[] { queue, p };
                return Task.CompletedTask;
            }, listeners, parameters);

            await task.Run();
            Assert.Equal(new object[] { listeners, parameters }, seen);

            await new QueueTask(null, listeners, parameters).Run();
        }

        [Fact]
        public void ChangePermissionsMakesTheLogFolder()
        {
            LogFolder.ChangePermissions();
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Only requires that some direct subfolder holds logs, not which one.
            Assert.Contains(Directory.GetDirectories(common), folder => Directory.Exists(Path.Combine(folder, "logs")));
        }
    }
}
