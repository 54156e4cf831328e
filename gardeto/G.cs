/*
 * Holds process-wide static state; status is written by the UDP listener in printers and read by
 * net_status.get_status when SNMP gets no answer.
 */
using System.Collections.Generic;

namespace gardeto
{
    /// <summary>
    /// 共享状态
    /// </summary>
    class G
    {
        //启动时设备状态未知，同插入USB之后
        public static bool usbReset = true;
        public static bool SleepStatus = false;
        public static int initeTime = 0;
        public static string status = "";
        public static string drum = "0";
        public static string device_Name = "";
        public static List<string> vid_pid = new List<string>();
        public static int lanIndex = 0;
        public static string status_Code = "";
    }
}
