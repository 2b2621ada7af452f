// Stand-in for Windows' WMI (the System.Management package) off Windows, holding only what
// PAccess.IsPomeraDrive calls. Its objects are computed as WMI would from the disk table
// drives.txt in the current directory: disk N on line N, "<letter>: <DriveType> <model>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            // Only the class name after FROM is kept, and any WHERE clause is ignored, so every
            // disk comes back; WMI itself would filter the results by that clause.
            className = Regex.Match(queryString, @"FROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public List<ManagementObject> Get()
        {
            string[] disks = File.Exists("drives.txt") ? File.ReadAllLines("drives.txt") : new string[0];
            var objects = new List<ManagementObject>();
            for (int n = 0; n < disks.Length; n++)
            {
                string[] fields = disks[n].Split(' ', 3);
                var properties = new Dictionary<string, object>();
                if (className == "Win32_LogicalDiskToPartition")
                {
                    properties["Antecedent"] = $"\\\\.\\root\\cimv2:Win32_DiskPartition.DeviceID=\"Disk #{n}, Partition #0\"";
                    properties["Dependent"] = $"\\\\.\\root\\cimv2:Win32_LogicalDisk.DeviceID=\"{fields[0]}\"";
                }
                else if (className == "Win32_DiskDrive")
                {
                    properties["Name"] = "\\\\.\\PHYSICALDRIVE" + n;
                    properties["Model"] = fields.Length > 2 ? fields[2] : null;
                }
                else
                {
                    throw new NotSupportedException(className);
                }
                objects.Add(new ManagementObject(properties));
            }
            return objects;
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public ManagementObject(string path)
        {
            Match match = Regex.Match(path, ":(\\w+)\\.DeviceID=\"(.*)\"$");
            string deviceID = match.Groups[2].Value;
            properties = new Dictionary<string, object> { ["DeviceID"] = deviceID };
            if (match.Groups[1].Value == "Win32_DiskPartition")
            {
                properties["DiskIndex"] = uint.Parse(Regex.Match(deviceID, "^Disk #(\\d+),").Groups[1].Value);
            }
        }

        /// <summary>
        /// A property that was never set here throws KeyNotFoundException, whereas WMI throws
        /// ManagementException.
        /// </summary>
        public object this[string propertyName] => properties[propertyName];
    }
}
