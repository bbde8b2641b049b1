// Part of the stand-in for Team Foundation Server 2005 (its client assemblies and the server
// behind them), kept in stubs/.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.TeamFoundation.Build.Proxy
{
    /// <summary>
    /// The server's build records (builds/&lt;n&gt;.xml in the server's folder).
    /// </summary>
    public class BuildStore
    {
        private string _root;

        internal BuildStore(string root)
        {
            _root = root;
        }

        /// <summary>
        /// Appends an unfinished step (status Unknown) to the build's record.
        /// </summary>
        public void AddBuildStep(string buildUri, string buildStepName, string buildStepMessage)
        {
            lock (BuildRecords.Lock)
            {
                string file = RecordFile(buildUri);
                BuildData data = BuildRecords.Read(file);

                List<BuildStep> steps = new List<BuildStep>();
                if (data.Steps != null)
                    steps.AddRange(data.Steps);
                BuildStep step = new BuildStep();
                step.Name = buildStepName;
                step.Description = buildStepMessage;
                step.Status = BuildStepStatus.Unknown;
                steps.Add(step);
                data.Steps = steps.ToArray();

                BuildRecords.Write(file, data);
            }
        }

        /// <summary>
        /// Sets the finish time and status of the build's step of that name. When several steps
        /// share the name, the latest unfinished one is updated (else the latest one).
        /// </summary>
        public void UpdateBuildStep(string buildUri, string buildStepName, DateTime finishTime, BuildStepStatus buildStepStatus)
        {
            lock (BuildRecords.Lock)
            {
                string file = RecordFile(buildUri);
                BuildData data = BuildRecords.Read(file);

                BuildStep step = null;
                BuildStep[] steps = data.Steps ?? new BuildStep[0];
                for (int i = steps.Length - 1; i >= 0; i--)
                {
                    if (steps[i] == null || steps[i].Name != buildStepName)
                        continue;
                    if (step == null)
                        step = steps[i];
                    if (steps[i].Status == BuildStepStatus.Unknown)
                    {
                        step = steps[i];
                        break;
                    }
                }
                if (step == null)
                    throw new ArgumentException("Build " + buildUri + " has no step named '" + buildStepName + "'.", "buildStepName");

                step.FinishTime = finishTime;
                step.Status = buildStepStatus;
                BuildRecords.Write(file, data);
            }
        }

        /// <summary>
        /// The builds of that team project and build type (names compared without regard to
        /// case), in build number order.
        /// </summary>
        public BuildData[] GetListOfBuilds(string teamProject, string buildType)
        {
            List<BuildData> builds = new List<BuildData>();
            lock (BuildRecords.Lock)
            {
                foreach (int number in BuildRecords.Numbers(_root))
                {
                    string file = Path.Combine(BuildRecords.Folder(_root), number + ".xml");
                    BuildData data;
                    try
                    {
                        data = BuildRecords.Read(file);
                    }
                    catch (FileNotFoundException)
                    {
                        // Deleted by another process since the folder was listed.
                        continue;
                    }
                    if (string.Equals(data.TeamProject, teamProject, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(data.BuildType, buildType, StringComparison.OrdinalIgnoreCase))
                        builds.Add(data);
                }
            }
            return builds.ToArray();
        }

        /// <summary>
        /// Removes the build's record. Returns false with a message when the build is unknown.
        /// </summary>
        public bool DeleteBuild(string buildUri, out string failureMessage)
        {
            lock (BuildRecords.Lock)
            {
                string file = BuildRecords.FileOf(_root, buildUri);
                if (file == null || !File.Exists(file))
                {
                    failureMessage = "Build " + buildUri + " is not known to the server.";
                    return false;
                }
                File.Delete(file);
                failureMessage = null;
                return true;
            }
        }

        private string RecordFile(string buildUri)
        {
            string file = BuildRecords.FileOf(_root, buildUri);
            if (file == null || !File.Exists(file))
                throw new ArgumentException("Build " + buildUri + " is not known to the server.", "buildUri");
            return file;
        }
    }
}
