// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public class Changeset
    {
        private int _changesetId;
        private string _committer;
        private Change[] _changes = new Change[0];

        public int ChangesetId
        {
            get { return _changesetId; }
            set { _changesetId = value; }
        }

        public string Committer
        {
            get { return _committer; }
            set { _committer = value; }
        }

        public Change[] Changes
        {
            get { return _changes; }
            set { _changes = value; }
        }
    }
}
