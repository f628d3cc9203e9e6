using System;
using System.Management;

namespace PritaVel.Helper
{
    /// <summary>
    /// 硬件信息，经WMI读取。
    /// </summary>
    public static class HardwareInfoHelper
    {
        /// <summary>
        /// CPU ID: the processor's ProcessorId.
        /// </summary>
        public static string GetCpuID()
        {
            return GetWmiValue("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
        }

        /// <summary>
        /// 硬盘ID: the disk's serial number.
        /// </summary>
        public static string GetHardDiskID()
        {
            return GetWmiValue("SELECT SerialNumber FROM Win32_PhysicalMedia", "SerialNumber");
        }

        /// <summary>
        /// The first non-empty value of the property, trimmed; empty when there is none.
        /// </summary>
        private static string GetWmiValue(string query, string propertyName)
        {
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    var value = Convert.ToString(item[propertyName]).Trim();
                    if (value.Length > 0)
                    {
                        return value;
                    }
                }
            }
            return "";
        }
    }
}
