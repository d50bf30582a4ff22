// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: a component forwards to its
// GameObject; a behaviour's enabled flag calls OnEnable/OnDisable; a MonoBehaviour runs coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject
        {
            get { return gameObjectField; }
        }

        public Transform transform
        {
            get { return gameObjectField.transform; }
        }

        public override string name
        {
            get { return !ReferenceEquals(gameObjectField, null) ? gameObjectField.name : base.name; }
            set
            {
                if (!ReferenceEquals(gameObjectField, null)) gameObjectField.name = value;
                else base.name = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return gameObjectField.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObjectField.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectField.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObjectField.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour b && gameObjectField != null) Engine.Refresh(b);
            }
        }
    }

    /// <summary>
    /// Its Unity messages (Awake, OnEnable, Start, Update, ...) are found by name, private ones and those
    /// of base classes included, and called by the Engine frame loop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool live;
        [NonSerialized] internal bool dying;

        /// <summary>Runs the routine to its first yield now; Unity refuses on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy || dying)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, this)) Engine.Stop(c);
            }
        }
    }
}
