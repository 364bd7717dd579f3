/*
 * Checks OSUtils' hardware answers against a made-up sysfs tree, which the WMI stub reads, and
 * checks its registry reads. The virtual machine, laptop and graphics card answers are kept in
 * CfgStore. The tests show that a false virtual machine answer is not kept, while a true one is.
 * Laptop and card answers are kept whether true or false until the CfgStore value is cleared.
 * IsLaptop is checked through the antitheft object and, in a fresh domain, again on its own.
 * Registry tests write under HKEY_LOCAL_MACHINE and remove their values afterwards.
 */
using System;
using System.IO;
using BridaRex.Utils;
using Microsoft.Win32;
using NdkApiLib;
using Xunit;

namespace BridaRex.Tests
{
    /// <summary>
    /// Each test points SYSFS_ROOT at a made-up machine and clears the cached answer first.
    /// </summary>
    public class OSUtilsTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named root for each test instance.
        /// </summary>
        private string sys = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public OSUtilsTests()
        {
            // The stub reads this variable on every query, so later queries in the test see this
            // tree.
            Environment.SetEnvironmentVariable("SYSFS_ROOT", sys);
            Directory.CreateDirectory(sys);
        }

        public void Dispose()
        {
            // Setting the variable to null removes it, and the stub falls back to /sys.
            Environment.SetEnvironmentVariable("SYSFS_ROOT", null);
            Directory.Delete(sys, true);
        }

        private void Write(string path, string text)
        {
            path = Path.Combine(sys, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The trailing newline imitates real sysfs files, and the stub trims it on read.
            File.WriteAllText(path, text + "\n");
        }

        [Fact]
        public void IsRunningUnderVirtualMachineCachesOnlyAnswers()
        {
            // CfgStore is static, so an answer left over from an earlier call in this process is
            // cleared first.
            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_VIRTUALMACHINE, null);
            // In an empty tree the stub gives null vendor and model, and the answer is expected to
            // be false.
            Assert.False(OSUtils.IsRunningUnderVirtualMachine());

            Write("class/dmi/id/sys_vendor", "VMware, Inc.");
            Write("class/dmi/id/product_name", "VMware Virtual Platform");
            // The earlier false was not kept, so the new vendor and model are read and give true.
            Assert.True(OSUtils.IsRunningUnderVirtualMachine());

            Write("class/dmi/id/sys_vendor", "Dell Inc.");
            // The true answer is now kept in CfgStore, so changing the vendor has no effect.
            Assert.True(OSUtils.IsRunningUnderVirtualMachine());
        }

        static void AskWithoutTheAntitheft()
        {
            // The fresh domain has its own empty CfgStore, so IsLaptop there has to work out its
            // answer anew.
            NDKProxy.getInstanceFromManaged(new NDKApplicationContextClass(), null);
            AppDomain.CurrentDomain.SetData("laptop", OSUtils.IsLaptop());
        }

        [Fact]
        public void IsLaptopAsksTheAntitheftForABatteryOnce()
        {
            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP, null);
            // The stub counts only entries whose type file reads Battery, so the mains entry is
            // skipped and this tree has one battery.
            Write("class/power_supply/AC/type", "Mains");
            Write("class/power_supply/BAT0/type", "Battery");
            Assert.True(OSUtils.IsLaptop());
            // Without the antitheft object, a single battery is found through WMI.
            // The domain stays loaded, as Mono aborts when unloading one that made a COM wrapper.
            Assert.True((bool)Fresh.Run(AskWithoutTheAntitheft).GetData("laptop"));

            Directory.Delete(Path.Combine(sys, "class/power_supply/BAT0"), true);
            // With the battery removed, the answer is still true because the earlier answer was
            // kept.
            Assert.True(OSUtils.IsLaptop());

            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP, null);
            // After clearing, only the mains entry is left, so the answer is false.
            Assert.False(OSUtils.IsLaptop());
        }

        [Fact]
        public void HasMultipleGraphicCardsCountsCardsOnce()
        {
            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.HAS_MULTIPLECARDGRAPHICS, null);
            Write("class/drm/card0/dev", "226:0");
            // This connector entry does not match card plus digits, so the stub sees one card and
            // the answer is false.
            Write("class/drm/card0-HDMI-A-1/status", "connected");
            Assert.False(OSUtils.HasMultipleGraphicCards());

            Write("class/drm/card1/dev", "226:1");
            // Still false, because the one-card answer was kept.
            Assert.False(OSUtils.HasMultipleGraphicCards());

            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.HAS_MULTIPLECARDGRAPHICS, null);
            // After clearing, card0 and card1 both count.
            Assert.True(OSUtils.HasMultipleGraphicCards());
        }

        [Fact]
        public void GetBrowserVersionTakesTheMajorVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
            {
                // The expected 11 is the part before the first dot.
                key.SetValue("svcVersion", "11.0.9600");
                // Flushes the value so it is written before OSUtils opens the key itself.
                key.Flush();
                try
                {
                    Assert.Equal(11, OSUtils.GetBrowserVersion());
                }
                finally
                {
                    // Removed in finally so a failed assert doesn't leave the value behind.
                    key.DeleteValue("svcVersion", false);
                }
            }
        }

        [Fact]
        public void GetNetFrameworkVersionReadsReleaseElseVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                try
                {
                    key.SetValue("Version", "4.8.04084");
                    key.Flush();
                    // With only Version present, that string is expected back as is.
                    Assert.Equal("4.8.04084", OSUtils.GetNetFrameworkVersion());

                    // Release is written as a DWORD and is expected to take priority over Version,
                    // coming back as its decimal text.
                    key.SetValue("Release", 528040, RegistryValueKind.DWord);
                    key.Flush();
                    Assert.Equal("528040", OSUtils.GetNetFrameworkVersion());
                    Assert.Equal(OSUtils.NetVersion.NET_VERSION_4_7, OSUtils.GetNetFrameworkVersionType());
                }
                finally
                {
                    key.DeleteValue("Version", false);
                    key.DeleteValue("Release", false);
                }
            }
        }
    }
}
