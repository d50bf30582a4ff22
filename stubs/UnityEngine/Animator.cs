// Stand-in for the Unity engine's Animator: plays nothing; records the triggers, integers and state
// it is given. Animation events are delivered by the host through SendMessage.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;

        /// <summary>Stand-in record: every SetTrigger name since the last Rebind, in order.</summary>
        public List<string> Triggers { get; } = new List<string>();
        /// <summary>Stand-in record: the last Play call (layer, normalized time).</summary>
        [System.NonSerialized] public int PlayedLayer;
        [System.NonSerialized] public float PlayedNormalizedTime;

        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public void SetInteger(string name, int value) { _integers[name] = value; }
        public int GetInteger(string name) { return _integers.TryGetValue(name, out var v) ? v : 0; }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            PlayedLayer = layer;
            PlayedNormalizedTime = normalizedTime;
        }

        /// <summary>Back to the default state: forgets triggers, integers and the played state.</summary>
        public void Rebind()
        {
            Triggers.Clear();
            _integers.Clear();
            PlayedLayer = 0;
            PlayedNormalizedTime = 0f;
        }
    }
}
