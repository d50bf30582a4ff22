/*
 * Caches one layer mask, resolved once from its layer name.
 */
using UnityEngine;

public static class StaticLayers
{
    public static readonly int GroundMask = LayerMask.GetMask("Moskito");
}
