// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// Version control over &lt;root&gt;/vc/, which is the server path "$/".
    /// </summary>
    public class VersionControlServer
    {
        private string _root;

        internal VersionControlServer(string root)
        {
            _root = root;
        }

        /// <summary>
        /// The folder at path with its direct children (the one recursion, OneLevel, that
        /// callers ask), sorted by ServerItem. A path that is no folder gives no items.
        /// </summary>
        public ItemSet GetItems(string path, RecursionType recursion)
        {
            string serverItem = ServerFolder.Normalize(path);
            string localPath = ServerFolder.ToLocalPath(_root, path);
            List<Item> items = new List<Item>();

            if (Directory.Exists(localPath))
            {
                items.Add(NewItem(serverItem, ItemType.Folder));
                string prefix = serverItem.EndsWith("/", StringComparison.Ordinal) ? serverItem : serverItem + "/";
                foreach (string directory in Directory.GetDirectories(localPath))
                    items.Add(NewItem(prefix + Path.GetFileName(directory), ItemType.Folder));
                foreach (string file in Directory.GetFiles(localPath))
                    items.Add(NewItem(prefix + Path.GetFileName(file), ItemType.File));
            }

            items.Sort(delegate(Item a, Item b) { return string.CompareOrdinal(a.ServerItem, b.ServerItem); });
            return new ItemSet(items.ToArray());
        }

        /// <summary>
        /// Copies the file at the server path to localFileName (replacing it, creating its folder
        /// when missing). Throws FileNotFoundException when there is no such file.
        /// </summary>
        public void DownloadFile(string serverPath, string localFileName)
        {
            string localPath = ServerFolder.ToLocalPath(_root, serverPath);
            if (!File.Exists(localPath))
                throw new FileNotFoundException("There is no file " + serverPath + " in version control.", localPath);

            string folder = Path.GetDirectoryName(Path.GetFullPath(localFileName));
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.Copy(localPath, localFileName, true);
        }

        private static Item NewItem(string serverItem, ItemType itemType)
        {
            Item item = new Item();
            item.ServerItem = serverItem;
            item.ItemType = itemType;
            return item;
        }
    }
}
