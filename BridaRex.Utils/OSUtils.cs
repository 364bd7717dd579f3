/*
 * Answers questions about the host: Windows version, virtual machine, laptop, several graphics
 * adapters, NVIDIA API presence, taskbar size, and Internet Explorer and .NET Framework versions.
 * Version checks read Environment.OSVersion on each call. The virtual machine, laptop and graphics
 * checks first look for a bool cached in CfgStore; otherwise they query WMI and store the answer.
 * The .NET lookup maps the v4 Full Release value to a NetVersion. When that value is missing or
 * unreadable, it scans the older framework keys instead.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Linq;
using System.Runtime.InteropServices;

namespace BridaRex.Utils
{
    public class OSUtils
    {
        public static bool IsWinXP()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   os.Version.Major == 5;
        }

        public static bool IsWinVistaOrHigher()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   os.Version.Major >= 6;
        }

        public static bool IsWin7()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   os.Version.Major == 6 &&
                   os.Version.Minor == 1;
        }

        /// <summary>
        /// Example: 6.2 passes the second test since minor 2 &gt;= 1, and 10.0 passes through Major
        /// &gt; 6. 6.0 fails both.
        /// </summary>
        public static bool IsWin7OrHigher()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   (os.Version.Major > 6 ||
                   os.Version.Major == 6 && os.Version.Minor >= 1);
        }

        /// <summary>
        /// 6.1 fails since minor 1 &lt; 2, while 6.3 and 10.0 pass.
        /// </summary>
        public static bool IsWin8OrHigher()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   (os.Version.Major > 6 ||
                    os.Version.Major == 6 && os.Version.Minor >= 2);
        }

        public static bool IsWin8_0()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   os.Version.Major == 6 &&
                   os.Version.Minor == 2;
        }

        /// <summary>
        /// Major 10 alone is not enough; the build must be at least 14901. So 10.0.14393 returns
        /// false and 10.0.15063 returns true. Any major above 10 passes whatever the build.
        /// </summary>
        public static bool IsWin10_RS2_OrHigher() //Redstone2
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   (os.Version.Major > 10 ||
                    os.Version.Major == 10 && os.Version.Build >= 14901);
        }

        public static bool IsWin10_OrHigher()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT &&
                   os.Version.Major >= 10;
        }

        /// <summary>
        /// The CfgStore value is read with as Nullable&lt;bool&gt;, so anything that is not a bool
        /// counts as not cached and triggers the WMI query. If the query or reading a property
        /// throws, the error is logged, false is returned and nothing is cached. The next call then
        /// queries again.
        /// </summary>
        public static bool IsRunningUnderVirtualMachine()
        {
            Nullable<bool> isVirtualMachine = CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.IS_VIRTUALMACHINE) as Nullable<bool>;
            bool returnValue = false;

            if (!isVirtualMachine.HasValue)
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
                    {
                        using (ManagementObjectCollection information = searcher.Get())
                        {
                            foreach (ManagementBaseObject obj in information)
                            {
                                string manufacturer = obj["Manufacturer"].ToString().ToLower();
                                // Any one of three matches counts. The first is a manufacturer of
                                // exactly "microsoft corporation" after lowercasing, with a model
                                // containing VIRTUAL in any case. The second is a manufacturer
                                // containing "vmware". The third is a model exactly equal to
                                // "VirtualBox" in that casing.
                                if ((manufacturer == "microsoft corporation" &&
                                    obj["Model"].ToString().ToUpperInvariant().Contains("VIRTUAL"))
                                    || (manufacturer.Contains("vmware"))
                                    || obj["Model"].ToString() == "VirtualBox")
                                {
                                    returnValue = true;
                                    break; //optimizacion por ahora
                                }
                            }
                        }
                    }

                    CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_VIRTUALMACHINE, returnValue);
                }
                catch (Exception e)
                {
                    BridaRex.Utils.Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Error, "Error getting Win32_ComputerSystem info. Exception <{0}>. HRESULT {1}", e.ToString(), Marshal.GetHRForException(e));
                }
            }
            else returnValue = isVirtualMachine.Value;
            return returnValue;
        }

        /// <summary>
        /// Calls NDKProxy.getInstance before anything else, so NDK initialization may be attempted
        /// even when the answer is already cached. Unlike the virtual machine check, WMI errors
        /// here are not caught and reach the caller.
        /// </summary>
        public static bool IsLaptop()
        {
            bool returnValue = false;
            NDKProxy ndkProxy = NDKProxy.getInstance();

            Nullable<bool> isLaptop = CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP) as Nullable<bool>;

            if (isLaptop.HasValue)
                returnValue = isLaptop.Value;
            else
            {
                // When the NDK supplies this object, its answer is used alone. The WMI checks
                // below run only when getObject returns null.
                PSCCGUIUtilsLib.ICGUIInterfazDMP objAntitheft = ndkProxy.getObject("PSCCGUIUTILS.Antitheft") as PSCCGUIUtilsLib.ICGUIInterfazDMP;
                if (objAntitheft != null)
                    COMUtils.CallMethod(() => returnValue = Convert.ToBoolean(objAntitheft.IsLaptop()));
                else // comprobacion 1
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_SystemEnclosure"))
                    {
                        using (ManagementObjectCollection information = searcher.Get())
                        {
                            foreach (ManagementBaseObject obj in information)
                            {
                                // ChassisTypes is an array, and any entry equal to 9 or 10 sets
                                // the result. A missing value, or one that is not a ushort array,
                                // is skipped.
                                ushort[] ushChassisTypes = obj["ChassisTypes"] as ushort[];
                                if (ushChassisTypes != null)
                                {
                                    foreach (ushort chassisType in ushChassisTypes)
                                    {
                                        if (chassisType == 9 || chassisType == 10)
                                            returnValue = true;
                                    }
                                }
                            }
                        }
                    }
                    // <comprobar 2>
                    if (!returnValue)
                    {
                        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_PortableBattery"))
                        {
                            using (ManagementObjectCollection information = searcher.Get())
                            {
                                // A single portable battery is enough, and the method returns true
                                // here directly, before the CfgStore write at the end.
                                if (information.Count > 0)
                                    return true;
                            }
                        }
                    }
                    // </comprobar 2>

                    // <comprobar 3>
                    if (!returnValue)
                    {
                        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_PCMCIAController"))
                        {
                            using (ManagementObjectCollection information = searcher.Get())
                            {
                                // Needs at least two controllers; exactly one leaves the result
                                // false.
                                if (information.Count > 1)
                                    returnValue = true;
                            }
                        }
                    }
                    // </comprobar 3>
                }

                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Counts Win32_VideoController entries; two or more give true. The result is cached
        /// whether it is true or false. WMI errors are not caught.
        /// </summary>
        public static bool HasMultipleGraphicCards()
        {
            Nullable<bool> hasMCard = CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.HAS_MULTIPLECARDGRAPHICS) as Nullable<bool>;
            bool returnValue = false;

            if (hasMCard.HasValue)
                returnValue = hasMCard.Value;
            else
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_VideoController"))
                {
                    using (ManagementObjectCollection information = searcher.Get())
                    {
                        BridaRex.Utils.Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Has {0} graphic cards", information.Count);
                        if (information.Count > 1)
                        {
                            returnValue = true;
                        }
                    }
                }
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.HAS_MULTIPLECARDGRAPHICS, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Not cached. Each call loads and frees nvapi.dll through OptimusEnabler, and any
        /// exception is logged and reported as false.
        /// </summary>
        public static bool HasNvidiaOptimus()
        {
            bool hasOptimus = false;

            try
            {
                if (OptimusEnabler.ExistNvAPI())
                    hasOptimus = true;
                else
                    BridaRex.Utils.Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "NvApi not exist");
            }
            catch (Exception ex)
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Error nvidia optimus loading {0}", ex); 

            }

            return hasOptimus;
        }

        /// <summary>
        /// Returns both gaps between the primary screen's full bounds and its working area, not
        /// only the height. Example: bounds of 1920x1080 with a working area of 1920x1040 give
        /// Height 40 and Width 0. A taskbar docked at the side shows up in Width instead.
        /// </summary>
        public static System.Windows.Size GetTaskbarHeight()
        {
            return new
                System.Windows.Size
            {
                Height = (Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height),
                Width = Screen.PrimaryScreen.Bounds.Width - Screen.PrimaryScreen.WorkingArea.Width
            };
        }

        /// <summary>
        /// Reads svcVersion, svcUpdateVersion, Version and W2kVersion in that order. It stops at
        /// the first one whose part before the dot parses to a number above 0, and returns 0 when
        /// none does.
        /// </summary>
        public static int GetBrowserVersion()
        {
            string strKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer";
            string[] ls_values = new string[] { "svcVersion", "svcUpdateVersion", "Version", "W2kVersion" };

            int maxVersion = 0;

            for (int i = 0; i < ls_values.Length; i++)
            {
                // A missing value yields the default "0", which parses to 0 and moves on to the
                // next name. A missing key yields null, which Convert.ToString turns into an empty
                // string that fails to parse.
                object objValue = Microsoft.Win32.Registry .GetValue(strKeyPath, ls_values[i], "0");
                string strValue = Convert.ToString(objValue);
                if (strValue != null)
                {
                    // Keeps only the part before the first dot, so "11.0.9600" becomes "11". A
                    // string with no dot, or one that starts with a dot, is parsed whole.
                    int iPos = strValue.IndexOf('.');
                    if (iPos > 0)
                        strValue = strValue.Substring(0, iPos);

                    int nTmp = 0;
                    if (int.TryParse(strValue, out nTmp))
                    {
                        maxVersion = Math.Max(maxVersion, nTmp);
                        if (maxVersion > 0)
                        {
                            break;
                        }
                    }
                }
            }

            return maxVersion;
        }

        /// <summary>
        /// Returns the raw Release number as text when it is present, otherwise the Version string,
        /// otherwise "Unknown". The 32-bit registry view is read even in a 64-bit process.
        /// </summary>
        public static string GetNetFrameworkVersion()
        {
            string net_version = "";
            string subkey = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\";
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
            {
                if (baseKey != null && baseKey.GetValue("Release") != null)
                    net_version = baseKey.GetValue("Release").ToString();
                else if (baseKey != null && baseKey.GetValue("Version") != null)
                    net_version = baseKey.GetValue("Version").ToString();
                else
                    net_version = "Unknown";
            }

            return net_version;
        }


        /// <summary>
        /// Members are declared in ascending version order, with UNKNOWN at -1 below all of them,
        /// so their integer values can be compared to pick the newer version.
        /// </summary>
        public enum NetVersion
        {
            NET_VERSION_UNKNOWN = -1,
            NET_VERSION_2 = 0,
            NET_VERSION_3,
            NET_VERSION_3_5,
            NET_VERSION_4,
            NET_VERSION_4_5,
            NET_VERSION_4_5_1,
            NET_VERSION_4_5_2,
            NET_VERSION_4_6,
            NET_VERSION_4_6_1,
            NET_VERSION_4_6_2,
            NET_VERSION_4_7
        };

        public static NetVersion GetNetFrameworkVersionType()
        {
            return Get45or451FromRegistry();
        }


        /// <summary>
        /// Add from:
        /// https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx
        /// </summary>
        /// <returns></returns>
        private static NetVersion Get45or451FromRegistry()
        {
            try
            {
                // The Release value is cast straight to int. If it is stored as another type, the
                // cast throws and the empty catch swallows it, as it does any other exception
                // here. The older-key scan below then runs instead.
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        return CheckFor45DotVersion((int)ndpKey.GetValue("Release"));
                    }
                    else
                    {
                        return GetNetVersionPrevTo45();
                    }
                }
            }
            catch
            {
            }

            return GetNetVersionPrevTo45();
        }



        // Checking the version using >= will enable forward compatibility,  
        // however you should always compile your code on newer versions of 
        // the framework to ensure your app works the same. 
        private static NetVersion CheckFor45DotVersion(int releaseKey)
        {
            // Ranges are checked from the newest down, and each lower bound is the next range's
            // upper bound, so every value at or above 378389 maps to exactly one member. Example:
            // 394802 gives NET_VERSION_4_6_2, 394801 gives NET_VERSION_4_6_1, and 378388 falls
            // through to NET_VERSION_UNKNOWN.
            if (releaseKey >= 460798)
            {
                return NetVersion.NET_VERSION_4_7;
            }

            if (releaseKey >= 394802 && releaseKey < 460798)
            {
                return NetVersion.NET_VERSION_4_6_2;
            }

            if (releaseKey >= 394254 && releaseKey < 394802)
            {
                return NetVersion.NET_VERSION_4_6_1;
            }

            if (releaseKey >= 393295 && releaseKey < 394254)
            {
                return NetVersion.NET_VERSION_4_6;
            }

            if (releaseKey >= 379893 && releaseKey < 393295)
            {
                return NetVersion.NET_VERSION_4_5_2;
            }

            if (releaseKey >= 378675 && releaseKey < 379893)
            {
                return NetVersion.NET_VERSION_4_5_1;
            }

            if (releaseKey >= 378389 && releaseKey < 378675)
            {
                return NetVersion.NET_VERSION_4_5;
            }

            // This code should never execute. A non-null release key should mean 
            // that 4.5 or later is installed. 
            return NetVersion.NET_VERSION_UNKNOWN;
        }

        /// <summary>
        /// Add from: 
        /// http://www.wiki.veridiumid.com/index.php/Detect.net_framework_version_in_c_sharp.
        /// Here we will get the latest past of the version of .net: 4.0, 3.5, 3.0, 2.0, and so on...
        /// </summary>
        /// <returns>Return the version of the framework</returns>
        private static NetVersion GetNetVersionPrevTo45()
        {
            OSUtils.NetVersion net_Version = OSUtils.NetVersion.NET_VERSION_UNKNOWN;
            // An empty machine name in OpenRemoteBaseKey opens the local registry. It uses the
            // default view rather than the 32-bit view used above.
            using (RegistryKey ndpKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                // Only subkeys whose names start with "v" are read, and the result is set from
                // each recognised one in turn. So the last such key in enumeration order decides.
                // A version matching none of the prefixes leaves the previous result in place.
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        string version = (string)versionKey.GetValue("Version", "");
                        // Subkeys are tried in enumeration order, and the first non-empty Version
                        // is used.
                        if (version == "")
                        {
                            //no direct key, so search the subkey
                            foreach (string subKeyName in versionKey.GetSubKeyNames())
                            {
                                RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                                version = (string)subKey.GetValue("Version", "");
                                subKey.Close();
                                if (version != "")
                                {
                                    break;
                                }
                            }
                        }
                        versionKey.Close();

                        if (version != "")
                        {
                            OSUtils.NetVersion ver = OSUtils.NetVersion.NET_VERSION_UNKNOWN;

                            // Matching is by prefix only, so "4.0.30319" maps to NET_VERSION_4 and
                            // "3.5.30729" maps to NET_VERSION_3_5.
                            if (version.StartsWith("2.0"))
                            {
                                net_Version = OSUtils.NetVersion.NET_VERSION_2;
                            }
                            else if (version.StartsWith("3.0"))
                            {
                                net_Version = OSUtils.NetVersion.NET_VERSION_3;
                            }
                            else if (version.StartsWith("3.5"))
                            {
                                net_Version = OSUtils.NetVersion.NET_VERSION_3_5;
                            }
                            else if (version.StartsWith("4.0"))
                            {
                                net_Version = OSUtils.NetVersion.NET_VERSION_4;
                            }


                            net_Version = (NetVersion)(Math.Max((int)net_Version, (int)ver));
                        }
                    }
                }
            }

            return net_Version;
        }

        #region ctors
        public OSUtils() { }
        #endregion ctors
    }
}
