using System.Linq;
using Google.Protobuf;

/// <summary>
/// The level in the editor and where it was last saved. It is saved while the level as it would be
/// written now is the same as at the last save or load.
/// </summary>
public class EditorStateHistory
{
    private byte[] _savedBytes;

    public EditorState State { get; private set; }

    public string SavePath { get; private set; }

    public bool IsSaved => State.ToProto().ToByteArray().SequenceEqual(_savedBytes);

    public void InitWithState(EditorState state, string path)
    {
        State = state;
        RecordSave(path);
    }

    public void RecordSave(string path)
    {
        SavePath = path;
        _savedBytes = State.ToProto().ToByteArray();
    }
}
