// Stand-in for SnmpSharpNet's Oid: the key of each value SimpleSnmp.Get returns; nothing reads it.
namespace SnmpSharpNet
{
    public class Oid
    {
    }
}
