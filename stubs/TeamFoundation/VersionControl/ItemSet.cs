// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// The items GetItems found, sorted by ServerItem.
    /// </summary>
    public class ItemSet
    {
        private Item[] _items;

        internal ItemSet(Item[] items)
        {
            _items = items;
        }

        public Item[] Items
        {
            get { return _items; }
        }
    }
}
