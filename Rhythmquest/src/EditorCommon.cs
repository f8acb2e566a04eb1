/*
 * Editor helpers for picking music, saving, loading and exporting levels. Each helper is driven by
 * a FileOpsWrapper dialog and reports its result with a translated notification. Save falls back
 * to SaveAs when there is no existing save file or on Switch. Both save paths write through
 * SaveInternal, which also records the save in the state history. Load checks for unsaved changes,
 * rebuilds the editor state from the chosen file, and refreshes the level.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using TorvaLix;
using Rhythmquest;
using UnityEngine;
using UnityEngine.Networking;

public static class EditorCommon
{
    public static Action<AudioClip, string, byte[]> MusicLoaded;

    /// <summary>
    /// Matching ignores case. It expects the leading dot that Path.GetExtension returns, and any
    /// other extension gives UNKNOWN.
    /// </summary>
    public static AudioType GetAudioType(string ext)
    {
        switch (ext.ToLower())
        {
            case  ".mp3":   return AudioType.MPEG;
            case  ".wav":   return AudioType.WAV;
            case  ".ogg":   return AudioType.OGGVORBIS;
            default: break;
        }

        return AudioType.UNKNOWN;
    }
    
    public static async Task<EditorState.MusicData?> LoadMusic()
    {
        // A null path means the dialog was cancelled.
        string path = await FileOpsWrapper.OpenMusic("Load Music");

        if (path == null)
        {
            return null;
        }

        string filename = Path.GetFileName(path);
        string ext = Path.GetExtension(path);

        Uri uri = Utils.GetUri(path);
        
        var type = GetAudioType(ext);
        
        // GET BYTES
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(uri, type))
        {
            // The request is awaitable through the Cysharp.Threading.Tasks extensions.
            await www.SendWebRequest();
            
            AudioClip clip = DownloadHandlerAudioClip.GetContent(www);

            // The preview ends at 10 seconds, clamped to the clip length; for example, 44100 Hz
            // gives 441000 samples, but a 5 s clip clamps to 220500.
            int previewEndSample = Mathf.Clamp(clip.frequency * 10, 0, clip.samples);
            
            // New music starts at 120 BPM in 4/4. Bytes keeps the raw file data alongside the
            // decoded clip.
            return new EditorState.MusicData
            {
                BeatsInMeasure = 4,
                Bpm = 120,
                Bytes = www.downloadHandler.data,
                Clip = clip,
                MusicStartTime = 0,
                Filename = filename,
                PreviewStartSample = 0,
                PreviewEndSample = previewEndSample,
                PreviewFadeOut = true,
                SfxPitch = 1,
                Length = clip.length,
            };
        }
    }

    public static async Task Save()
    {
        // Falls back to a dialog when no path is known, when the file is gone, or on Switch.
        if (string.IsNullOrEmpty(EditorSceneController.StateHistory.SavePath) || !File.Exists(EditorSceneController.StateHistory.SavePath) || PlatformUtils.CheckBuildTarget(BuildTarget.Switch))
        {
            await SaveAs();
            return;
        }
        
        SaveInternal(EditorSceneController.StateHistory.SavePath);
        
        string filename = Path.GetFileName(EditorSceneController.StateHistory.SavePath);
        EditorNotificationController.ShowNotification(GlobalAutoLoad.Translate("editor_notification_save", filename), 1.5f);
    }
    
    public static async Task SaveAs()
    {
        // The dialog runs the callback to write the file and returns the chosen path, or null when
        // cancelled.
        string path = await FileOpsWrapper.SaveFile("Save Level", "NewLevel", "rqe", "SavedLevel", (path) =>
        {
            SaveInternal(path);
        });

        if (path == null)
        {
            return;
        }

        // On Switch the notification leaves out the filename.
        if (PlatformUtils.CheckBuildTarget(BuildTarget.Switch))
        {
            EditorNotificationController.ShowNotification(GlobalAutoLoad.Translate("editor_notification_save_withoutfilename"), 1.5f);
        }
        else
        {
            EditorNotificationController.ShowNotification(GlobalAutoLoad.Translate("editor_notification_save",  path), 1.5f);
        }
    }

    private static void SaveInternal(string path)
    {
        // The file is written first, so history only records a save after the write returns.
        LevelUtils.SaveEditorLevel(path, EditorSceneController.State);
        EditorSceneController.StateHistory.RecordSave(path);
    }

    public static async void Load()
    {
        if (!EditorSceneController.StateHistory.IsSaved)
        {
            // Declining the unsaved-changes prompt aborts the load.
            if (!await EditorMenuUnsavedChanges.Show())
            {
                return;
            }
        }
        
        string path = await FileOpsWrapper.OpenRqe("Load Level");
    
        if (path == null)
        {
            return;
        }
        
        string filename = Path.GetFileName(path);
        
        var proto = LevelUtils.LoadEditorLevel(path);
        EditorState state = EditorState.FromProto(proto, true);

        // The state finishes loading before it replaces the history and the level is refreshed.
        await state.LoadForEditor();
        
        // The path is stored so that a later Save writes back to this file.
        EditorSceneController.StateHistory.InitWithState(state, path);
        EditorSceneController.RefreshLevel();
        
        EditorNotificationController.ShowNotification(GlobalAutoLoad.Translate("editor_notification_load", filename), 1.5f);
    }

    public static async Task ExportLevel()
    {
        string exportPath = await FileOpsWrapper.SaveFile("Export Level", "NewLevel", "rqzip", "ExportedLevel", (path) =>
        {
            // Export also generates level stats at write time.
            LevelUtils.ExportRqzip(path, EditorSceneController.State, EditorSceneController.GenerateStats());
        });

        if (exportPath == null)
        {
            return;
        }

        string filename = Path.GetFileName(exportPath);
        
        EditorNotificationController.ShowNotification(GlobalAutoLoad.Translate("editor_notification_export", filename), 1.5f);
    }
}
