/*
 * Looks up one overridden build property for the build named by BuildUri and returns it through
 * Value. It asks a build-repository service over WCF net.tcp for all of that build's overridden
 * parameters. Execute opens a channel with CreateAdminProxy, fetches the dictionary, closes the
 * channel through CloseAdminProxy in a finally block, and caches the dictionary in _properties so
 * later Execute calls on the same instance skip the service. The task returns false with an empty
 * Value when the service could not be reached or the key is absent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.ServiceModel;
using Calrafen.BuildLab.Core;
using System.Configuration;

namespace Calrafen.BuildLab.BuildTasks
{
    public class LoadOverriddenProperty : Task
    {
        private IBuildRepositoryManagement _buildRepositoryProxy;

        private string _uri;

        private string _name;

        private string _value;

        /// <summary>
        /// Set on the first successful fetch and never cleared, so one instance keeps answering
        /// from that result; while it is still null, each Execute tries the service again.
        /// </summary>
        private Dictionary<string, string> _properties;

        [Required]
        public string BuildUri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        [Required]
        public string PropertyToLoad
        {
            get { return _name; }
            set { _name = value; }
        }

        [Output]
        public string Value
        {
            get { return _value; }
        }

        public override bool Execute()
        {
            if (_properties == null)
            {
                try
                {
                    CreateAdminProxy();

                    // CreateAdminProxy logs its own errors and leaves the proxy null, so a
                    // missing setting or bad host yields no properties.
                    if (_buildRepositoryProxy != null)
                    {
                        // Exceptions from the service call are not caught here, so they leave
                        // Execute after the finally block has closed the channel.
                        _properties = _buildRepositoryProxy.GetOverriddenParameters(BuildUri);
                    }
                }
                finally
                {
                    CloseAdminProxy();
                }
            }

            if (_properties != null && _properties.ContainsKey(PropertyToLoad))
            {
                _value = _properties[PropertyToLoad];
                return true;
            }
            else
            {
                _value = "";
                return false;
            }
        }
        private bool CreateAdminProxy()
        {
            string hostName = "";
            string url = "";

            try
            {
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None, false);
                // Every quota and size limit is raised to Int32.MaxValue so a large parameter
                // dictionary is not rejected by the binding's default limits.
                binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
                binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
                binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.MaxBufferSize = Int32.MaxValue;

                hostName = ConfigurationManager.OpenExeConfiguration(typeof(LoadOverriddenProperty).Assembly.Location).AppSettings.Settings["TFSBuildLab"].Value;
                url = "net.tcp://" + hostName + "/";

                ChannelFactory<IBuildRepositoryManagement> factory = new ChannelFactory<IBuildRepositoryManagement>(binding, url);
                _buildRepositoryProxy = factory.CreateChannel();
            }
            catch (Exception e)
            {
                Log.LogErrorFromException(e);
                return false;
            }

            return true;
        }

        private void CloseAdminProxy()
        {
            if (_buildRepositoryProxy != null)
            {
                // Only an opened channel is closed; in any other state the reference is just
                // dropped.
                if (((ICommunicationObject)_buildRepositoryProxy).State == CommunicationState.Opened)
                {
                    ((ICommunicationObject)_buildRepositoryProxy).Close();
                }

                _buildRepositoryProxy = null;
            }
        }
    }
}
