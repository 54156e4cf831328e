// Stand-in for SnmpSharpNet's SimpleSnmp (no registry serves the library): Get hands the query
// to net-snmp's snmpget, with a short timeout, and returns null when the agent does not answer.
using System.Collections.Generic;
using System.Diagnostics;

namespace SnmpSharpNet
{
    public class SimpleSnmp
    {
        private readonly string peerName;
        private readonly string community;

        public SimpleSnmp(string peerName, string community)
        {
            this.peerName = peerName;
            this.community = community;
        }

        public Dictionary<Oid, AsnType> Get(SnmpVersion version, string[] oidList)
        {
            ProcessStartInfo psi = new ProcessStartInfo("snmpget",
                "-v1 -c " + community + " -Oqv -t 1 -r 0 " + peerName + " " + string.Join(" ", oidList));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                string[] values = p.StandardOutput.ReadToEnd().Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                p.WaitForExit();
                if (p.ExitCode != 0 || values.Length != oidList.Length)
                    return null;
                Dictionary<Oid, AsnType> result = new Dictionary<Oid, AsnType>();
                for (int i = 0; i < oidList.Length; i++)
                    result.Add(new Oid(), new AsnType(values[i].Trim().Trim('"')));
                return result;
            }
        }
    }
}
