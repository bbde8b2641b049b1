// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;
using System.IO;

namespace Microsoft.TeamFoundation
{
    /// <summary>
    /// The local folder that holds the server's state: vc/ (version control, "$/" is its root),
    /// builds/&lt;n&gt;.xml (one build record each) and buildmachines (one machine name a line).
    /// </summary>
    internal static class ServerFolder
    {
        /// <summary>
        /// The folder a server url names, a plain path.
        /// </summary>
        public static string FromUrl(string url)
        {
            if (url == null)
                throw new ArgumentNullException("url");
            if (url.Trim().Length == 0)
                throw new ArgumentException("The Team Foundation Server url is empty.", "url");

            return Path.GetFullPath(url.Trim());
        }

        /// <summary>
        /// The local path of a server path: "$/Proj/a.txt" gives &lt;root&gt;/vc/Proj/a.txt.
        /// Throws for paths that do not start with "$/".
        /// </summary>
        public static string ToLocalPath(string root, string serverPath)
        {
            string[] segments = Split(serverPath);
            string path = Path.Combine(root, "vc");
            foreach (string segment in segments)
                path = Path.Combine(path, segment);
            return path;
        }

        /// <summary>
        /// The normalized form of a server path: "$/" or "$/A/B" (no trailing slash).
        /// </summary>
        public static string Normalize(string serverPath)
        {
            string[] segments = Split(serverPath);
            return "$/" + string.Join("/", segments);
        }

        private static string[] Split(string serverPath)
        {
            if (serverPath == null)
                throw new ArgumentNullException("serverPath");
            string path = serverPath.Replace('\\', '/');
            if (path != "$" && !path.StartsWith("$/", StringComparison.Ordinal))
                throw new ArgumentException("'" + serverPath + "' is not a server path (it must start with \"$/\").", "serverPath");

            return path.Substring(1).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
