using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace PatternSpawner.Picker
{
    /// <summary>
    /// Picks among segments placed in the scene (PICKER_TYPE.PATTERN_CONTROLLER). Each picked
    /// segment is put where the previous one ended, and its EndObject becomes the next start.
    /// SIZE_KEY limits random picks to the first segments of the list (the league's pool).
    /// </summary>
    [Serializable]
    public class PatternControllerPicker : IPatternPicker
    {
        public static string INDEX_KEY = "index";

        [SerializeField]
        internal Transform OldEnd;
        [SerializeField]
        internal List<PatternController> Patterns = new List<PatternController>();

        private Dictionary<PatternController, List<PatternController>> _clones = new Dictionary<PatternController, List<PatternController>>();

        /// <summary>
        /// Hides the segments that are not in use, so only placed ones show.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < Patterns.Count; i++)
            {
                if (!Patterns[i].IsSpawned)
                {
                    Patterns[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Replaces INDEX_KEY in the caller's dictionary with a random index below SIZE_KEY (the
        /// whole list when SIZE_KEY is absent or larger), then takes the specific path.
        /// </summary>
        public IPromise<Transform> GetRandomPattern(Dictionary<string, object> parameters, bool debugOn = false, PatternController debugPattern = null)
        {
            int size = Patterns.Count;
            if (parameters.ContainsKey(PatternSpawnerManager.SIZE_KEY))
            {
                size = Mathf.Min(size, (int)parameters[PatternSpawnerManager.SIZE_KEY]);
            }

            if (parameters.ContainsKey(INDEX_KEY))
            {
                parameters.Remove(INDEX_KEY);
            }
            parameters.Add(INDEX_KEY, UnityEngine.Random.Range(0, size));

            return GetSpecificPattern(parameters, debugOn, debugPattern);
        }

        public IPromise<Transform> GetSpecificPattern(Dictionary<string, object> parameters, bool debugOn = false, PatternController debugPattern = null)
        {
            PatternController pattern;

            if (debugOn && debugPattern != null)
            {
                pattern = debugPattern;
            }
            else
            {
                if (!parameters.ContainsKey(INDEX_KEY))
                {
                    return Promise<Transform>.Rejected(new SystemException("No " + INDEX_KEY + " key founded."));
                }

                int index = (int)parameters[INDEX_KEY];
                if (index < 0 || index >= Patterns.Count)
                {
                    return Promise<Transform>.Rejected(new SystemException("No Pattern founded for index : " + index));
                }
                pattern = Patterns[index];
            }

            pattern = GetFreePattern(pattern);

            // Placed before Spawn, so the segment's enable handlers already see its new position.
            pattern.MyTransform.position = OldEnd != null ? OldEnd.position : Vector3.zero;
            pattern.Spawn();
            OldEnd = pattern.EndObject;

            return Promise<Transform>.Resolved(pattern.MyTransform);
        }

        /// <summary>
        /// The segment itself when free, else a free clone, else a new clone beside it.
        /// </summary>
        private PatternController GetFreePattern(PatternController pattern)
        {
            if (!pattern.IsSpawned)
            {
                return pattern;
            }

            List<PatternController> clones;
            if (!_clones.TryGetValue(pattern, out clones))
            {
                clones = new List<PatternController>();
                _clones.Add(pattern, clones);
            }

            for (int i = 0; i < clones.Count; i++)
            {
                if (!clones[i].IsSpawned)
                {
                    return clones[i];
                }
            }

            PatternController clone = UnityEngine.Object.Instantiate(pattern, pattern.MyTransform.parent);
            clones.Add(clone);
            return clone;
        }
    }
}
