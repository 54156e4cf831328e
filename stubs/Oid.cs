// Stand-in for SnmpSharpNet's Oid: an object identifier in dotted text.
namespace SnmpSharpNet
{
    public class Oid
    {
        private readonly string value;

        public Oid(string value)
        {
            this.value = value;
        }
    }
}
