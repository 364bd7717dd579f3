// Stand-in for the console's GUI utilities COM type library (PSCCGUIUtilsLib): the antitheft
// object's laptop check, answered from the machine's batteries.
using System.Management;

namespace PSCCGUIUtilsLib
{
    public interface ICGUIInterfazDMP
    {
        int IsLaptop();
    }

    public class Antitheft : ICGUIInterfazDMP
    {
        /// <summary>
        /// 1 when the machine has a battery, else 0.
        /// </summary>
        public int IsLaptop()
        {
            using (ManagementObjectCollection batteries = new ManagementObjectSearcher("Select * from Win32_PortableBattery").Get())
                return batteries.Count > 0 ? 1 : 0;
        }
    }
}
