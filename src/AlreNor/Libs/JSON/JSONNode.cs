/*
 * Base of every node type. Its defaults act like a value with no children: the key and index
 * getters give JSONNull, the setters throw, and each subtype overrides only what it holds. The
 * numeric and bool reads parse Value, the text form, in the invariant culture, so a JSONString
 * "12" reads as 12. ToString runs the abstract WriteTo on a fresh StringBuilder, and containers
 * recurse into their children on that builder. Implicit conversions let plain C# values stand in
 * for nodes and turn nodes back into them, with null mapped to JSONNull, or to 0, false or null.
 */
using System;
using System.Globalization;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// One value of a JSON document: object, array, string, number, bool or null. Reading a key or
    /// index that is absent gives a null node, which compares equal to null, so callers can test
    /// `json["key"] == null` before reading it. The As* properties read the value as the asked type
    /// (0, false or null when it does not fit), and ToString prints the node as JSON text.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return JSONNull.Instance; }
            // The message names the key and the node's type, e.g. setting a key on a JSONArray,
            // which does not override this setter.
            set { throw new InvalidOperationException("Cannot set the key " + key + " on a " + GetType().Name); }
        }

        public virtual JSONNode this[int index]
        {
            get { return JSONNull.Instance; }
            set { throw new InvalidOperationException("Cannot set the index " + index + " on a " + GetType().Name); }
        }

        public virtual int Count { get { return 0; } }

        /// <summary>
        /// A string's text, a number in the invariant culture, "true"/"false", the JSON text of an
        /// object or array, and null for null.
        /// </summary>
        public virtual string Value { get { return ToString(); } }

        public virtual bool IsArray { get { return false; } }
        public virtual bool IsObject { get { return false; } }
        public virtual bool IsNumber { get { return false; } }
        public virtual bool IsString { get { return false; } }
        public virtual bool IsBool { get { return false; } }
        public virtual bool IsNull { get { return false; } }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONObject AsObject { get { return this as JSONObject; } }
        public string AsString { get { return Value; } }

        public virtual double AsDouble
        {
            get
            {
                double result;
                // Text that does not parse gives 0, and so does JSONNull's null Value;
                // NumberStyles.Float accepts an exponent, so "1e3" reads as 1000.
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
            }
        }

        public virtual long AsLong
        {
            get
            {
                long result;
                // The integer parse comes first so that a large whole number keeps its exact
                // digits; "3.7" fails here, falls through to AsDouble and is cast to 3.
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                return (long)AsDouble;
            }
        }

        public int AsInt { get { return (int)AsLong; } }
        public float AsFloat { get { return (float)AsDouble; } }

        public virtual bool AsBool
        {
            get
            {
                bool result;
                // bool.TryParse takes "true" or "false" in any letter case; other text counts as
                // true when its number is nonzero, so "2" is true and "abc" is false.
                if (bool.TryParse(Value, out result))
                {
                    return result;
                }
                return AsDouble != 0;
            }
        }

        public static JSONNode Parse(string text)
        {
            return JSON.Parse(text);
        }

        internal abstract void WriteTo(StringBuilder builder);

        public override string ToString()
        {
            var builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        #region EQUALITY
        /// <summary>
        /// Null, a missing key and a JSON null are equal to null. Strings, numbers and bools are
        /// compared by value, with nodes or with plain values (e.g. `node != -1`). Objects and arrays
        /// are only equal to themselves.
        /// </summary>
        public override bool Equals(object other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // other is typed object here, so this is a reference test and not the overloaded
            // operator; only an IsNull receiver matches null or JSONNull.
            if (other == null || other is JSONNull)
            {
                return IsNull;
            }
            var node = other as JSONNode;
            if (!ReferenceEquals(node, null))
            {
                if (IsString && node.IsString) { return Value == node.Value; }
                // Numbers compare as doubles, so 1 and 1.0 are equal.
                if (IsNumber && node.IsNumber) { return AsDouble == node.AsDouble; }
                if (IsBool && node.IsBool) { return AsBool == node.AsBool; }
                // Mixed kinds are never equal, so the string "1" does not equal the number 1.
                return false;
            }
            if (other is string) { return IsString && Value == (string)other; }
            if (other is bool) { return IsBool && AsBool == (bool)other; }
            // Only these four boxed types are compared; a short or a decimal falls through to
            // false.
            if (other is int || other is long || other is float || other is double)
            {
                return IsNumber && AsDouble == Convert.ToDouble(other, CultureInfo.InvariantCulture);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the text form, so scalars that are equal by value hash alike; containers keep
            // hashing by reference, as their Equals does.
            return (IsString || IsNumber || IsBool) ? Value.GetHashCode() : base.GetHashCode();
        }

        public static bool operator ==(JSONNode node, object other)
        {
            if (ReferenceEquals(node, null))
            {
                // A null reference on the left equals C# null or any IsNull node.
                return other == null || (other is JSONNode && ((JSONNode)other).IsNull);
            }
            // The right side is typed object, so node == "x" or node == 5 boxes the plain value
            // and reaches the string and number branches of Equals.
            return node.Equals(other);
        }

        public static bool operator !=(JSONNode node, object other)
        {
            return !(node == other);
        }
        #endregion

        #region CONVERSIONS
        public static implicit operator JSONNode(string value)
        {
            // A null string becomes JSONNull, so obj["k"] = (string)null stores a JSON null.
            return value == null ? (JSONNode)JSONNull.Instance : new JSONString(value);
        }

        public static implicit operator JSONNode(int value) { return new JSONNumber(value); }
        public static implicit operator JSONNode(long value) { return new JSONNumber(value); }
        public static implicit operator JSONNode(float value) { return new JSONNumber(value); }
        public static implicit operator JSONNode(double value) { return new JSONNumber(value); }
        public static implicit operator JSONNode(bool value) { return new JSONBool(value); }

        /// <summary>
        /// JSONNull's Value is null, so a missing key read as string gives null, and read as int
        /// gives 0 through AsDouble.
        /// </summary>
        public static implicit operator string(JSONNode node) { return ReferenceEquals(node, null) ? null : node.Value; }
        public static implicit operator int(JSONNode node) { return ReferenceEquals(node, null) ? 0 : node.AsInt; }
        public static implicit operator long(JSONNode node) { return ReferenceEquals(node, null) ? 0 : node.AsLong; }
        public static implicit operator float(JSONNode node) { return ReferenceEquals(node, null) ? 0 : node.AsFloat; }
        public static implicit operator double(JSONNode node) { return ReferenceEquals(node, null) ? 0 : node.AsDouble; }
        public static implicit operator bool(JSONNode node) { return !ReferenceEquals(node, null) && node.AsBool; }
        #endregion

        /// <summary>
        /// Writes a string literal with the escapes JSON requires.
        /// </summary>
        internal static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
