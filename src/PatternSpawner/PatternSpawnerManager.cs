/*
 * Routes each spawn request. SpawnPattern resolves the picker from selectionType and the law from
 * selectedLaw, then the law chooses a segment and the picker places it after the previous one.
 * Init should run first, since it hides the picker's unused segments. The old-end accessors read
 * and set the point where the next segment goes, and each placement moves that point to the new
 * segment's EndObject.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using PatternSpawner.Laws;
using PatternSpawner.Picker;

namespace PatternSpawner
{
    /// <summary>
    /// The game's pattern spawner: the law turns (level, position in the level, pool size) into a
    /// pick, the picker places the segment after the previous one. Only the PATTERN_CONTROLLER
    /// picker and the LEVEL law exist; any other selection is rejected.
    /// </summary>
    public class PatternSpawnerManager : MonoBehaviour
    {
        /// <summary>
        /// Parameter keys shared with LevelLaw and the picker: LEVEL_KEY holds the stage,
        /// PATTERN_KEY the position within it and SIZE_KEY the pool size, each as a boxed int.
        /// </summary>
        public static string LEVEL_KEY = "level";
        public static string SIZE_KEY = "size";
        public static string PATTERN_KEY = "pattern";

        [SerializeField]
        internal PICKER_TYPE selectionType = PICKER_TYPE.PATTERN_CONTROLLER;
        [SerializeField]
        internal PatternControllerPicker patternControllerPicker = new PatternControllerPicker();
        [SerializeField]
        internal LAW_TYPE selectedLaw = LAW_TYPE.LEVEL;
        [SerializeField]
        internal LevelLaw levelLaw = new LevelLaw();

        /// <summary>
        /// With _debugOn and a _debugPattern set, every spawn places that segment, but the law's
        /// checks still run, so the stage still needs a definition.
        /// </summary>
        [Header("Debug")]
        [SerializeField]
        private bool _debugOn;
        [SerializeField]
        private PatternController _debugPattern;

        public void Init()
        {
            IPatternPicker patternPicker = GetPicker();
            // Null only for an unsupported selectionType, in which case Init does nothing.
            if (patternPicker != null)
            {
                patternPicker.Init();
            }
        }

        public IPromise<Transform> SpawnPattern(Dictionary<string, object> parameters)
        {
            IPatternPicker patternPicker = GetPicker();
            if (patternPicker == null)
            {
                return Promise<Transform>.Rejected(
                    new SystemException("No picker was founded for " + selectionType)
                );
            }

            ISpawnLaw law = null;
            switch (selectedLaw)
            {
                case LAW_TYPE.LEVEL:
                    law = levelLaw;
                    break;
            }

            if (law == null)
            {
                return Promise<Transform>.Rejected(
                    new SystemException("No law was founded for " + selectedLaw)
                );
            }

            return law.GetRandomPattern(patternPicker, parameters, _debugOn, _debugPattern);
        }

        public int GetLengthOfLevel(int level)
        {
            if (selectedLaw == LAW_TYPE.LEVEL)
            {
                return levelLaw.GetLengthOfLevel(level);
            }
            // Level length exists only under the LEVEL law.
            throw new SystemException("No length of level for " + selectedLaw);
        }

        public Vector3 GetOldEndPosition()
        {
            // After each placement, this is the latest segment's EndObject.
            return patternControllerPicker.OldEnd.position;
        }

        public void SetOldEndPosition(Transform initSpawnTransf)
        {
            // Sets where the next segment goes; if it is left null, the picker places the segment
            // at the origin.
            patternControllerPicker.OldEnd = initSpawnTransf;
        }

        private IPatternPicker GetPicker()
        {
            switch (selectionType)
            {
                case PICKER_TYPE.PATTERN_CONTROLLER:
                    return patternControllerPicker;
            }
            return null;
        }
    }
}
