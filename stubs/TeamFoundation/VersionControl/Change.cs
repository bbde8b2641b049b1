// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// One item changed by a changeset.
    /// </summary>
    public class Change
    {
        private Item _item;

        public Item Item
        {
            get { return _item; }
            set { _item = value; }
        }
    }
}
