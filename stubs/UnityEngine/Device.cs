// Stand-in for the Unity engine's device and application calls (Application, Screen, Input, Handheld):
// settable values, and a printed record of what was asked of the device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Stand-in setting.</summary>
        public static string productName { get; set; } = "Game";

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>Stand-in record of the URLs opened.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.Out.WriteLine("[Application] OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public static class Handheld
    {
        /// <summary>Stand-in record: how many times the device was asked to vibrate.</summary>
        public static int VibrateCount { get; set; }

        public static void Vibrate()
        {
            VibrateCount++;
            Console.Out.WriteLine("[Handheld] Vibrate");
        }
    }
}
