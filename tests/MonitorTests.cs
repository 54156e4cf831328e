/*
 * Checks the status layer under the form, without any window. USB status is read through a
 * READDEV_DIR reply file and turned into code, word and level by printers.get_status_text. Network
 * status and drum are read by SNMP from the shared SnmpPrinter, and a printer that does not answer
 * keeps the last status it sent by UDP. The installed printer list and the job watch on spool
 * queues are also covered. The constructor resets the static G fields, which these calls keep
 * between queries, because the tests share them and run one at a time.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using gardeto;
using Xunit;

public class MonitorTests : IClassFixture<SnmpPrinter>, IDisposable
{
    /// <summary>
    /// Kept so a test can change the SNMP status value mid-test.
    /// </summary>
    private readonly SnmpPrinter printer;
    private readonly string readdev = TestEnv.NewFolder();

    public MonitorTests(SnmpPrinter printer)
    {
        this.printer = printer;
        Environment.SetEnvironmentVariable("READDEV_DIR", readdev);
        G.usbReset = true;
        G.SleepStatus = false;
        G.initeTime = 0;
        G.status = "";
        G.drum = "0";
    }

    public void Dispose()
    {
        printers.StopMonitoring();
        printers.StopUdpListener();
        Directory.Delete(readdev, true);
    }

    private void Reply(string status, string drum = "")
    {
        // Unlike the Form1Tests reply, the drum line is optional and empty by default.
        File.WriteAllText(Path.Combine(readdev, "356c_0201"), status + "\n" + drum + "\n");
    }

    // As Form1.check_status asks a USB printer (BELTARIA2210NW: vid 356c, pid 0201).
    private static string[] Usb_status()
    {
        string model = "BELTARIA2210NW";
        // Name lookups give the model's pid, vid and status command; language 1 returns the
        // English word.
        return printers.get_status_text(usb_status.get_status(usb_status.get_pid_from_name(model), usb_status.get_vid_from_name(model), usb_status.get_status_str_from_name(model)), 1);
    }

    [Fact]
    public void Usb_sleep_is_kept_without_asking_until_usbReset()
    {
        Reply("2009,SLEEP");
        // Results come back as code, word and level.
        Assert.Equal(new[] { "2009", "Sleep", "1" }, Usb_status());
        Reply("1000,READY");
        // While the printer is asleep the device is not asked again, so the new ready reply is not
        // seen.
        Assert.Equal("2009", Usb_status()[0]);
        G.usbReset = true;
        Assert.Equal(new[] { "1000", "Ready", "1" }, Usb_status());
    }

    [Fact]
    public void Usb_device_error_shows_from_the_fourth_error_in_a_row()
    {
        Reply("1000,READY", "DRUM=40;");
        Assert.Equal("1000", Usb_status()[0]);
        File.Delete(Path.Combine(readdev, "356c_0201"));
        for (int i = 0; i < 3; i++)
            Assert.Equal("1000", Usb_status()[0]);
        // The fourth failure in a row gives code 4444 at level 3, and the drum falls back to "0".
        Assert.Equal(new[] { "4444", "Device error", "3" }, Usb_status());
        Assert.Equal("0", usb_status.get_drum("0201", "356c", "GET_DRUM"));
    }

    [Fact]
    public void Status_text_looks_up_codes_and_words_by_language()
    {
        Assert.Equal(new[] { "1001", "正在打印", "1" }, printers.get_status_text("1001,Printing", 0));
        // An unknown code keeps the word it came with and gets an empty level.
        Assert.Equal(new[] { "5555", "Strange", "" }, printers.get_status_text("5555,Strange", 1));
        // Keys other than status replies also look up text, such as the window title.
        Assert.Equal("Printer Status Monitor", printers.get_status_text("STATUS_TITLE", 1)[0]);
        Assert.Equal(new[] { "4444", "设备错误", "3" }, printers.get_status_text("DEVICE_ERROR", 0));
    }

    [Fact]
    public void Network_status_and_drum_come_from_the_snmp_printer()
    {
        string model = "BELTARIA2210N";
        Assert.Equal("1000,Ready", net_status.get_status(SnmpPrinter.Ip, net_status.get_status_oid_from_name(model)));
        printer.Set(SnmpPrinter.StatusOid, "3001,Paper jam");
        Assert.Equal("3001,Paper jam", net_status.get_status(SnmpPrinter.Ip, net_status.get_status_oid_from_name(model)));
        // Set back because the snmpd instance lives for the whole test class.
        printer.Set(SnmpPrinter.StatusOid, "1000,Ready");
        Assert.Equal("85", net_status.get_drum(SnmpPrinter.Ip, net_status.get_drum_oid_from_name(model)));
    }

    [Fact]
    public void Silent_network_printer_gives_its_last_udp_status_else_device_error()
    {
        string silent = "127.0.0.3";
        Assert.Equal("DEVICE_ERROR", net_status.get_status(silent, SnmpPrinter.StatusOid));
        Assert.Equal("0", net_status.get_drum(silent, SnmpPrinter.DrumOid));

        printers.StartUdpListenerAsync(silent, 65002);
        // A packet from another address is sent first; the assertion below expects the one from
        // the watched address.
        using (UdpClient other = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.4"), 0)))
            other.Send(Encoding.UTF8.GetBytes("3001,Jam"), 8, "127.0.0.1", 65002);
        using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Parse(silent), 0)))
            device.Send(Encoding.UTF8.GetBytes("2001,Toner"), 10, "127.0.0.1", 65002);
        // The listener stores what it receives in G.status; this waits up to about five seconds
        // for it.
        for (int i = 0; i < 50 && G.status == ""; i++)
            Thread.Sleep(100);
        Assert.Equal("2001,Toner", net_status.get_status(silent, SnmpPrinter.StatusOid));

        // Stopping and starting again on the same port must work and still take new packets.
        printers.StopUdpListenerAsync();
        printers.StartUdpListenerAsync(silent, 65002);
        using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Parse(silent), 0)))
            device.Send(Encoding.UTF8.GetBytes("1000,Ok"), 7, "127.0.0.1", 65002);
        for (int i = 0; i < 50 && G.status != "1000,Ok"; i++)
            Thread.Sleep(100);
        Assert.Equal("1000,Ok", G.status);
    }

    [Fact]
    public void Printer_list_has_usb_net_and_wlan_entries_of_supported_models_once()
    {
        TestEnv.NewSpool("printers", "A|BELTARIA2010NW|USB001;A2|BELTARIA2010NW|USB002;B|BELTARIA2210N_NET|IP_127.0.0.2;"
            + "C|BELTARIA2010W_NET|IP_192.168.223.1;D|Generic Text|LPT1:;E|OTHER_NET|IP_127.0.0.5");
        Assert.Equal(new[] { "BELTARIA2010NW(USB)", "BELTARIA2210N_NET(127.0.0.2)", "BELTARIA2010W_WLAN(192.168.223.1)" }, printers.get_printers_installed());
    }

    [Fact]
    public void Printing_is_seen_while_a_job_waits_on_the_monitored_queue()
    {
        string spool = TestEnv.NewSpool("printers", "A|BELTARIA2010NW|USB001;B|BELTARIA2210N_NET|IP_127.0.0.2", "jobs", "B, 12");
        printers.StartMonitoringAsync("BELTARIA2210N", false, "127.0.0.2");
        Assert.True(Eventually(() => printers.get_if_printing("BELTARIA2210N")));
        Assert.False(printers.get_if_printing("BELTARIA2010NW"));
        // Emptying the jobs file clears printing again.
        File.WriteAllText(Path.Combine(spool, "jobs"), "");
        Assert.True(Eventually(() => !printers.get_if_printing("BELTARIA2210N")));

        printers.StopMonitoringAsync();
        printers.StartMonitoringAsync("BELTARIA2010NW", true, "");
        File.WriteAllText(Path.Combine(spool, "jobs"), "A, 13\n");
        Assert.True(Eventually(() => printers.get_if_printing("BELTARIA2010NW")));
        printers.StopMonitoring();
        // StopMonitoring clears the flag at once, without waiting.
        Assert.False(printers.get_if_printing("BELTARIA2010NW"));
    }

    /// <summary>
    /// Up to 60 checks 100 ms apart, about six seconds, then one last check; SetupTests use it too.
    /// </summary>
    internal static bool Eventually(Func<bool> condition)
    {
        for (int i = 0; i < 60 && !condition(); i++)
            Thread.Sleep(100);
        return condition();
    }
}
