using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// The JSON null, also what a missing key or index reads as. It equals null.
    /// </summary>
    public sealed class JSONNull : JSONNode
    {
        public static readonly JSONNull Instance = new JSONNull();

        private JSONNull() { }

        public override bool IsNull { get { return true; } }
        public override string Value { get { return null; } }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append("null");
        }
    }
}
