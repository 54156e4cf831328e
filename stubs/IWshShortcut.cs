// Stand-in for Windows Script Host's IWshShortcut.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }
}
