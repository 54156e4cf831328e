/*
 * Shares two fixed device strings and an index that picks one of them.
 */
namespace new_ui_ins
{
    class pidvid
    {
        public static string[] devname_pidvid = new string[] { "G&B-1402dn", "356c&003d" };
        /// <summary>
        /// Starts at 0, which picks the first entry of devname_pidvid.
        /// </summary>
        public static int devindex = 0;


    }
}
