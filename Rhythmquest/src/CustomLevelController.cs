using System.IO;
using Rhythmquest;
using UnityEngine;

/// <summary>
/// The custom level scene's controller: it loads the level the browser chose (its chart and its
/// music) and starts the run.
/// </summary>
public class CustomLevelController : MonoBehaviour
{
    /// <summary>
    /// The level file the scene plays, set by the browser before it loads the scene.
    /// </summary>
    public static string PathToLoad { get; set; }

    /// <summary>
    /// The key of the level's saved coins and status: name, "-", hash, as the browser finds them.
    /// </summary>
    public static string LevelKey { get; private set; }

    protected virtual async void Start()
    {
        CustomLevelProto level = LevelUtils.LoadRql(PathToLoad);
        EditorState state = EditorState.FromProto(level.EditorState, true);
        await state.LoadForEditor();
        LevelKey = state.LevelData.LevelName + "-" + level.Hash;
        LevelController.Load(state);
        MusicController.Load(state.Music);
        GameController.StartLevel(state.EditingChart);
        Debug.LogFormat("Playing {0}", Path.GetFileName(PathToLoad));
    }
}
