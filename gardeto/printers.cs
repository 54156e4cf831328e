/*
 * Finds installed printers of supported models, maps status codes to text, keeps the language
 * choice in the user's registry, and runs two background tasks. The monitor task polls WMI every
 * second and leaves its answer in is_printing, which get_if_printing reports only for the
 * monitored model while the run is not cancelled. The UDP task stores each datagram from the
 * printer's address in G.status, which net_status falls back on when SNMP fails.
 * StopMonitoringAsync and StopUdpListenerAsync only cancel or close; the plain Stop methods then
 * also wait.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace gardeto
{
    /// <summary>
    /// 已安装的打印机、状态文字、语言设置、打印任务监视与UDP状态推送
    /// </summary>
    class printers
    {
        private static string reg_path = "Software\\EvraRio_monitor";

        private static CancellationTokenSource monitor_cts;
        private static Task monitor_task;
        private static string monitor_name = "";
        private static bool is_printing = false;

        private static UdpClient udp_client;
        private static Task udp_task;

        /// <summary>
        /// 支持型号的打印机：MODEL(USB)、MODEL_NET(ip)、MODEL_WLAN(ip)
        /// </summary>
        public static List<string> get_printers_installed()
        {
            List<string> list = new List<string>();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Printer");
            foreach (ManagementObject o in searcher.Get())
            {
                string driver = Convert.ToString(o["DriverName"]);
                // "MODEL_NET" gives model "MODEL", while a USB driver name is the model itself.
                string model = driver.EndsWith("_NET") ? driver.Substring(0, driver.Length - 4) : driver;
                //config.ini 有该型号的节才支持
                if (func.IniReadConfValue(model, "vid").Length == 0)
                {
                    continue;
                }
                string entry = model + "(USB)";
                if (driver != model)
                {
                    string ip = Convert.ToString(o["PortName"]);
                    // Standard TCP/IP ports are named "IP_" plus the address.
                    if (ip.StartsWith("IP_"))
                    {
                        ip = ip.Substring(3);
                    }
                    // An address equal to the model's hotspot value makes a _WLAN entry, and any
                    // other address makes a _NET one.
                    entry = model + (ip == net_status.get_hotspot_ip_from_name(model) ? "_WLAN(" : "_NET(") + ip + ")";
                }
                // Queues with the same model and port collapse into one entry, e.g. two USB queues
                // of one model give one "MODEL(USB)".
                if (!list.Contains(entry))
                {
                    list.Add(entry);
                }
            }
            return list;
        }

        /// <summary>
        /// 按语言（0 中文，1 英文）查状态表：返回 代码、信息、级别
        /// </summary>
        public static string[] get_status_text(string key, int lanIndex)
        {
            string[] ret = new string[] { key, "", "" };
            // Splitting at the first comma keeps any later commas in the text, and input without a
            // comma is all code.
            if (key.Contains(","))
            {
                ret[0] = key.Substring(0, key.IndexOf(','));
                ret[1] = key.Substring(key.IndexOf(',') + 1);
            }
            string entry = func.IniReadConfValue(lanIndex == 1 ? "status_en" : "status_cn", ret[0]);
            if (entry.Length > 0)
            {
                // A found entry replaces code and text: key "41,Toner low" with status_en 41 =
                // "Low toner,warn" gives {"Low toner", "warn", ""}; extra fields are dropped and
                // missing ones stay empty.
                string[] parts = entry.Split(',');
                ret = new string[3] { parts[0], "", "" };
                Array.Copy(parts, ret, Math.Min(3, parts.Length));
            }
            return ret;
        }

        /// <summary>
        /// 保存的语言："1" 中文，"2" 英文
        /// </summary>
        public static string get_Language()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(reg_path))
                {
                    return key == null ? "" : Convert.ToString(key.GetValue("Language", ""));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static void set_Language(int index)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(reg_path))
                {
                    // The value is stored one-based, so index 0 becomes "1" and 1 becomes "2";
                    // errors are ignored.
                    key.SetValue("Language", (index + 1).ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 后台每秒查询该型号的打印机（USB，或端口为 ip 的网络打印机）是否有打印任务
        /// </summary>
        public static void StartMonitoringAsync(string name, bool isUsb, string ip)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            monitor_cts = cts;
            monitor_name = name;
            is_printing = false;
            monitor_task = Task.Run(async () =>
            {
                // The loop checks its own token, not monitor_cts, so a later start that replaces
                // the field does not end this loop.
                while (!cts.IsCancellationRequested)
                {
                    try
                    {
                        bool printing = false;
                        // Backslashes and quotes are escaped for the WQL string, and network
                        // queues use the model's "_NET" driver.
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                            $"SELECT * FROM Win32_Printer WHERE DriverName = '{(isUsb ? name : name + "_NET").Replace("\\", "\\\\").Replace("'", "\\'")}'");
                        foreach (ManagementObject o in searcher.Get())
                        {
                            string port = Convert.ToString(o["PortName"]);
                            // A network queue counts only if its port is the address, either bare
                            // or with the "IP_" prefix.
                            if (!isUsb && port != ip && port != "IP_" + ip)
                            {
                                continue;
                            }
                            // Job names read "PrinterName, JobId", so the queue name plus a comma
                            // selects that queue's jobs.
                            ManagementObjectSearcher jobs = new ManagementObjectSearcher("root\\CIMV2",
                                $"SELECT * FROM Win32_PrintJob WHERE Name LIKE '{o["Name"].ToString().Replace("\\", "\\\\").Replace("'", "\\'")},%'");
                            printing = printing || jobs.Get().Count > 0;
                        }
                        // A loop cancelled mid-query leaves is_printing alone, so it cannot
                        // overwrite a newer monitor's result.
                        if (!cts.IsCancellationRequested)
                        {
                            is_printing = printing;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // A WMI failure skips one round, and cancellation is noticed only after the
                    // delay.
                    await Task.Delay(1000).ConfigureAwait(false);
                }
            });
        }

        public static bool get_if_printing(string name)
        {
            return monitor_cts != null && !monitor_cts.IsCancellationRequested && name == monitor_name && is_printing;
        }

        public static void StopMonitoringAsync()
        {
            if (monitor_cts != null)
            {
                monitor_cts.Cancel();
            }
        }

        public static void StopMonitoring()
        {
            StopMonitoringAsync();
            if (monitor_task != null)
            {
                // Returns once the loop ends, up to about a second after cancelling.
                monitor_task.Wait();
            }
        }

        /// <summary>
        /// 监听UDP端口，来自 ip 的报文是打印机推送的状态 "code,text"，存入 G.status
        /// </summary>
        public static void StartUdpListenerAsync(string ip, int port)
        {
            try
            {
                // If binding fails, e.g. because the port is taken, nothing listens and no error
                // reaches the caller.
                UdpClient client = new UdpClient(port);
                udp_client = client;
                udp_task = Task.Run(async () =>
                {
                    while (true)
                    {
                        // The loop ends only when ReceiveAsync throws, as it does after Close, so
                        // the task ends faulted.
                        UdpReceiveResult r = await client.ReceiveAsync();
                        if (r.RemoteEndPoint.Address.ToString() == ip)
                        {
                            G.status = Encoding.UTF8.GetString(r.Buffer).Trim();
                        }
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        public static void StopUdpListenerAsync()
        {
            if (udp_client != null)
            {
                udp_client.Close();
            }
        }

        public static void StopUdpListener()
        {
            StopUdpListenerAsync();
            try
            {
                if (udp_task != null)
                {
                    // Wait rethrows that fault, which is swallowed here.
                    udp_task.Wait();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
