// Stand-in for a Windows shortcut (.lnk): Save writes an executable script that starts the
// target with Mono, and waits for it. The Mono it runs is a copy named after the target, so
// that the process has the target's name (a Mono process is otherwise named "mono"), as on
// Windows.
using System.Diagnostics;
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShortcut : IWshShortcut
    {
        private readonly string path;

        public WshShortcut(string path)
        {
            this.path = path;
        }

        public string TargetPath { get; set; }
        public string IconLocation { get; set; }
        public int WindowStyle { get; set; }

        public void Save()
        {
            string target = TargetPath.Replace('\\', '/');
            File.WriteAllText(path.Replace('\\', '/'), "#!/bin/sh\n"
                + "# icon: " + IconLocation + ", window style: " + WindowStyle + "\n"
                + "n=\"${TMPDIR:-/tmp}/wsh/" + Path.GetFileNameWithoutExtension(target) + "\"\n"
                + "[ -x \"$n\" ] || { mkdir -p \"${n%/*}\" && cp \"$(readlink -f \"$(command -v mono)\")\" \"$n\"; }\n"
                + "cd \"" + Path.GetDirectoryName(target) + "\" && PATH=\"${n%/*}:$PATH\" \"${n##*/}\" \"" + target + "\" \"$@\"\n");
            Process.Start("chmod", "+x \"" + path.Replace('\\', '/') + "\"").WaitForExit();
        }
    }
}
