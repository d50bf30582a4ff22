/*
 * Contract for a law that returns a promised pattern Transform through a given picker and
 * parameter dictionary, with an optional debug flag and debug pattern.
 */
using System.Collections.Generic;
using RSG;
using UnityEngine;
using PatternSpawner.Picker;

namespace PatternSpawner.Laws{    
    public interface ISpawnLaw {
        IPromise<Transform> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters, bool debugOn = false, PatternController debugPattern = null);
    }
}
