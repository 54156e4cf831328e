/*
 * Supports an installer for printer drivers and their helper programs. It rescales a form's
 * controls from sizes saved in their Tag and checks IPv4 text. It also creates and removes
 * Start-menu and Startup shortcuts, stops and launches helper processes, and deletes driver files,
 * print queues and drivers. SetTag must run once at the starting size before SetControls can
 * rescale from the saved values. Queues found through WMI by getInstalledPrinters feed
 * DeletePrintersIcon, ClearPrintersDriver and ClearPrinterINF, which delete queues only when none
 * has a print job and drivers only when no remaining queue uses them. The uninstall registry key
 * written by reg_install is deleted only when del_shortcut_autostart finds the Start-menu folder
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Management;
using System.Drawing;
using System.Security.Principal;
using System.Text.RegularExpressions;
using IWshRuntimeLibrary;
using new_ui_ins;

namespace new_ui_ins
{
    /// <summary>
    /// Static helpers only; the nested PrinterInfo carries WMI printer rows between the queue and
    /// driver removal methods.
    /// </summary>
    class cd_files
    {
        //debug
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern void OutputDebugString(string lpOutputString);

        //设置部件在当前窗体上的新坐标
        public static void SetControls(float nx, float ny, Control cons)
        {
            // Walks the direct children and, through the recursion below, their descendants,
            // resizing each from its Tag scaled by nx horizontally and ny vertically; a control
            // whose Tag is null is skipped together with all of its children.
            foreach (Control con in cons.Controls)
            {
                if (null != con.Tag)
                {
                    // The Tag must be the five-part "width;height;left;top;fontSize" string
                    // written by SetTag; a Tag in any other form makes the conversions below
                    // throw, and nothing here catches it.
                    string[] mytag = con.Tag.ToString().Split(';');

                    //计算小数坐标
                    for (int i = 0; i < mytag.Length - 1; ++i)
                    {
                        // Each part but the last is cut at the first '.' or '/'; the font size
                        // keeps its fraction, so a stored 8.25 scales as 8.25.
                        if (mytag[i].Contains('.'))
                        {
                            // SetTag writes the first four parts as integers, so this cut only
                            // changes Tag text set some other way, such as "12.7" becoming "12".
                            mytag[i] = mytag[i].Split('.')[0];
                        }
                        if (mytag[i].Contains('/'))
                        {
                            mytag[i] = mytag[i].Split('/')[0];
                        }
                    }
                    // Example: Tag "200;100;10;20;9" with nx 1.5 and ny 2 gives width 300, height
                    // 200, left 15, top 40 and font size 18; Convert.ToInt32 rounds the float
                    // product to the nearest integer rather than truncating it.
                    con.Width = Convert.ToInt32(Convert.ToSingle(mytag[0]) * nx);
                    con.Height = Convert.ToInt32(Convert.ToSingle(mytag[1]) * ny);
                    con.Left = Convert.ToInt32(Convert.ToSingle(mytag[2]) * nx);
                    con.Top = Convert.ToInt32(Convert.ToSingle(mytag[3]) * ny);
                    // The font follows the vertical factor only, so a form stretched wider but not
                    // taller keeps its text size.
                    Single currentSize = Convert.ToSingle(mytag[4]) * ny;
                    // A new Font has to be built because Font objects are immutable; name, style
                    // and unit are carried over from the current font.
                    con.Font = new Font(con.Font.Name, currentSize, con.Font.Style, con.Font.Unit);

                    // The recursion sits inside the Tag check, so children of an untagged
                    // container keep their size and position.
                    if (con.Controls.Count > 0)
                    {
                        SetControls(nx, ny, con);
                    }
                }

            }
        }

        //保存部件之前的坐标
        public static void SetTag(Control cons)
        {
            // Stores each descendant's current geometry and font size in its Tag, replacing
            // whatever the Tag held, so SetControls has a baseline to scale from.
            foreach (Control con in cons.Controls)
            {
                // Width, height, left and top are integers and the font size is a float, giving
                // for example "200;100;10;20;8.25".
                con.Tag = con.Width + ";" + con.Height + ";" + con.Left + ";" + con.Top + ";" + con.Font.Size;
                if (con.Controls.Count > 0)
                {
                    SetTag(con);
                }
            }
        }

        /// <summary>
        /// Accepts only dotted-decimal IPv4 text with exactly four all-digit parts, each from 0 to
        /// 255; any exception inside, including from a null argument, yields false instead of
        /// propagating.
        /// </summary>
        public static bool check_ip_ok(string ip)
        {
            try
            {
                // Each part must be non-empty and digits only, so signs, spaces and empty parts as
                // in "1..2.3" fail, while leading zeros such as "010" pass.
                Regex re = new Regex(@"^[0-9]\d*$");
                if (!ip.Contains("."))
                {
                    return false;
                }
                string[] str = ip.Split('.');
                // Text such as "1.2.3" or "1.2.3.4.5" fails here.
                if (4 != str.Length)
                {
                    return false;
                }
                if (!re.IsMatch(str[0]))
                {
                    return false;
                }
                if (!re.IsMatch(str[1]))
                {
                    return false;
                }
                if (!re.IsMatch(str[2]))
                {
                    return false;
                }
                if (!re.IsMatch(str[3]))
                {
                    return false;
                }
                // Convert.ToInt16 throws OverflowException above 32767, so a part such as "99999"
                // reaches the catch and returns false, while "256" fails this range test.
                if (Convert.ToInt16(str[0]) > 255 || Convert.ToInt16(str[0]) < 0)
                {
                    return false;
                }
                if (Convert.ToInt16(str[1]) > 255 || Convert.ToInt16(str[1]) < 0)
                {
                    return false;
                }
                if (Convert.ToInt16(str[2]) > 255 || Convert.ToInt16(str[2]) < 0)
                {
                    return false;
                }
                if (Convert.ToInt16(str[3]) > 255 || Convert.ToInt16(str[3]) < 0)
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception )
            {
                return false;
            }
            
        }


        //关闭status等后台exe
        public static bool shutdown_exes()
        {
            // Kills each running process whose name equals either helper process name and waits
            // for it to exit before moving on to the next.
            try
            {
                Process[] ps = System.Diagnostics.Process.GetProcesses();
                foreach (Process p in ps)
                {
                    if (p.ProcessName.Equals(G_para.status_exe_process_name))
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                    else if (p.ProcessName.Equals(G_para.wlanset_exe_process_name))
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure, such as Kill being refused, ends the loop early, so later matching
                // processes stay running; the message is shown and false is returned.
                INIFileUtil.show_ex_msg("cd_files.shutdown_exes ex:\n" + ex.Message);
                return false;
            }
        }

        //创建开始菜单快捷方式
        public static bool create_shortcut_autostart(string selectPrinter_usb_name)
        {
            // Builds shortcuts in the all-users Start-menu subfolder and the all-users Startup
            // folder, each only when its .lnk is missing, so repeated calls leave existing ones
            // alone; the G_para path pieces are joined by plain concatenation, so they must carry
            // their own separators.
            try
            {

                // The folder has to exist before WshShell can save a shortcut into it.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name);
                }
                // Uninstall entry: it targets the manager executable inside G_para.files_folder.
                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_uninstall))
                {
                    WshShell shell = new WshShell();
                    IWshShortcut shortcut;
                    shortcut = (IWshShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_uninstall);
                    shortcut.TargetPath = G_para.files_folder + "EvraRio Driver Manager.exe";
                    shortcut.IconLocation = G_para.ico_destfolderpath;
                    shortcut.WindowStyle = 1;
                    // After Save writes the .lnk, the file is made read-only, which is why
                    // del_shortcut_autostart resets attributes to Normal before deleting.
                    shortcut.Save();
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_uninstall))
                    {
                        File.SetAttributes(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_uninstall, FileAttributes.ReadOnly); 
                    }
                }
                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_monitor_status))
                {
                    WshShell shell = new WshShell();
                    IWshShortcut shortcut;

                    shortcut = (IWshShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_monitor_status);
                    shortcut.TargetPath = G_para.monitor_destfolder + "EvraRio_monitor.exe";
                    shortcut.WindowStyle = 1;
                    shortcut.IconLocation = G_para.ico_destfolderpath;
                    shortcut.Save();
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_monitor_status))
                    {
                        File.SetAttributes(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_monitor_status, FileAttributes.ReadOnly);
                    }
                }
                // The wireless setup shortcut is made only when the selected model is one of these
                // four; any other model gets the uninstall and monitor shortcuts only.
                if (selectPrinter_usb_name == BELTARIA2010NW.usb_name
                    || selectPrinter_usb_name == BELTARIA2010W.usb_name
                    || selectPrinter_usb_name == BELTARIA2210NW.usb_name
                    || selectPrinter_usb_name == BELTARIA2210W.usb_name)
                {
                    if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_wlanset_name))
                    {
                        WshShell shell = new WshShell();
                        IWshShortcut shortcut;

                        shortcut = (IWshShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_wlanset_name);
                        shortcut.TargetPath = G_para.wlanSet_destfolder + "EvraRio_WlanSet.exe";
                        shortcut.IconLocation = G_para.ico_destfolderpath;
                        shortcut.WindowStyle = 1;
                        shortcut.Save();
                        if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_wlanset_name))
                        {
                            File.SetAttributes(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_wlanset_name, FileAttributes.ReadOnly); 
                        }
                    }
                }
                // A second monitor shortcut in the common Startup folder starts the monitor at
                // each user logon.
                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup) + G_para.startmanu_monitor_status))
                {
                    WshShell shell = new WshShell();
                    IWshShortcut shortcut;

                    shortcut = (IWshShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup) + G_para.startmanu_monitor_status);
                    shortcut.TargetPath = G_para.monitor_destfolder + "EvraRio_monitor.exe";
                    shortcut.WindowStyle = 1;
                    shortcut.IconLocation = G_para.ico_destfolderpath;
                    shortcut.Save();
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup) + G_para.startmanu_monitor_status))
                    {
                        File.SetAttributes(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup) + G_para.startmanu_monitor_status, FileAttributes.ReadOnly);
                    }
                }
                //add firewall
                LANprinter.addFirewallExe(G_para.monitor_destfolder + "EvraRio_monitor.exe");
                // start_exe launches the monitor through the Start-menu shortcut handled above, so
                // it runs after that shortcut is in place.
                start_exe();
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure, including from the firewall call, skips start_exe and returns
                // false; shortcuts already saved stay in place.
                INIFileUtil.show_ex_msg("cd_files.create_shortcut_autostart ex:\n"+ex.Message);
                return false;
            }
        }

        //删除快捷方式
        public static bool del_shortcut_autostart(string selectPrinter_usb_name)
        {
            // Stops the helpers, then deletes each shortcut only when no installed print queue
            // still needs it, and finally removes the empty folder together with the uninstall
            // registry key.
            try
            {
                cd_files.shutdown_exes();
                // Eight model driver names; a queue belongs to a model when its DriverName equals
                // one of these or the same name with "_NET" appended.
                string[] printMap = new string[] 
                                        {
                                            BELTARIA2010NW.usb_name,BELTARIA2010N.usb_name,BELTARIA2010W.usb_name,BELTARIA2010.usb_name,
                                            BELTARIA2210NW.usb_name,BELTARIA2210N.usb_name,BELTARIA2210W.usb_name,BELTARIA2210.usb_name
                                        };
                string monitorPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_monitor_status;
                string wlansetPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_wlanset_name;
                string autorunMonitorPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup) + G_para.startmanu_monitor_status;
                // Existence is captured at entry, before any deletion, and these flags drive the
                // decisions below.
                bool monitorExist = File.Exists(monitorPath);
                bool wlansetExist = File.Exists(wlansetPath);
                bool monitorAutorunExist = File.Exists(autorunMonitorPath);

                // One WMI query of all print queues is enumerated twice below.
                ManagementObjectSearcher search = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Printer");
                ManagementObjectCollection collection = search.Get();

                // The wireless setup shortcut is deleted only when no queue using one of the four
                // models' drivers remains, plain or "_NET".
                if (wlansetExist)
                {
                    bool printerExist = false;
                    foreach (ManagementObject o in collection)
                    {
                        string driverName = (string)o.GetPropertyValue("DriverName");
                        if (driverName.Equals(BELTARIA2010NW.usb_name)
                            || driverName.Equals(BELTARIA2010NW.usb_name+"_NET")
                            || driverName.Equals(BELTARIA2010W.usb_name)
                            || driverName.Equals(BELTARIA2010W.usb_name + "_NET")
                            || driverName.Equals(BELTARIA2210NW.usb_name)
                            || driverName.Equals(BELTARIA2210NW.usb_name + "_NET")
                            || driverName.Equals(BELTARIA2210W.usb_name)
                            || driverName.Equals(BELTARIA2210W.usb_name + "_NET")
                            )
                        {
                            printerExist = true;
                            break;
                        }
                    }
                    if (!printerExist)
                    {
                        // create_shortcut_autostart saves shortcuts read-only, and File.Delete
                        // throws UnauthorizedAccessException on a read-only file, so the attribute
                        // is cleared first.
                        File.SetAttributes(wlansetPath, FileAttributes.Normal);
                        File.Delete(wlansetPath);
                    }
                }
                // Stays true only if no queue uses any of the eight models' drivers, plain or
                // "_NET".
                bool allUninstalled = true;
                foreach (ManagementObject o in collection)
                {
                    string driverName = (string)o.GetPropertyValue("DriverName");
                    foreach (string usb in printMap)
                    {
                        if (driverName.Equals(usb) || driverName.Equals(usb + "_NET"))
                        {
                            allUninstalled = false;
                        }
                    }
                }

                // With no model queue left, the Start-menu monitor shortcut is deleted; otherwise
                // the monitor stopped at the start is launched again through that shortcut.
                if (monitorExist && allUninstalled)
                {
                    File.SetAttributes(monitorPath, FileAttributes.Normal);
                    File.Delete(monitorPath);
                }
                else if (monitorExist)
                {
                    if (!allUninstalled)
                    {
                        start_exe();
                    }
                }
                // The Startup copy follows the same rule, without any relaunch.
                if (monitorAutorunExist && allUninstalled)
                {
                    File.SetAttributes(autorunMonitorPath, FileAttributes.Normal);
                    File.Delete(autorunMonitorPath);
                }

                // Checked again after the deletions above, unlike the flags captured at entry.
                bool any_status_exist = File.Exists(monitorPath) || File.Exists(wlansetPath);
                // The uninstall shortcut is deleted only when neither the monitor nor the wireless
                // setup shortcut is left in the Start-menu folder.
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_uninstall) && !any_status_exist)
                {
                    File.SetAttributes(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_uninstall, FileAttributes.Normal);
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_uninstall);
                }
                // The folder and registry key go only when the folder holds no files and no
                // subfolders, since Directory.Delete without recursion throws on a non-empty
                // folder; a missing folder makes GetDirectories throw, which lands in the catch
                // and returns false.
                if (Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name).Length == 0 
                    && Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name).Length == 0)
                {
                    Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name);
                    // This is the same key path that reg_install writes.
                    regeditExec.deleteReg(G_para.reg_uninstall + "\\" + G_para.ins_name);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // A failure part way leaves the deletions already done in place and returns false.
                INIFileUtil.show_ex_msg("cd_files.create_shortcut_autostart ex:\n" + ex.Message);
                return false;
            }   
        }

        //关闭后台exe
        public static bool del_exe_files(string selectPrinter_usb_name)
        {
            // Only stops the helper processes; shutdown_exes catches and shows its own errors, so
            // this returns true even when stopping failed.
            try
            {
                cd_files.shutdown_exes();
                return true;
            }
            catch (System.Exception ex)
            {
                INIFileUtil.show_ex_msg("cd_files.del_exe_files ex:\n" + ex.Message);
                return false;
            }

        }

        //删除驱动相关文件
        public static bool del_driver_files(byte tt, string selectPrinter_usb_name)
        {
            // Deletes files, never subfolders, directly inside each folder of G_para.path_uni,
            // choosing them by name pattern according to tt; a tt other than 0, 1 or 2 deletes
            // nothing and still returns true.
            try
            {
                switch (tt)
                {
                    // With usb_name "X", "X_a.dll" is deleted while "X_WLAN.dll" and "XN_a.dll"
                    // are kept; the "_WLAN" test looks at the full path, folder names included.
                    case 0://卸载USB打印机驱动
                        for (int i = 0; i < G_para.path_uni.Length; i++)
                        {
                            string path = G_para.path_uni[i];
                            DirectoryInfo folder = new DirectoryInfo(path);
                            folder.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                            // Failures on the folder itself, such as a missing path, escape the
                            // per-file try and end the whole method through the outer catch, so
                            // later folders are not processed.
                            File.SetAttributes(path, FileAttributes.Normal);//去掉文件夹属性
                            FileSystemInfo[] FileArr = folder.GetFileSystemInfos();
                            foreach (FileSystemInfo file in FileArr)
                            {
                                if (!(file is DirectoryInfo))
                                {
                                    // A file that cannot be deleted, for example one in use, is
                                    // skipped silently and the loop goes on.
                                    try
                                    {
                                        if (file.Name.StartsWith(selectPrinter_usb_name + "_")
                                            && !file.FullName.Contains("_WLAN"))
                                        {
                                            File.Delete(file.FullName);
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                        }
                        break;
                    case 1://卸载网络打印机驱动
                        for (int i = 0; i < G_para.path_uni.Length; i++)
                        {
                            string path = G_para.path_uni[i];
                            DirectoryInfo folder = new DirectoryInfo(path);
                            folder.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                            File.SetAttributes(path, FileAttributes.Normal);//去掉文件夹属性
                            FileSystemInfo[] FileArr = folder.GetFileSystemInfos();
                            foreach (FileSystemInfo file in FileArr)
                            {
                                if (!(file is DirectoryInfo))
                                {
                                    try
                                    {
                                        // Network files use the model name followed by "N_", so
                                        // with usb_name "X" only names like "XN_a.dll" match.
                                        if (file.Name.StartsWith(selectPrinter_usb_name + "N_"))
                                        {
                                            File.Delete(file.FullName);
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                        }
                        break;
                    case 2://卸载无线打印机驱动
                        for (int i = 0; i < G_para.path_uni.Length; i++)
                        {
                            string path = G_para.path_uni[i];
                            DirectoryInfo folder = new DirectoryInfo(path);
                            folder.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                            File.SetAttributes(path, FileAttributes.Normal);//去掉文件夹属性
                            FileSystemInfo[] FileArr = folder.GetFileSystemInfos();
                            foreach (FileSystemInfo file in FileArr)
                            {
                                if (!(file is DirectoryInfo))
                                {
                                    // Both tests run on the full path, so with usb_name "X" a file
                                    // such as "X_WLAN.dll" matches, and folder names in the path
                                    // can also satisfy them.
                                    if (file.FullName.Contains(selectPrinter_usb_name + "_") && file.FullName.Contains("_WLAN"))
                                    {
                                        try
                                        {
                                            File.Delete(file.FullName);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                INIFileUtil.show_ex_msg("cd_files.del_driver_files ex:\n" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Cycles the named service three times: each pass stops it if needed, waits until stopped,
        /// starts it and waits until running; these waits have no timeout, so a service that never
        /// reaches the state blocks the caller, and errors are not caught here.
        /// </summary>
        public static void restart_serv(string srname)
        {
            ServiceController srvCtrl = new ServiceController(srname);
            // After the first pass the service is running, so the next two passes each do a full
            // stop and start.
            for (int i = 0; i < 3; i++)
            {
                if (ServiceControllerStatus.Stopped != srvCtrl.Status)
                {
                    // Start throws unless the service is stopped; one already stopping is waited
                    // for.
                    if (ServiceControllerStatus.StopPending != srvCtrl.Status)
                        srvCtrl.Stop();
                    srvCtrl.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                srvCtrl.Start();
                srvCtrl.WaitForStatus(ServiceControllerStatus.Running);
            }
        }

        /// <summary>
        /// Launches the monitor through its Start-menu shortcut only when no process named
        /// G_para.status_exe_process_name is running, so repeated calls do not start a second copy.
        /// </summary>
        public static void start_exe()
        {
            try
            {
                bool running = false;
                Process[] ps = System.Diagnostics.Process.GetProcesses();
                foreach (Process p in ps)
                {
                    if (p.ProcessName.Equals(G_para.status_exe_process_name))
                    {
                        running = true;
                    }
                }
                if (!running)
                {
                    // Process.Start is given the .lnk path and the shell opens the shortcut; if
                    // the shortcut is missing the exception is shown and nothing else happens.
                    Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name + G_para.startmanu_monitor_status);
                }
            }
            catch (System.Exception ex)
            {
                INIFileUtil.show_ex_msg("cd_files.start_exe ex:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Holds three Win32_Printer properties: DeviceID is used as the queue name in later WMI
        /// queries, and DriverName decides which drivers may be deleted.
        /// </summary>
        public class PrinterInfo
        {
            public string DeviceID
            {
                get;
                set;
            }
            public string PortName
            {
                get;
                set;
            }
            public string DriverName
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Returns queues for the selected model first, then queues of every other model in
        /// G_para.PrintersMap, each matched on the USB or "_NET" driver name.
        /// </summary>
        public static List<PrinterInfo> getInstalledPrinters(string selectedPrinterName)
        {
            // Each returned entry has a DriverName equal to a known model name or that name plus
            // "_NET"; an empty list means no such queue is installed.
            List<PrinterInfo> printers = new List<PrinterInfo>();

            // 查询WMI来获取打印机信息  
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Printer");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                // A null WMI property would make ToString throw; the method has no catch, so
                // errors reach the caller.
                string driverName = queryObj["DriverName"].ToString();
                if (driverName.Equals(selectedPrinterName) || driverName.Equals(selectedPrinterName + "_NET"))
                {
                    PrinterInfo printer = new PrinterInfo
                    {
                        DeviceID = queryObj["DeviceID"].ToString(),
                        PortName = queryObj["PortName"].ToString(),
                        DriverName = driverName
                    };
                    printers.Add(printer);
                }
            }

            // The known model names minus the selected one, so the second pass cannot add the
            // selected model's queues a second time.
            List<string> printList = new List<string>(G_para.PrintersMap);
            printList.RemoveAll(str_eq => { return str_eq == selectedPrinterName; });

            // Get runs the WMI query again rather than reusing the first result.
            foreach (ManagementObject queryObj in searcher.Get())
            {
                string driverName = queryObj["DriverName"].ToString();

                foreach (string pName in printList)
                {
                    // Example: with selected "A" and map {"A","B"}, a queue using "A_NET" enters
                    // in the first pass and one using "B" in the second.
                    if (driverName.Equals(pName) || driverName.Equals(pName + "_NET"))
                    {
                        PrinterInfo printer = new PrinterInfo
                        {
                            DeviceID = queryObj["DeviceID"].ToString(),
                            PortName = queryObj["PortName"].ToString(),
                            DriverName = driverName
                        };
                        printers.Add(printer);
                    }
                }
            }
            return printers;
        }

        /// <summary>
        /// Deletes the given print queues only when none of them has a print job, and returns the
        /// names of the queues that do; an empty result means deletion was tried for every queue.
        /// </summary>
        public static List<string> DeletePrintersIcon(List<PrinterInfo> printers)
        {
            List<string> printIconList = new List<string>();
            foreach (var printer in printers)
            {
                try
                {
                    // Win32_PrintJob names take the form "printer, job id", so the LIKE pattern
                    // "name,%" selects this queue's jobs; backslashes and single quotes are
                    // escaped for WQL.
                    string printerName = printer.DeviceID;

                    // 查询打印机状态，检查是否有正在打印的任务  
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                        $"SELECT * FROM Win32_PrintJob WHERE Name LIKE '{printerName.Replace("\\", "\\\\").Replace("'", "\\'")},%'");

                    // A single busy queue is enough to cancel every deletion below.
                    if (searcher.Get().Count > 0)
                    {
                        printIconList.Add(printerName);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // A failed job query is shown, and that queue counts as having no jobs.
                    INIFileUtil.show_ex_msg("Select PrintJob Err:" + ex.Message);
                }
            }

            // Either every queue is tried for deletion or none is, depending only on whether any
            // busy queue was found.
            if (printIconList.Count <= 0)
            {


                foreach (var printer in printers)
                {
                    try
                    {
                        string printerName = printer.DeviceID;
                        // 最后，删除打印机本身  
                        var printerDelete = new ManagementObjectSearcher("root\\CIMV2",
                             $"SELECT * FROM Win32_Printer WHERE Name = '{printerName.Replace("\\", "\\\\").Replace("'", "\\'")}'");
                        // Only the first matching instance is deleted, then the loop stops.
                        foreach (var managementObject in printerDelete.Get())
                        {
                            managementObject.Delete();
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one queue is shown and the remaining queues are still
                        // tried.
                        INIFileUtil.show_ex_msg("Delete Printer Icon Err:" + ex.Message);
                    }
                }
            }
            return printIconList;
        }

        /// <summary>
        /// Deletes the drivers of the queues being removed, except any driver that an installed
        /// queue outside that set still uses.
        /// </summary>
        public static void ClearPrintersDriver(List<PrinterInfo> printers, List<PrinterInfo> installedPrinters)
        {
            List<string> driverList = new List<string>();
            foreach (var p in printers)
            {
                driverList.Add(p.DriverName);
            }
            // Distinct keeps each driver once, so a single Remove below drops it entirely.
            driverList = driverList.Distinct().ToList();

            // Installed queues whose DeviceID matches none of the removed ones, that is, the
            // queues that stay.
            List<PrinterInfo> tempPrinters = new List<PrinterInfo>(installedPrinters);
            foreach (var p in installedPrinters)
            {
                string deviceId = p.DeviceID;
                foreach (var d in printers)
                {
                    if (d.DeviceID.Equals(deviceId))
                    {
                        tempPrinters.Remove(p);
                    }
                }
            }
            // Example: removing P1 (driver A) while P1 (A), P2 (A) and P3 (B) are installed leaves
            // P2 and P3; A is still used by P2, so no driver is deleted.
            if (tempPrinters.Count > 0)
            {
                foreach (var p in tempPrinters)
                {
                    string driverName = p.DriverName;
                    if (driverList.Contains(driverName))
                        driverList.Remove(driverName);
                }
            }


            // 确保Spooler服务正在运行  
            ControlService("Spooler", ServiceControllerStatus.Running);

            // 清除不再使用的打印机驱动程序  
            if (driverList.Count > 0)
            {
                // The Spooler has just been asked to run, though ControlService swallows failures;
                // each remaining driver is then passed to LANprinter.DeletePrinterDriver with null
                // for the first two arguments.
                foreach (var driver in driverList)
                {
                    LANprinter.DeletePrinterDriver(null,null, driver);
                }
            }
        }
        /// <summary>
        /// Uninstalls the first given queue's driver through USBprinter only when the given queues
        /// are at least as many as the installed ones; with fewer given, the driver is left
        /// installed.
        /// </summary>
        public static void ClearPrinterINF(List<PrinterInfo> printers, List<PrinterInfo> installedPrinters)
        {
            bool printerINFInUse = false;
            // Only the counts are compared, not which queues the two lists hold.
            if (printers.Count < installedPrinters.Count)
            {
                printerINFInUse = true;
            }

            if (!printerINFInUse)
            {
                // printers must be non-empty here: with both lists empty this indexing throws, and
                // nothing catches it.
                USBprinter.uninstallPrinter(printers[0].DriverName);
            }


        }

        /// <summary>
        /// Moves a service to Stopped or Running and waits up to 30 seconds; any other desired
        /// status leaves the service untouched.
        /// </summary>
        public static void ControlService(string serviceName, ServiceControllerStatus desiredStatus)
        {
            OutputDebugStr("ControlService:");
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    if (desiredStatus == ServiceControllerStatus.Stopped)
                    {
                        // 仅在服务未停止时尝试停止  
                        if (service.Status != ServiceControllerStatus.Stopped)
                        {
                            service.Stop();
                            // On timeout WaitForStatus throws
                            // System.ServiceProcess.TimeoutException, which the catch below turns
                            // into a debug message, so callers never see a failure.
                            service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                            OutputDebugStr("ControlService:"+ serviceName +"stopped success");
                        }
                    }
                    else if (desiredStatus == ServiceControllerStatus.Running)
                    {
                        // 仅在服务未运行时尝试启动  
                        if (service.Status != ServiceControllerStatus.Running)
                        {
                            service.Start();
                            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                            OutputDebugStr("ControlService:" + serviceName + "start success");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go only to the debugger output, not to the user.
                OutputDebugStr("ControlService Error:" + serviceName + ex.Message);
            }
        }


        /// <summary>
        /// Prefixes every message with a fixed marker before handing it to the kernel32
        /// OutputDebugString call.
        /// </summary>
        public static void OutputDebugStr(string msg)
        {
            OutputDebugString("********SetUp********" + msg);
        }

        /// <summary>
        /// Writes the uninstall registry entry under G_para.reg_uninstall plus the installer name;
        /// del_shortcut_autostart deletes that key once the Start-menu folder is empty.
        /// </summary>
        public static void reg_install()
        {
            try
            {
                regeditExec.createRegFolder(G_para.reg_uninstall + "\\" + G_para.ins_name);

                // The uninstall command is this executable's file name inside G_para.files_folder
                // followed by " /d", so it only works if a copy with the same name is there.
                regeditExec.createRegKV(G_para.reg_uninstall + "\\" + G_para.ins_name,
                    G_para.reg_UninstallString, G_para.files_folder + Path.GetFileName(Application.ExecutablePath) + " /d", Microsoft.Win32.RegistryValueKind.String);

                regeditExec.createRegKV(G_para.reg_uninstall + "\\" + G_para.ins_name,
                    G_para.reg_DisplayName, G_para.ins_name, Microsoft.Win32.RegistryValueKind.String);

                // NoRepair and NoModify are written as DWORD values, with the value handed to
                // regeditExec as the string "1".
                regeditExec.createRegKV(G_para.reg_uninstall + "\\" + G_para.ins_name,
                   G_para.reg_NoRepair, "1", Microsoft.Win32.RegistryValueKind.DWord);

                regeditExec.createRegKV(G_para.reg_uninstall + "\\" + G_para.ins_name,
                    G_para.reg_NoModify, "1", Microsoft.Win32.RegistryValueKind.DWord);

                regeditExec.createRegKV(G_para.reg_uninstall + "\\" + G_para.ins_name,
                    G_para.reg_Publisher, "ExampleCorp", Microsoft.Win32.RegistryValueKind.String);

                regeditExec.createRegKV(G_para.reg_uninstall + "\\" + G_para.ins_name,
                    G_para.reg_DisplayVersion, G_para.tool_version, Microsoft.Win32.RegistryValueKind.String);

                // EstimatedSize is a fixed DWORD, not measured from the installed files.
                regeditExec.createRegKV(G_para.reg_uninstall + "\\" + G_para.ins_name,
                    G_para.reg_EstimatedSize, "140988", Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch (System.Exception ex)
            {
                // A failure part way leaves the values already written in place and is only
                // reported.
                INIFileUtil.show_ex_msg("cd_files.reg_install ex:"+ex.Message);
            }

        }

    }
}
