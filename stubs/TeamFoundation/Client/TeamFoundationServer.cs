// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;
using Microsoft.TeamFoundation.Build.Proxy;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Microsoft.TeamFoundation.Client
{
    /// <summary>
    /// A connection to the server. The url is the path of the local folder that holds the
    /// server's state.
    /// </summary>
    public class TeamFoundationServer
    {
        private string _root;

        public TeamFoundationServer(string url)
        {
            _root = ServerFolder.FromUrl(url);
        }

        /// <summary>
        /// A BuildStore, BuildController or VersionControlServer bound to the server's folder;
        /// null for any other type.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(BuildStore))
                return new BuildStore(_root);
            if (serviceType == typeof(BuildController))
                return new BuildController(_root);
            if (serviceType == typeof(VersionControlServer))
                return new VersionControlServer(_root);
            return null;
        }
    }
}
