/*
 * Declares an internal class whose only member is a public constructor with an empty body.
 */
using Microsoft.Win32;
using SnmpSharpNet;

using System.Net.NetworkInformation;
using System.Net.Sockets;


using System.Windows.Forms;
using System.Management;
using System.IO.Ports;


namespace new_ui_ins
{
    class NetScanner
    {
       

        public NetScanner() { }
    }

   
}
