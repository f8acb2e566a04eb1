/*
 * Writes levels to disk through LevelUtils and reads them back, checking that saving, exporting
 * and loading keep every field, and that stored music and banners decode. Each level comes from
 * Level and Chart and is turned into an EditorState with FromProto; the proto that comes back is
 * compared with the one it started from. The persistent data path points at a temporary folder for
 * each test, and Dispose removes it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Rhythmquest;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class LevelFileTests : IDisposable
{
    /// <summary>
    /// A fresh folder for each test instance.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "levelfiles-" + Guid.NewGuid().ToString("N"));

    public LevelFileTests()
    {
        Directory.CreateDirectory(_dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dir);
        Host.Reset();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Each beat b adds a SingleEnemy at b, a MultiHitEnemyEighth at b + 0.5 and a checkpoint at
    /// 4b, so Chart(1, 3.25f, 8) has checkpoints at 4, 13 and 32.
    /// </summary>
    private static DifficultyChart Chart(params float[] beats)
    {
        var chart = new DifficultyChart();
        foreach (float beat in beats)
        {
            chart.Events.Add(new EventDataProto { Type = Rhythmquest.EventType.SingleEnemy, Beat = beat });
            chart.Events.Add(new EventDataProto { Type = Rhythmquest.EventType.MultiHitEnemyEighth, Beat = beat + 0.5f });
            chart.Checkpoints.Add(new CheckpointDataProto { Beat = beat * 4 });
        }
        return chart;
    }

    /// <summary>A level as the editor saves it: two charts, every metadata and music field set.</summary>
    private static EditorStateProto Level(string name, byte[] music = null, string musicFile = "song.ogg", byte[] banner = null)
    {
        // The easy chart is present but empty, so an empty chart has to survive the round trip
        // too; the banner is empty unless one is passed.
        return new EditorStateProto
        {
            EasyChart = new DifficultyChart(),
            NormalChart = Chart(1, 3.25f, 8),
            HardChart = Chart(2, 5),
            LevelData = new Rhythmquest.LevelMetadata
            {
                LevelName = name, MusicArtist = "Artist", ChartAuthor = "Author", Description = "Two charts",
                Banner = ByteString.CopyFrom(banner ?? new byte[0]),
            },
            Music = new Rhythmquest.MusicData
            {
                Filename = musicFile, MusicBytes = ByteString.CopyFrom(music ?? new byte[] { 1, 2, 3 }),
                Bpm = 128.5f, BeatsInMeasure = 3, MusicStartTime = 0.25f, PreviewStartSample = 100,
                PreviewEndSample = 4000, PreviewFadeOut = true, SfxPitch = 1.5f, Length = 61.5f,
            },
            PublishData = new PublishMetadata(),
            EditorVersion = Application.version,
            ArtistData = new ArtistMetadata { ArtistType = ArtistType.Verified, Usage = Rhythmquest.UsageType.UsageMostlyApproved, MusicInclusion = Rhythmquest.MusicInclusionType.MusicInclusionApproved },
        };
    }

    /// <summary>Mono 16-bit PCM.</summary>
    private static byte[] Wav(int samples, int rate)
    {
        using var stream = new MemoryStream();
        using var w = new BinaryWriter(stream);
        w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray());
        // The fmt chunk: PCM, one channel, the given rate, two bytes a sample.
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(samples * 2);
        for (int i = 0; i < samples; i++)
        {
            // A ramp from 0 to 19900 in steps of 100 that starts over every 200 samples.
            w.Write((short)(i % 200 * 100));
        }
        return stream.ToArray();
    }

    private static void Await(Task task)
    {
        // Frames run until the task ends; GetResult rethrows the task's own exception rather than
        // an AggregateException, so Assert.Throws can match its type.
        Assert.True(Host.RunUntil(() => task.IsCompleted));
        task.GetAwaiter().GetResult();
    }

    [Fact]
    public void SavedEditorLevelReadsBackTheSameLevel()
    {
        EditorStateProto saved = Level("Saved");
        string path = Path.Combine(_dir, "level.rqe");

        // Both steps go through the file, so the assertions see only what was written.
        LevelUtils.SaveEditorLevel(path, EditorState.FromProto(saved, true));
        EditorState state = EditorState.FromProto(LevelUtils.LoadEditorLevel(path), true);

        Assert.Equal("Saved", state.LevelData.LevelName);
        Assert.Equal(1.5f, state.Music.SfxPitch);
        // Checkpoints 4, 13 and 32 show that the editing chart is the normal one.
        Assert.Equal(new[] { 4f, 13f, 32f }, state.EditingChart.Checkpoints.Select(c => c.Beat));
        // Equality of the whole proto covers every chart, metadata and music field set in Level.
        Assert.Equal(saved, state.ToProto());
    }

    [Fact]
    public void ExportedRqzipReadsBackFromTheCustomLevelsFolder()
    {
        // A 3×2 banner with one red pixel, stored as PNG bytes.
        var bannerTexture = new Texture2D(3, 2);
        bannerTexture.SetPixel(2, 1, Color.red);
        EditorStateProto exported = Level("Exported", banner: bannerTexture.EncodeToPNG());
        var stats = new CustomLevelStatsProto { CoinCount = 7, ActionsPerSecond = 2.5f, MusicLengthSeconds = 61.5f, NormalStats = new CustomLevelDifficultyStatsProto { CoinCount = 7 } };
        string zipPath = Path.Combine(_dir, "Exported.rqzip");

        LevelUtils.ExportRqzip(zipPath, EditorState.FromProto(exported, true), stats);
        // ExtractToFile needs the target folder, which a fresh data path does not yet have.
        Directory.CreateDirectory(LevelUtils.CustomLevelsDir);
        string rqlPath = Path.Combine(LevelUtils.CustomLevelsDir, "Exported.rql");
        using (ZipArchive zip = ZipFile.OpenRead(zipPath))
        {
            // The entry is named after the archive: Exported.rqzip holds Exported.rql.
            zip.GetEntry("Exported.rql").ExtractToFile(rqlPath);
        }
        CustomLevelProto level = LevelUtils.LoadRql(LevelUtils.NormalizePath(rqlPath));

        Assert.Equal(exported, level.EditorState);
        Assert.Equal(stats, level.Stats);
        // The file carries a 64-character hash.
        Assert.Equal(64, level.Hash.Length);

        EditorState browsed = EditorState.FromProto(level.EditorState, false);
        // The red pixel at (2, 1) shows the stored PNG decodes back to the same image.
        Await(browsed.LoadForBrowser());
        Assert.Equal(3, browsed.LevelData.BannerTexture.width);
        Assert.Equal(Color.red, browsed.LevelData.BannerTexture.GetPixel(2, 1));

        // Moving one event of the hard chart, with the same stats, is enough to change the hash.
        exported.HardChart.Events[0].Beat = 2.25f;
        string changedPath = Path.Combine(_dir, "Changed.rqzip");
        LevelUtils.ExportRqzip(changedPath, EditorState.FromProto(exported, true), stats);
        using (ZipArchive zip = ZipFile.OpenRead(changedPath))
        {
            using Stream rql = zip.GetEntry("Changed.rql").Open();
            Assert.NotEqual(level.Hash, CustomLevelProto.Parser.ParseFrom(rql).Hash);
        }
    }

    [Fact]
    public void FileThatIsNotALevelThrowsTheParsersError()
    {
        var bytes = new byte[256];
        // A fixed seed gives the same 256 bytes on every run.
        new System.Random(4).NextBytes(bytes);
        string path = Path.Combine(_dir, "noise.rql");
        File.WriteAllBytes(path, bytes);

        // Neither loader catches the protobuf parser's exception.
        Assert.Throws<InvalidProtocolBufferException>(() => LevelUtils.LoadRql(path));
        Assert.Throws<InvalidProtocolBufferException>(() => LevelUtils.LoadEditorLevel(path));
    }

    [Fact]
    public void LoadForEditorDecodesTheStoredMusic()
    {
        // 11025 samples at 22050 Hz are half a second; the upper-case extension is still read as
        // WAV.
        EditorState state = EditorState.FromProto(Level("Music", Wav(11025, 22050), "Song.WAV"), true);

        Await(state.LoadForEditor());

        Assert.Equal(0.5f, state.Music.Clip.length);
        Assert.Equal(22050, state.Music.Clip.frequency);
    }

    [Fact]
    public void LoadForEditorThrowsWhenTheMusicIsNotAudio()
    {
        EditorState state = EditorState.FromProto(Level("Broken", new byte[] { 1, 2, 3 }, "song.wav"), true);

        // Three bytes under a .wav name are not audio, and the task fails with
        // InvalidDataException.
        Assert.Throws<InvalidDataException>(() => Await(state.LoadForEditor()));
    }
}
