// Stand-in for Windows Script Host's WshShell: CreateShortcut gives a shortcut to fill and save.
namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }
}
