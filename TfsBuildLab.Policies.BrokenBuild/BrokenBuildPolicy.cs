/*
 * Implements a check-in policy that reports a failure for each checked pending change under a
 * folder mapped by a build type whose latest build on the TFSBuildLab service has failed. Evaluate
 * opens two net.tcp WCF channels through CreateAdminProxy, lists the build types, and matches each
 * change's server path against each mapped path. For each match it fetches that build type's
 * latest build and records a failure if it failed. CloseAdminProxy runs after every evaluation and
 * nulls both channel fields, so each Evaluate call connects anew. The user can only get past a
 * failure by overriding the policy, which Activate and DisplayHelp explain in message boxes.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.ServiceModel;
using System.Windows.Forms;
using Microsoft.TeamFoundation.VersionControl.Client;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Model;

namespace TfsBuildLab.Policies.BrokenBuild
{
    [Serializable]
    public class BrokenBuildPolicy : PolicyBase
    {
        private const string instructions =
            "Deploy the assembly to your machine and create the following entry in the registry \n\n" +
            	"\t Key: [HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\VisualStudio\\8.0\\TeamFoundation\\SourceControl\\Checkin Policies] \n" +
            	"\t Name: name of assembly (without extension) \n" +
            	"\t Value: full path to assembly";

          /// <summary>
          /// Both proxies hold a value only during Evaluate; they start null and CloseAdminProxy
          /// resets them to null.
          /// </summary>
          private IBuildTypeAdministration _buildTypeAdminProxy;
          private IBuildRepositoryManagement  _buildRepositoryProxy;

        public override string Description
        {
            get { return "Prevent users from accidental checkins on broken builds"; }
        }

        public override string Type
        {
            get { return "TfsBuildLab Broken Build Policy"; }
        }

        public override string TypeDescription
        {
            get { return "This policy will force the user to make a consious decision when checking in on a broken build."; }
        }

        public override string InstallationInstructions  
        {
            get { return instructions; }
        }

        /// <summary>
        /// With CanEdit false, there are no settings to edit, and Edit just reports success.
        /// </summary>
        public override bool CanEdit
        {
            get { return false; }
        }

        #region Events & Override methods
        /// <summary>
        /// Explains to the user how to resolve the given policy failure.
        /// </summary>
        public override void Activate(PolicyFailure failure)
        {
            MessageBox.Show("If you really need to checkin even though the build has failed you must override this policy.", "How to fix your policy failure");
        }

        public override bool Edit(IPolicyEditArgs policyEditArgs)
        {
            return true;
        }

        /// <summary>
        /// Displays help to the user about how to override the policy.
        /// </summary>
        public override void DisplayHelp(PolicyFailure failure)
        {
            MessageBox.Show("This policy requires you to make an active choice when dealing with broken builds and must be overridden to perform a checkin.", "Prompt Policy Help");
        }

        /// <summary>
        /// Evaluts whether the policy is correct and applies to the given
        /// check-in, reporting if necessary.
        /// </summary>
        public override PolicyFailure[] Evaluate()
        {
            var policyFailures = new List<PolicyFailure>();

            // The return value of CreateAdminProxy is not checked. If connecting fails, its
            // message box is shown and the first proxy call that meets a null field throws, which
            // the catch reports.
            try
            {
                CreateAdminProxy();
                var buildTypes = _buildTypeAdminProxy.ListBuildTypes(string.Empty);

                // A change that matches several mapped paths or build types gets one failure, and
                // one GetLatestBuild call, per match.
                foreach (var pendingChange in PendingCheckin.PendingChanges.CheckedPendingChanges)
                {
                    foreach (var buildType in buildTypes)
                    {
                        foreach (var mappedPath in buildType.WorkspaceMapping.MappedPaths)
                        {
                            // A server path in the mapped folder, in any case, is covered by that
                            // build type.
                            if ((pendingChange.ServerItem + "/").StartsWith(mappedPath.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                            { 
                                var build = _buildRepositoryProxy.GetLatestBuild(buildType.TeamProjectName, buildType.Name, string.Empty);
                                if (build.Status == BuildStatus.Failed)
                                    policyFailures.Add(CreatePolicyFailure(buildType, build, pendingChange));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception discards the failures already collected and yields this single
                // failure instead.
                return new PolicyFailure[] { new PolicyFailure("An exception occured ... " + exc.Message, this) };
            }
            finally
            {
                CloseAdminProxy();
            }
            
            return policyFailures.ToArray() ;
        }

        #endregion


        PolicyFailure CreatePolicyFailure(BuildType buildType, TeamBuild build, PendingChange change)
        {
            // The message names the changed server item and the failed build's number.
            return new PolicyFailure(string.Format("{0} is included in a broken build [{1}]. Please fix the build or notify the party resposible for the build break.", change.ServerItem, build.BuildNumber), this);
        }

        private bool CreateAdminProxy()
        {
            string tfsBuildLabServer = "";
            string baseUri = "";

            try
            {
                // Security is off and every quota is raised to int.MaxValue, so large build lists
                // are not rejected for size.
                var binding = new NetTcpBinding(SecurityMode.None, false);
                binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                binding.ReaderQuotas.MaxDepth = int.MaxValue;
                binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.MaxBufferSize = int.MaxValue;

                // Passing the assembly's location makes this read that assembly's own .config
                // file, not the host program's. If the TFSBuildLab key is missing, reading Value
                // throws, and the message box below shows an empty server name.
                var config = ConfigurationManager.OpenExeConfiguration(typeof(BrokenBuildPolicy).Assembly.Location);
                tfsBuildLabServer = config.AppSettings.Settings["TFSBuildLab"].Value;

                baseUri = string.Format("net.tcp://{0}/", tfsBuildLabServer);

                // Both factories share the same binding and base address, so both services are
                // expected at one net.tcp endpoint.
                var channelBuildRepository = new ChannelFactory<IBuildRepositoryManagement>(binding, baseUri);
                _buildRepositoryProxy = channelBuildRepository.CreateChannel();
                // Opened at once: Mono's service side accepts one session at a time and waits for
                // each to open, so a channel left unopened would hold up the one used first.
                ((ICommunicationObject)_buildRepositoryProxy).Open();

                var channelBuildType = new ChannelFactory<IBuildTypeAdministration>(binding, baseUri);
                _buildTypeAdminProxy = channelBuildType.CreateChannel();
                ((ICommunicationObject)_buildTypeAdminProxy).Open();

                
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show(string.Format("Failed to connect to TFSBuildLab service on server '{0}'. Reason: {1}", tfsBuildLabServer, exc.Message), "Connection failed", MessageBoxButtons.OK);
                return false;
            }
        }

        private void CloseAdminProxy()
        {
            if (_buildRepositoryProxy != null)
            {
                // A channel is closed only if it is open; a faulted or unopened one is simply
                // dropped when its field is set to null.
                if (((ICommunicationObject)_buildRepositoryProxy).State == CommunicationState.Opened)
                    ((ICommunicationObject)_buildRepositoryProxy).Close();

                _buildRepositoryProxy = null;
            }

            if (_buildTypeAdminProxy != null)
            {
                if (((ICommunicationObject)_buildTypeAdminProxy).State == CommunicationState.Opened)
                    ((ICommunicationObject)_buildTypeAdminProxy).Close();

                _buildTypeAdminProxy = null;
            }
        }

    }
}
