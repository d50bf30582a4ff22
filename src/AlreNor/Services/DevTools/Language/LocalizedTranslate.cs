using System;
using System.Collections.Generic;
using System.IO;
using AlreNor.Libs.JSON;
using UnityEngine;

namespace AlreNor.Services.DevTools.Language
{
    /// <summary>
    /// The translations shipped with the game: a JSON file under Data/ mapping each language code
    /// to an object of key -> text.
    /// </summary>
    public static class LocalizedTranslate
    {
        private static Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>
        /// Loads the texts of language from Data/file; a null language takes the file's first one.
        /// A missing or unreadable file is logged and leaves no texts.
        /// </summary>
        public static void Init(string language, string file)
        {
            _texts = new Dictionary<string, string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Data", file);
            JSONObject languages;
            try
            {
                JSONNode node = JSON.Parse(File.ReadAllText(path));
                languages = node == null ? null : node.AsObject;
            }
            catch (Exception e)
            {
                Debug.LogError("LocalizedTranslate: cannot read " + path + ": " + e.Message);
                return;
            }
            if (languages == null)
            {
                Debug.LogError("LocalizedTranslate: " + path + " is not a JSON object.");
                return;
            }

            foreach (string code in languages.Keys)
            {
                if (language == null) { language = code; }
                if (code != language) { continue; }
                JSONObject texts = languages[code].AsObject;
                if (texts == null) { continue; }
                foreach (string key in texts.Keys) { _texts[key] = texts[key].AsString; }
            }
        }
    }
}
