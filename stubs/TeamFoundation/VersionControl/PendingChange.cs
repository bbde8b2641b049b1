// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// One change waiting to be checked in, named by its server path.
    /// </summary>
    public class PendingChange
    {
        private string _serverItem;

        public PendingChange(string serverItem)
        {
            _serverItem = serverItem;
        }

        public string ServerItem
        {
            get { return _serverItem; }
        }
    }
}
