using System;
using System.IO;
using AlreNor.Services.GamingCloud;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: settings, the game's server stand-in on loopback, the race scene, then host
    /// actions read from standard input, one a line.
    ///   dotnet run --project host -- [--prefs PATH] [--server-data FILE] [--launch-notification DATA] &lt; actions.txt
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefs = "playerprefs.json";
            // The race scene's start asks the server nothing; --server-data gives it answers
            // (a JSON object mapping request path to answer) for runs that need them.
            string serverData = null;
            // --launch-notification DATA: the app is opened from a notification carrying DATA.
            string launchNotification = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
                else if (args[i] == "--server-data" && i + 1 < args.Length) serverData = args[++i];
                else if (args[i] == "--launch-notification" && i + 1 < args.Length) launchNotification = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Host [--prefs PATH] [--server-data FILE] [--launch-notification DATA] < actions");
                    return 2;
                }
            }

            PlayerPrefs.FilePath = Path.GetFullPath(prefs);
            UnityEngine.Application.productName = "Marble Race";

            GameServerStandIn server = new GameServerStandIn();
            if (serverData != null) server.LoadRoutes(serverData);
            WorkspaceSettings.ServerUrl = server.Start();
            Console.WriteLine("[host] prefs " + PlayerPrefs.FilePath + ", server " + WorkspaceSettings.ServerUrl);

            // The store's catalogue for the no-ads bundles (localized prices).
            UnityEngine.Purchasing.StoreStandIn.Prices[RaceScene.NoAdsBundles[0]] = "$2.99";
            UnityEngine.Purchasing.StoreStandIn.Prices[RaceScene.NoAdsBundles[1]] = "$7.99";

            if (launchNotification != null)
            {
                Assets.SimpleAndroidNotifications.NotificationManager.LaunchNotification = new Assets.SimpleAndroidNotifications.Data.NotificationCallback { Data = launchNotification };
            }

            RaceScene scene = RaceScene.Build();
            HostSession session = new HostSession(scene) { Server = server };

            int failures = 0;
            string line;
            while (!session.Quit && (line = Console.In.ReadLine()) != null)
            {
                if (!session.Execute(line)) failures++;
            }

            server.Stop();
            Console.WriteLine("[host] end" + (failures > 0 ? " (" + failures + " actions failed)" : ""));
            return failures > 0 ? 1 : 0;
        }
    }
}
