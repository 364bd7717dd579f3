// Stand-in for the native component kit's application context (NdkApiLib). It creates objects
// by name from a catalog file of "Name=Type" lines, where Type is a class of this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace NdkApiLib
{
    [ComVisible(true), Guid("5B1D7A3E-2C4F-4E8A-9B61-3F0D2A7C9E14")]
    public interface INDKApplicationContext
    {
        void Initialize(string catalog);
        object Get(string name);
    }

    public class NDKApplicationContextClass : INDKApplicationContext
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        private Dictionary<string, string> classes = new Dictionary<string, string>();

        /// <summary>
        /// Loads the catalog; a relative name is looked up in the application's folder, and a
        /// missing file throws.
        /// </summary>
        public void Initialize(string catalog)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, catalog)))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                    classes[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
            }
        }

        /// <summary>
        /// Creates a new object of a name the catalog lists; any other name is not registered.
        /// </summary>
        public object Get(string name)
        {
            string type;
            if (!classes.TryGetValue(name, out type))
                throw new COMException("Class not registered: " + name, REGDB_E_CLASSNOTREG);
            return Activator.CreateInstance(Type.GetType(type, true));
        }
    }
}
