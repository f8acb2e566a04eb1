using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Google.Protobuf;
using Rhythmquest;
using UnityEngine;

/// <summary>
/// Reads and writes the level files: editor levels (.rqe, an EditorStateProto), custom levels
/// (.rql, a CustomLevelProto) and exported levels (.rqzip, a zip holding the .rql).
/// </summary>
public static class LevelUtils
{
    public static string CustomLevelsDir => Path.Combine(Application.persistentDataPath, "CustomLevels");

    /// <summary>
    /// The full path with forward slashes, so one file always gives the same path string.
    /// </summary>
    public static string NormalizePath(string path)
    {
        return Path.GetFullPath(path).Replace('\\', '/');
    }

    /// <summary>
    /// Throws the parser's InvalidProtocolBufferException when the file is not a custom level.
    /// </summary>
    public static CustomLevelProto LoadRql(string path)
    {
        return CustomLevelProto.Parser.ParseFrom(File.ReadAllBytes(path));
    }

    /// <summary>
    /// Throws the parser's InvalidProtocolBufferException when the file is not an editor level.
    /// </summary>
    public static EditorStateProto LoadEditorLevel(string path)
    {
        return EditorStateProto.Parser.ParseFrom(File.ReadAllBytes(path));
    }

    public static void SaveEditorLevel(string path, EditorState state)
    {
        File.WriteAllBytes(path, state.ToProto().ToByteArray());
    }

    /// <summary>
    /// Writes a zip holding one entry, the custom level named like the zip with the .rql extension.
    /// Its editor state carries the music file; its hash is the SHA-256 (hex) of that state as
    /// written, so any change to the level gives another hash.
    /// </summary>
    public static void ExportRqzip(string path, EditorState state, CustomLevelStatsProto stats)
    {
        EditorStateProto editorState = state.ToProto();
        var level = new CustomLevelProto
        {
            EditorState = editorState,
            Stats = stats,
            Hash = Convert.ToHexStringLower(SHA256.HashData(editorState.ToByteArray())),
        };

        using FileStream file = File.Create(path);
        using var zip = new ZipArchive(file, ZipArchiveMode.Create);
        ZipArchiveEntry entry = zip.CreateEntry(Path.GetFileNameWithoutExtension(path) + ".rql");
        using Stream stream = entry.Open();
        level.WriteTo(stream);
    }
}
