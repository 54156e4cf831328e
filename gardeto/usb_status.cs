/*
 * Queries USB printer status and drum level through readdev.dll and caches results in G so brief
 * failures and sleep do not change the display. Once a status code 2009 is seen, G.SleepStatus is
 * set and later calls return "2009,Sleep" without querying, until Form1 sets G.usbReset on a USB
 * change. The remaining methods read per-model configuration values through func.IniReadConfValue.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;

namespace gardeto
{
    class usb_status
    {
        [DllImport("readdev.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr SYDALIA_get_status([MarshalAs(UnmanagedType.LPStr), In] string vid, [MarshalAs(UnmanagedType.LPStr)] string pid, [MarshalAs(UnmanagedType.LPStr)] string sta);

        [DllImport("readdev.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr SYDALIA_get_drum([MarshalAs(UnmanagedType.LPStr), In] string vid, [MarshalAs(UnmanagedType.LPStr)] string pid, [MarshalAs(UnmanagedType.LPStr)] string dru);


        /// <summary>
        /// While G.usbReset is false the error counter restarts at 0 on each call, so a
        /// "DEVICE_ERROR" reply returns the cached G.status. After a USB change, replies count up;
        /// the fourth consecutive error (G.initeTime 3 &gt; 2) is stored and returned.
        /// </summary>
        public static string get_status(string pid, string vid, string sta)
        {
            string ret = "";
            try
            {
                if (G.usbReset)
                {
                    G.SleepStatus = false;
                }
                else
                {
                    G.initeTime = 0;
                }
                if (G.SleepStatus)
                {
                    return "2009,Sleep";
                }
                // The native call takes vid before pid, the reverse of this method's parameters.
                IntPtr ptr = SYDALIA_get_status(vid, pid, sta);
                ret = Marshal.PtrToStringAnsi(ptr);

                string statusCode = "";
                if (ret.Contains(','))
                {
                    statusCode = ret.Split(',')[0];

                    if (statusCode.Equals("2009"))
                    {
                        G.SleepStatus = true;
                        G.usbReset = false;
                    }
                }


                if (ret.Equals("DEVICE_ERROR"))
                {
                    if (G.initeTime > 2)
                    {
                        G.status = ret;
                    }
                    else
                    {
                        G.initeTime++;
                        return G.status;
                    }
                }
                else
                {
                    G.status = ret;

                }
                return G.status;
            }
            catch (Exception ex)
            {
                // A null pointer from the library makes PtrToStringAnsi return null, and the
                // following Contains call throws, which also ends here.
                return "DEVICE_ERROR";
            }

        }

        /// <summary>
        /// The reply's level is the text between the last '=' and the last ';': "drum=75;" gives
        /// "75". Without both characters, G.drum keeps its last value until G.initeTime exceeds 2
        /// and then drops to "0". An exception returns "0" without changing G.drum.
        /// </summary>
        public static string get_drum(string pid, string vid, string dru)
        {
            string ret = "";
            string level = "0";
            try
            {
                if (G.SleepStatus) { return G.drum; }
                IntPtr ptr = SYDALIA_get_drum(vid, pid, dru);
                ret = Marshal.PtrToStringAnsi(ptr);
                if (ret.Contains("=") && ret.Contains(";"))
                {
                    int end = ret.LastIndexOf(';');
                    int start = ret.LastIndexOf('=');
                    if (start < end)
                    {
                        level = ret.Substring(start + 1, end - start - 1);
                        G.drum = level;
                    }
                }
                else
                {
                    if (G.initeTime > 2)
                    {
                        G.drum = "0";
                    }
                }
                return G.drum;
            }
            catch (Exception ex)
            {
                return "0";
            }

        }


        public static string get_name_from_pidvid(string vid, string pid)
        {
            // The section name is vid and pid joined by an underscore, read under the key "name".
            return func.IniReadConfValue(vid + "_" + pid, "name");
        }

        public static string get_vid_from_name(string name)
        {
            return func.IniReadConfValue(name, "vid");
        }

        public static string get_pid_from_name(string name)
        {
            return func.IniReadConfValue(name, "pid");
        }

        public static string get_status_str_from_name(string name)
        {
            return func.IniReadConfValue(name, "status_usb");
        }

        public static string get_drum_str_from_name(string name)
        {
            return func.IniReadConfValue(name, "drum_usb");
        }


        public static string get_drum_str_re_from_name(string name)
        {
            return func.IniReadConfValue(name, "drumRE");
        }

    }
}
