/*
 * Wraps a fixed bool. Value gives the literal true or false, which WriteTo prints unquoted and
 * GetHashCode hashes. The numeric reads give 1 or 0, so AsInt of true is 1.
 */
using System.Text;

namespace AlreNor.Libs.JSON
{
    public class JSONBool : JSONNode
    {
        private readonly bool _value;

        public JSONBool(bool value)
        {
            _value = value;
        }

        public override string Value { get { return _value ? "true" : "false"; } }
        public override bool IsBool { get { return true; } }
        public override bool AsBool { get { return _value; } }
        public override double AsDouble { get { return _value ? 1 : 0; } }
        public override long AsLong { get { return _value ? 1 : 0; } }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append(Value);
        }
    }
}
