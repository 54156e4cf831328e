// Stand-in for a WMI row: a Win32_Printer (Name, DeviceID, DriverName, PortName) from
// SPOOL_DIR/printers, or a Win32_PrintJob (Name) from SPOOL_DIR/jobs. Delete removes a printer.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly string line;

        private ManagementObject(string line)
        {
            this.line = line;
        }

        public object this[string propertyName] { get { return GetPropertyValue(propertyName); } }

        public object GetPropertyValue(string propertyName)
        {
            if (!properties.ContainsKey(propertyName))
                throw new ManagementException("Not found " + propertyName);
            return properties[propertyName];
        }

        /// <summary>
        /// Delete here rewrites the printers file, dropping the first line equal to this row's
        /// line, whereas System.Management deletes the instance through WMI.
        /// </summary>
        public void Delete()
        {
            List<string> lines = new List<string>(File.ReadAllLines(SpoolFile("printers")));
            lines.Remove(line);
            File.WriteAllLines(SpoolFile("printers"), lines);
        }

        internal static List<ManagementObject> Read(string wmiClass)
        {
            string file = wmiClass.Equals("Win32_Printer", StringComparison.OrdinalIgnoreCase) ? "printers"
                : wmiClass.Equals("Win32_PrintJob", StringComparison.OrdinalIgnoreCase) ? "jobs" : null;
            if (file == null)
                throw new ManagementException("Invalid class " + wmiClass);
            List<ManagementObject> rows = new List<ManagementObject>();
            if (!File.Exists(SpoolFile(file)))
                return rows;
            foreach (string line in File.ReadAllLines(SpoolFile(file)))
            {
                if (line.Trim().Length == 0)
                    continue;
                ManagementObject row = new ManagementObject(line);
                string[] parts = line.Split('|');
                row.properties["Name"] = parts[0];
                if (file == "printers")
                {
                    row.properties["DeviceID"] = parts[0];
                    row.properties["DriverName"] = parts.Length > 1 ? parts[1] : null;
                    row.properties["PortName"] = parts.Length > 2 ? parts[2] : null;
                }
                rows.Add(row);
            }
            return rows;
        }

        internal static string SpoolFile(string name)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("SPOOL_DIR") ?? ".", name);
        }
    }
}
