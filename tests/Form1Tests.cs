/*
 * Drives the tray status window Form1 end to end. Each test writes a printer list and job queue
 * into a fresh SPOOL_DIR and a USB reply file into READDEV_DIR, and uses the class-shared
 * SnmpPrinter fixture for the network printer at 127.0.0.2. Open_form builds and shows the form as
 * the program does, and Get and Call reach its private controls and handlers by reflection. The
 * form updates itself from a background thread, so assertions wait with Until, which keeps the
 * WinForms message loop running. Close_form must run before a new Open_form and in Dispose, so the
 * check thread, queue monitoring and UDP listener end before the next test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using gardeto;
using Xunit;

/// <summary>
/// xUnit builds one SnmpPrinter per test class and a new instance of this class, with its own
/// folders, for each test.
/// </summary>
public class Form1Tests : IClassFixture<SnmpPrinter>, IDisposable
{
    private readonly string spool;
    private readonly string readdev = TestEnv.NewFolder();
    /// <summary>
    /// Read before the constructor sets language 0 so Dispose can put it back. get_Language returns
    /// the index plus one as text (index 0 reads "1"), hence the minus one there, and an empty
    /// string skips the restore.
    /// </summary>
    private readonly string savedLanguage = printers.get_Language();
    private Form1 form;

    public Form1Tests(SnmpPrinter printer)
    {
        // Two queues: a USB one on port USB001, and a network one whose IP_ port matches
        // SnmpPrinter.Ip.
        spool = TestEnv.NewSpool("printers", "USB-A|BELTARIA2210NW|USB001;NET-B|BELTARIA2210N_NET|IP_127.0.0.2");
        Environment.SetEnvironmentVariable("READDEV_DIR", readdev);
        // Default device reply: ready, with the drum at 70.
        Reply("1000,READY");
        printers.set_Language(0);
        // Makes the next USB query ask the device instead of keeping a remembered sleep status.
        G.usbReset = true;
        G.status_Code = "";
    }

    public void Dispose()
    {
        // The form goes first, so its check thread has stopped before the UDP listener is stopped.
        Close_form();
        printers.StopUdpListener();
        if (savedLanguage.Length > 0)
            printers.set_Language(int.Parse(savedLanguage) - 1);
        Directory.Delete(readdev, true);
    }

    private void Reply(string status)
    {
        // The file is named by vid_pid; its first line is the status and its second the drum
        // reading.
        File.WriteAllText(Path.Combine(readdev, "356c_0201"), status + "\nDRUM=70;\n");
    }

    // As Program starts it: a new Form1, shown.
    private void Open_form()
    {
        // Close_form clears this flag to end tr_check, so it must be set again before each new
        // form.
        Form1.thread_go_on = true;
        form = new Form1();
        form.Show();
        // Gives the load and the first status query time to run.
        Pump(500);
    }

    private void Close_form()
    {
        if (form == null)
            return;
        Form1.thread_go_on = false;
        // Joins in 50 ms slices with DoEvents between, so work the ending thread posts to the UI
        // thread is still processed.
        while (form.tr_check != null && !form.tr_check.Join(50))
            Application.DoEvents();
        printers.StopMonitoring();
        form.Dispose();
        form = null;
    }

    private T Get<T>(string field)
    {
        // GetField returns null for an unknown name, so a misspelt field surfaces here as a
        // NullReferenceException.
        return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    private void Call(string handler, params object[] args)
    {
        // With no arguments the handler receives (form, EventArgs.Empty), as an event would give
        // it.
        typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args.Length > 0 ? args : new object[] { form, EventArgs.Empty });
    }

    private static void Pump(int ms)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        // Sleeping alone would not do: timers, Invoke calls and show or hide changes only take
        // effect while messages are pumped.
        while (DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    private bool Until(Func<bool> condition)
    {
        // Up to 400 pumps of at least 25 ms each, ten seconds or more, then one final check whose
        // result is returned.
        for (int i = 0; i < 400 && !condition(); i++)
            Pump(25);
        return condition();
    }

    private string Status { get { return Get<TextBox>("textBox_status").Text; } }

    [Fact]
    public void Start_opens_bottom_right_lists_printers_and_shows_the_first_ones_status()
    {
        Open_form();
        // Placed 2 px in from the working area's right and bottom edges. With a 1920 px wide area
        // and a 300 px wide form, Left is 1618.
        Assert.Equal(SystemInformation.WorkingArea.Width - form.Width - 2, form.Left);
        Assert.Equal(SystemInformation.WorkingArea.Height - form.Height - 2, form.Top);
        Assert.Equal("打印机状态监视器", form.Text);
        ComboBox names = Get<ComboBox>("comboBox_name");
        // Each entry is the model plus "(USB)" or the address taken from the IP_ port.
        Assert.Equal(new object[] { "BELTARIA2210NW(USB)", "BELTARIA2210N_NET(127.0.0.2)" }, names.Items.Cast<object>());
        Assert.Equal(0, names.SelectedIndex);
        Assert.True(Until(() => Status == "(1000) 就绪"));
        Assert.Equal("70", Get<TextBox>("textBox_drum").Text);
        Assert.NotNull(Get<PictureBox>("pictureBox1").Image);

        // The device still replies ready; the printing status comes from the job waiting on queue
        // USB-A.
        File.WriteAllText(Path.Combine(spool, "jobs"), "USB-A, 5\n");
        Assert.True(Until(() => Status == "(1001) 正在打印"));
    }

    [Fact]
    public void Choosing_another_printer_and_refresh_move_the_monitoring()
    {
        Open_form();
        ComboBox names = Get<ComboBox>("comboBox_name");
        names.SelectedIndex = 1;
        // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the handler is
        // called directly.
        Call("comboBox_name_SelectionChangeCommitted");
        Assert.Equal("127.0.0.2", tmp.dev_ip);
        // 85 is the drum value the SNMP printer serves, so the network printer is now the one
        // being polled.
        Assert.True(Until(() => Get<TextBox>("textBox_drum").Text == "85" && Status == "(1000) 就绪"));
        File.WriteAllText(Path.Combine(spool, "jobs"), "NET-B, 6\n");
        Assert.True(Until(() => printers.get_if_printing("BELTARIA2210N")));

        // A third queue added on disk only appears after the refresh button re-reads the list.
        File.AppendAllText(Path.Combine(spool, "printers"), "USB-C|BELTARIA2010|USB002\n");
        Call("button_ref_Click");
        Assert.Equal(3, names.Items.Count);
        // Refresh also moves the selection back to the first printer, so the USB drum of 70
        // returns.
        Assert.Equal("BELTARIA2210NW", tmp.dev_name);
        Assert.True(Until(() => Get<TextBox>("textBox_drum").Text == "70"));
    }

    [Fact]
    public void Language_switch_turns_texts_to_english_and_back_and_holds_at_next_start()
    {
        Open_form();
        ComboBox lang = Get<ComboBox>("comboBox_lang");
        lang.SelectedIndex = 1;
        Call("comboBox_lang_SelectionChangeCommitted");
        Assert.Equal("Printer Status Monitor", form.Text);
        Assert.Equal("Printer:", Get<Label>("label1").Text);
        Assert.Equal("Drum:", Get<Label>("label_drum").Text);
        Assert.Equal(new[] { "Show", "Exit" }, new[] { Get<ContextMenuStrip>("contextMenuStrip1").Items[0].Text, Get<ContextMenuStrip>("contextMenuStrip1").Items[1].Text });
        // Status words follow the language as well.
        Assert.True(Until(() => Status == "(1000) Ready"));

        // The language choice is stored, so a fresh form starts in English.
        Close_form();
        Open_form();
        Assert.Equal(1, Get<ComboBox>("comboBox_lang").SelectedIndex);
        Assert.Equal("Printer Status Monitor", form.Text);
        Get<ComboBox>("comboBox_lang").SelectedIndex = 0;
        Call("comboBox_lang_SelectionChangeCommitted");
        Assert.Equal("打印机：", Get<Label>("label1").Text);
        Assert.Equal("显示", Get<ContextMenuStrip>("contextMenuStrip1").Items[0].Text);
        // Switching back stores index 0, which reads as "1".
        Assert.Equal("1", printers.get_Language());
    }

    [Fact]
    public void Status_level_tray_menu_and_closing_show_or_hide_the_window()
    {
        Open_form();
        Assert.True(Until(() => Status == "(1000) 就绪"), Status);
        // A ready status hides the window to the tray by itself.
        Assert.True(Until(() => !form.Visible), form.WindowState.ToString());
        // Each Reply changes what the next USB poll returns. A 2xxx code shows the window again,
        // ready hides it, and a 3xxx code shows it with its text.
        Reply("2001,TONER");
        Assert.True(Until(() => form.Visible));
        Reply("1000,READY");
        Assert.True(Until(() => !form.Visible));
        Reply("3001,JAM");
        Assert.True(Until(() => form.Visible && Status == "(3001) 卡纸"));

        // Closing only hides the form; the object stays usable and can be shown again from the
        // tray menu.
        form.Close();
        Pump(100);
        Assert.False(form.Visible);
        Call("显示ToolStripMenuItem_Click");
        Pump(100);
        Assert.True(form.Visible);
        Reply("1000,READY");
        Assert.True(Until(() => Status == "(1000) 就绪"));
        // Once the user has shown the window, a ready status does not hide it within 3.5 s.
        Pump(3500);
        Assert.True(form.Visible);

        form.Close();
        Pump(100);
        Assert.False(form.Visible);
        Call("notifyIcon1_DoubleClick");
        Pump(100);
        Assert.True(form.Visible);

        // Under a window manager, as on Windows, the window hidden to the tray reads Minimized.
        Process wm = Process.Start("openbox");
        // The openbox process started above is killed in finally, so no window manager outlives
        // the test.
        try
        {
            Pump(1000);
            form.Close();
            // Under the window manager, closing hides and minimizes the window, and an alert shows
            // it again in the Normal state.
            Assert.True(Until(() => !form.Visible && form.WindowState == FormWindowState.Minimized));
            Reply("2001,TONER");
            Assert.True(Until(() => form.Visible && form.WindowState == FormWindowState.Normal));
        }
        finally
        {
            wm.Kill();
            wm.WaitForExit();
        }
    }

    [Fact]
    public void Device_arrival_or_removal_message_sets_usbReset()
    {
        Open_form();
        MethodInfo wndProc = typeof(Form1).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
        // WM_DEVICECHANGE (0x0219) is sent with DBT_DEVICEARRIVAL and with
        // DBT_DEVICEREMOVECOMPLETE.
        foreach (int change in new[] { 0x8000, 0x8004 })
        {
            G.usbReset = false;
            // DBT_DEVNODES_CHANGED (0x0007) must leave usbReset unset; only arrival or removal
            // sets it.
            object[] args = { Message.Create(form.Handle, 0x0219, (IntPtr)0x0007, IntPtr.Zero) };
            wndProc.Invoke(form, args);
            Assert.False(G.usbReset);
            args[0] = Message.Create(form.Handle, 0x0219, (IntPtr)change, IntPtr.Zero);
            wndProc.Invoke(form, args);
            Assert.True(G.usbReset);
        }
    }
}
