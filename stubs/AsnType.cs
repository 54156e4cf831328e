// Stand-in for SnmpSharpNet's AsnType: a value the agent returned, as text.
namespace SnmpSharpNet
{
    public class AsnType
    {
        private readonly string value;

        public AsnType(string value)
        {
            this.value = value;
        }

        public override string ToString() { return value; }
    }
}
