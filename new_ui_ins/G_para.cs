/*
 * Collects the installer's fixed names and paths: process names, Start menu shortcut names,
 * install folders under Program Files, spooler driver folders, the supported model list and the
 * value names used under the uninstall registry key.
 */
using System;

namespace new_ui_ins
{
    /// <summary>
    /// 安装程序的参数；字段而非常量，测试可把文件夹指向别处
    /// </summary>
    class G_para
    {
        public static string status_exe_process_name = "EvraRio_monitor";
        public static string wlanset_exe_process_name = "EvraRio_WlanSet";

        //开始菜单文件夹与快捷方式名，都以路径分隔符开头
        public static string startmanu_folder_name = "\\EvraRio Printer";
        public static string startmanu_uninstall = "\\Uninstall EvraRio.lnk";
        public static string startmanu_monitor_status = "\\EvraRio Status Monitor.lnk";
        public static string startmanu_wlanset_name = "\\EvraRio WLAN Setup.lnk";

        /// <summary>
        /// files_folder ends with a backslash, so the names after it are appended without a
        /// separator; all of these are computed once, when the class is first used.
        /// </summary>
        public static string files_folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\EvraRio\\";
        public static string monitor_destfolder = files_folder + "monitor\\";
        public static string wlanSet_destfolder = files_folder + "wlanset\\";
        public static string ico_destfolderpath = files_folder + "EvraRio.ico";

        //打印机驱动文件夹
        public static string[] path_uni = new string[]
        {
            Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\spool\\drivers\\x64\\3",
            Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\spool\\drivers\\W32X86\\3"
        };

        /// <summary>
        /// Program accepts only these model names as the install argument, and walks this list when
        /// removing driver files: the four 2010 models, then the four 2210 models.
        /// </summary>
        public static string[] PrintersMap = new string[]
        {
            BELTARIA2010NW.usb_name, BELTARIA2010N.usb_name, BELTARIA2010W.usb_name, BELTARIA2010.usb_name,
            BELTARIA2210NW.usb_name, BELTARIA2210N.usb_name, BELTARIA2210W.usb_name, BELTARIA2210.usb_name
        };

        //卸载注册表
        public static string reg_uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        public static string ins_name = "EvraRio Printer Driver";
        public static string reg_UninstallString = "UninstallString";
        public static string reg_DisplayName = "DisplayName";
        public static string reg_NoRepair = "NoRepair";
        public static string reg_NoModify = "NoModify";
        public static string reg_Publisher = "Publisher";
        public static string reg_DisplayVersion = "DisplayVersion";
        public static string reg_EstimatedSize = "EstimatedSize";
        public static string tool_version = "1.0.0";
    }
}
