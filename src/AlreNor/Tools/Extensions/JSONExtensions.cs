using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Tools.Extensions
{
    /// <summary>
    /// Conversions between JSON nodes and JSONBasedClass models or plain collections. "Convert"
    /// builds new models from JSON (Init) or new JSON from models (ToJSON); "Set" keeps the model
    /// instances themselves inside the JSON. Each returns null for a null source.
    /// </summary>
    public static class JSONExtensions
    {
        /// <summary>
        /// Reads each item of the array into a new T. The array then holds the new instances, so a
        /// later SetIntoList returns the same objects.
        /// </summary>
        public static List<T> ConvertIntoList<T>(this JSONArray array) where T : JSONBasedClass, new()
        {
            if (ReferenceEquals(array, null))
            {
                return null;
            }

            var result = new List<T>();
            for (int i = 0; i < array.Count; i++)
            {
                T item = array[i].AsObject.ConvertInto<T>();
                array[i] = item;
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// The T instances the array holds. An item that is still plain JSON is read into a new T,
        /// which then replaces it in the array.
        /// </summary>
        public static List<T> SetIntoList<T>(this JSONArray array) where T : JSONBasedClass, new()
        {
            if (ReferenceEquals(array, null))
            {
                return null;
            }

            var result = new List<T>();
            for (int i = 0; i < array.Count; i++)
            {
                T item = array[i] as T;
                if (ReferenceEquals(item, null))
                {
                    item = array[i].AsObject.ConvertInto<T>();
                    array[i] = item;
                }
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// A new T read from the object, or from the object under the key id when id is given.
        /// Null when there is no such object.
        /// </summary>
        public static T ConvertInto<T>(this JSONObject json, string id = null) where T : JSONBasedClass, new()
        {
            if (!ReferenceEquals(json, null) && id != null)
            {
                json = json[id].AsObject;
            }
            if (ReferenceEquals(json, null))
            {
                return null;
            }

            var result = new T();
            result.Init(json);
            return result;
        }

        /// <summary>
        /// An array holding the list's instances themselves; printed, each is its ToJSON text.
        /// </summary>
        public static JSONArray SetIntoJSONArray<T>(this List<T> list) where T : JSONBasedClass
        {
            if (list == null)
            {
                return null;
            }

            var array = new JSONArray();
            foreach (T item in list)
            {
                array.Add(item);
            }
            return array;
        }

        /// <summary>
        /// An object with one key per entry. Values may be JSONBasedClass models (their ToJSON),
        /// JSON nodes, strings, numbers, bools, or lists of these (arrays).
        /// </summary>
        public static JSONObject ConvertToJSON<T>(this Dictionary<string, T> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            var json = new JSONObject();
            foreach (KeyValuePair<string, T> pair in dictionary)
            {
                json.Add(pair.Key, ToNode(pair.Value));
            }
            return json;
        }

        public static Dictionary<string, T> ConvertIntoDictionary<T>(this JSONObject json) where T : JSONBasedClass, new()
        {
            if (ReferenceEquals(json, null))
            {
                return null;
            }

            var dictionary = new Dictionary<string, T>();
            foreach (string key in json.Keys)
            {
                dictionary.Add(key, json.ConvertInto<T>(key));
            }
            return dictionary;
        }

        public static Dictionary<string, List<T>> ConvertIntoListedDictionary<T>(this JSONObject json) where T : JSONBasedClass, new()
        {
            if (ReferenceEquals(json, null))
            {
                return null;
            }

            var dictionary = new Dictionary<string, List<T>>();
            foreach (string key in json.Keys)
            {
                dictionary.Add(key, json[key].AsArray.ConvertIntoList<T>());
            }
            return dictionary;
        }

        private static JSONNode ToNode(object value)
        {
            if (value == null)
            {
                return JSONNull.Instance;
            }
            if (value is JSONBasedClass)
            {
                return ((JSONBasedClass)value).ToJSON();
            }
            if (value is JSONNode)
            {
                return (JSONNode)value;
            }
            if (value is string)
            {
                return (string)value;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            if (value is int)
            {
                return (int)value;
            }
            if (value is long)
            {
                return (long)value;
            }
            if (value is float)
            {
                return (float)value;
            }
            if (value is double)
            {
                return (double)value;
            }
            if (value is IEnumerable)
            {
                var array = new JSONArray();
                foreach (object item in (IEnumerable)value)
                {
                    array.Add(ToNode(item));
                }
                return array;
            }
            throw new ArgumentException("JSONExtensions : cannot write a " + value.GetType().Name + " as JSON.");
        }
    }
}
