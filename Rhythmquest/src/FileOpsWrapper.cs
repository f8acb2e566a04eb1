using System;
using System.Threading.Tasks;
using NativeDialogs;

/// <summary>
/// The platform's file dialogs. Each gives the chosen path, or null when the dialog was cancelled.
/// </summary>
public static class FileOpsWrapper
{
    public static Task<string> OpenMusic(string title) => FileDialog.Open(title, "mp3", "wav", "ogg");

    public static Task<string> OpenRqe(string title) => FileDialog.Open(title, "rqe");

    /// <summary>
    /// The chosen path is passed to write before it is returned. The save name is where a console
    /// keeps the file; a desktop dialog asks for the whole path instead.
    /// </summary>
    public static async Task<string> SaveFile(string title, string defaultName, string extension, string saveName, Action<string> write)
    {
        string path = await FileDialog.Save(title, defaultName, extension);
        if (path != null)
        {
            write(path);
        }
        return path;
    }
}
