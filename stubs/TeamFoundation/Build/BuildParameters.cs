// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
namespace Microsoft.TeamFoundation.Build.Proxy
{
    /// <summary>
    /// What BuildController.StartBuild needs to start a build.
    /// </summary>
    public class BuildParameters
    {
        private string _teamFoundationServer;
        private string _teamProject;
        private string _buildType;
        private string _buildMachine;
        private string _buildDirectoryPath;

        public string TeamFoundationServer
        {
            get { return _teamFoundationServer; }
            set { _teamFoundationServer = value; }
        }

        public string TeamProject
        {
            get { return _teamProject; }
            set { _teamProject = value; }
        }

        public string BuildType
        {
            get { return _buildType; }
            set { _buildType = value; }
        }

        public string BuildMachine
        {
            get { return _buildMachine; }
            set { _buildMachine = value; }
        }

        public string BuildDirectoryPath
        {
            get { return _buildDirectoryPath; }
            set { _buildDirectoryPath = value; }
        }
    }
}
