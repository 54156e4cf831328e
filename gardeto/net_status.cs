/*
 * Reads printer status and drum level by an SNMP v1 GET with community "public", and finds the
 * OIDs and hotspot address to use in the model's section of config.ini. get_status and get_drum
 * share snmp_get, which returns null when nothing comes back. get_status then falls back on the
 * last status the UDP listener stored in G.status.
 */
using System;
using System.Collections.Generic;
using SnmpSharpNet;

namespace gardeto
{
    /// <summary>
    /// 网络打印机的状态与硒鼓，通过 SNMP 查询
    /// </summary>
    class net_status
    {
        /// <summary>
        /// 返回 "code,text"；打印机不应答时返回它最后通过UDP推送的状态，没有则 DEVICE_ERROR
        /// </summary>
        public static string get_status(string ip, string oid)
        {
            string ret = snmp_get(ip, oid);
            if (ret != null)
            {
                return ret;
            }
            // An empty G.status, meaning nothing has been pushed yet, gives DEVICE_ERROR.
            return G.status.Length > 0 ? G.status : "DEVICE_ERROR";
        }

        /// <summary>
        /// 硒鼓余量，不应答时 "0"
        /// </summary>
        public static string get_drum(string ip, string oid)
        {
            return snmp_get(ip, oid) ?? "0";
        }

        private static string snmp_get(string ip, string oid)
        {
            try
            {
                SimpleSnmp snmp = new SimpleSnmp(ip, "public");
                Dictionary<Oid, AsnType> result = snmp.Get(SnmpVersion.Ver1, new string[] { oid });
                if (result != null)
                {
                    foreach (KeyValuePair<Oid, AsnType> kv in result)
                    {
                        // Only the first returned value is used; one OID is asked for, so one is
                        // expected.
                        return kv.Value.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            // Null covers both an exception and a null result, so callers cannot tell a timeout
            // from an error.
            return null;
        }

        public static string get_status_oid_from_name(string name)
        {
            return func.IniReadConfValue(name, "status_net");
        }

        public static string get_drum_oid_from_name(string name)
        {
            return func.IniReadConfValue(name, "drum_net");
        }

        public static string get_hotspot_ip_from_name(string name)
        {
            return func.IniReadConfValue(name, "hotspot");
        }
    }
}
