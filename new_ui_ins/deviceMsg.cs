/*
 * Reads the print spooler's port list and restarts Windows services by name. GetPortNames calls
 * EnumPortsA twice. The first call has no buffer and only learns the byte count. The second fills
 * an unmanaged buffer of that size, after which each PORT_INFO_2 entry is copied into managed
 * memory and only the port names are kept. The PORT_INFO_2 struct and PortType flags describe the
 * layout the marshaler reads. restart_serv drives a ServiceController through stop and start,
 * blocking on each state change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices; 
using System.ServiceProcess;//控制服务的包

//获取打印机设备信息的端口、设备号等 设备主信息
namespace new_ui_ins
{
    class deviceMsg
    {
        #region usb printerport/默认设备
        //1-USB POS设备通常采用USB 虚拟COM端口，USB接口在PC上并没有物理端口，所以无法通过CreateFile打开该端口，可通过windows的
        //EnumPorts函数获取POS端口列表,该参数以\\.\COM11为格式

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int EnumPortsA(string pName, int Level, IntPtr pPorts, int cbBuf, ref int pcbNeeded, ref int pcReturned);


        /// <summary>
        /// USB POS设备通过此函数获取端口列表
        /// </summary>
        public static List<string> GetPortNames()
        {
            int returnValue = 0;  // 返回值
            Int32 cbBytesNeeded = 0;  // 结构体大小
            Int32 pcReturned = 0;   // 返回结构体数量
            IntPtr port = IntPtr.Zero;
            IntPtr tmpPort = IntPtr.Zero;
            // 返回值
            List<string> Ports = new List<string>();
            PORT_INFO_2[] PortInfo = null;

            // 获取缓冲区大小
            returnValue = deviceMsg.EnumPortsA("", 2, port, 0, ref cbBytesNeeded, ref pcReturned);

            // Nothing is allocated before the sizing call, so the try begins here and the finally
            // frees only a buffer that was actually allocated.
            try
            {
                port = Marshal.AllocHGlobal(cbBytesNeeded + 1);
                returnValue = deviceMsg.EnumPortsA("", 2, port, cbBytesNeeded, ref cbBytesNeeded, ref pcReturned);
                // 分配成功
                if (returnValue != 0)
                {
                    tmpPort = port;
                    // pcReturned now holds the number of entries the second call wrote. Each is
                    // copied out before the buffer is freed, and PtrToStructure creates managed
                    // strings, so the names stay valid after the finally runs.
                    PortInfo = new PORT_INFO_2[pcReturned];
                    for (int i = 0; i < pcReturned; i++)
                    {
                        PortInfo[i] = (PORT_INFO_2)Marshal.PtrToStructure(tmpPort, typeof(PORT_INFO_2));
                        // Steps to the next struct by its marshaled size, e.g. 0x100 plus 20 bytes
                        // gives 0x114 on x86 (four pointers and an int).
                        tmpPort = (IntPtr)((long)tmpPort + Marshal.SizeOf(typeof(PORT_INFO_2)));
                    }
                    tmpPort = IntPtr.Zero;
                }
                for (int i = 0; i < pcReturned; i++)
                {
                    Ports.Add(PortInfo[i].pPortname); //精准端口只能获取USB端口（为什么呢--因为USB虚拟端口）

                }
                return Ports;
            }
            finally
            {
                // 释放缓冲区
                if (IntPtr.Zero != port)
                {
                    Marshal.FreeHGlobal(port);
                    port = IntPtr.Zero;
                    tmpPort = IntPtr.Zero;
                }
            }

        }

        /// <summary>
        /// Sequential layout and ANSI strings match what EnumPortsA writes at level 2, and the
        /// field order and sizes set the stride used when walking the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PORT_INFO_2
        {
            public string pPortname;
            public string pMonitorName;
            public string pDescription;
            public PortType fPortType;
            internal int Reserved;
        }

        /// <summary>
        /// Flag values can be combined, e.g. write | read gives 0x3.
        /// </summary>
        [Flags]
        public enum PortType
        {
            write = 0x1,
            read = 0x2,
            redirected = 0x4,
            net_attached = 0x8
        }
        #endregion


        /// <summary>
        /// 重启服务
        /// </summary>
        /// <param name="srname"></param>
        public static void restart_serv(string srname)
        {

            ServiceController scontroller = new ServiceController(srname);

            // Start throws unless the service is stopped, so a running or paused service is
            // stopped first, and one already stopping is waited for.
            if (ServiceControllerStatus.Stopped != scontroller.Status)
            {
                //如果不在停止状态，则关闭服务
                if (ServiceControllerStatus.StopPending != scontroller.Status)
                    scontroller.Stop();
                // WaitForStatus without a timeout blocks until the state is reached. An unknown
                // service name throws when Status is read, and nothing here catches it.
                scontroller.WaitForStatus(ServiceControllerStatus.Stopped);
            }
            scontroller.Start();
            scontroller.WaitForStatus(ServiceControllerStatus.Running);

        }

       

    }

       

}
