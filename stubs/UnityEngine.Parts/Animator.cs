// Stand-in for the Unity engine's Animator: plays nothing; records the triggers, parameters and state
// it is given. Animation events are delivered by the host through SendMessage.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;

        /// <summary>Stand-in record: every SetTrigger name since the last Rebind, in order.</summary>
        public List<string> Triggers { get; } = new List<string>();
        /// <summary>Stand-in record: the last Play call (state hash, layer, normalized time); null before one.</summary>
        [System.NonSerialized] public int? PlayedStateHash;
        [System.NonSerialized] public int PlayedLayer;
        [System.NonSerialized] public float PlayedNormalizedTime;

        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            Triggers.Remove(name);
        }

        public void SetInteger(string name, int value) { _integers[name] = value; }
        public int GetInteger(string name) { return _integers.TryGetValue(name, out var v) ? v : 0; }
        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out var v) && v; }
        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { return _floats.TryGetValue(name, out var v) ? v : 0f; }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            PlayedStateHash = stateNameHash;
            PlayedLayer = layer;
            PlayedNormalizedTime = normalizedTime;
        }

        /// <summary>Back to the default state: forgets triggers, parameters and the played state.</summary>
        public void Rebind()
        {
            Triggers.Clear();
            _integers.Clear();
            _bools.Clear();
            _floats.Clear();
            PlayedStateHash = null;
            PlayedLayer = 0;
            PlayedNormalizedTime = 0f;
        }
    }
}
