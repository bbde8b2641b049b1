// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;
using System.IO;

namespace Microsoft.TeamFoundation.Build.Proxy
{
    /// <summary>
    /// Starts builds. No build is run: StartBuild only records a build in progress, and later
    /// changes to its status are made by whoever edits the record.
    /// </summary>
    public class BuildController
    {
        private string _root;

        internal BuildController(string root)
        {
            _root = root;
        }

        /// <summary>
        /// Records a new build of the build type on the machine and returns its uri
        /// ("vstfs:///Build/Build/&lt;n&gt;"). Throws when $/&lt;TeamProject&gt;/TeamBuildTypes/
        /// &lt;BuildType&gt; does not exist or the machine is not one of the server's build machines.
        /// </summary>
        public string StartBuild(BuildParameters buildParameters)
        {
            if (buildParameters == null)
                throw new ArgumentNullException("buildParameters");
            if (string.IsNullOrEmpty(buildParameters.TeamProject) || string.IsNullOrEmpty(buildParameters.BuildType))
                throw new ArgumentException("The build parameters name no team project or no build type.", "buildParameters");

            string serverPath = "$/" + buildParameters.TeamProject + "/TeamBuildTypes/" + buildParameters.BuildType;
            if (!Directory.Exists(ServerFolder.ToLocalPath(_root, serverPath)))
                throw new InvalidOperationException("Build type " + buildParameters.BuildType + " of team project " + buildParameters.TeamProject + " does not exist (" + serverPath + " is not in version control).");

            if (!IsBuildMachine(buildParameters.BuildMachine))
                throw new InvalidOperationException("'" + buildParameters.BuildMachine + "' is not a build machine of this server (see " + Path.Combine(_root, "buildmachines") + ").");

            BuildData data = new BuildData();
            data.TeamProject = buildParameters.TeamProject;
            data.BuildType = buildParameters.BuildType;
            data.BuildMachine = buildParameters.BuildMachine;
            // 1 is "in progress" (BuildStatus.InProgress in the model).
            data.BuildStatusId = 1;
            data.StartTime = DateTime.Now;
            data.RequestedBy = Environment.UserName;
            data.DropLocation = buildParameters.BuildDirectoryPath;

            lock (BuildRecords.Lock)
            {
                BuildRecords.Create(_root, data);
            }
            return data.BuildUri;
        }

        /// <summary>
        /// Whether the machine is a line of &lt;root&gt;/buildmachines (a missing file means no
        /// machines; names compared without regard to case or surrounding blanks).
        /// </summary>
        private bool IsBuildMachine(string machine)
        {
            if (string.IsNullOrEmpty(machine))
                return false;
            string file = Path.Combine(_root, "buildmachines");
            if (!File.Exists(file))
                return false;
            foreach (string line in File.ReadAllLines(file))
            {
                if (string.Equals(line.Trim(), machine.Trim(), StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
