using System;
using System.Collections.Generic;
using System.IO;
using AlreNor.Libs.JSON;
using UnityEngine;

/// <summary>
/// Puts the upgrade data shipped with the game (Data/upgrades.json) onto the upgrade assets. One
/// entry per asset (wave, blob, fever, freeze, monet, marble, league), each with its starting
/// level, levelMax and levels: levels[i] is level i + 1, its value once owned and its cost, the
/// price paid to reach it from the level below (level 1's cost is never read). The league also
/// gives nbMarbles and nbPatterns, one per level. Saved levels are applied afterwards by
/// CoinsController.Init.
/// </summary>
public static class UpgradeData
{
    public const string DefaultPath = "Data/upgrades.json";

    /// <summary>
    /// New upgrade assets made from the data, by name (wave, blob, fever, freeze, monet, marble,
    /// league), for a scene built without the editor's assets.
    /// </summary>
    public static Dictionary<string, Upgradable> Load(string path = null)
    {
        Dictionary<string, Upgradable> upgrades = new Dictionary<string, Upgradable>();
        foreach (string name in new[] { "wave", "blob", "fever", "freeze", "monet", "marble" })
        {
            Upgradable upgradable = ScriptableObject.CreateInstance<Upgradable>();
            upgradable.name = name;
            upgrades.Add(name, upgradable);
        }
        LeagueUpgradable league = ScriptableObject.CreateInstance<LeagueUpgradable>();
        league.name = "league";
        upgrades.Add("league", league);

        LoadInto(path ?? DefaultPath, upgrades["wave"], upgrades["blob"], upgrades["fever"], upgrades["freeze"],
                 upgrades["monet"], upgrades["marble"], league);
        return upgrades;
    }

    /// <summary>
    /// A relative path is read from the game's folder.
    /// </summary>
    public static void LoadInto(string path, Upgradable wave, Upgradable blob, Upgradable fever, Upgradable freeze,
                                Upgradable monet, Upgradable marble, LeagueUpgradable league)
    {
        if (!Path.IsPathRooted(path))
        {
            path = Path.Combine(AppContext.BaseDirectory, path);
        }
        JSONNode json = JSON.Parse(File.ReadAllText(path));

        Apply(json["wave"], wave);
        Apply(json["blob"], blob);
        Apply(json["fever"], fever);
        Apply(json["freeze"], freeze);
        Apply(json["monet"], monet);
        Apply(json["marble"], marble);
        Apply(json["league"], league);

        league.NbMarbles = ToIntList(json["league"]["nbMarbles"].AsArray);
        league.NbPatterns = ToIntList(json["league"]["nbPatterns"].AsArray);
    }

    private static void Apply(JSONNode data, Upgradable upgradable)
    {
        upgradable.Level = data["level"].AsInt;
        upgradable.LevelMax = data["levelMax"].AsInt;

        JSONArray levels = data["levels"].AsArray;
        upgradable._levels = new List<Level>();
        for (int i = 0; i < levels.Count; i++)
        {
            upgradable._levels.Add(new Level
            {
                Value = levels[i]["value"].AsFloat,
                Cost = levels[i]["cost"].AsFloat
            });
        }
    }

    private static List<int> ToIntList(JSONArray array)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < array.Count; i++)
        {
            list.Add(array[i].AsInt);
        }
        return list;
    }
}
