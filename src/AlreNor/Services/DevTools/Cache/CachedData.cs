/*
 * Holds one cache entry: a JSON payload plus its lifetime and write time, both in milliseconds.
 * Entries made by a write hold live data with FromCache false. Entries rebuilt from stored JSON go
 * through Init, which sets FromCache true, and the first typed read converts them and clears the
 * flag.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.DevTools.Cache
{
    public class CachedData : JSONBasedClass
    {
        public JSONNode Data { get; internal set; }
        public bool FromCache { get; internal set; }

        private long _lifetime;
        private double _date;

        internal CachedData() { }

        internal CachedData(JSONObject obj)
        {
            Init(obj);
        }

        internal CachedData(JSONNode data, long lifetime, double date)
        {
            Data = data;
            _lifetime = lifetime;
            _date = date;
            FromCache = false;
        }

        public bool IsValid()
        {
            // A negative lifetime never expires. With date 1000 and lifetime 500, at 1400 the age
            // of 400 is valid, but at 1500 it is not, because the test is strict.
            return Data != null && (_lifetime < 0 || (DataCache.GetTimeStamp() - _date) < _lifetime);
        }

        public bool IsValid(out JSONNode data)
        {
            if (IsValid())
            {
                data = Data;
                return true;
            }

            data = null;
            return false;
        }

        public override void Init(JSONObject json)
        {
            Data = json["data"];
            _lifetime = json["lifetime"];
            _date = json["date"];
            FromCache = true;

            if (Data == null)
            {
                return;
            }

            // Payloads are kept as arrays. A stored object is wrapped in a one-element array, and
            // a string holding JSON text is parsed.
            if (Data.AsObject != null)
            {
                var array = new JSONArray();
                array.Add(Data);
                Data = array;
            }
            else if (Data.AsArray == null && Data.AsString != null)
            {
                Data = JSON.Parse(Data.AsString);
            }
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject()
            {
                {"data", Data},
                {"lifetime", _lifetime},
                {"date", _date}
            };
        }

        public JSONArray GetJSONArray()
        {
            return Data.IsArray ? Data.AsArray : null;
        }

        public List<T> ConvertToList<T>() where T : JSONBasedClass, new()
        {
            if (!Data.IsArray)
            {
                return null;
            }

            var result = FromCache ? Data.AsArray.ConvertIntoList<T>() : Data.AsArray.SetIntoList<T>();
            FromCache = false;
            return result;
        }

        public T Extract<T>(string id = null) where T : JSONBasedClass, new()
        {
            if (Data == null || Data.AsArray == null || Data.AsArray.Count == 0)
            {
                return null;
            }

            // The converted object goes back into slot 0 and FromCache is cleared. Later calls
            // then cast that same slot instead of converting again.
            var result = FromCache ? Data.AsArray[0].AsObject.ConvertInto<T>(id) : Data.AsArray[0] as T;
            Data.AsArray[0] = result;
            FromCache = false;
            return result;
        }
    }
}
