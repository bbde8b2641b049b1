/*
 * A check-in policy that blocks check-ins touching restricted paths. On each evaluation it opens a
 * WCF net.tcp channel to a service whose host is read from the policy assembly's own config file,
 * and fetches a list of restrictions. It reports a failure for each checked pending change whose
 * server path matches a restriction's regular expression. The channel lives in a shared field
 * between CreateAdminProxy and CloseAdminProxy, and is released in a finally block. Failures can
 * only be cleared by overriding the policy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calrafen.BuildLab.Core;
using Calrafen.BuildLab.Core.Model;
using Microsoft.TeamFoundation.VersionControl.Client;
using System.Resources;
using System.ServiceModel;
using System.Configuration;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TfsBuildLab.Policies.RestrictedPaths
{
    [Serializable]
    public class RestrictedPathsPolicy : PolicyBase
    {
        private const string instructions = "Deploy the assembly to your machine and create the following entry in the registry \n\n" +
                                            "\t Key: [HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\VisualStudio\\8.0\\TeamFoundation\\SourceControl\\Checkin Policies] \n" +
                                            "\t Name: name of assembly (without extension) \n" +
                                            "\t Value: full path to assembly";

        /// <summary>
        /// Set by CreateAdminProxy and reset to null by CloseAdminProxy, so it only holds a channel
        /// during a single Evaluate call.
        /// </summary>
        private IRestrictedPathsAdministration _adminProxy;

        public override string Description
        {
            get { return "Prevent users from accidental checkins on restricted paths"; }
        }

        public override string Type
        {
            get { return "TfsBuildLab Restricted Paths Policy"; }
        }

        public override string TypeDescription
        {
            get { return "This policy will force the user to make a consious decision when checking in to a restricted path."; }
        }

        public override string InstallationInstructions
        {
            get { return RestrictedPathsPolicy.instructions; }
        }

        public override bool CanEdit
        {
            get { return false; }
        }

        public override void Activate(PolicyFailure failure)
        {
            MessageBox.Show("If you really need to checkin in your restricted resources you must override this policy.", "How to fix your policy failure");
        }

        public override bool Edit(IPolicyEditArgs policyEditArgs)
        {
            return true;
        }

        public override void DisplayHelp(PolicyFailure failure)
        {
            MessageBox.Show("This policy requires you to make an active choice when dealing with restricted resources and must be overridden to perform a checkin.", "Prompt Policy Help");
        }

        public override PolicyFailure[] Evaluate()
        {
            List<PolicyFailure> policyFailures = new List<PolicyFailure>();
            List<CheckinRestriction> restrictions;
            try
            {
                // If setup fails, a message box has already been shown and the proxy stays null,
                // so the next call throws and the catch below turns that into one failure.
                CreateAdminProxy();
                restrictions = _adminProxy.GetRestrictions();
                foreach (var pendingChange in PendingCheckin.PendingChanges.CheckedPendingChanges)
                {
                    foreach (var checkinRestriction in restrictions)
                    {
                        // Path is treated as an unanchored, case-sensitive regular expression, so
                        // "Main/Release" matches "$/Proj/Main/Release/a.cs" anywhere in the
                        // string.
                        if (Regex.IsMatch(pendingChange.ServerItem, checkinRestriction.Path))
                        {
                            // Such a restriction ends evaluation at once and returns only this
                            // failure, discarding those gathered so far. Otherwise failures
                            // accumulate, so a change matching two restrictions yields two
                            // failures.
                            if (checkinRestriction.BreakOnFirstViolation)
	                        {
                                return new PolicyFailure[] {CreatePolicyFailure(checkinRestriction, pendingChange)};
	                        }
                            policyFailures.Add(CreatePolicyFailure(checkinRestriction, pendingChange));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error, such as a connection error or an invalid pattern, becomes a single
                // failure carrying its message, so the check-in is still blocked.
                return new PolicyFailure[1] {new PolicyFailure("An exception occured ... " + ex.Message, this)};
            }
            finally
            {
                // Runs on every exit, including the early return for BreakOnFirstViolation.
                CloseAdminProxy();
            }

            return policyFailures.ToArray();
        }

        private PolicyFailure CreatePolicyFailure(CheckinRestriction restriction, PendingChange change)
        {
            return new PolicyFailure(
                string.Format("{0} is included in the restricted path [{1}]. The reason for the restriction is due to: {2}.", 
                    change.ServerItem, restriction.Name, restriction.Comment), this);
        }

        private bool CreateAdminProxy()
        {
            string tfsBuildLabServer = "";
            string tfsBuildLabEndPoint = "";

            try
            {
                // No transport or message security and no reliable session.
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None, false);

                // Quotas are raised to Int32.MaxValue so a large restriction list is not rejected
                // by the default size limits.
                binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
                binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
                binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.MaxBufferSize = Int32.MaxValue;

                tfsBuildLabServer = ConfigurationManager.OpenExeConfiguration(Assembly.GetAssembly(typeof(RestrictedPathsPolicy)).Location).AppSettings.Settings["TFSBuildLab"].Value;
                tfsBuildLabEndPoint = string.Format("net.tcp://{0}/", tfsBuildLabServer);

                ChannelFactory<IRestrictedPathsAdministration> factory = new ChannelFactory<IRestrictedPathsAdministration>(binding, tfsBuildLabEndPoint);
                // Creating the channel does not contact the service; the connection opens on first
                // use, so unreachable servers surface at GetRestrictions in Evaluate.
                _adminProxy = factory.CreateChannel();

           }
		   catch (Exception e)
            {
                MessageBox.Show(
                    string.Format("Failed to connect to TFSBuildLab service on server '{0}'. Reason: {1}", tfsBuildLabServer, e.Message),  "Connection failed", MessageBoxButtons.OK);
                return false;
            }
            return true;
        }

        private void CloseAdminProxy()
        {
            if (_adminProxy != null)
            {
                // Only an opened channel is closed; a faulted or unopened one is simply dropped.
                if (((ICommunicationObject)_adminProxy).State == CommunicationState.Opened)
                {
                    ((ICommunicationObject)_adminProxy).Close();
                }
                _adminProxy = null;
            }
        }
    }
}
