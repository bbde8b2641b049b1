// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// A file or folder in version control, named by its server path ("$/Proj/src/a.cs").
    /// </summary>
    public class Item
    {
        private string _serverItem;
        private ItemType _itemType;

        public string ServerItem
        {
            get { return _serverItem; }
            set { _serverItem = value; }
        }

        public ItemType ItemType
        {
            get { return _itemType; }
            set { _itemType = value; }
        }
    }
}
