public static class SiteLockUrls
{
    /// <summary>
    /// Each pattern is anchored with ^ and $, so a host matches only from the start of the string;
    /// a lookalike with a prefix such as "evil-studio-one.example" fails.
    /// </summary>
    public static readonly string[] kAllowedReferrers = new string[] {
        @"^studio-one\.example/.*$",
        @"^studio-two\.example/.*$",
        @"^studio-three\.example/.*$",
        @"^studio-page\.example/.*$",
        @"^game-site\.example/.*$",
    };
    /// <summary>
    /// These cover local development: file URLs, a localhost server on any port or path, and the
    /// itch-cave scheme.
    /// </summary>
    public static readonly string[] kAllowedUrls = new string[] {
        // This local dev file URL comes from Chrome
        @"^file:\/\/\/.*$",
        // This local dev server URL comes from Firefox
        @"^localhost[:\/].*$",
        // This local dev file URL comes from the itch.io desktop app
        @"^itch-cave:\/\/.*$",
    };

    /// <summary>
    /// True means neither list matched.
    /// </summary>
    public static bool HasViolation()
    {
        return TorvaLix.SiteLock.HasViolation(kAllowedReferrers, kAllowedUrls);
    }
}
