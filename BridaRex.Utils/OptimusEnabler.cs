/*
 * Reports whether nvapi.dll can be loaded from the system folder, using SystemX86 on 64-bit
 * Windows and System otherwise. A library that loads is freed again at once, so nothing stays
 * loaded.
 */
using System;

namespace BridaRex.Utils
{        
    class OptimusEnabler
    {
		public static bool ExistNvAPI()
		{
            bool bExists = false;

            string path = (Environment.Is64BitOperatingSystem) ? string.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) , "nvapi.dll") : string.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.System) , "nvapi.dll");
            IntPtr hLib = NativeUtils.NativeMethods.LoadLibraryW(path);
            bExists = (hLib.ToInt64() != 0);

            if (bExists)
                NativeUtils.NativeMethods.FreeLibrary(hLib);

			return bExists;
		}
    }
}
