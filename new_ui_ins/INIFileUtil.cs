/*
 * Runs external commands with no window and their standard output captured, and shows messages.
 * install_with_pnputil builds on run_cmd and turns a non-zero exit into an exception carrying
 * pnputil's output.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace new_ui_ins
{
    class INIFileUtil
    {
        /// <summary>
        /// 弹框提示错误
        /// </summary>
        public static void show_ex_msg(string msg)
        {
            MessageBox.Show(msg);
        }

        /// <summary>
        /// 用 pnputil 安装驱动，失败时抛出 pnputil 的输出
        /// </summary>
        public static void install_with_pnputil(string infpath)
        {
            string output;
            // The inf path is quoted so that a path with spaces reaches pnputil as one argument.
            if (run_cmd("pnputil", "/add-driver \"" + infpath + "\" /install", out output) != 0)
            {
                throw new Exception(output);
            }
        }

        /// <summary>
        /// 运行命令并等待结束，返回退出码
        /// </summary>
        public static int run_cmd(string file, string args, out string output)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            using (Process p = Process.Start(psi))
            {
                // Output is read to the end before waiting, so a full pipe cannot stall the child
                // while this waits; standard error is not captured.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
