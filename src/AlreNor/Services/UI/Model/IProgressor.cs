/*
 * Describes progress as a count against a maximum, with a ratio and a completion flag.
 */
using UnityEngine;

namespace AlreNor.Services.UI.Model
{
    public interface IProgressor
    {
        int Progress { get; }
        int Max { get; }
        float Ratio { get; }

        bool IsComplete { get; }
    }
}
