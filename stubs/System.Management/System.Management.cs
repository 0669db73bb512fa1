// Stand-in for WMI (System.Management), a Windows service that Mono does not run. The instances of each class
// are read from the text file that WMI_INSTANCES names, one a line: the class name, then tab-separated Property=Value pairs.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string _path;

        public ManagementClass(string path)
        {
            _path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var instances = new ManagementObjectCollection();
            string file = Environment.GetEnvironmentVariable("WMI_INSTANCES");
            if (file == null || !File.Exists(file))
                return instances;

            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split('\t');
                if (fields[0] != _path)
                    continue;

                var instance = new ManagementObject();
                for (int i = 1; i < fields.Length; i++)
                {
                    string[] pair = fields[i].Split(new[] { '=' }, 2);
                    // Every value stays a string here, whereas WMI gives each property its own
                    // type, such as an integer.
                    instance.Properties.Add(pair[0], pair[1]);
                }
                instances.Add(instance);
            }
            return instances;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();
    }

    public class PropertyDataCollection : Dictionary<string, object>
    {
        // An instance without the property gives a PropertyData whose Value is null, as WMI does
        public new PropertyData this[string name]
        {
            get { return new PropertyData { Value = TryGetValue(name, out object value) ? value : null }; }
        }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }
}
