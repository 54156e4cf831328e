using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace new_ui_ins
{
    class filesExec
    {
        /// <summary>
        /// Copies the tree over any files already there and leaves the source in place. Any
        /// exception is shown and ends only the current call, so a failed item skips the rest of
        /// that folder while sibling folders still copy.
        /// </summary>
        public static void cutFolder(string old_path, string new_path)
        {
            try
            {
                if (!Directory.Exists(new_path))
                    Directory.CreateDirectory(new_path);
                
                string[] diract = Directory.GetDirectories(old_path);
                string[] copy_files = Directory.GetFiles(old_path);

                if (copy_files.Length > 0)
                {
                    for (int z = 0; z < copy_files.Length; z++)
                    {
                        // An existing target file is overwritten, e.g. when installing again.
                        File.Copy(old_path + "\\" + Path.GetFileName(copy_files[z]), new_path + "\\" + Path.GetFileName(copy_files[z]), true);
                    }
                }

                if (diract.Length > 0)
                {
                    for (int z = 0; z < diract.Length; z++)
                    {
                        string[] head_from_path = Directory.GetDirectories(old_path + "\\" + Path.GetFileName(diract[z]));

                        // Each subfolder recurses with its own try, so its failures stay inside
                        // it.
                        cutFolder(old_path + "\\" + Path.GetFileName(diract[z]), new_path + "\\" + Path.GetFileName(diract[z]));
                    }
                }
            }
            catch (System.Exception ex)
            {
                INIFileUtil.show_ex_msg("filesExec.cutFolder ex:\n" + ex.Message);
            }
        }
    }
}
