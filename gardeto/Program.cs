/*
 * Starts the status monitor: turns on visual styles and GDI-based text rendering, then runs Form1
 * on a single-threaded apartment thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace gardeto
{
    static class Program
    {
        /// <summary>
        /// 状态监视程序入口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
