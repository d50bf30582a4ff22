using UnityEngine;

namespace PatternSpawner
{
    /// <summary>
    /// One track segment the spawner places end to end. The picker hands it out (Spawn), the
    /// spawner steps it each physics step while a race runs (PatternFixedUpdate) and takes it
    /// back (Despawn). A segment already in use is cloned by the picker.
    /// </summary>
    public abstract class PatternController : MonoBehaviour
    {
        [SerializeField, HideInInspector]
        private Transform _myTransform;

        /// <summary>
        /// Cached in the editor by the segment's OnValidate; read from transform when that never
        /// ran.
        /// </summary>
        public Transform MyTransform
        {
            get
            {
                if (_myTransform == null) _myTransform = transform;
                return _myTransform;
            }
            set { _myTransform = value; }
        }

        /// <summary>
        /// Where the next segment starts.
        /// </summary>
        public Transform EndObject;

        public bool IsSpawned { get; private set; }

        private void Awake()
        {
            Init();
        }

        public virtual void Init()
        {
        }

        public virtual void PatternFixedUpdate()
        {
        }

        public void Spawn()
        {
            // IsSpawned is set before AfterSpawn so that overrides see the segment as in use.
            IsSpawned = true;
            AfterSpawn();
        }

        protected abstract void AfterSpawn();

        public void Despawn()
        {
            BeforeDespawn();
            IsSpawned = false;
        }

        protected abstract void BeforeDespawn();

        /// <summary>
        /// Restarts a segment in place, e.g. after a retry: it runs the spawn step again without
        /// moving it.
        /// </summary>
        public void Refresh()
        {
            AfterSpawn();
        }
    }
}
