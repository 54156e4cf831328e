// Stand-in for the service manager's ServiceController (Mono has none that works): the
// services are the lines "Name=Running" or "Name=Stopped" of SPOOL_DIR/services.
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceController : IDisposable
    {
        private readonly string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public ServiceControllerStatus Status
        {
            // Each read goes back to the services file, whereas System.ServiceProcess caches the
            // status until Refresh is called.
            get
            {
                foreach (string line in Lines())
                {
                    if (line.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                        return line.EndsWith("=Running") ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                }
                throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            }
        }

        public void Start()
        {
            if (Status == ServiceControllerStatus.Running)
                throw new InvalidOperationException("Cannot start service " + name + " on computer '.'.");
            // The state switches at once, with no StartPending or StopPending step as a real
            // service goes through.
            Set(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            if (Status == ServiceControllerStatus.Stopped)
                throw new InvalidOperationException("Cannot stop " + name + " service on computer '.'.");
            Set(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime start = DateTime.Now;
            while (Status != desiredStatus)
            {
                if (DateTime.Now - start > timeout)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(100);
            }
        }

        public void Dispose() { }

        private List<string> Lines()
        {
            string file = ManagementObject.SpoolFile("services");
            return File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
        }

        private void Set(ServiceControllerStatus status)
        {
            List<string> lines = Lines();
            int i = lines.FindIndex(l => l.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase));
            lines[i] = lines[i].Substring(0, name.Length) + "=" + status;
            File.WriteAllLines(ManagementObject.SpoolFile("services"), lines);
        }
    }
}
