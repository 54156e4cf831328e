/*
 * Installs a USB scanner driver from an INF path and ends running scanner processes by name.
 * installUSBScanner hands the path to INIFileUtil.install_with_pnputil. It reports failure only
 * when that call throws, after showing the error message. The two extern declarations bind to
 * setupapi's InstallHinfSection and to an addUsbScanner entry point in a scanner DLL.
 */
using Microsoft.Win32;
using SnmpSharpNet;
using System;

using System.Net.NetworkInformation;
using System.Net.Sockets;


using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;
using System.IO.Ports;
using System.Diagnostics;
using System.ComponentModel;

//usb扫描
namespace new_ui_ins
{
    class usbScanner
    {
        [DllImport("Setupapi.dll", CharSet = CharSet.Unicode,

   CallingConvention = CallingConvention.StdCall)]
        public static extern void InstallHinfSection([In] IntPtr hwnd,
                                                     [In] IntPtr MHandle, [In][MarshalAs(UnmanagedType.LPWStr)]
                                                     string cmdline, int ncmdshow);


       

        [DllImport("/scan/pc/usbscandll.dll")]
        public extern static void addUsbScanner();

        

        /// <summary>
        /// 安装USB扫描仪
        /// </summary>
        /// <param name="infpath"></param>
        /// <returns></returns>
        public static bool installUSBScanner(string infpath)
        {
            try
            {  
                // 使用 pnputil 安装驱动（Windows 10/11 推荐）
                INIFileUtil.install_with_pnputil(infpath);
                return true;      
            }
            catch (Exception ex)
            {
                INIFileUtil.show_ex_msg("install usb Scanner error:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 结束扫描程序进程
        /// </summary>
        public static bool stopScannerExe(string sname)
        {
            try
            {   
                // GetProcessesByName takes the name without .exe, and with no match the loop does
                // nothing and the method returns true. Each process is waited on after Kill so it
                // has exited before the next one is handled. Exceptions other than the two caught
                // below reach the caller.
                foreach (var process in Process.GetProcessesByName(sname))
                {
                    process.Kill();//杀死进程
                    process.WaitForExit();
                    process.Dispose();
                }
                return true;
            }
            catch (Win32Exception ex)
            {
                INIFileUtil.show_ex_msg("stopScannerExe win32 error:" + ex.Message);
                return false;
            }
            catch (InvalidOperationException ex)
            {
                INIFileUtil.show_ex_msg("stopScannerExe invalid error:" + ex.Message);
                return false;
            }
        }
        
    }

     
}
