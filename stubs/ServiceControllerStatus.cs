// Stand-in for the service manager's ServiceControllerStatus, with the states used here.
namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StopPending = 3,
        Running = 4
    }
}
