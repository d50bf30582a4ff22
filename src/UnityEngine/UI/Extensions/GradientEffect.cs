/*
 * Declares whether a gradient applies globally or locally, and its four directions.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GradientMode { Global, Local }
    public enum GradientDir { Vertical, Horizontal, DiagonalLeftToRight, DiagonalRightToLeft }
}
