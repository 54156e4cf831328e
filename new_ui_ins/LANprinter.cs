/*
 * Adds an inbound Windows Firewall allow rule for a program through netsh, named after the file
 * name without extension; netsh's exit code and output are not checked.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace new_ui_ins
{
    class LANprinter
    {
        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool DeletePrinterDriver(string pName, string pEnvironment, string pDriverName);

        /// <summary>
        /// 防火墙放行程序
        /// </summary>
        public static void addFirewallExe(string exePath)
        {
            string output;
            INIFileUtil.run_cmd("netsh", "advfirewall firewall add rule name=\"" + Path.GetFileNameWithoutExtension(exePath)
                + "\" dir=in action=allow program=\"" + exePath + "\" enable=yes", out output);
        }
    }
}
