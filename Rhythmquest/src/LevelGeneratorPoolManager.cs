using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the level's objects, copies of the templates by prefab type, and takes them all back
/// when the level is made again.
/// </summary>
public class LevelGeneratorPoolManager : MonoBehaviour
{
    public enum PrefabType
    {
        JumpActionEffectTrigger,
        MultiHitEnemy,
        MovingEnemy,
        LevelEnd,
    }

    private static LevelGeneratorPoolManager _instance;

    /// <summary>
    /// One template per prefab type, in the order of PrefabType.
    /// </summary>
    [SerializeField]
    private GameObject[] _prefabs;

    private readonly List<GameObject> _spawned = new List<GameObject>();

    /// <summary>
    /// The object is set up, then a poolable one gets PoolInit.
    /// </summary>
    public static T Spawn<T>(PrefabType type, Vector3 position, Action<T> setup) where T : Component
    {
        GameObject go = Instantiate(_instance._prefabs[(int)type], _instance.transform);
        go.transform.position = position;
        _instance._spawned.Add(go);
        T component = go.GetComponent<T>();
        setup(component);
        (component as IPoolable)?.PoolInit();
        return component;
    }

    public static void Clear()
    {
        foreach (GameObject go in _instance._spawned)
        {
            DestroyImmediate(go);
        }
        _instance._spawned.Clear();
    }

    protected virtual void Awake()
    {
        _instance = this;
    }
}
