/*
 * Makes sure the log folder under the machine-wide application-data folder exists, then replaces
 * its security with a descriptor built from a fixed SDDL string through two native calls.
 */
using System;
using System.IO;
using PSUAApiLib;

using BridaRex.Utils.NativeUtils;

namespace PSUANetUtils.COM.Classes
{
    class LogFolder
    {
        public static void ChangePermissions()
        {
            string logFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Hotspot Shield\\logs";
            string sddl = "O:SYD:AI(A; OICI; GA; ; ; SY)(A; OICI; GRSD; ; ; BA)(A; OICI; GR; ; ; WD)";
            uint rev = 1;
            int info = 4;
            IntPtr psdl = IntPtr.Zero;
            uint sz = 0;

            if (!Directory.Exists(logFolder))
                Directory.CreateDirectory(logFolder);

            // The SDDL text is converted first because SetFileSecurity takes a native descriptor
            // pointer, which is returned in psdl.
            NativeMethods.ConvertStringSecurityDescriptorToSecurityDescriptor(
                sddl, rev, ref psdl, ref sz);

            NativeMethods.SetFileSecurity(logFolder, info, psdl);
        }
    }
}
