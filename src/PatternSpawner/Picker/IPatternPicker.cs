/*
 * Contract for pickers that deliver pattern Transforms through RSG promises, either random or
 * specific, keyed by a string-to-object parameter map, with an optional debug flag and debug
 * pattern; Init takes no arguments.
 */
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace PatternSpawner.Picker {

    public interface IPatternPicker {
        IPromise<Transform> GetRandomPattern(Dictionary<string, object> parameters, bool debugOn = false, PatternController debugPattern = null);
        IPromise<Transform> GetSpecificPattern(Dictionary<string, object> parameters, bool debugOn = false, PatternController debugPattern = null);
        void Init();
    }
}
