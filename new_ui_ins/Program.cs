/*
 * The first argument chooses the mode. A name in PrintersMap runs the install steps: cutFolder
 * from the startup folder to files_folder, a shortcut for that model, then the registry entry. No
 * argument or "/d" uninstalls, and any other argument does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace new_ui_ins
{
    static class Program
    {
        /// <summary>
        /// "EvraRio Driver Manager.exe" MODEL 安装；"/d" 或无参数卸载
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0 && G_para.PrintersMap.Contains(args[0]))
            {
                filesExec.cutFolder(Application.StartupPath, G_para.files_folder);
                cd_files.create_shortcut_autostart(args[0]);
                cd_files.reg_install();
            }
            else if (args.Length == 0 || args[0] == "/d")
            {
                List<cd_files.PrinterInfo> printers = cd_files.getInstalledPrinters("");
                if (printers.Count > 0)
                {
                    // If DeletePrintersIcon returns any names, they are shown one per line and
                    // uninstall stops before drivers or files are touched.
                    List<string> busy = cd_files.DeletePrintersIcon(printers);
                    if (busy.Count > 0)
                    {
                        INIFileUtil.show_ex_msg(string.Join("\n", busy));
                        return;
                    }
                    cd_files.ClearPrintersDriver(printers, printers);
                    cd_files.ClearPrinterINF(printers, printers);
                }
                foreach (string model in G_para.PrintersMap)
                {
                    // Each model's files are removed for tt 0, 1 and 2.
                    for (byte tt = 0; tt < 3; tt++)
                    {
                        cd_files.del_driver_files(tt, model);
                    }
                }
                cd_files.del_shortcut_autostart("");
            }
        }
    }
}
