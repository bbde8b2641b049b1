namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// A changed file: its name, its folder and its full server path.
    /// </summary>
    public class VersionedItem
    {
        private string _name;
        private string _folder;
        private string _fullPath;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Folder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        public string FullPath
        {
            get { return _fullPath; }
            set { _fullPath = value; }
        }
    }
}
