using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A JSON object. Keys keep the order they were added in. Reading a missing key gives a null
    /// node; setting or adding an existing key replaces its value.
    /// </summary>
    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly OrderedDictionary<string, JSONNode> _values = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode value;
                return _values.TryGetValue(key, out value) ? value : JSONNull.Instance;
            }
            set { _values[key] = ReferenceEquals(value, null) ? JSONNull.Instance : value; }
        }

        public override int Count { get { return _values.Count; } }
        public override bool IsObject { get { return true; } }

        /// <summary>
        /// A copy of the keys, so the object can be changed while they are walked.
        /// </summary>
        public List<string> Keys { get { return new List<string>(_values.Keys); } }

        public bool Has(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Add(string key, JSONNode value)
        {
            this[key] = value;
        }

        public bool Remove(string key)
        {
            return _values.Remove(key);
        }

        /// <summary>
        /// Puts the value under key; when the key already holds a value, the key ends up holding an
        /// array of the values in the order they were accumulated. Returns this object for chaining.
        /// </summary>
        public JSONObject Accumulate(string key, JSONNode value)
        {
            if (!Has(key))
            {
                this[key] = value;
                return this;
            }

            JSONArray array = this[key] as JSONArray;
            if (ReferenceEquals(array, null))
            {
                array = new JSONArray();
                array.Add(this[key]);
                this[key] = array;
            }
            array.Add(value);
            return this;
        }

        /// <summary>
        /// The value under key read as a bool, or defaultValue when the key is missing or null.
        /// </summary>
        public bool GetBool(string key, bool defaultValue = false)
        {
            JSONNode value = this[key];
            return value.IsNull ? defaultValue : value.AsBool;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('{');
            bool first = true;
            foreach (var pair in _values)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                WriteString(builder, pair.Key);
                builder.Append(':');
                pair.Value.WriteTo(builder);
            }
            builder.Append('}');
        }
    }
}
