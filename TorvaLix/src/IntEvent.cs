/*
 * A serializable UnityEvent carrying one int, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class IntEvent : UnityEvent<int> {}
