using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// The network printer stand-in: snmpd with stubs/snmpd.conf on 127.0.0.2, started for a test
/// class and stopped after it.
/// </summary>
public class SnmpPrinter : IDisposable
{
    public const string Ip = "127.0.0.2";
    public const string StatusOid = ".1.3.6.1.4.1.59999.1.1.0";
    public const string DrumOid = ".1.3.6.1.4.1.59999.1.2.0";
    /// <summary>
    /// Started with -f, so this handle is the daemon itself and Kill in Dispose stops it.
    /// </summary>
    private readonly Process snmpd;
    private readonly string dir = TestEnv.NewFolder();

    public SnmpPrinter()
    {
        string conf = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "snmpd.conf");
        snmpd = Process.Start(new ProcessStartInfo("snmpd", $"-f -C -c \"{conf}\" -Lf \"{dir}/log\" -p \"{dir}/pid\"") { UseShellExecute = false });
        // Each probe waits one second with no retry, for up to 50 probes.
        for (int i = 0; i < 50 && Run("snmpget", $"-v1 -c public -t 1 -r 0 {Ip} {StatusOid}") != 0; i++)
            Thread.Sleep(100);
    }

    public void Set(string oid, string value)
    {
        // The s type writes the value as a string.
        Run("snmpset", $"-v1 -c private {Ip} {oid} s \"{value}\"");
    }

    private static int Run(string file, string args)
    {
        using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
        {
            // Output is drained before WaitForExit, so a full pipe cannot block the child process.
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }
    }

    public void Dispose()
    {
        // Kills only if the daemon is still running; WaitForExit also covers an early exit.
        if (!snmpd.HasExited)
            snmpd.Kill();
        snmpd.WaitForExit();
        Directory.Delete(dir, true);
    }
}
