namespace new_ui_ins
{
    class USBprinter
    {
        /// <summary>
        /// 从驱动库删除型号的驱动包（MODEL.inf），"_NET" 驱动属于其型号的包
        /// </summary>
        public static void uninstallPrinter(string driverName)
        {
            string model = driverName.EndsWith("_NET") ? driverName.Substring(0, driverName.Length - 4) : driverName;
            string output;
            if (INIFileUtil.run_cmd("pnputil", "/delete-driver " + model + ".inf /uninstall /force", out output) != 0)
            {
                INIFileUtil.show_ex_msg("uninstallPrinter error:" + output);
            }
        }
    }
}
