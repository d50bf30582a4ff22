using System.Collections.Generic;

namespace AlreNor.Tools.Extensions
{
    /// <summary>
    /// Random picks use UnityEngine.Random, so UnityEngine.Random.InitState makes them repeatable.
    /// On an empty list each of these throws, as indexing it does.
    /// </summary>
    public static class ListExtensions
    {
        public static int GetRandomIndex<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                throw new System.ArgumentOutOfRangeException("list", "The list is empty.");
            }
            return UnityEngine.Random.Range(0, list.Count);
        }

        public static T GetRandomElement<T>(this List<T> list)
        {
            return list[GetRandomIndex(list)];
        }

        public static T Last<T>(this List<T> list)
        {
            return list[list.Count - 1];
        }
    }
}
