using System.Text;
using System.Text.RegularExpressions;
using NotVisualBasic.FileIO;
using UnityEngine;
using TorvaLix;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.Networking;

/// <summary>
/// Represents an artist entry in the publicly sourced Verified Artists list.
/// </summary>
public class VerifiedArtist
{
    /// <summary>
    /// The cooperation status for music usage by the artist.
    /// </summary>
    public enum UsageType
    {
        /// <summary>
        /// The artist has approved the usage of their music.
        /// </summary>
        Approved,

        /// <summary>
        /// The artist has mostly approved the usage of their music.
        /// </summary>
        MostlyApproved,

        /// <summary>
        /// The artist has partially approved the usage of their music.
        /// </summary>
        PartiallyApproved,

        /// <summary>
        /// The artist has denied the usage of their music.
        /// </summary>
        Denied,
    }

    /// <summary>
    /// The cooperation status for music inclusion in stock campaigns and rewards.
    /// </summary>
    public enum MusicInclusionType
    {
        /// <summary>
        /// The artist has approved for the inclusion of their music.
        /// </summary>
        Approved,

        /// <summary>
        /// The artist has denied for the inclusion of their music.
        /// </summary>
        Denied,
    }

    public string Name;
    public string AlternateNames;
    public string UsageDetails;
    public string ArtistUrl;
    public UsageType Usage;
    public MusicInclusionType MusicInclusion;

    public string[] AlternateNamesArray => !string.IsNullOrWhiteSpace(AlternateNames)
        ? AlternateNames.Split(',')
        : Array.Empty<string>();

    const string kUrl = @"https://studio.example/verified-artists-csv";

    static List<VerifiedArtist> _cachedList = null;

    /// <summary>
    /// Retrieves the full list of Verified Artists.
    /// Fetches the CSV from the website, parses it, and caches the result.
    /// </summary>
    /// <param name="forceRefresh">Set to true to bypass cache and re-download.</param>
    /// <returns>List of VerifiedArtist objects.</returns>
    public static async Task<List<VerifiedArtist>> GetList(bool forceRefresh)
    {
        // Only the first call, or a forced refresh, hits the network; concurrent first calls can
        // each start their own download.
        if (_cachedList == null || forceRefresh)
        {
            // Download the CSV file
            using var webRequest = UnityWebRequest.Get(kUrl);
            await webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.LogErrorFormat("Fetching Verified Artist list failed: {0}", webRequest.error);
                // On failure the cache is cleared, so callers get null rather than a stale list,
                // and the next call retries the download.
                _cachedList = null;
            }
            else
            {
                _cachedList = ParseCsv(webRequest.downloadHandler.text);
            }
        }

        return _cachedList;
    }

    /// <summary>
    /// Returns the last cached list, or null if not fetched yet.
    /// </summary>
    public static List<VerifiedArtist> GetCachedList() => _cachedList;

    /// <summary>
    /// Parses a CSV with a header row into a list of dictionaries.
    /// </summary>
    /// <param name="csvInput">Raw CSV text with header row.</param>
    /// <returns>List of dictionaries mapping header names to values.</returns>
    public static IEnumerable<Dictionary<string,string>> ParseCsvWithHeader(string csvInput)
    {
        using var csvReader = new StringReader(csvInput);
        using var parser = new CsvTextFieldParser(csvReader);

        if (parser.EndOfData)
            yield break;

        string[] headerFields = parser.ReadFields();

        while (!parser.EndOfData)
        {
            string[] fields = parser.ReadFields();

            // Rows shorter than the header only get keys for the columns they have; extra trailing
            // fields beyond the header are dropped.
            var minLength = Mathf.Min(headerFields.Length, fields.Length);
            var dict = new Dictionary<string, string>(minLength);
            for (int i = 0; i < minLength; i++)
            {
                string header = headerFields[i];
                string value = fields[i];
                // Headers are lower-cased so lookups like "artist name" match regardless of the
                // sheet's capitalisation. A duplicate header keeps the value of its last column.
                dict[header.ToLower()] = value;
            }

            yield return dict;
        }
    }

    /// <summary>
    /// Searches for a verified artist with an exact match on the provided text.
    /// </summary>
    /// <param name="artists">The list of verified artists to search.</param>
    /// <param name="text">The text to search for an exact match.</param>
    /// <returns>The matching verified artist, or null if no exact match is found.</returns>
    public static VerifiedArtist FindExactMatch(List<VerifiedArtist> artists, string text)
    {
        return artists.FirstOrDefault(artist => MatchDistance(artist, text) <= 0);
    }

    /// <summary>
    /// Searches for a verified artist within 2 characters of distance.
    /// </summary>
    /// <param name="artists">The list of verified artists to search.</param>
    /// <param name="text">The text to search for a near match.</param>
    /// <returns>The matching verified artist, or null if no near match is found.</returns>
    public static VerifiedArtist FindNearMatch(List<VerifiedArtist> artists, string text)
    {
        // Sorting computes the distance for every artist, so cost grows with list size times name
        // lengths.
        var bestMatch = artists
            .OrderBy(artist => MatchDistance(artist, text))
            .FirstOrDefault();

        // Distance is recomputed for the winner; a best match further than 2 edits is treated as
        // no match. Ties keep list order, since OrderBy is stable.
        if (bestMatch != null && MatchDistance(bestMatch, text) <= 2)
        {
            return bestMatch;
        }

        return null;
    }

    /// <summary>
    /// Smallest edit distance between the text and either the main name or any comma-separated
    /// alternate name. Example: "Deadmau5" vs "deadmaus" gives 1 after case folding.
    /// </summary>
    static int MatchDistance(VerifiedArtist artist, string text)
    {
        int distanceToName = LevenshteinDistance.Compute(artist.Name, text);

        int distanceToAlternateName = distanceToName;
        if (artist.AlternateNamesArray.Length > 0)
        {
            // Alternate names are not trimmed here, but Compute trims both sides, so "A, B" still
            // matches "B" exactly.
            distanceToAlternateName = artist.AlternateNamesArray
                .Min(a => LevenshteinDistance.Compute(a, text));
        }

        return Mathf.Min(distanceToName, distanceToAlternateName);
    }

    // "Approved", "Mostly approved", "Partially approved", "Denied"
    static UsageType ParseMusicUsage(string text)
    {
        text = text.ToLower();
        // Order matters: "mostly approved" and "partially approved" both contain "approved", so
        // the specific checks must run before the plain one. Anything without "approved",
        // including empty text, counts as Denied.
        if (text.Contains("mostly approved")) return UsageType.MostlyApproved;
        if (text.Contains("partially approved")) return UsageType.PartiallyApproved;
        if (text.Contains("approved")) return UsageType.Approved;
        return UsageType.Denied;
    }

    // "Approved", "Denied"
    static MusicInclusionType ParseMusicInclusion(string text)
    {
        text = text.ToLower();
        // Any text containing "approved" counts as Approved; empty or unknown text falls back to
        // Denied.
        return text.Contains("approved")
            ? MusicInclusionType.Approved : MusicInclusionType.Denied;
    }

    static List<VerifiedArtist> ParseCsv(string csv)
    {
        var dictionaries = ParseCsvWithHeader(csv);
        // Count() enumerates the lazy parser once to size the list, and the foreach below parses
        // the whole CSV a second time.
        var result = new List<VerifiedArtist>(dictionaries.Count());

        foreach (var entry in dictionaries)
        {
            // A row missing any expected column throws KeyNotFoundException from the indexer; it
            // is logged and skipped so one short row does not drop the whole list.
            try
            {
                VerifiedArtist artist = new VerifiedArtist
                {
                    Name = entry["artist name"] ?? "",
                    AlternateNames = entry["alternative names"] ?? "",
                    Usage = ParseMusicUsage(entry["usage"]),
                    UsageDetails = entry["usage details"] ?? "",
                    MusicInclusion = ParseMusicInclusion(entry["music inclusion"]),
                    ArtistUrl = entry["artist url"] ?? "",
                };

                result.Add(artist);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex.Message);
            }
        }

        // Sorts by ordinal-insensitive culture comparison of Name; a row with a null name cell
        // would throw here, since nulls from the parser are replaced with "" only for Name, so
        // this relies on that replacement.
        result.Sort((x, y) => x.Name.CompareTo(y.Name));

        return result;
    }

    public string GetHighlightedName(string highlight, bool includeAlternateNames)
    {
        // Both name and alternate names pass through the same highlighting, so a search hit in
        // either is marked.
        var sb = new System.Text.StringBuilder(HighlightedString(Name, highlight));

        if (includeAlternateNames && !string.IsNullOrWhiteSpace(AlternateNames))
        {
            string highlighted = HighlightedString(AlternateNames, highlight);
            sb.AppendFormat(" <color=#909090>({0})</color>", highlighted);
        }

        return sb.ToString();
    }

    static string HighlightedString(string text, string highlight)
    {
        if (string.IsNullOrWhiteSpace(highlight)) return text;
        MatchCollection matches = Regex.Matches(text, Regex.Escape(highlight), RegexOptions.IgnoreCase);
        // Walks matches from last to first so inserting tags never shifts the indices of matches
        // not yet processed. The closing tag goes in first, at the match end, so the opening
        // insert does not move it.
        for (int i = matches.Count - 1; i >= 0; i--)
        {
            int index = matches[i].Index;
            // Uses the highlight length as the match length, which holds because the pattern is
            // the escaped literal text.
            text = text.Insert(index + highlight.Length, "</color>");
            text = text.Insert(index, "<color=#ffff00>");
        }

        return text;
    }

    static Color ParseHtmlColor(string html)
    {
        if (ColorUtility.TryParseHtmlString(html, out var color))
        {
            return color;
        }

        // An unparsable string yields default, which is fully transparent black.
        return default;
    }

    public static string GetTextForUsage(UsageType type)
    {
        return type switch
        {
            UsageType.Approved => GlobalAutoLoad.Translate("editor_artistpermission_approved"),
            UsageType.MostlyApproved => GlobalAutoLoad.Translate("editor_artistpermission_mostlyapproved"),
            UsageType.PartiallyApproved => GlobalAutoLoad.Translate("editor_artistpermission_partiallyapproved"),
            _ => GlobalAutoLoad.Translate("editor_artistpermission_denied")
        };
    }

    // "Approved", "Denied"
    public static string GetTextForMusicInclusion(MusicInclusionType type)
    {
        return type == MusicInclusionType.Approved
            ? GlobalAutoLoad.Translate("editor_artistpermission_approved")
            : GlobalAutoLoad.Translate("editor_artistpermission_denied");
    }

    public static string GetTextKeyForUsageDetails(UsageType type)
    {
        return type switch
        {
            UsageType.Approved => "editor_artistusage_approved_description",
            UsageType.MostlyApproved => "editor_artistusage_mostlyapproved_description",
            UsageType.PartiallyApproved => "editor_artistusage_partiallyapproved_description",
            _ => "editor_artistusage_denied_description"
        };
    }

    public static string GetTextKeyForMusicInclusionDetails(MusicInclusionType type)
    {
        return type == MusicInclusionType.Approved ? "editor_artistmusicinclusion_approved_description" :
            "editor_artistmusicinclusion_denied_description";
    }

    public static string GetIconForUsage(UsageType type)
    {
        return type switch
        {
            UsageType.Approved => "<sprite name=\"fonticons_10\">",
            UsageType.MostlyApproved => "<sprite name=\"fonticons_14\">",
            UsageType.PartiallyApproved => "<sprite name=\"fonticons_8\">",
            _ => "<sprite name=\"fonticons_12\">"
        };
    }

    public static string GetIconForMusicInclusion(MusicInclusionType type)
    {
        return type == MusicInclusionType.Approved
            ? "<sprite name=\"fonticons_10\">" : "<sprite name=\"fonticons_12\">";
    }

    public static string GetColoredTextForUsage(UsageType type)
    {
        return GetTextForUsage(type).ApplyRichTextColor(GetColorForUsage(type));
    }

    public static Color GetColorForUsage(UsageType type)
    {
        switch (type)
        {
            case UsageType.Approved:
                return ParseHtmlColor("#77ff77");

            case UsageType.MostlyApproved:
                return ParseHtmlColor("#77ccff");

            case UsageType.PartiallyApproved:
                return ParseHtmlColor("#ffcc77");

            default:
                return ParseHtmlColor("#ff7777");
        }
    }

    public static Color GetColorForMusicInclusion(MusicInclusionType type)
    {
        return type == MusicInclusionType.Approved
            ? ParseHtmlColor("#77ff77") : ParseHtmlColor("#ff7777");
    }

    public static string GetColoredTextForMusicInclusion(MusicInclusionType type)
    {
        return GetTextForMusicInclusion(type).ApplyRichTextColor(GetColorForMusicInclusion(type));
    }
}

static class LevenshteinDistance
{
    /// <summary>
    /// Compute Levenstein distance (0 = exact match).
    /// </summary>
    public static int Compute(string s, string t)
    {
        // Both strings are trimmed and lower-cased, so distance ignores surrounding whitespace and
        // letter case. Null input throws.
        s = s.Trim().ToLower();
        t = t.Trim().ToLower();
        var n = s.Length;
        var m = t.Length;
        var d = new int[n + 1, m + 1];

        // An empty string is m or n edits away from the other, so the table is not needed.
        if (n == 0)
        {
            return m;
        }

        if (m == 0)
        {
            return n;
        }

        // First column and row hold the cost of deleting or inserting every character up to that
        // point.
        for (var i = 0; i <= n; d[i, 0] = i++)
        {
        }

        for (var j = 0; j <= m; d[0, j] = j++)
        {
        }

        for (var i = 1; i <= n; i++)
        {
            for (var j = 1; j <= m; j++)
            {
                var cost = (t[j - 1] == s[i - 1]) ? 0 : 1;

                // Each cell takes the cheapest of deletion, insertion, or substitution (free when
                // the characters match). Example: "kitten" to "sitting" ends at 3.
                d[i, j] = Mathf.Min(
                    Mathf.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                    d[i - 1, j - 1] + cost);
            }
        }

        return d[n, m];
    }
}
