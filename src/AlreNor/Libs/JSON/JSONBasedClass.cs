using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A model that reads itself from a JSON object (Init) and writes itself back (ToJSON). It is a
    /// node itself, so an instance can be kept inside a JSONArray or JSONObject; it is then printed
    /// as its ToJSON text, and read as a node (AsObject) through ToJSON.
    /// </summary>
    public abstract class JSONBasedClass : JSONNode
    {
        public abstract void Init(JSONObject json);

        public abstract JSONObject ToJSON();

        /// <summary>
        /// The key this instance is indexed by in paged lists.
        /// </summary>
        public virtual string GetPageIndex(string pageIndexKey = "")
        {
            return ToJSON()[pageIndexKey];
        }

        /// <summary>
        /// True when other stands for the same item. By default only the same instance does.
        /// </summary>
        public virtual bool IsSame(JSONBasedClass other)
        {
            return ReferenceEquals(this, other);
        }

        /// <summary>
        /// Takes other's data when it is the same item; returns whether anything changed.
        /// </summary>
        public virtual bool Update(JSONBasedClass other)
        {
            if (!IsSame(other) || ReferenceEquals(this, other))
            {
                return false;
            }
            string before = ToString();
            Init(other.ToJSON());
            return before != ToString();
        }

        public override JSONObject AsObject { get { return ToJSON(); } }
        public override bool IsObject { get { return true; } }

        internal override void WriteTo(StringBuilder builder)
        {
            JSONObject json = ToJSON();
            if (ReferenceEquals(json, null))
            {
                builder.Append("null");
                return;
            }
            json.WriteTo(builder);
        }
    }
}
