/*
 * Builds each service address from a base URL that is read from the environment on every call, so
 * a changed variable applies to the next address. When the variable is unset or empty, a local
 * default is used.
 */
using System;

namespace Assets.scripts.Kernel.Networks
{
    /// <summary>
    /// The puzzle service's addresses, on the base URL that the setting PUZZLE_SERVICE_URL names.
    /// </summary>
    public static class PuzzleServiceEndpoint
    {
        private static string BaseUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("PUZZLE_SERVICE_URL");
                // Trailing slashes are cut off, so each appended path, which starts with one
                // slash, never produces two.
                return (string.IsNullOrEmpty(url) ? "http://localhost:5080" : url).TrimEnd('/');
            }
        }

        public static string GetConfigurationsUrl()
        {
            return BaseUrl + "/configurations";
        }

        public static string GetPackInfosHashUrl()
        {
            return BaseUrl + "/packinfos/hash";
        }

        public static string GetPackInfosUrl()
        {
            return BaseUrl + "/packinfos";
        }

        public static string GetImageUrl(int imageId)
        {
            // The id is written in decimal, so 42 gives "/images/42", and the thumbnail path adds
            // "/thumbnail" after it.
            return BaseUrl + "/images/" + imageId;
        }

        public static string GetThumbnailUrl(int imageId)
        {
            return BaseUrl + "/images/" + imageId + "/thumbnail";
        }

        public static string GetLogOnUrl()
        {
            return BaseUrl + "/users/logon";
        }

        public static string GetPackStatsByUserId(int? userId)
        {
            // A null id adds nothing to the string, which leaves the path ending in "users/".
            return BaseUrl + "/statistics/users/" + userId;
        }

        public static string GetPackStatsByInstallationId(string installationId)
        {
            return BaseUrl + "/statistics/installations/" + installationId;
        }

        public static string GetInsertPlayHistoryUrl()
        {
            return BaseUrl + "/playhistories";
        }
    }
}
