/*
 * Internal tween target: applies a percentage, reports its duration and time scale, validates
 * itself and is notified when finished.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.Tweens
{
    interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
        void Finished();
    }
}
