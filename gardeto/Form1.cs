/*
 * Runs as a tray window that lists installed printers, polls the selected one every three seconds
 * on a background thread, and shows a status text, a drum value and a level icon. Choosing a
 * printer in comboBox_name parses its display name into USB or network parameters held in tmp and
 * restarts the printers monitoring. The polling thread reads those tmp fields together with the G
 * values. USB plug and unplug messages set G.usbReset, which the USB status query reads.
 * Form1_Shown applies the language, then fills the printer list, then starts the thread, so the
 * thread begins with G.lanIndex set and a device selected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Resources;

namespace gardeto
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Window message and wParam event codes from the Windows device-change API; WndProc
        /// handles only the arrival and removal-complete events, and DBT_DEVTYP_DEVICEINTERFACE is
        /// the filter type passed at registration.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        /// <summary>
        /// Loop condition of check_status. Nothing in this class sets it false; the tray Exit item
        /// ends the process with Kill instead.
        /// </summary>
        public static bool thread_go_on = true;

        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_HDR
        {
            public int dbch_size;
            public int dbch_devicetype;
            public int dbch_reserved;
        }
        /// <summary>
        /// Sequential layout with fixed-size inline arrays lets Marshal.SizeOf and StructureToPtr
        /// produce one flat block that RegisterDeviceNotification can read as its filter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            /// <summary>
            /// Holds the 16 bytes produced by Guid.ToByteArray for the interface class to watch.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
            public byte[] dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public char[] dbcc_name;
        }

        /// <summary>
        /// True once the user opens the window from the tray (double-click or Show item) and false
        /// after the window is closed; formShowOrHide receives it so an automatic hide does not
        /// close a window the user opened.
        /// </summary>
        public bool dbClickState;
        /// <summary>
        /// Polling thread running check_status, created in Form1_Shown.
        /// </summary>
        public Thread tr_check;

        //中英切换
        private CultureInfo cli;
        /// <summary>
        /// Reads the tray menu texts for the culture in cli; rebuilt on each language change.
        /// </summary>
        private ResourceManager rrm;


        /// <summary>
        /// Called with -1, -1 after a garbage collection to trim the process working set.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);


        /// <summary>
        /// Registration handle; IntPtr.Zero means nothing is registered, which
        /// UnregisterDeviceNotifications checks.
        /// </summary>
        private IntPtr notificationHandle;
        /// <summary>
        /// Last visibility that UpdateStatusLevel requested from formShowOrHide.
        /// </summary>
        private bool formVisible;

        public Form1()
        {
            InitializeComponent();
            // Lets check_status, running on tr_check, set Text and Visible of controls directly;
            // only formShowOrHide switches to the UI thread with Invoke.
            CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Registration needs the window handle, so it happens here; if the handle is recreated,
        /// OnHandleDestroyed unregisters the old one first and this registers again for the new
        /// one.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RegisterForDeviceNotifications();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            UnregisterDeviceNotifications();
            base.OnHandleDestroyed(e);
        }

        private void RegisterForDeviceNotifications()
        {
            DEV_BROADCAST_DEVICEINTERFACE dbdi = new DEV_BROADCAST_DEVICEINTERFACE();
            // dbcc_size is the full marshalled size, including the GUID and name buffers, and the
            // same size is used to allocate the unmanaged copy.
            dbdi.dbcc_size = Marshal.SizeOf(dbdi);
            dbdi.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;

            Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("28d78fad-5a12-11d1-ae5b-0000f803a8c2");
            dbdi.dbcc_classguid = GUID_DEVINTERFACE_USB_DEVICE.ToByteArray();

            IntPtr buffer = Marshal.AllocHGlobal(dbdi.dbcc_size);
            Marshal.StructureToPtr(dbdi, buffer, true);

            // Flags 0 names a window handle as recipient, so device events arrive as
            // WM_DEVICECHANGE in WndProc.
            notificationHandle = RegisterDeviceNotification(this.Handle, buffer, 0);
            Marshal.FreeHGlobal(buffer);
        }

        private void UnregisterDeviceNotifications()
        {
            // The guard and the reset to Zero make a second call do nothing.
            if (notificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(notificationHandle);
                notificationHandle = IntPtr.Zero;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Only arrival and removal-complete events are forwarded; every message, these
            // included, still goes on to base.WndProc.
            if (m.Msg == WM_DEVICECHANGE)
            {
                int wParam = m.WParam.ToInt32();
                if (wParam == DBT_DEVICEARRIVAL || wParam == DBT_DEVICEREMOVECOMPLETE)
                {
                    OnDeviceChanged(m);
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Both events do the same thing: G.usbReset set to true makes the next
        /// usb_status.get_status clear G.SleepStatus and query the device again. Any device of the
        /// registered USB interface class triggers it, not only printers.
        /// </summary>
        private void OnDeviceChanged(Message m)
        {
            if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL)
            {
                G.usbReset = true;
                return;
            }
            if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
            {
                G.usbReset = true;
                return;
            }

        }

        private void Form1_Load(object sender, EventArgs e)
        {
            //设置右下角显示
            this.StartPosition = FormStartPosition.Manual;
            // Puts the window in the bottom-right corner of the working area with a 2-pixel
            // margin; for a 1920x1040 working area and a 400x300 form the location is (1518, 738).
            this.Location = new System.Drawing.Point(SystemInformation.WorkingArea.Width - Width - 2, SystemInformation.WorkingArea.Height - Height - 2);

            // Saved language: "1" selects index 0, "2" selects index 1, and any other number or
            // non-numeric text falls back to index 0. Setting SelectedIndex in code does not raise
            // SelectionChangeCommitted, so the culture itself is applied later in Form1_Shown.
            string lang = printers.get_Language();
            int d;
            if (Int32.TryParse(lang, out d))
            {
                switch (d)
                {
                    case 0x1:
                        this.comboBox_lang.SelectedIndex = 0;
                        break;
                    case 0x2:
                        this.comboBox_lang.SelectedIndex = 1;
                        break;
                    default:
                        this.comboBox_lang.SelectedIndex = 0;
                        break;
                }
            }
            else
            {
                this.comboBox_lang.SelectedIndex = 0;

            }

            this.rrm = new ResourceManager("gardeto.Form1", typeof(Form1).Assembly);
        }

        /// <summary>
        /// The argument is the current state, not the target: Minimized restores, repositions
        /// bottom-right and activates; Normal minimizes and hides to the tray; Maximized does
        /// nothing.
        /// </summary>
        public void form_show_or_hide(FormWindowState fws)
        {
            if (FormWindowState.Minimized == fws)
            {
                this.Show();
                this.WindowState = FormWindowState.Normal;
                this.Location = new System.Drawing.Point(SystemInformation.WorkingArea.Width - Width - 2, SystemInformation.WorkingArea.Height - Height - 2);
                this.Activate();
            }
            else if (FormWindowState.Normal == fws)
            {
                this.WindowState = FormWindowState.Minimized;//隐藏窗口
                this.Hide();
            }
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            //启动线程开始查看状态
            comboBox_lang_SelectionChangeCommitted(sender, e);

            button_ref_Click(sender, e);

            // IsBackground is left false, so this thread alone would keep the process alive; the
            // Exit item ends it with Kill.
            this.tr_check = new Thread(new ThreadStart(check_status));
            this.tr_check.Start();
        }

        /// <summary>
        /// Routes by whether G.device_Name ends with "USB)". USB devices are queried through
        /// usb_status unless printers reports tmp.dev_name as printing; network devices go through
        /// net_status with tmp.dev_ip. Each "code,message" reply is turned by
        /// printers.get_status_text into [code, message, level], shown as "(code) message", and the
        /// level goes to UpdateStatusLevel.
        /// </summary>
        private void check_status()
        {
            while (thread_go_on)
            {
                try
                {
                    // An empty list means no device has been selected and the tmp fields were not
                    // filled.
                    if (this.comboBox_name.Items.Count > 0)
                    {
                        if (G.device_Name.EndsWith("USB)"))
                        {
                            if (!printers.get_if_printing(tmp.dev_name))
                            {
                                // Arguments go in pid, vid order, matching the
                                // usb_status.get_status signature.
                                string[] tt = printers.get_status_text(usb_status.get_status(tmp.dev_pid, tmp.dev_vid, tmp.dev_status), G.lanIndex);
                                string tts = tt[0];
                                string ttm = tt[1];
                                string ttl = tt[2];
                                textBox_status.Text = "(" + tts + ") " + ttm;
                                UpdateStatusLevel(tts, ttl);
                                // The drum controls appear only when the configuration gives the
                                // device a drum entry.
                                if (tmp.dev_drum.Length > 0)
                                {
                                    label_drum.Visible = true;
                                    textBox_drum.Visible = true;
                                    label_drum2.Visible = true;
                                    textBox_drum.Text = usb_status.get_drum(tmp.dev_pid, tmp.dev_vid, tmp.dev_drum);
                                }
                                else
                                {
                                    label_drum.Visible = false;
                                    textBox_drum.Visible = false;
                                    label_drum2.Visible = false;

                                }
                            }
                            else
                            {
                                // While printing the device is not queried; G.status is replaced
                                // with this fixed pair so get_status_text yields the printing
                                // text, and the drum display keeps its last value.
                                G.status = "1001,Printing";
                                string[] tt = printers.get_status_text(G.status, G.lanIndex);

                                string tts = tt[0];
                                string ttm = tt[1];
                                string ttl = tt[2];
                                textBox_status.Text = "(" + tts + ") " + ttm;
                                UpdateStatusLevel(tts, ttl);
                            }


                        }
                        else
                        {
                            //当前选择的设置是Net打印机
                            string[] tt = printers.get_status_text(net_status.get_status(tmp.dev_ip, tmp.dev_status), G.lanIndex);
                            // Network devices take the same [code, message, level] path, but the
                            // status and drum are read from tmp.dev_ip with the configured
                            // identifiers.
                            string tts = tt[0];
                            string ttm = tt[1];
                            string ttl = tt[2];
                            textBox_status.Text = "(" + tts + ") " + ttm;
                            UpdateStatusLevel(tts, ttl);
                            if (tmp.dev_drum.Length > 0)
                            {
                                label_drum.Visible = true;
                                textBox_drum.Visible = true;
                                label_drum2.Visible = true;
                                textBox_drum.Text = net_status.get_drum(tmp.dev_ip, tmp.dev_drum);
                            }
                            else
                            {
                                label_drum.Visible = false;
                                textBox_drum.Visible = false;
                                label_drum2.Visible = false;
                            }

                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception from a query, from parsing or from a control update ends here,
                    // and the loop carries on with the next pass.
                    Console.WriteLine("dev： cannot connect");

                    // PrivateMemorySize64 is in bytes, so these 8000 and 6000 limits are far below
                    // the size of a running process, and the collect and trim run on each pass.
                    if (Process.GetCurrentProcess().PrivateMemorySize64 > 8000)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                        {
                            // The platform check keeps the kernel32 call to Windows NT platforms.
                            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
                        }
                    }
                }
                // Poll interval: one status query roughly every three seconds plus the query time.
                Thread.Sleep(3000);
                if (Process.GetCurrentProcess().PrivateMemorySize64 > 6000)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from printers.get_printers_installed after clearing G.device_Name and
        /// G.vid_pid. If any printer is found, the first is selected and the selection handler is
        /// called by hand, because a selection made in code does not raise
        /// SelectionChangeCommitted.
        /// </summary>
        private void button_ref_Click(object sender, EventArgs e)
        {
            comboBox_name.Items.Clear();
            this.textBox_status.Text = "";
            this.textBox_drum.Text = "";

            pictureBox1.Visible = false;

            G.device_Name = "";
            G.vid_pid.Clear();

            List<string> installed = printers.get_printers_installed();
            for (int i = 0; i < installed.Count; i++)
            {
                this.comboBox_name.Items.Add(installed[i]);
            }
            if (this.comboBox_name.Items.Count > 0)
            {
                this.comboBox_name.SelectedIndex = 0;
                comboBox_name_SelectionChangeCommitted(sender, e);
            }
        }

        //添加多语言代码
        public static void AppLang(Control control, ComponentResourceManager re)
        {
            // Re-applies localized resources recursively using each control's Name as the resource
            // key, so a control whose Name has no matching resource entries keeps its current
            // texts. MenuStrip items are walked as well.
            if (control is MenuStrip)
            {
                re.ApplyResources(control, control.Name);
                MenuStrip ms = (MenuStrip)control;
                if (ms.Items.Count > 0)
                {
                    // Every item must be a ToolStripMenuItem, because the foreach casts each one
                    // and throws InvalidCastException otherwise.
                    foreach (ToolStripMenuItem item in ms.Items)
                    {
                        AppLang(item, re);
                    }
                }
            }

            foreach (Control c in control.Controls)
            {
                re.ApplyResources(c, c.Name);
                AppLang(c, re);
            }
        }
        /// <summary>
        /// Same walk for menu items and their drop-down children; a null item returns at once.
        /// </summary>
        public static void AppLang(ToolStripMenuItem item, ComponentResourceManager re)
        {
            if (item == null)
                return;
            re.ApplyResources(item, item.Name);
            if (item.DropDownItems.Count > 0)
            {
                foreach (ToolStripMenuItem childItem in item.DropDownItems)
                {
                    AppLang(childItem, re);
                }
            }
        }

        /// <summary>
        /// Index 0 switches to zh-CN and index 1 to en-US; any other index, such as -1 with nothing
        /// selected, changes no culture but still updates the title, G.lanIndex and the saved
        /// language.
        /// </summary>
        private void comboBox_lang_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.textBox_status.Text = "";
            this.textBox_drum.Text = "";
            pictureBox1.Visible = false;

            // The title is looked up by index before the culture switch, so it does not depend on
            // the thread culture.
            string title = printers.get_status_text("STATUS_TITLE", this.comboBox_lang.SelectedIndex)[0];
            this.Text = title;
            this.notifyIcon1.Text = title;

            int lang = this.comboBox_lang.SelectedIndex;
            // check_status passes G.lanIndex on every poll, so later status texts follow the new
            // language.
            G.lanIndex = lang;
            
            if (this.comboBox_lang.SelectedIndex == 0)
            {
                // Only the UI thread's culture changes; ApplyResources without a culture argument
                // reads CurrentUICulture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                this.cli = Thread.CurrentThread.CurrentCulture;

                ComponentResourceManager re = new ComponentResourceManager(this.GetType());
                // "$this" holds the form's own properties, and AppLang covers the child controls.
                // The context menu is not in Controls, so its texts are set separately below.
                re.ApplyResources(this, "$this");
                AppLang(this, re);

                this.rrm = null;
                this.rrm = new ResourceManager("gardeto.Form1", typeof(Form1).Assembly);

                this.contextMenuStrip1.Items[0].Text = this.rrm.GetString("显示ToolStripMenuItem.Text", this.cli);
                this.contextMenuStrip1.Items[1].Text = this.rrm.GetString("退出ToolStripMenuItem.Text", this.cli);

            }
            else if (1 == this.comboBox_lang.SelectedIndex)
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                this.cli = Thread.CurrentThread.CurrentCulture;

                ComponentResourceManager re = new ComponentResourceManager(this.GetType());
                re.ApplyResources(this, "$this");
                AppLang(this, re);

                this.rrm = null;
                this.rrm = new ResourceManager("gardeto.Form1", typeof(Form1).Assembly);

                this.contextMenuStrip1.Items[0].Text = this.rrm.GetString("显示ToolStripMenuItem.Text", this.cli);
                this.contextMenuStrip1.Items[1].Text = this.rrm.GetString("退出ToolStripMenuItem.Text", this.cli);
            }
            // Saves the chosen index through printers; Form1_Load reads it back with get_Language
            // on the next start.
            printers.set_Language(lang);

        }

        /// <summary>
        /// Every close request is cancelled: the window is hidden and minimized to the tray, and
        /// dbClickState is cleared so automatic hiding applies again.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
            this.WindowState = FormWindowState.Minimized;
            this.dbClickState = false;
        }

        /// <summary>
        /// Disposing the tray icon removes it from the notification area before the monitor and UDP
        /// listener are stopped; Kill then ends the process, including the foreground tr_check
        /// thread.
        /// </summary>
        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            notifyIcon1.Dispose();
            printers.StopMonitoring();
            printers.StopUdpListener();
            Process.GetCurrentProcess().Kill();
        }

        private void 显示ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Marks the window as user-opened, so a level-1 status will not hide it.
            this.dbClickState = true;
            // Mono 下隐藏到托盘的窗口仍报告 Normal，故也看是否可见
            if (FormWindowState.Minimized == this.WindowState || !this.Visible)
            {
                this.form_show_or_hide(FormWindowState.Minimized);
            }
        }

        /// <summary>
        /// Level "1" hides the window unless the user opened it. Level "2" shows and pins it only
        /// when the code differs from G.status_Code. Level "3" hides on code "4444" and otherwise
        /// shows on a changed code. Any other level clears the icon. For example, two polls
        /// returning code 3001 at level 3 pop the window up once; the second finds G.status_Code
        /// already 3001.
        /// </summary>
        private void UpdateStatusLevel(string code, string level)
        {
            switch (level)
            {
                case "1":
                    this.pictureBox1.Image = Properties.Resources.png_1;
                    this.pictureBox1.Visible = true;
                    this.formVisible = false;
                    // Runs on the polling thread; formShowOrHide moves itself to the UI thread.
                    this.formShowOrHide(this.formVisible, this.dbClickState);
                    break;
                case "2":
                    this.pictureBox1.Image = Properties.Resources.png_2;
                    this.pictureBox1.Visible = true;
                    if (!code.Equals(G.status_Code))
                    {
                        this.formVisible = true;
                        this.formShowOrHide(this.formVisible, this.dbClickState);
                    }
                    break;
                case "3":
                    this.pictureBox1.Image = Properties.Resources.png_3;
                    this.pictureBox1.Visible = true;
                    if (code.Equals("4444"))
                    {
                        this.formVisible = false;
                        this.formShowOrHide(this.formVisible, this.dbClickState);
                    }
                    else if (!code.Equals(G.status_Code))
                    {
                        G.status_Code = code;
                        this.formVisible = true;
                        this.formShowOrHide(this.formVisible, this.dbClickState);
                    }
                    break;
                default:
                    this.pictureBox1.Image = null;
                    this.pictureBox1.Visible = false;
                    break;
            }
            // Recorded after every level so the next poll compares against this code.
            G.status_Code = code;
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            // Double-click always restores and activates, whatever the current state, and marks
            // the window as user-opened.
            this.dbClickState = true;
            this.Show();
            this.ShowInTaskbar = true;
            this.WindowState = FormWindowState.Normal;
            this.Activate();
        }

        private void comboBox_name_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.textBox_status.Text = "";
            this.textBox_drum.Text = "";

            pictureBox1.Visible = false;

            string name = this.comboBox_name.Text.Trim();
            G.device_Name = name;
            string devName = "";
            bool is_usb = true;

            G.SleepStatus = false;
            G.initeTime = 0;
            G.status = "";
            G.drum = "0";

            printers.StopMonitoringAsync();
            printers.StopUdpListenerAsync();

            // Network names are cut at the last underscore, so a model name that itself contains
            // underscores keeps them.
            if (name.Contains("_NET(") || name.Contains("_WLAN("))
                devName = name.Substring(0, name.LastIndexOf("_"));
            else
                devName = name.Substring(0, name.LastIndexOf("("));

            tmp.dev_name = devName;
            //更新状态值
            if (name.EndsWith("USB)")) //当前选择是USB打印机
            {
                is_usb = true;
                // The USB identifiers and query strings come from configuration sections keyed by
                // model name.
                tmp.dev_pid = usb_status.get_pid_from_name(devName);
                tmp.dev_vid = usb_status.get_vid_from_name(devName);
                tmp.dev_status = usb_status.get_status_str_from_name(devName);
                tmp.dev_drum = usb_status.get_drum_str_from_name(devName);
            }
            else //当前选择是Network打印机
            {
                is_usb = false;
                // The IP is the text between the first "(" and the next ")".
                string ipPart = name.Split('(')[1];
                tmp.dev_ip = ipPart.Split(')')[0];
                tmp.dev_status = net_status.get_status_oid_from_name(devName);
                tmp.dev_drum = net_status.get_drum_oid_from_name(devName);
                tmp.dev_hotspot = net_status.get_hotspot_ip_from_name(devName);
                // The UDP listener on port 65002 is started only for network devices.
                printers.StartUdpListenerAsync(tmp.dev_ip, 65002);
            }
            printers.StartMonitoringAsync(tmp.dev_name, is_usb, tmp.dev_ip);
        }

        /// <summary>
        /// When visible is true, pins the window on top and restores it if it is minimized or
        /// hidden to the tray. Otherwise unpins it and hides it, unless it is already minimized or
        /// the user opened it.
        /// </summary>
        private void formShowOrHide(bool visible, bool dbClick)
        {
            // 轮询线程调用时转交界面线程：窗口只在界面线程显示或隐藏
            if (this.InvokeRequired)
            {
                // Invoke blocks the polling thread until the UI thread has finished the call.
                this.Invoke(new Action(() => formShowOrHide(visible, dbClick)));
                return;
            }
            if (visible)
            {
                if (FormWindowState.Minimized == this.WindowState || !this.Visible)
                {
                    this.ShowInTaskbar = true;
                    this.WindowState = FormWindowState.Normal;
                    this.Show();
                    this.Activate();

                }
                // Pinned on top even when the window was already visible.
                this.TopMost = true; //设置该窗口总在最前边

            }
            else
            {
                this.TopMost = false;
                // A window that is already minimized, or that the user opened, is left alone.
                if (this.WindowState != FormWindowState.Minimized && !dbClick)
                {
                    this.Hide();
                    this.WindowState = FormWindowState.Minimized;
                }

            }
        }
    }
}
