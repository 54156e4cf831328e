/*
 * Exercises the installer assembly new_ui_ins by calling its private Program.Main through
 * reflection. A model's usb_name argument installs, while "/d" or no argument uninstalls. The
 * constructor points the static G_para paths and registry key at a fresh temporary folder and a
 * uniquely named HKLM key, so install output, shortcuts and uninstall entries land there. Dispose
 * kills any monitor the install started before deleting both. Spooler state (printers, drivers,
 * packages, services, jobs, ports, firewall) lives in SPOOL_DIR files made with TestEnv.NewSpool,
 * and the other tests call helper classes such as regeditExec, filesExec, cd_files, usbScanner and
 * deviceMsg directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using new_ui_ins;
using Xunit;

public class SetupTests : IDisposable
{
    /// <summary>
    /// Per-test root that holds the files folder, the driver folder and the menu folder.
    /// </summary>
    private readonly string root = TestEnv.NewFolder();
    /// <summary>
    /// A fresh GUID for each test keeps the keys of separate tests apart; Dispose deletes the whole
    /// tree.
    /// </summary>
    private readonly string regRoot = "SOFTWARE\\EvraRioTest" + Guid.NewGuid().ToString("N");
    /// <summary>
    /// Startup shortcut path, unique per test so a leftover file cannot satisfy a check.
    /// </summary>
    private readonly string startup = "/EvraRio-test-" + Guid.NewGuid().ToString("N") + ".lnk";
    private readonly string menu;

    public SetupTests()
    {
        G_para.files_folder = root + "/files/";
        // The monitor built beside the tests, so that its shortcut starts it for real.
        G_para.monitor_destfolder = AppDomain.CurrentDomain.BaseDirectory + "/";
        // Wireless setup files go under the files folder.
        G_para.wlanSet_destfolder = G_para.files_folder + "wlanset/";
        G_para.startmanu_folder_name = root + "/menu";
        G_para.startmanu_monitor_status = startup;
        // The only folder searched for driver files to delete on uninstall.
        G_para.path_uni = new[] { root + "/drivers" };
        G_para.reg_uninstall = regRoot + "\\Uninstall";
        Directory.CreateDirectory(root + "/drivers");
        // The parent key must exist before the installer adds its own entry under it.
        Registry.LocalMachine.CreateSubKey(G_para.reg_uninstall).Close();
        // Where the tests expect the menu folder and its shortcuts.
        menu = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) + G_para.startmanu_folder_name;
    }

    public void Dispose()
    {
        // The install starts the monitor through its shortcut; it is killed before its folder and
        // files are deleted.
        foreach (Process p in Process.GetProcessesByName("EvraRio_monitor")) { p.Kill(); p.WaitForExit(); }
        File.Delete(startup);
        foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            File.SetAttributes(f, FileAttributes.Normal);
        Directory.Delete(root, true);
        // With false, there is no error if the tree was never made or is already gone.
        Registry.LocalMachine.DeleteSubKeyTree(regRoot, false);
    }

    private static int Monitors()
    {
        return Process.GetProcessesByName(G_para.status_exe_process_name).Length;
    }

    private static void Run(params string[] args)
    {
        // Main is private and static, and the string array is passed as its single argument.
        typeof(G_para).Assembly.GetType("new_ui_ins.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
    }

    /// <summary>
    /// The installer's own entry under the test uninstall key.
    /// </summary>
    private string Uninstall_key { get { return G_para.reg_uninstall + "\\" + G_para.ins_name; } }

    [Fact]
    public void Install_of_a_wireless_model_copies_files_makes_shortcuts_rule_and_registry_entry()
    {
        // The print spooler service reads as running.
        string spool = TestEnv.NewSpool("services", "Spooler=Running");
        Run(BELTARIA2010NW.usb_name);

        // The installer copies its own executable into the files folder.
        Assert.True(File.Exists(G_para.files_folder + Path.GetFileName(Application.ExecutablePath)));
        foreach (string lnk in new[] { G_para.startmanu_uninstall, G_para.startmanu_monitor_status, G_para.startmanu_wlanset_name })
            Assert.True(File.Exists(menu + lnk), lnk);
        Assert.True(File.Exists(startup));
        // Exactly one monitor process must be running after the install.
        Assert.True(MonitorTests.Eventually(() => Monitors() == 1));
        // A firewall rule is recorded for the installed monitor executable.
        Assert.Equal(new[] { G_para.monitor_destfolder + "EvraRio_monitor.exe" }, TestEnv.Lines(spool, "firewall"));
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Uninstall_key))
        {
            Assert.Equal(G_para.ins_name, key.GetValue(G_para.reg_DisplayName));
            // The uninstall command line ends in the /d switch that Run("/d") uses below.
            Assert.EndsWith(" /d", (string)key.GetValue(G_para.reg_UninstallString));
            Assert.Equal(1, key.GetValue(G_para.reg_NoRepair));
            Assert.Equal(140988, key.GetValue(G_para.reg_EstimatedSize));
        }
    }

    [Fact]
    public void Install_of_a_model_without_wireless_makes_no_wlan_shortcut()
    {
        TestEnv.NewSpool("services", "Spooler=Running");
        // This model has no wireless, so no wlan setup shortcut is made.
        Run(BELTARIA2210N.usb_name);
        Assert.True(File.Exists(menu + G_para.startmanu_monitor_status));
        Assert.False(File.Exists(menu + G_para.startmanu_wlanset_name));
    }

    /// <summary>
    /// Installs with two queues of the model (USB and network), an unrelated queue, their drivers
    /// and packages, and driver files in the searched folder. The given jobs line decides whether
    /// uninstall finds a busy queue.
    /// </summary>
    private string Installed_spool(string jobs)
    {
        string spool = TestEnv.NewSpool(
            "printers", "EvraRio USB|BELTARIA2010NW|USB001;EvraRio NET|BELTARIA2010NW_NET|IP_127.0.0.2;Other|Generic Text|LPT1:",
            "drivers", "BELTARIA2010NW;BELTARIA2010NW_NET;Generic Text",
            "packages", "oem1.inf|Other.inf;oem3.inf|BELTARIA2010NW.inf",
            "services", "Spooler=Running",
            "jobs", jobs);
        // Three files of the model, plus one unrelated file that must survive.
        foreach (string f in new[] { "BELTARIA2010NW_usb.dll", "BELTARIA2010NWN_net.dll", "BELTARIA2010NW_WLAN.dll", "Other.dll" })
            File.WriteAllText(root + "/drivers/" + f, "");
        Run(BELTARIA2010NW.usb_name);
        Assert.True(MonitorTests.Eventually(() => Monitors() == 1));
        return spool;
    }

    [Fact]
    public void Uninstall_removes_queues_drivers_package_files_shortcuts_and_registry_entry()
    {
        string spool = Installed_spool("Other, 4");
        // A full uninstall shows no message box.
        Assert.Empty(TestEnv.ClosingMessageBoxes(() => Run("/d")));

        // Only the unrelated queue, driver, package and file remain.
        Assert.Equal(new[] { "Other|Generic Text|LPT1:" }, TestEnv.Lines(spool, "printers"));
        Assert.Equal(new[] { "Generic Text" }, TestEnv.Lines(spool, "drivers"));
        Assert.Equal(new[] { "oem1.inf|Other.inf" }, TestEnv.Lines(spool, "packages"));
        Assert.Equal(new[] { "Other.dll" }, Directory.GetFiles(root + "/drivers").Select(Path.GetFileName));
        // The running monitor is stopped, and the menu folder, startup shortcut and uninstall
        // entry are gone.
        Assert.Equal(0, Monitors());
        Assert.False(Directory.Exists(menu));
        Assert.False(File.Exists(startup));
        Assert.False(regeditExec.ifExistRegFolder(Uninstall_key));
    }

    [Fact]
    public void Uninstall_of_a_model_whose_package_is_not_in_the_store_shows_an_error_and_deletes_nothing()
    {
        string spool = TestEnv.NewSpool("packages", "oem1.inf|BELTARIA2010NW.inf");
        // Only oem1.inf holds a package here, and it is not for the model being removed.
        List<string> shown = TestEnv.ClosingMessageBoxes(() => USBprinter.uninstallPrinter("BELTARIA2010N_NET"));

        // One message box with this prefix appears, and the package list is left as it was.
        Assert.StartsWith("uninstallPrinter error:", Assert.Single(shown));
        Assert.Equal(new[] { "oem1.inf|BELTARIA2010NW.inf" }, TestEnv.Lines(spool, "packages"));
    }

    [Fact]
    public void Uninstall_with_a_waiting_job_removes_nothing_and_names_the_busy_queue()
    {
        // A job waits on the model's network queue.
        string spool = Installed_spool("EvraRio NET, 7");
        List<string> shown = TestEnv.ClosingMessageBoxes(() => Run());

        // The only message box names the busy queue, and the queues, drivers, uninstall shortcut
        // and registry entry all stay.
        Assert.Equal(new[] { "EvraRio NET" }, shown);
        Assert.Equal(3, TestEnv.Lines(spool, "printers").Length);
        Assert.Equal(3, TestEnv.Lines(spool, "drivers").Length);
        Assert.True(File.Exists(menu + G_para.startmanu_uninstall));
        Assert.True(regeditExec.ifExistRegFolder(Uninstall_key));
    }

    [Fact]
    public void Registry_helpers_create_check_edit_read_list_and_delete()
    {
        string key = regRoot + "\\Ports";
        Assert.True(regeditExec.createRegFolder(key));
        Assert.True(regeditExec.ifExistRegFolder(key));
        Assert.True(regeditExec.createRegKV(key, "PortNumber", "1", RegistryValueKind.DWord));
        // Value names are matched without regard to case.
        Assert.True(regeditExec.ifExistRegKV(key, "portnumber"));
        Assert.False(regeditExec.ifExistRegKV(key, "Missing"));
        // The DWord 1 written above reads back as "USB001".
        Assert.Equal("USB001", regeditExec.getValuefromReg(key, "PortNumber"));
        // editReg writes the key's default (unnamed) value.
        Assert.True(regeditExec.editReg(key, "USB printer", RegistryValueKind.String));
        Assert.Equal("USB printer", Registry.LocalMachine.OpenSubKey(key).GetValue(""));
        // Subkey names are lowercased and sorted before comparing.
        Assert.Equal(new[] { "ports", "uninstall" }, regeditExec.getItemsfromReg(regRoot).Select(s => s.ToLower()).OrderBy(s => s));
        Assert.True(regeditExec.deleteReg(key));
        Assert.False(regeditExec.ifExistRegFolder(key));
        // On a deleted key, both writers return false instead of throwing.
        Assert.False(regeditExec.editReg(key, "x", RegistryValueKind.String));
        Assert.False(regeditExec.createRegKV(key, "PortNumber", "1", RegistryValueKind.DWord));
    }

    [Fact]
    public void CutFolder_copies_a_folder_tree_over_an_earlier_copy_keeps_the_source_and_shows_a_failure()
    {
        Directory.CreateDirectory(root + "/src/sub");
        File.WriteAllText(root + "/src/a.txt", "a");
        File.WriteAllText(root + "/src/sub/b.txt", "b");
        // Despite the name, the source is copied and kept.
        filesExec.cutFolder(root + "/src", root + "/dst");
        Assert.Equal("a", File.ReadAllText(root + "/dst/a.txt"));
        Assert.Equal("b", File.ReadAllText(root + "/dst/sub/b.txt"));
        Assert.True(File.Exists(root + "/src/sub/b.txt"));

        File.WriteAllText(root + "/src/a.txt", "a2");
        Directory.Delete(root + "/dst/sub", true);
        // A file now sits where the sub folder must go, so the second copy fails there.
        File.WriteAllText(root + "/dst/sub", "");
        List<string> shown = TestEnv.ClosingMessageBoxes(() => filesExec.cutFolder(root + "/src", root + "/dst"));
        // a.txt is still overwritten before the failure, which shows in one message box.
        Assert.Equal("a2", File.ReadAllText(root + "/dst/a.txt"));
        Assert.StartsWith("filesExec.cutFolder ex:", Assert.Single(shown));
    }

    [Fact]
    public void Check_ip_ok_accepts_dotted_ipv4_only()
    {
        Assert.True(cd_files.check_ip_ok("127.0.0.1"));
        Assert.True(cd_files.check_ip_ok("255.255.255.0"));
        // Rejects null, empty, host names, wrong part counts, empty parts, values above 255, signs
        // and letters.
        foreach (string bad in new[] { null, "", "localhost", "1.2.3", "1.2.3.4.5", "1..2.3", "256.1.1.1", "-1.2.3.4", "1.2.3.x", "99999.1.1.1" })
            Assert.False(cd_files.check_ip_ok(bad), bad);
    }

    [Fact]
    public void SetTag_and_SetControls_rescale_controls_and_their_children_from_the_saved_size()
    {
        Form form = new Form();
        Panel panel = new Panel { Left = 10, Top = 20, Width = 100, Height = 50 };
        Button button = new Button { Left = 4, Top = 6, Width = 40, Height = 20, Font = new System.Drawing.Font("Arial", 8) };
        panel.Controls.Add(button);
        form.Controls.Add(panel);
        // SetTag saves each control's bounds and font size, and SetControls scales from those
        // saved values, so two calls give the same result as one.
        cd_files.SetTag(form);
        cd_files.SetControls(2, 1.5f, form);
        cd_files.SetControls(2, 1.5f, form);
        // x scales by 2 and y by 1.5: the panel's 10, 20, 100, 50 becomes 20, 30, 200, 75, and the
        // button's 4, 6, 40, 20 becomes 8, 9, 80, 30.
        Assert.Equal(new[] { 20, 30, 200, 75 }, new[] { panel.Left, panel.Top, panel.Width, panel.Height });
        Assert.Equal(new[] { 8, 9, 80, 30 }, new[] { button.Left, button.Top, button.Width, button.Height });
        // The font scales by 1.5 here: 8 × 1.5 = 12.
        Assert.Equal(12f, button.Font.Size);
    }

    [Fact]
    public void Service_control_stops_starts_and_restarts_the_spooler()
    {
        string spool = TestEnv.NewSpool("services", "Spooler=Stopped");
        cd_files.ControlService("Spooler", System.ServiceProcess.ServiceControllerStatus.Running);
        Assert.Equal(new[] { "Spooler=Running" }, TestEnv.Lines(spool, "services"));
        // Both restart helpers must bring a stopped spooler back to running.
        foreach (Action<string> restart in new Action<string>[] { cd_files.restart_serv, deviceMsg.restart_serv })
        {
            cd_files.ControlService("Spooler", System.ServiceProcess.ServiceControllerStatus.Stopped);
            Assert.Equal(new[] { "Spooler=Stopped" }, TestEnv.Lines(spool, "services"));
            restart("Spooler");
            Assert.Equal(new[] { "Spooler=Running" }, TestEnv.Lines(spool, "services"));
        }
        // deviceMsg.restart_serv throws for an unknown service name.
        Assert.Throws<InvalidOperationException>(() => deviceMsg.restart_serv("Missing"));
    }

    [Fact]
    public void UsbScanner_installs_through_pnputil_and_stops_the_scanner_process()
    {
        string spool = TestEnv.NewSpool();
        File.WriteAllText(root + "/scan.inf", "");
        Assert.True(usbScanner.installUSBScanner(root + "/scan.inf"));
        // In the empty store the package is recorded as oem0.inf for scan.inf.
        Assert.Equal(new[] { "oem0.inf|scan.inf" }, TestEnv.Lines(spool, "packages"));
        // A missing inf returns false and shows one message box.
        List<string> shown = TestEnv.ClosingMessageBoxes(() => Assert.False(usbScanner.installUSBScanner(root + "/missing.inf")));
        Assert.Single(shown);

        // A copy of sleep runs under the scanner process name, long enough to be stopped.
        File.Copy("/bin/sleep", root + "/evrascan");
        Process scanner = Process.Start(root + "/evrascan", "30");
        Thread.Sleep(200);
        Assert.True(usbScanner.stopScannerExe("evrascan"));
        // stopScannerExe ends the process by its name.
        Assert.True(scanner.HasExited);
    }

    [Fact]
    public void GetPortNames_lists_the_spooler_ports()
    {
        TestEnv.NewSpool("ports", "USB001;IP_127.0.0.2;LPT1:");
        // Ports come back in the file's order.
        Assert.Equal(new[] { "USB001", "IP_127.0.0.2", "LPT1:" }, deviceMsg.GetPortNames());
    }
}
