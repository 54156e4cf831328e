// Stand-in for WMI's ManagementObjectSearcher (System.Management throws under Mono): answers
// "SELECT * FROM Win32_Printer|Win32_PrintJob [WHERE prop = '...' | WHERE prop LIKE '...%']"
// from the spooler stand-in's files in SPOOL_DIR: printers (Name|DriverName|PortName) and
// jobs (a job's name, "PrinterName, JobId").
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(query, @"^SELECT \* FROM (\w+)(?: WHERE (\w+) (=|LIKE) '(.*)')?$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ManagementException("Invalid query " + query);
            string value = Regex.Replace(m.Groups[4].Value, @"\\(.)", "$1");
            List<ManagementObject> rows = new List<ManagementObject>();
            foreach (ManagementObject row in ManagementObject.Read(m.Groups[1].Value))
            {
                if (m.Groups[2].Success)
                {
                    string have = Convert.ToString(row[m.Groups[2].Value]);
                    bool like = m.Groups[3].Value.ToUpper() == "LIKE";
                    if (like ? !have.StartsWith(value.TrimEnd('%')) : have != value)
                        continue;
                }
                rows.Add(row);
            }
            return new ManagementObjectCollection(rows);
        }
    }
}
