// Stand-in for WMI (System.Management), which Mono does not implement: it answers the two queries
// that HardwareInfoHelper makes, Win32_Processor.ProcessorId and Win32_PhysicalMedia.SerialNumber,
// from what this machine reports (/proc/cpuinfo, the disk serial or the machine id).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _className;
        private readonly string _property;

        /// <summary>
        /// Takes a query of the form "SELECT Property FROM Class".
        /// </summary>
        public ManagementObjectSearcher(string queryString)
        {
            var match = Regex.Match(queryString, @"SELECT\s+(\w+)\s+FROM\s+(\w+)", RegexOptions.IgnoreCase);
            _property = match.Groups[1].Value;
            _className = match.Groups[2].Value;
        }

        public ManagementObjectCollection Get()
        {
            string value = null;
            if (_className.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                value = ReadCpuInfo();
            }
            else if (_className.Equals("Win32_PhysicalMedia", StringComparison.OrdinalIgnoreCase))
            {
                value = ReadDiskSerial();
            }

            var objects = new List<ManagementBaseObject>();
            if (value != null)
            {
                objects.Add(new ManagementBaseObject(_property, value));
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The processor's description: its model name, or its part number where there is none.
        /// </summary>
        private static string ReadCpuInfo()
        {
            var lines = File.ReadAllLines("/proc/cpuinfo");
            foreach (var key in new[] { "model name", "CPU part" })
            {
                var line = lines.FirstOrDefault(l => l.StartsWith(key));
                if (line != null)
                {
                    return line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// The first disk serial the kernel reports, else the machine id.
        /// </summary>
        private static string ReadDiskSerial()
        {
            var files = Directory.GetDirectories("/sys/block")
                .SelectMany(d => new[] { Path.Combine(d, "serial"), Path.Combine(d, "device", "serial") })
                .Concat(new[] { "/etc/machine-id" });
            return files.Where(File.Exists)
                .Select(f => File.ReadAllText(f).Trim())
                .FirstOrDefault(s => s.Length > 0);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> _objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        private readonly string _property;
        private readonly object _value;

        internal ManagementBaseObject(string property, object value)
        {
            _property = property;
            _value = value;
        }

        public object this[string propertyName]
        {
            get { return string.Equals(propertyName, _property, StringComparison.OrdinalIgnoreCase) ? _value : null; }
        }
    }
}
