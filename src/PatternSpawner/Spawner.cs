/*
 * Builds a stage by asking the pattern manager for patterns one at a time and then moving the
 * end-game object to where the last pattern ended. The level comes from the debug field or the
 * game controller. Each request is chained to the completion of the one before it, and every step
 * shares _spawnParameters. Patterns that were spawned are kept in a list so they receive fixed
 * updates and can be refreshed or despawned.
 */
namespace PatternSpawner{
    using System.Collections.Generic;
    using AlreNor.Tools.Extensions;
    using UnityEngine;
    public class Spawner : MonoBehaviour
    {
        [SerializeField] private GameController _gameController;
        [SerializeField] private PatternSpawnerManager _patternSpawnerManager;
        [SerializeField] private UiController _uIController;
        [SerializeField] private UnityEngine.Transform _endGamePatternTransf;
        [SerializeField] private UnityEngine.Transform _initSpawnTransf;

        [SerializeField] private LeagueUpgradable _leagueUpgradable;

        [SerializeField] private bool _spawnEndRightAway;

        [SerializeField] private bool _debugLevel;
        [SerializeField] private int _lvlDebug;

        int _lvl;

        /// <summary>
        /// Holds the patterns spawned by the current stage. SpawnStage clears it, but ResetPattern
        /// does not.
        /// </summary>
        private List<PatternController> _currentPatternUsed = new List<PatternController>();

        /// <summary>
        /// Number of patterns the level should contain. ResetPattern sets it to zero, which stops
        /// PatternsFixedUpdate.
        /// </summary>
        int _currentCount;

        public void Init()
        {
            if(_debugLevel){
                _lvl = _lvlDebug;
            }else{
                _lvl = _gameController.GetCurrentStage();
            }
            _patternSpawnerManager.Init();
            _currentCount = _patternSpawnerManager.GetLengthOfLevel(_lvl);
            // The first pattern of the chain starts from the initial spawn transform.
            _patternSpawnerManager.SetOldEndPosition(_initSpawnTransf);
            SpawnStage();
        }

        /// <summary>
        /// Carries the level, size and pattern-index entries that are passed to the manager for
        /// each request.
        /// </summary>
        Dictionary<string, object> _spawnParameters = new Dictionary<string, object>();
        public void PatternsFixedUpdate()
        {
            if(_currentCount <= 0) return;
            for (int i = 0; i < _currentPatternUsed.Count; i++)
            {
                _currentPatternUsed[i].PatternFixedUpdate();
            }
        }

        public void NextStage()
        {
            if(_debugLevel){
                _lvl = _lvlDebug;
            }else{
                _lvl = _gameController.GetCurrentStage();
            }
            SpawnStage();
        }

        public void SpawnStage()
        {
            // Skips the pattern chain and places the end object at the end position already stored
            // in the manager.
            if(_spawnEndRightAway){
                SpawnEndRightAway();
                return;
            }
            _currentPatternUsed.Clear();
            // Add throws on an existing key, so the previous spawn chain must have finished and
            // cleared _spawnParameters first.
            _spawnParameters.Add(PatternSpawnerManager.LEVEL_KEY, _lvl);
            _spawnParameters.Add(PatternSpawnerManager.SIZE_KEY, _leagueUpgradable.GetCurrentNbPatterns());
            _currentCount = _patternSpawnerManager.GetLengthOfLevel(_lvl);
            _patternSpawnerManager.SetOldEndPosition(_initSpawnTransf);
            SpawnPattern(0);
        }

        public void SpawnPattern(int index = 0)
        {
            // The same _spawnParameters is reused for every step, so only the pattern index is replaced.
            if(_spawnParameters.ContainsKey(PatternSpawnerManager.PATTERN_KEY))_spawnParameters.Remove(PatternSpawnerManager.PATTERN_KEY);
            _spawnParameters.Add(PatternSpawnerManager.PATTERN_KEY, index);
            // Example with a count of 3: indexes 0, 1 and 2 are requested, and the call with index
            // 3 finishes the chain. With a count of 0, nothing is spawned.
            index++; 
            if(index > _currentCount){
                // The end object lands where the last spawned pattern ended. The start position is
                // then reset so the next stage begins from the initial transform.
                _endGamePatternTransf.position = _patternSpawnerManager.GetOldEndPosition();
                _spawnParameters.Clear();
                _patternSpawnerManager.SetOldEndPosition(_initSpawnTransf);
                return;
            }
            // Each pattern is requested only after the previous one resolves. A failed request is
            // logged and skipped, so the chain still ends with the finish and a cleared _spawnParameters.
            _patternSpawnerManager.SpawnPattern(_spawnParameters).ThenInMainThread(transf => {
                // The spawned pattern is recorded before it is activated and before the next
                // request is made.
                _currentPatternUsed.Add(transf.GetComponent<PatternController>());
                transf.gameObject.SetActive(true);
                SpawnPattern(index);
            }).Catch(error => {
                Debug.Log(error.Message);
                SpawnPattern(index);
            });
        
        }

        public void SpawnEndRightAway(){
            _endGamePatternTransf.position = _patternSpawnerManager.GetOldEndPosition();
        }

        public void RefreshPattern(){
            for (int i = 0; i < _currentPatternUsed.Count; i++)
            {
                _currentPatternUsed[i].Refresh();
            }
            // Resets the start position so that any later spawn begins from the initial transform
            // again.
            _patternSpawnerManager.SetOldEndPosition(_initSpawnTransf);
        }

        public void ResetPattern(){
            _currentCount = 0;
            for (int i = 0; i < _currentPatternUsed.Count; i++)
            {
                _currentPatternUsed[i].Despawn();
            }
            _patternSpawnerManager.SetOldEndPosition(_initSpawnTransf);
            // Turning the end object off and then back on triggers the OnDisable and OnEnable
            // callbacks of its components.
            _endGamePatternTransf.gameObject.SetActive(false);
            _endGamePatternTransf.gameObject.SetActive(true);
        }
    }
}
