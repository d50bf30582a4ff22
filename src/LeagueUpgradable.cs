/*
 * Adds per-level marble and pattern counts to a league track, read at index Level - 1, so each
 * list needs at least Level entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "LeagueUpgradable")]
public class LeagueUpgradable : Upgradable
{
    public List<int> NbMarbles = new List<int>();
    public List<int> NbPatterns = new List<int>();
    public int GetCurrentNbMarble()
    {
        return NbMarbles[(Level - 1)];
    }

    public int GetCurrentNbPatterns()
    {
        return NbPatterns[(Level - 1)];
    }
}
