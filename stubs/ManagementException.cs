// Stand-in for WMI's ManagementException: an invalid query or class.
namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }
}
