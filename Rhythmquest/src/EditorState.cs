using System;
using System.IO;
using System.Threading.Tasks;
using Google.Protobuf;
using Rhythmquest;
using TorvaLix;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A level as the editor and the custom level browser use it: made from the EditorStateProto of a
/// level file, then loaded (music clip, banner texture) for the screen that shows it.
/// </summary>
public class EditorState
{
    /// <summary>
    /// The level's music: the file itself and the settings the level plays it with.
    /// </summary>
    public struct MusicData
    {
        /// <summary>The music file's name; its extension tells how to decode Bytes.</summary>
        public string Filename;
        public byte[] Bytes;
        /// <summary>Decoded from Bytes by LoadForEditor; null until then.</summary>
        public AudioClip Clip;
        public float Bpm;
        public int BeatsInMeasure;
        /// <summary>Seconds into the music where beat 0 falls.</summary>
        public float MusicStartTime;
        public int PreviewStartSample;
        public int PreviewEndSample;
        public bool PreviewFadeOut;
        public float SfxPitch;
        /// <summary>Seconds.</summary>
        public float Length;
    }

    public class LevelMetadata
    {
        public string LevelName;
        public string MusicArtist;
        public string ChartAuthor;
        public string Description;
        /// <summary>The banner image file (PNG or JPEG); empty when the level has none.</summary>
        public byte[] Banner;
        /// <summary>Decoded from Banner when the state is loaded; null when there is no banner.</summary>
        public Texture2D BannerTexture;
    }

    public MusicData Music { get; set; }

    public LevelMetadata LevelData { get; private set; }

    public DifficultyChart EasyChart { get; private set; }

    public DifficultyChart NormalChart { get; private set; }

    public DifficultyChart HardChart { get; private set; }

    /// <summary>
    /// The chart the editor works on, one of the three above; a loaded level starts on Normal.
    /// </summary>
    public DifficultyChart EditingChart { get; set; }

    // Kept as read so that saving writes them back unchanged.
    private PublishMetadata _publishData;
    private ArtistMetadata _artistData;

    /// <summary>
    /// The browser (forEditor false) only shows the level, so the music file's bytes, which only the
    /// editor decodes and saves, are not kept for it.
    /// </summary>
    public static EditorState FromProto(EditorStateProto proto, bool forEditor)
    {
        var level = proto.LevelData ?? new Rhythmquest.LevelMetadata();
        var music = proto.Music ?? new Rhythmquest.MusicData();

        var state = new EditorState
        {
            LevelData = new LevelMetadata
            {
                LevelName = level.LevelName,
                MusicArtist = level.MusicArtist,
                ChartAuthor = level.ChartAuthor,
                Description = level.Description,
                Banner = level.Banner.ToByteArray(),
            },
            Music = new MusicData
            {
                Filename = music.Filename,
                Bytes = forEditor ? music.MusicBytes.ToByteArray() : null,
                Bpm = music.Bpm,
                BeatsInMeasure = music.BeatsInMeasure,
                MusicStartTime = music.MusicStartTime,
                PreviewStartSample = music.PreviewStartSample,
                PreviewEndSample = music.PreviewEndSample,
                PreviewFadeOut = music.PreviewFadeOut,
                SfxPitch = music.SfxPitch,
                Length = music.Length,
            },
            EasyChart = proto.EasyChart?.Clone() ?? new DifficultyChart(),
            NormalChart = proto.NormalChart?.Clone() ?? new DifficultyChart(),
            HardChart = proto.HardChart?.Clone() ?? new DifficultyChart(),
            _publishData = proto.PublishData?.Clone(),
            _artistData = proto.ArtistData?.Clone(),
        };
        state.EditingChart = state.NormalChart;
        return state;
    }

    /// <summary>
    /// The level file's form of the state, stamped with the running editor's version.
    /// </summary>
    public EditorStateProto ToProto()
    {
        return new EditorStateProto
        {
            EasyChart = EasyChart.Clone(),
            NormalChart = NormalChart.Clone(),
            HardChart = HardChart.Clone(),
            LevelData = new Rhythmquest.LevelMetadata
            {
                LevelName = LevelData.LevelName,
                MusicArtist = LevelData.MusicArtist,
                ChartAuthor = LevelData.ChartAuthor,
                Description = LevelData.Description,
                Banner = ByteString.CopyFrom(LevelData.Banner ?? Array.Empty<byte>()),
            },
            Music = new Rhythmquest.MusicData
            {
                Filename = Music.Filename,
                MusicBytes = ByteString.CopyFrom(Music.Bytes ?? Array.Empty<byte>()),
                Bpm = Music.Bpm,
                BeatsInMeasure = Music.BeatsInMeasure,
                MusicStartTime = Music.MusicStartTime,
                PreviewStartSample = Music.PreviewStartSample,
                PreviewEndSample = Music.PreviewEndSample,
                PreviewFadeOut = Music.PreviewFadeOut,
                SfxPitch = Music.SfxPitch,
                Length = Music.Length,
            },
            PublishData = _publishData?.Clone(),
            EditorVersion = Application.version,
            ArtistData = _artistData?.Clone(),
        };
    }

    /// <summary>
    /// What the browser's level panel shows: the banner.
    /// </summary>
    public Task LoadForBrowser()
    {
        LoadBanner();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The banner, and the music clip decoded from the stored music file. Throws when the music
    /// cannot be decoded.
    /// </summary>
    public async Task LoadForEditor()
    {
        LoadBanner();
        if (Music.Bytes == null || Music.Bytes.Length == 0)
        {
            return;
        }

        // The audio decoder reads files, so the bytes go through a temporary file whose extension
        // is the music file's.
        string ext = Path.GetExtension(Music.Filename);
        string tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        File.WriteAllBytes(tempPath, Music.Bytes);
        try
        {
            using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(Utils.GetUri(tempPath), EditorCommon.GetAudioType(ext));
            await www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                throw new InvalidDataException($"Cannot decode the music {Music.Filename}: {www.error}");
            }

            MusicData music = Music;
            music.Clip = DownloadHandlerAudioClip.GetContent(www);
            music.Clip.name = Music.Filename;
            Music = music;
        }
        finally
        {
            File.Delete(tempPath);
        }
    }

    private void LoadBanner()
    {
        LevelData.BannerTexture = null;
        if (LevelData.Banner == null || LevelData.Banner.Length == 0)
        {
            return;
        }

        var texture = new Texture2D(2, 2);
        if (texture.LoadImage(LevelData.Banner))
        {
            LevelData.BannerTexture = texture;
        }
    }
}
