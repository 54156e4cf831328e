// Stand-in for WMI's ManagementObjectCollection: the rows a query found.
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Unlike System.Management's collection, this one is generic and not disposable.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> rows;

        public ManagementObjectCollection(List<ManagementObject> rows)
        {
            this.rows = rows;
        }

        public int Count { get { return rows.Count; } }

        public IEnumerator<ManagementObject> GetEnumerator() { return rows.GetEnumerator(); }

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() { return rows.GetEnumerator(); }
    }
}
