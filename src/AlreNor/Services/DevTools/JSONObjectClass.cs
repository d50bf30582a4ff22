using AlreNor.Libs.JSON;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// A JSONBasedClass that keeps the object it was given as it is, for data with no model of
    /// its own: ToJSON gives that object back.
    /// </summary>
    public class JSONObjectClass : JSONBasedClass
    {
        public JSONObject Data { get; private set; }

        public JSONObjectClass() { Data = new JSONObject(); }

        public JSONObjectClass(JSONObject json) : this() { Init(json); }

        public override void Init(JSONObject json)
        {
            Data = json ?? new JSONObject();
        }

        public override JSONObject ToJSON()
        {
            return Data;
        }
    }
}
