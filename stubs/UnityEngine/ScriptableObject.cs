// Stand-in for the Unity engine's ScriptableObject: a data asset; created with its Awake and OnEnable
// called, as Unity does.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Engine.CreateRaw(type);
            instance.name = "";
            Wake(instance);
            return instance;
        }

        internal static void Wake(ScriptableObject instance)
        {
            Engine.Call(instance, "Awake");
            Engine.Call(instance, "OnEnable");
        }
    }
}
