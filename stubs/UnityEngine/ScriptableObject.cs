// Stand-in for UnityEngine.ScriptableObject: a data asset object that lives outside any scene.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>A new, unnamed instance with its fields at their defaults.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }
}
