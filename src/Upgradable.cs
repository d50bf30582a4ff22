/*
 * Level is the owned level: GetValue and GetCost read the next entry in _levels, and
 * GetPreviousValue reads the owned one.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Upgradable")]
public class Upgradable : ScriptableObject
{
    public int Level;
    public List<Level> _levels = new List<Level>();
    public int LevelMax = 10;


    public bool IsLevelMax()
    {
        return (Level == LevelMax);
    }
    /// <summary>
    /// At Level 2, cost comes from _levels[2] and the owned value from _levels[1]; at max, the last
    /// owned entry is repeated.
    /// </summary>
    public Level GetCurrentLevel()
    {
        if (IsLevelMax())
        {
            return _levels[(Level - 1)];
        }
        else
        {
            return _levels[Level];
        }
    }

    public float GetValue()
    {
        return GetCurrentLevel().Value;
    }

    public float GetPreviousValue()
    {
        return _levels[(Level - 1)].Value;
    }

    public float GetCost()
    {
        return GetCurrentLevel().Cost;
    }
}

[System.Serializable]
public class Level
{
    public float Value = 1f;
    public float Cost = 10f;
}
