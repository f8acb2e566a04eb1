using System.Text.RegularExpressions;
using UnityEngine;

namespace TorvaLix
{
    public static class SiteLock
    {
        /// <summary>
        /// True when neither the page's URL matches a URL pattern nor the referrer matches a
        /// referrer pattern. The patterns are written without http:// or https://, so that is
        /// taken off both before matching.
        /// </summary>
        public static bool HasViolation(string[] allowedReferrers, string[] allowedUrls)
        {
            return !Matches(Application.absoluteURL, allowedUrls) && !Matches(BrowserUtils.GetReferrerUrl(), allowedReferrers);
        }

        private static bool Matches(string url, string[] patterns)
        {
            url = Regex.Replace(url ?? "", "^https?://", "");
            foreach (var pattern in patterns)
            {
                if (Regex.IsMatch(url, pattern))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
