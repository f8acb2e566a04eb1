// Stand-in for UnityEngine.Networking: real reads of file:// paths and real HTTP, only to this machine (see UNITY_STANDIN_HOSTS).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine
{
    public static class AsyncOperationAwaitableExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation operation) => new AsyncOperationAwaiter(operation);
    }

    /// <summary>Continuations run on the main thread, in a frame, once the operation is done.</summary>
    public readonly struct AsyncOperationAwaiter : INotifyCompletion
    {
        private readonly AsyncOperation _operation;
        public AsyncOperationAwaiter(AsyncOperation operation) { _operation = operation; }
        public bool IsCompleted => _operation.isDone;
        public void GetResult() { }
        public void OnCompleted(Action continuation) => _operation.completed += _ => continuation();
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
        public void Dispose() { }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests time out here after 30 seconds, whereas UnityWebRequest's timeout defaults to
        /// 0, which means no timeout.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public UnityWebRequest(string url, string method = "GET")
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler();
        }

        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => result != Result.InProgress;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        /// <summary>
        /// UNITY_STANDIN_HOSTS maps host names to addresses on this machine ("name=127.0.0.1:8080,...");
        /// an address that names a scheme ("name=http://127.0.0.1:8080") also replaces the URL's scheme.
        /// A host that is neither mapped nor local is refused, as no outside address is reached.
        /// </summary>
        internal static Uri MapToThisMachine(Uri uri)
        {
            var mappings = Environment.GetEnvironmentVariable("UNITY_STANDIN_HOSTS") ?? "";
            foreach (var entry in mappings.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('=', 2);
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    var address = parts[1].Trim();
                    var target = new Uri(address.Contains("://") ? address : "http://" + address);
                    var scheme = address.Contains("://") ? target.Scheme : uri.Scheme;
                    return new UriBuilder(uri) { Scheme = scheme, Host = target.Host, Port = target.Port }.Uri;
                }
            }
            if (uri.IsLoopback)
            {
                return uri;
            }
            return null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            // A file is read at once, so the operation is done in the next frame; HTTP runs in the background.
            Task fetch = url.StartsWith("file:") ? Fetch() : Task.Run(Fetch);
            fetch.ContinueWith(_ => Host.Post(operation.Complete), TaskContinuationOptions.ExecuteSynchronously);
            return operation;
        }

        private async Task Fetch()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    downloadHandler.data = File.ReadAllBytes(uri.LocalPath);
                    responseCode = 200;
                }
                else
                {
                    var mapped = MapToThisMachine(uri);
                    if (mapped == null)
                    {
                        Finish(Result.ConnectionError, "Cannot resolve destination host");
                        return;
                    }
                    using var response = await _client.SendAsync(new HttpRequestMessage(new HttpMethod(method), mapped));
                    responseCode = (long)response.StatusCode;
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        Finish(Result.ProtocolError, $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}");
                        return;
                    }
                }
                OnDownloaded();
                Finish(Result.Success, null);
            }
            catch (FileNotFoundException e)
            {
                Finish(Result.ConnectionError, "Cannot connect to destination host: " + e.Message);
            }
            catch (DirectoryNotFoundException e)
            {
                Finish(Result.ConnectionError, "Cannot connect to destination host: " + e.Message);
            }
            catch (HttpRequestException)
            {
                Finish(Result.ConnectionError, "Cannot connect to destination host");
            }
            catch (Exception e) when (e is InvalidDataException || e is NotSupportedException)
            {
                Finish(Result.DataProcessingError, e.Message);
            }
        }

        private protected virtual void OnDownloaded() { }

        private void Finish(Result r, string message)
        {
            error = message;
            result = r;
        }

        /// <summary>
        /// Dispose here only forwards to the download handler, and that handler's Dispose has an
        /// empty body; Unity's Dispose also aborts a running request and frees its native buffers.
        /// </summary>
        public void Dispose() => downloadHandler?.Dispose();
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) => new AudioClipRequest(uri.AbsoluteUri, audioType);
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new AudioClipRequest(uri, audioType);
    }

    internal sealed class AudioClipRequest : UnityWebRequest
    {
        private readonly AudioType _audioType;

        public AudioClipRequest(string url, AudioType audioType) : base(url)
        {
            _audioType = audioType;
            downloadHandler = new DownloadHandlerAudioClip(url, audioType);
        }

        private protected override void OnDownloaded()
        {
            var handler = (DownloadHandlerAudioClip)downloadHandler;
            handler.Decode(Path.GetFileNameWithoutExtension(new Uri(url).LocalPath), _audioType);
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private AudioClip _clip;

        /// <summary>
        /// Both arguments are ignored in this stub; the audio type reaches decoding only through
        /// AudioClipRequest, so a handler built directly and assigned to a plain request never
        /// decodes and GetContent gives null.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }

        /// <summary>
        /// The flag is stored but never read: the whole file is always decoded into one clip,
        /// unlike Unity, which streams when it is set.
        /// </summary>
        public bool streamAudio { get; set; }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?._clip;

        /// <summary>WAV is read by hand, Ogg Vorbis by NVorbis and MP3 by NLayer.</summary>
        internal void Decode(string name, AudioType type)
        {
            float[] samples;
            int channels, rate;
            switch (type)
            {
                case AudioType.WAV:
                    (samples, channels, rate) = AudioDecoding.ReadWav(data);
                    break;
                case AudioType.OGGVORBIS:
                    using (var reader = new NVorbis.VorbisReader(new MemoryStream(data), true))
                    {
                        (samples, channels, rate) = AudioDecoding.ReadAll(reader.ReadSamples, reader.Channels, reader.SampleRate);
                    }
                    break;
                case AudioType.MPEG:
                    var mpeg = new NLayer.MpegFile(new MemoryStream(data));
                    (samples, channels, rate) = AudioDecoding.ReadAll(mpeg.ReadSamples, mpeg.Channels, mpeg.SampleRate);
                    break;
                // Only WAV, Ogg Vorbis and MP3 are decoded here; any other type throws
                // NotSupportedException, which Fetch turns into DataProcessingError. Unity also
                // decodes AIFF and tracker formats for GetAudioClip.
                default:
                    throw new NotSupportedException("Unknown audio type");
            }
            _clip = AudioClip.Create(name, samples.Length / channels, channels, rate, false);
            _clip.SetData(samples, 0);
        }
    }

    internal static class AudioDecoding
    {
        public static (float[], int, int) ReadAll(Func<float[], int, int, int> read, int channels, int rate)
        {
            var all = new System.Collections.Generic.List<float>();
            var buffer = new float[4096 * channels];
            int n;
            while ((n = read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    all.Add(buffer[i]);
                }
            }
            return (all.ToArray(), channels, rate);
        }

        /// <summary>RIFF WAVE with PCM 8/16/24/32-bit or 32-bit float samples.</summary>
        public static (float[], int, int) ReadWav(byte[] bytes)
        {
            using var r = new BinaryReader(new MemoryStream(bytes));
            if (new string(r.ReadChars(4)) != "RIFF")
            {
                throw new InvalidDataException("Not a RIFF file");
            }
            r.ReadInt32();
            if (new string(r.ReadChars(4)) != "WAVE")
            {
                throw new InvalidDataException("Not a WAVE file");
            }
            int format = 1, channels = 1, rate = 44100, bits = 16;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                string id = new string(r.ReadChars(4));
                int size = r.ReadInt32();
                long next = r.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = r.ReadInt16();
                    channels = r.ReadInt16();
                    rate = r.ReadInt32();
                    r.ReadInt32();
                    r.ReadInt16();
                    bits = r.ReadInt16();
                }
                else if (id == "data")
                {
                    int bytesPerSample = bits / 8;
                    int count = Math.Min(size, (int)(r.BaseStream.Length - r.BaseStream.Position)) / bytesPerSample;
                    var samples = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        samples[i] = format == 3 ? r.ReadSingle()
                            : bits == 8 ? (r.ReadByte() - 128) / 128f
                            : bits == 16 ? r.ReadInt16() / 32768f
                            : bits == 24 ? ((r.ReadByte() | (r.ReadByte() << 8) | (r.ReadSByte() << 16)) / 8388608f)
                            : r.ReadInt32() / 2147483648f;
                    }
                    return (samples, channels, rate);
                }
                r.BaseStream.Position = next;
            }
            throw new InvalidDataException("WAVE file has no data chunk");
        }
    }
}
