/// <summary>
/// A level object made from chart events: the events it came from.
/// </summary>
public interface IEditorEventData
{
    LevelGenerator.EventData[] EditorData { get; set; }
}
