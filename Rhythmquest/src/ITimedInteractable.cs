using UnityEngine;

/// <summary>
/// An interactable whose hits are timed: where the timing text shows.
/// </summary>
public interface ITimedInteractable
{
    Vector3 TimingTextPosition { get; }
}
