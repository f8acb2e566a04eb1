using System;
using UnityEngine;

/// <summary>
/// An enemy on a beat, drawn by its sprite.
/// </summary>
public class BasicEnemy : MonoBehaviour
{
    [SerializeField]
    protected Transform _sprite;

    [NonSerialized]
    public float Beat;

    protected virtual void Awake()
    {
    }
}
