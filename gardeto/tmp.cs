/*
 * Static fields for the chosen device (name, pid, vid, status, drum, ip and hotspot), all starting
 * as empty strings.
 */
namespace gardeto
{
    /// <summary>
    /// 当前选择的设备
    /// </summary>
    class tmp
    {
        public static string dev_name = "";
        public static string dev_pid = "";
        public static string dev_vid = "";
        public static string dev_status = "";
        public static string dev_drum = "";
        public static string dev_ip = "";
        public static string dev_hotspot = "";
    }
}
