/*
 * Keeps child nodes in order and never stores a C# null: Add and the setter put the shared
 * JSONNull in its place, so Contains and WriteTo can call members on every item without a null
 * check. WriteTo prints a bracketed, comma-separated list by passing the same builder to each
 * child's WriteTo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A JSON array. Reading an index out of range gives a null node.
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> _values = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return (index >= 0 && index < _values.Count) ? _values[index] : JSONNull.Instance; }
            // Unlike the getter, the setter has no range check, so an index outside 0..Count-1
            // throws from the list; only Add grows the array.
            set { _values[index] = ReferenceEquals(value, null) ? JSONNull.Instance : value; }
        }

        public override int Count { get { return _values.Count; } }
        public override bool IsArray { get { return true; } }

        public void Add(JSONNode value)
        {
            _values.Add(ReferenceEquals(value, null) ? JSONNull.Instance : value);
        }

        public JSONNode Remove(int index)
        {
            JSONNode removed = _values[index];
            _values.RemoveAt(index);
            return removed;
        }

        /// <summary>
        /// True when an item equals value: strings, numbers and bools by value.
        /// </summary>
        public bool Contains(JSONNode value)
        {
            foreach (JSONNode item in _values)
            {
                // Uses JSONNode.Equals, so the number 1 matches an item 1.0, and a null value
                // matches a JSONNull item.
                if (item.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('[');
            for (int i = 0; i < _values.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                // Children write themselves onto the same builder, so nested arrays and objects
                // come out in one pass.
                _values[i].WriteTo(builder);
            }
            builder.Append(']');
        }
    }
}
