// Stand-in for the Unity engine's exposed references (PropertyName, IExposedPropertyTable,
// ExposedReference<T>): an asset names a scene object that a resolver (a director's table) supplies.
using System;

namespace UnityEngine
{
    public struct PropertyName : IEquatable<PropertyName>
    {
        private readonly string _name;

        public PropertyName(string name)
        {
            _name = name;
        }

        public static implicit operator PropertyName(string name) { return new PropertyName(name); }

        public bool Equals(PropertyName other) { return string.Equals(_name ?? "", other._name ?? ""); }
        public override bool Equals(object other) { return other is PropertyName p && Equals(p); }
        public override int GetHashCode() { return (_name ?? "").GetHashCode(); }
        public override string ToString() { return _name ?? ""; }
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        /// <summary>The resolver's object for exposedName when it has one, else defaultValue.</summary>
        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return value as T;
            }
            return defaultValue as T;
        }
    }
}
