using UnityEngine;

/// <summary>
/// Holds the screen centre in pixels; PlayerController.Init writes it from the screen size.
/// </summary>
public class Inverter : MonoBehaviour
{
    public Vector2 Center;
}
