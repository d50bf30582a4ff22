using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;

namespace AlreNor.Services.CustomUserData
{
    /// <summary>
    /// A block of the player's data kept whole in DataCache under its class name. Save writes its
    /// ToJSON; DataSaveModule.Load&lt;T&gt;() makes the module and reads the saved JSON back through
    /// Init, or calls Reset when nothing valid is saved. The entry is kept on logout.
    /// </summary>
    public abstract class DataSaveModule : JSONBasedClass
    {
        private readonly long _lifetime;
        private readonly TIME_UNIT _timeUnit;

        /// <summary>
        /// lifetime in timeUnit; a negative lifetime never expires.
        /// </summary>
        protected DataSaveModule(long lifetime, TIME_UNIT timeUnit)
        {
            _lifetime = lifetime;
            _timeUnit = timeUnit;
        }

        private string CacheKey
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Puts the fields back to a new player's values.
        /// </summary>
        public abstract void Reset();

        public void Save()
        {
            DataCache.CacheJSONObject(CacheKey, ToJSON(), _lifetime, _timeUnit, true);
        }

        public static T Load<T>() where T : DataSaveModule, new()
        {
            var module = new T();
            JSONObject json = DataCache.GetJSONObject(module.CacheKey);
            if (json == null)
            {
                module.Reset();
            }
            else
            {
                module.Init(json);
            }
            return module;
        }
    }
}
