/*
 * Removes a model's driver package from the driver store: it parses pnputil /enum-drivers for the
 * package whose original name is MODEL.inf, then deletes it by its published name.
 */
using System;
using System.Linq;

namespace new_ui_ins
{
    class USBprinter
    {
        /// <summary>
        /// 从驱动库删除型号的驱动包（原始名称 MODEL.inf，按发布名称 oem&lt;N&gt;.inf 删除），"_NET" 驱动属于其型号的包
        /// </summary>
        public static void uninstallPrinter(string driverName)
        {
            string model = driverName.EndsWith("_NET") ? driverName.Substring(0, driverName.Length - 4) : driverName;
            string output;
            string published = null;
            INIFileUtil.run_cmd("pnputil", "/enum-drivers", out output);
            // 每个驱动包一段：第一行是发布名称，第二行是原始名称（标签随 Windows 的语言而变）
            string[] lines = output.Replace("\r", "").Split('\n');
            // The bound i + 1 < lines.Length keeps the look-ahead line in range.
            for (int i = 0; i + 1 < lines.Length; i++)
            {
                // A block starts at the first line or after a blank one; "Published Name:
                // oem12.inf" followed by "Original Name: beltaria2010.inf" gives "oem12.inf" for
                // BELTARIA2010, and if several blocks match, the last one wins.
                if ((i == 0 || lines[i - 1].Trim() == "") && lines[i].Trim() != ""
                    && last_word(lines[i + 1]).Equals(model + ".inf", StringComparison.OrdinalIgnoreCase))
                {
                    published = last_word(lines[i]);
                }
            }
            if (published == null || INIFileUtil.run_cmd("pnputil", "/delete-driver " + published + " /uninstall /force", out output) != 0)
            {
                INIFileUtil.show_ex_msg("uninstallPrinter error:" + output);
            }
        }

        private static string last_word(string line)
        {
            // The value is the last piece after splitting on spaces, tabs and ASCII or full-width
            // colons, whatever the language of the label.
            return line.Split(' ', '\t', ':', '：').Last();
        }
    }
}
