/*
 * Declares Win32 entry points in kernel32 and advapi32 for reading the current thread id, loading
 * and freeing a library by path, turning a string security descriptor into a binary one, and
 * applying a descriptor to a file.
 */
using System;
using System.Runtime.InteropServices;

namespace BridaRex.Utils.NativeUtils
{
    /// <summary>
    /// Win32 calls used by the logger, the log folder and the NVIDIA check.
    /// </summary>
    public static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        /// <summary>
        /// CharSet.Unicode matches the wide export named here, and IntPtr.Zero comes back when the
        /// library cannot be loaded.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibraryW(string lpLibFileName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string StringSecurityDescriptor, uint StringSDRevision, ref IntPtr SecurityDescriptor, ref uint SecurityDescriptorSize);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SetFileSecurity(string lpFileName, int SecurityInformation, IntPtr pSecurityDescriptor);
    }
}
