// Stand-in for SnmpSharpNet's SnmpVersion.
namespace SnmpSharpNet
{
    public enum SnmpVersion
    {
        Ver1
    }
}
