using System.Globalization;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A number, kept as a double and printed in the invariant culture (whole numbers without a
    /// decimal part).
    /// </summary>
    public class JSONNumber : JSONNode
    {
        private readonly double _value;

        public JSONNumber(double value)
        {
            _value = value;
        }

        public override string Value { get { return _value.ToString("R", CultureInfo.InvariantCulture); } }
        public override bool IsNumber { get { return true; } }
        public override double AsDouble { get { return _value; } }
        public override long AsLong { get { return (long)_value; } }
        public override bool AsBool { get { return _value != 0; } }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append(Value);
        }
    }
}
