// Stand-in for System.Management (WMI), whose queries Mono does not implement. "Select * from X"
// is answered from the Linux machine's sysfs, rooted at SYSFS_ROOT (default /sys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private Dictionary<string, object> properties;

        public ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private List<ManagementBaseObject> objects;

        public ManagementObjectCollection(IEnumerable<ManagementBaseObject> objects)
        {
            this.objects = objects.ToList();
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private string className;

        public ManagementObjectSearcher(string queryString)
        {
            // Takes only the last word of the query as the class name, so a WHERE clause or
            // property list is ignored here, unlike WMI, which applies it.
            className = queryString.Substring(queryString.LastIndexOf(' ') + 1);
        }

        public ManagementObjectCollection Get()
        {
            switch (className)
            {
                case "Win32_ComputerSystem":
                    return One("Manufacturer", Read(Root("class/dmi/id/sys_vendor")), "Model", Read(Root("class/dmi/id/product_name")));
                case "Win32_SystemEnclosure":
                    string chassis = Read(Root("class/dmi/id/chassis_type"));
                    return One("ChassisTypes", chassis == null ? null : new ushort[] { ushort.Parse(chassis) });
                case "Win32_PortableBattery":
                    return Entries("class/power_supply", entry => Read(Path.Combine(entry, "type")) == "Battery");
                case "Win32_PCMCIAController":
                    return Entries("class/pcmcia_socket", entry => true);
                case "Win32_VideoController":
                    return Entries("class/drm", entry => Regex.IsMatch(Path.GetFileName(entry), @"^card\d+$"));
                default:
                    // Any other class throws here, while WMI would run the query.
                    throw new NotSupportedException(className);
            }
        }

        public void Dispose()
        {
        }

        private static string Root(string path)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("SYSFS_ROOT") ?? "/sys", path);
        }

        /// <summary>
        /// The trimmed text of a sysfs file, or null where it is missing.
        /// </summary>
        private static string Read(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        private static ManagementObjectCollection One(params object[] namesAndValues)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                properties[(string)namesAndValues[i]] = namesAndValues[i + 1];
            return new ManagementObjectCollection(new[] { new ManagementBaseObject(properties) });
        }

        private static ManagementObjectCollection Entries(string folder, Func<string, bool> match)
        {
            folder = Root(folder);
            IEnumerable<string> entries = Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder) : new string[0];
            // These objects hold no properties, so reading any property from them throws here,
            // whereas WMI fills in each class's properties.
            return new ManagementObjectCollection(entries.Where(match).Select(entry => new ManagementBaseObject(new Dictionary<string, object>())));
        }
    }
}
