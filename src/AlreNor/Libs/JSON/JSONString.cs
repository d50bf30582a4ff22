/*
 * Wraps a fixed string and stores null as empty, so Value is never null; WriteTo prints it quoted
 * and escaped through the shared WriteString.
 */
using System.Text;

namespace AlreNor.Libs.JSON
{
    public class JSONString : JSONNode
    {
        private readonly string _value;

        public JSONString(string value)
        {
            _value = value ?? string.Empty;
        }

        public override string Value { get { return _value; } }
        public override bool IsString { get { return true; } }

        internal override void WriteTo(StringBuilder builder)
        {
            WriteString(builder, _value);
        }
    }
}
