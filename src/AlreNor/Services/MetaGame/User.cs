using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame
{
    /// <summary>
    /// A player of the studio's games as the server describes them.
    /// </summary>
    public class User
    {
        public string Id        { get; private set; }
        public string Slug      { get; private set; }
        public string FirstName { get; private set; }
        public string LastName  { get; private set; }

        public User(JSONObject json)
        {
            Id        = json["id"].AsString;
            Slug      = json["slug"].AsString;
            FirstName = json["first_name"].AsString;
            LastName  = json["last_name"].AsString;
        }
    }
}
