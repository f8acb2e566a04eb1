/*
 * Tests the verified-artist list: downloading a CSV over HTTP, parsing quoted fields, sorting,
 * caching, logging failures, exact and fuzzy name matching, highlighting, and the texts, colours
 * and icons for each enum value. CsvServer runs a local HttpListener and points the studio host
 * name at it through an environment variable, so VerifiedArtist.GetList fetches from the test and
 * not the network. The GetList helper pumps Host.RunUntil until the download task completes, up to
 * 5000 ms, so each assertion sees a finished result. Each test resets Host and disposes its
 * server, which clears the host mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class VerifiedArtistTests
{
    /// <summary>
    /// Every body starts with this header; rows below use the same six columns and end in CRLF.
    /// </summary>
    const string kHeader = "Artist NAME,alternative names,Usage,Usage Details,Music Inclusion,Artist URL\r\n";

    /// <summary>Serves one CSV body on 127.0.0.1 and maps the studio's host to it.</summary>
    sealed class CsvServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Body and Status are read on each request, so a test may change them after construction
        /// but before the first fetch.
        /// </summary>
        public string Body = kHeader;
        public int Status = 200;
        /// <summary>
        /// Incremented with Interlocked because Serve runs on a thread-pool task while the test
        /// reads the count.
        /// </summary>
        public int Requests;

        public CsvServer()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and released so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            // Maps the host name to the local listener; Dispose clears it so later tests don't
            // inherit the mapping.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_HOSTS", $"studio.example=http://127.0.0.1:{port}");
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is stopped, which ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                Interlocked.Increment(ref Requests);
                context.Response.StatusCode = Status;
                // Every request gets the same status and body, whatever path was asked for.
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(Body));
                context.Response.Close();
            }
        }

        public void Stop() => _listener.Stop();

        public void Dispose()
        {
            Stop();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_HOSTS", null);
        }
    }

    static List<VerifiedArtist> GetList(bool forceRefresh)
    {
        var task = VerifiedArtist.GetList(forceRefresh);
        // Fails the test if the download hasn't finished in 5000 ms; after that task.Result
        // returns without blocking.
        Assert.True(Host.RunUntil(() => task.IsCompleted, 5000));
        return task.Result;
    }

    [Fact]
    public void GetList_DownloadsParsesSortsAndCaches()
    {
        Host.Reset();
        using var server = new CsvServer();
        // This data covers a row with too few columns, a quoted alternate-names field containing a
        // comma, usage texts in different cases and wordings, an unknown usage, and empty
        // music-inclusion and URL fields.
        server.Body = kHeader
            + "Zed,,Partially approved (see details),Only remixes,Denied,https://z.example\r\n"
            + "Short Row,,Approved\r\n"
            + "Amy,\"A, Amelia\",Mostly Approved,Not the album,Approved,https://a.example\r\n"
            + "Max,,Approved,,approved,\r\n"
            + "Nobody,,unknown,,,\r\n";

        var list = GetList(true);

        // The list is sorted by name rather than file order, and the short row is dropped.
        Assert.Equal(new[] { "Amy", "Max", "Nobody", "Zed" }, list.Select(a => a.Name));
        // Unrecognised usage text and an empty music-inclusion field both come out as Denied;
        // "approved" is matched regardless of case.
        Assert.Equal(new[] { VerifiedArtist.UsageType.MostlyApproved, VerifiedArtist.UsageType.Approved, VerifiedArtist.UsageType.Denied, VerifiedArtist.UsageType.PartiallyApproved },
            list.Select(a => a.Usage));
        Assert.Equal(new[] { VerifiedArtist.MusicInclusionType.Approved, VerifiedArtist.MusicInclusionType.Approved, VerifiedArtist.MusicInclusionType.Denied, VerifiedArtist.MusicInclusionType.Denied },
            list.Select(a => a.MusicInclusion));
        Assert.Equal("A, Amelia", list[0].AlternateNames);
        Assert.Equal("https://a.example", list[0].ArtistUrl);
        // Exactly one warning mentioning usage details is expected for this data.
        Assert.Single(Host.Log, line => line.StartsWith("Warning:") && line.Contains("usage details"));

        // A non-forced call returns the same cached instance without a new request; forcing
        // downloads again and builds a new list.
        Assert.Same(list, GetList(false));
        Assert.Same(list, VerifiedArtist.GetCachedList());
        Assert.Equal(1, server.Requests);

        var refreshed = GetList(true);
        Assert.NotSame(list, refreshed);
        Assert.Equal(2, server.Requests);
    }

    /// <summary>
    /// Quoted fields with an embedded comma, doubled quotes that become one quote, and a CRLF
    /// inside quotes that must not end the row; the trailing row checks parsing resumes in step.
    /// </summary>
    [Theory]
    [InlineData("\"Smith, John\",,Approved,x,Approved,u", "Smith, John", "x")]
    [InlineData("Ann,,Approved,\"Say \"\"hi\"\"\",Approved,u", "Ann", "Say \"hi\"")]
    [InlineData("Ann,,Approved,\"one\r\ntwo\",Approved,u", "Ann", "one\r\ntwo")]
    public void GetList_ParsesQuotedFields(string row, string name, string details)
    {
        Host.Reset();
        using var server = new CsvServer();
        server.Body = kHeader + row + "\r\nZoe,,Approved,,Approved,u\r\n";

        var list = GetList(true);

        Assert.Equal(2, list.Count);
        Assert.Equal(name, list[0].Name);
        Assert.Equal(details, list[0].UsageDetails);
        Assert.Equal("Zoe", list[1].Name);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GetList_FailedDownloadLogsAndGivesNull(bool serverUp)
    {
        Host.Reset();
        // A 404 reply and a stopped listener (connection refused) both give a null result and an
        // empty cache; the logged error carries the status code or the connect failure.
        using var server = new CsvServer { Status = 404 };
        if (!serverUp)
        {
            server.Stop();
        }

        Assert.Null(GetList(true));
        Assert.Null(VerifiedArtist.GetCachedList());
        Assert.Contains(Host.Log, line => line.StartsWith("Error: Fetching Verified Artist list failed: ")
            && line.Contains(serverUp ? "404" : "Cannot connect"));
    }

    /// <summary>
    /// Shared fixture for the matching tests; alternate names are one comma-separated string.
    /// </summary>
    static readonly List<VerifiedArtist> Artists = new List<VerifiedArtist>
    {
        new VerifiedArtist { Name = "Deadmau5", AlternateNames = "" },
        new VerifiedArtist { Name = "Joel", AlternateNames = "Zimmerman, Testpilot" },
    };

    [Fact]
    public void FindExactMatch_IgnoresCaseAndSpacesOverNamesAndAlternates()
    {
        // Matching trims surrounding spaces, ignores case and also checks each alternate name.
        Assert.Same(Artists[0], VerifiedArtist.FindExactMatch(Artists, "  deadMAU5 "));
        Assert.Same(Artists[1], VerifiedArtist.FindExactMatch(Artists, "testpilot"));
        Assert.Null(VerifiedArtist.FindExactMatch(Artists, "deadmaus"));
    }

    [Fact]
    public void FindNearMatch_AllowsAtMostTwoEdits()
    {
        // The first two queries are one and two edits from a name or an alternate, so they match;
        // the third needs more than two edits from every name.
        Assert.Same(Artists[0], VerifiedArtist.FindNearMatch(Artists, "deadmaus"));
        Assert.Same(Artists[1], VerifiedArtist.FindNearMatch(Artists, "Zimerma"));
        Assert.Null(VerifiedArtist.FindNearMatch(Artists, "Zimm"));
    }

    [Fact]
    public void GetHighlightedName_MarksEveryHitIgnoringCase()
    {
        // Each hit is found ignoring case and wrapped in yellow with its original case kept;
        // alternates are appended in grey brackets only when the flag is true, and a
        // whitespace-only query highlights nothing.
        var artist = new VerifiedArtist { Name = "Abba Baba", AlternateNames = "ab, Bab" };

        Assert.Equal("<color=#ffff00>Ab</color>ba B<color=#ffff00>ab</color>a", artist.GetHighlightedName("ab", false));
        Assert.Equal("<color=#ffff00>Ab</color>ba B<color=#ffff00>ab</color>a <color=#909090>(<color=#ffff00>ab</color>, B<color=#ffff00>ab</color>)</color>",
            artist.GetHighlightedName("AB", true));
        Assert.Equal("Abba Baba <color=#909090>(ab, Bab)</color>", artist.GetHighlightedName(" ", true));
    }

    [Fact]
    public void TextsColoursAndIcons_ForEachValue()
    {
        // For every usage value, its details text key must have a translation (translating returns
        // something other than the key), its colour must be opaque, and the coloured text must be
        // the plain text wrapped in that colour's RGBA hex.
        foreach (VerifiedArtist.UsageType usage in Enum.GetValues(typeof(VerifiedArtist.UsageType)))
        {
            string key = VerifiedArtist.GetTextKeyForUsageDetails(usage);
            Assert.NotEqual(key, GlobalAutoLoad.Translate(key));
            Assert.Equal(1f, VerifiedArtist.GetColorForUsage(usage).a);
            Assert.Equal($"<color=#{ColorUtility.ToHtmlStringRGBA(VerifiedArtist.GetColorForUsage(usage))}>{VerifiedArtist.GetTextForUsage(usage)}</color>",
                VerifiedArtist.GetColoredTextForUsage(usage));
        }
        foreach (VerifiedArtist.MusicInclusionType inclusion in Enum.GetValues(typeof(VerifiedArtist.MusicInclusionType)))
        {
            string key = VerifiedArtist.GetTextKeyForMusicInclusionDetails(inclusion);
            Assert.NotEqual(key, GlobalAutoLoad.Translate(key));
        }

        // Every usage value has its own icon, and the Approved inclusion reuses the Approved usage
        // icon.
        Assert.Equal(4, Enum.GetValues(typeof(VerifiedArtist.UsageType)).Cast<VerifiedArtist.UsageType>().Select(VerifiedArtist.GetIconForUsage).Distinct().Count());
        Assert.Equal("Mostly approved", VerifiedArtist.GetTextForUsage(VerifiedArtist.UsageType.MostlyApproved));
        Assert.Equal("<color=#FF7777FF>Denied</color>", VerifiedArtist.GetColoredTextForMusicInclusion(VerifiedArtist.MusicInclusionType.Denied));
        Assert.Equal(VerifiedArtist.GetIconForUsage(VerifiedArtist.UsageType.Approved), VerifiedArtist.GetIconForMusicInclusion(VerifiedArtist.MusicInclusionType.Approved));
    }
}
