/*
 * Lazily creates one GameObject per component type T, kept across scene loads, and hands out its T
 * component. Static fields exist once per closed generic type, so each T has its own instance and
 * flag.
 */
using System;
using UnityEngine;

namespace TorvaLix
{
    public static class SingletonBehavior<T> where T : MonoBehaviour
    {
        private const string kNamePrefix = "[Singleton] ";

        private static T _instance;
        private static bool _created = false;

        public static T Get(string prefabPath = "")
        {
            if (!_created)
            {
                CreateInstance(prefabPath);
            }

            return _instance;
        }

        public static void CreateInstance(string prefabPath = "")
        {
            if (_created)
            {
                return;
            }

            GameObject go;
            // An empty path builds a bare object named with the prefix and the full type name;
            // otherwise a Resources prefab is used and its own T reused. Only the first call's
            // path counts.
            if (prefabPath == "")
            {
                go = new GameObject(kNamePrefix + typeof(T));
            }
            else
            {
                go = Utils.InstantiatePrefab(prefabPath);
                go.name = kNamePrefix + go.name;
            }

            UnityEngine.Object.DontDestroyOnLoad(go);
            _instance = go.GetComponent<T>();
            if (_instance == null)
            {
                _instance = go.AddComponent<T>();
            }

            _created = true;
        }

        public static bool Exists()
        {
            return _instance != null;
        }
    }
}
