/*
 * Implements the services BuildManager hosts and the lookups its engine relies on. GetBuildTypes
 * combines the build type folders listed from version control with the BuildType objects the
 * repository stores. It then fills each one from the build script and workspace mapping files
 * downloaded from its folder. The administration methods pass straight to the repositories,
 * GetOverriddenParameters reads the map StartQueuedBuild fills, and subscribers go into the list
 * Forward walks. Notify dispatches Team Foundation Server events by their XML root element name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Xml.Linq;
using System.Xml.Serialization;
using Calrafen.BuildLab.Core.Model;
using Calrafen.BuildLab.Core.SubscriptionService;
using Microsoft.TeamFoundation.Build.Proxy;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// The services BuildManager hosts. A build type as served is a folder under
    /// $/&lt;project&gt;/TeamBuildTypes/ in version control, with its triggers and retention
    /// policies from the database.
    /// </summary>
    public partial class BuildManager : IRestrictedPathsAdministration, IBuildTypeAdministration, ITriggerAdministration, IBuildRepositoryManagement, ISubscriptionService, INotificationService
    {
        /// <summary>
        /// Each call connects a new TeamFoundationServer to the configured address and asks it for
        /// the service type; nothing is kept between calls.
        /// </summary>
        private static T GetService<T>()
        {
            return (T)new TeamFoundationServer(ConfigurationManager.AppSettings["TeamFoundationServer"]).GetService(typeof(T));
        }

        /// <summary>
        /// The build types of a team project (of every team project when it is empty), or only
        /// the one named.
        /// </summary>
        private List<BuildType> GetBuildTypes(string teamProject, string buildTypeName)
        {
            VersionControlServer versionControl = GetService<VersionControlServer>();
            List<BuildType> buildTypes = new List<BuildType>();
            List<string> teamProjects = new List<string>();

            // A null or empty project name treats each folder one level under $/ as a team
            // project, skipping the root item itself.
            if (string.IsNullOrEmpty(teamProject))
            {
                foreach (Item item in versionControl.GetItems("$/", RecursionType.OneLevel).Items)
                {
                    if (item.ItemType == ItemType.Folder && item.ServerItem != "$/")
                        teamProjects.Add(ItemName(item));
                }
            }
            else
            {
                teamProjects.Add(teamProject);
            }

            foreach (string project in teamProjects)
            {
                TeamProject stored = _buildTypeRepository.GetTeamProject(project);
                // For example, project Web gives $/Web/TeamBuildTypes; each subfolder is a build
                // type named by its last path segment.
                string folder = "$/" + project + "/TeamBuildTypes";

                foreach (Item item in versionControl.GetItems(folder, RecursionType.OneLevel).Items)
                {
                    string name = ItemName(item);
                    // Skips files, the TeamBuildTypes folder itself and, when a name is given,
                    // every other build type; names are compared case-sensitively.
                    if (item.ItemType != ItemType.Folder || item.ServerItem == folder || (buildTypeName != null && name != buildTypeName))
                        continue;

                    BuildType buildType;
                    // A folder with nothing stored still becomes a build type, created from only
                    // its project and name.
                    if (!stored.BuildTypes.TryGetValue(name, out buildType))
                        buildType = new BuildType(project, name);

                    // Adds the build script parameters and workspace mapping from this folder
                    // before the type is returned.
                    ReadBuildTypeFiles(versionControl, buildType, item.ServerItem);
                    buildTypes.Add(buildType);
                }
            }

            return buildTypes;
        }

        private BuildType LoadBuildType(string teamProject, string buildType)
        {
            List<BuildType> buildTypes = GetBuildTypes(teamProject, buildType);
            // Null when no folder of that name exists; StartQueuedBuild then throws reading
            // DefaultBuildDirectory, so the entry's delivery attempts are incremented.
            return buildTypes.Count > 0 ? buildTypes[0] : null;
        }

        private static string ItemName(Item item)
        {
            // Returns the text after the last '/': $/Web/TeamBuildTypes/Nightly gives Nightly.
            return item.ServerItem.Substring(item.ServerItem.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Reads the build script's properties into Parameters (BuildMachine is the default
        /// build server, BuildDirectoryPath the default build directory) and the workspace
        /// mapping.
        /// </summary>
        private static void ReadBuildTypeFiles(VersionControlServer versionControl, BuildType buildType, string folder)
        {
            // One temp file serves both downloads, and the finally deletes it whether reading
            // succeeds or throws.
            string localFile = Path.GetTempFileName();
            try
            {
                versionControl.DownloadFile(folder + "/TFSBuild.proj", localFile);
                // Each child of each top-level PropertyGroup becomes a parameter, in document
                // order; other top-level elements are skipped.
                foreach (XElement group in XDocument.Load(localFile).Root.Elements())
                {
                    if (group.Name.LocalName != "PropertyGroup")
                        continue;

                    foreach (XElement property in group.Elements())
                    {
                        buildType.Parameters.Add(new BuildParameter(property.Name.LocalName, property.Value));
                        // If a property appears more than once, the last one read sets the
                        // default, while Parameters keeps every occurrence.
                        if (property.Name.LocalName == "BuildMachine")
                            buildType.DefaultBuildServer = property.Value;
                        else if (property.Name.LocalName == "BuildDirectoryPath")
                            buildType.DefaultBuildDirectory = property.Value;
                    }
                }

                // Overwrites the same temp file with the mapping, which is then reduced to its
                // mapped server paths.
                versionControl.DownloadFile(folder + "/WorkspaceMapping.xml", localFile);
                using (FileStream stream = File.OpenRead(localFile))
                {
                    buildType.WorkspaceMapping = new WorkspaceMapping((SerializedWorkspace)new XmlSerializer(typeof(SerializedWorkspace)).Deserialize(stream));
                }
            }
            finally
            {
                File.Delete(localFile);
            }
        }

        #region IRestrictedPathsAdministration members
        List<CheckinRestriction> IRestrictedPathsAdministration.GetRestrictions()
        {
            return _restrictionRepository.GetAll();
        }

        void IRestrictedPathsAdministration.InsertRestriction(CheckinRestriction cr)
        {
            _restrictionRepository.Insert(cr);
        }

        void IRestrictedPathsAdministration.UpdateRestriction(CheckinRestriction cr)
        {
            _restrictionRepository.Update(cr);
        }

        void IRestrictedPathsAdministration.DeleteRestriction(int id)
        {
            _restrictionRepository.Delete(id);
        }
        #endregion

        #region IBuildTypeAdministration members
        List<BuildType> IBuildTypeAdministration.ListBuildTypes(string teamProject)
        {
            return GetBuildTypes(teamProject, null);
        }

        BuildType IBuildTypeAdministration.LoadBuildType(string teamProject, string buildType)
        {
            return LoadBuildType(teamProject, buildType);
        }
        #endregion

        #region ITriggerAdministration members
        void ITriggerAdministration.AddTriggerToBuildType(string teamProject, string buildType, Trigger trigger)
        {
            _buildTypeRepository.AddTriggerToBuildType(teamProject, buildType, trigger);
        }

        void ITriggerAdministration.UpdateTrigger(Trigger trigger)
        {
            _buildTypeRepository.UpdateTrigger(trigger);
        }
        #endregion

        #region IBuildRepositoryManagement members
        Dictionary<string, string> IBuildRepositoryManagement.GetOverriddenParameters(string buildUri)
        {
            lock (_overriddenParameters)
            {
                Dictionary<string, string> parameters;
                // A uri with no entry gets an empty dictionary rather than null. This covers
                // builds not started here and builds started before the service restarted, since
                // the map lives only in memory.
                return _overriddenParameters.TryGetValue(buildUri, out parameters) ? parameters : new Dictionary<string, string>();
            }
        }

        TeamBuild IBuildRepositoryManagement.GetLatestBuild(string teamProject, string buildType, string quality)
        {
            TeamBuild latest = null;
            // Keeps the matching build with the latest StartTime; a null or empty quality matches
            // all builds, and on equal start times the first one found stays.
            foreach (TeamBuild build in GetBuilds(GetService<BuildStore>(), teamProject, buildType))
            {
                if ((string.IsNullOrEmpty(quality) || build.Quality == EnumConverter.ConvertToBuildQuality(quality))
                    && (latest == null || build.StartTime > latest.StartTime))
                    latest = build;
            }
            // When no build matches, an empty TeamBuild is returned instead of null.
            return latest ?? new TeamBuild(new BuildData());
        }
        #endregion

        #region ISubscriptionService members
        void ISubscriptionService.Subscribe()
        {
            // The callback channel of the calling client's session; Contains stops the same
            // channel from being added twice.
            ISubscriptionCallback subscriber = OperationContext.Current.GetCallbackChannel<ISubscriptionCallback>();
            lock (_subscribers)
            {
                if (!_subscribers.Contains(subscriber))
                    _subscribers.Add(subscriber);
            }
        }

        void ISubscriptionService.Unsubscribe()
        {
            // Removing a channel that isn't in the list does nothing.
            lock (_subscribers)
                _subscribers.Remove(OperationContext.Current.GetCallbackChannel<ISubscriptionCallback>());
        }
        #endregion

        #region INotificationService members
        void INotificationService.Notify(string eventXml, string tfsIdentityXml)
        {
            // The root element's local name picks the handler; any other event is parsed and
            // ignored, and tfsIdentityXml is not read.
            switch (XDocument.Parse(eventXml).Root.Name.LocalName)
            {
                case "CheckinEvent":
                    OnCheckin(eventXml);
                    break;
                case "BuildCompletionEvent":
                    OnBuildCompletion(eventXml);
                    break;
            }
        }
        #endregion
    }
}
