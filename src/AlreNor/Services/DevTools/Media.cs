using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using AlreNor.Services.DevTools.Request;
using RSG;
using UnityEngine;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// Downloads images and turns them into sprites. The download runs to its end before
    /// GetSprite returns, so the promise is already settled.
    /// </summary>
    public static class Media
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// With useCache, a sprite already made from this url is given again without a download;
        /// every download's sprite is kept for that. Rejects with NETWORK_ERROR when the image
        /// cannot be fetched and UNKNOWN_ERROR when its bytes are no image.
        /// </summary>
        public static IPromise<Sprite> GetSprite(string url, bool useCache)
        {
            if (string.IsNullOrEmpty(url))
            {
                return Promise<Sprite>.Rejected(new AlreNorError(ERROR_STATUS.NETWORK_ERROR, "No media url."));
            }
            if (useCache && Sprites.ContainsKey(url))
            {
                return Promise<Sprite>.Resolved(Sprites[url]);
            }

            byte[] bytes;
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                using (HttpResponseMessage response = Client.Send(request))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return Promise<Sprite>.Rejected(new AlreNorError(ERROR_STATUS.NETWORK_ERROR, "GET " + url + " answered " + (int) response.StatusCode));
                    }
                    using (var stream = new MemoryStream())
                    {
                        response.Content.ReadAsStream().CopyTo(stream);
                        bytes = stream.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                return Promise<Sprite>.Rejected(new AlreNorError(ERROR_STATUS.NETWORK_ERROR, "GET " + url + " failed: " + e.Message));
            }

            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(bytes))
            {
                return Promise<Sprite>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "The media at " + url + " is not an image."));
            }
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            Sprites[url] = sprite;
            return Promise<Sprite>.Resolved(sprite);
        }
    }
}
