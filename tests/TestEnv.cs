using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Temporary folders for the spooler stand-in, and message boxes closed as they open.
/// </summary>
static class TestEnv
{
    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "evrario-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A new SPOOL_DIR holding the given files, e.g. ("printers", "Name|Driver|Port").</summary>
    public static string NewSpool(params string[] fileAndLines)
    {
        string dir = NewFolder();
        for (int i = 0; i < fileAndLines.Length; i += 2)
            File.WriteAllText(Path.Combine(dir, fileAndLines[i]), fileAndLines[i + 1].Replace(";", "\n") + "\n");
        Environment.SetEnvironmentVariable("SPOOL_DIR", dir);
        return dir;
    }

    public static string[] Lines(string dir, string file)
    {
        string path = Path.Combine(dir, file);
        return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
    }

    /// <summary>Runs action on this thread, closing each message box it shows; returns their texts.</summary>
    public static List<string> ClosingMessageBoxes(Action action)
    {
        List<string> texts = new List<string>();
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    texts.Add((string)text.GetValue(f));
                    f.Close();
                }
            }
        };
        timer.Start();
        try { action(); }
        finally { timer.Dispose(); }
        return texts;
    }
}
