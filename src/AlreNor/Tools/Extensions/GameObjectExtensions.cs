/*
 * Adds a GameObject extension that lists the object's children by reading its transform's child
 * indices.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The direct children of the object, in sibling order.
        /// </summary>
        public static List<GameObject> GetChildren(this GameObject gameObject)
        {
            var children = new List<GameObject>();
            Transform transform = gameObject.transform;
            // Indices run from 0 to childCount - 1 in sibling order, so an object with no children
            // gives an empty list, never null.
            for (int i = 0; i < transform.childCount; i++)
            {
                children.Add(transform.GetChild(i).gameObject);
            }
            return children;
        }
    }
}
