/// <summary>
/// What an interactable waits for: an action on its interaction beat.
/// </summary>
public class InteractionCallback
{
    public enum ActionType
    {
        Jump,
        Attack,
    }

    private readonly float _beat;

    public InteractionCallback(float beat)
    {
        _beat = beat;
    }

    public float InteractionBeat() => _beat;
}
