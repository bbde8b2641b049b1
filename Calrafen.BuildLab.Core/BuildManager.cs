using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using Calrafen.BuildLab.Core.Data;
using Calrafen.BuildLab.Core.Model;
using Calrafen.BuildLab.Core.SubscriptionService;
using Microsoft.TeamFoundation.Build.Proxy;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// The engine of the service. It hosts its administration, build repository and subscription
    /// services on net.tcp and the event notification Team Foundation Server calls on basicHttp,
    /// queues builds on check-in events and schedules, starts them from the queue and enforces
    /// the retention policies when a build completes.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class BuildManager
    {
        private readonly IBuildTypeRepository _buildTypeRepository = new BuildTypeRepository();
        private readonly IBuildQueueRepository _queueRepository = new BuildQueueRepository();
        private readonly IRestrictionPaths _restrictionRepository = new PolicyRepository();

        private readonly object _pollLock = new object();
        private readonly List<ISubscriptionCallback> _subscribers = new List<ISubscriptionCallback>();
        // Build uri -> the parameters its queue entry overrode
        private readonly Dictionary<string, Dictionary<string, string>> _overriddenParameters = new Dictionary<string, Dictionary<string, string>>();
        // Schedule trigger ID -> the day it was last queued
        private readonly Dictionary<int, DateTime> _scheduleQueuedOn = new Dictionary<int, DateTime>();

        private ServiceHost _host;
        private Timer _timer;
        private int _pollInterval;

        /// <summary>
        /// Opens the service endpoints and starts polling the queue and the schedules.
        /// </summary>
        public void Start()
        {
            string address = "net.tcp://" + ConfigurationManager.AppSettings["TFSBuildLab"] + "/";
            NetTcpBinding binding = CreateBinding();

            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(typeof(IRestrictedPathsAdministration), binding, address);
            _host.AddServiceEndpoint(typeof(IBuildTypeAdministration), binding, address);
            _host.AddServiceEndpoint(typeof(ITriggerAdministration), binding, address);
            _host.AddServiceEndpoint(typeof(IBuildRepositoryManagement), binding, address);
            _host.AddServiceEndpoint(typeof(ISubscriptionService), binding, address);
            _host.AddServiceEndpoint(typeof(INotificationService), new BasicHttpBinding(), ConfigurationManager.AppSettings["NotificationUrl"]);
            _host.Open();

            _pollInterval = int.Parse(ConfigurationManager.AppSettings["PollInterval"]);
            Resume();
        }

        /// <summary>
        /// Stops polling and closes the endpoints.
        /// </summary>
        public void Stop()
        {
            Pause();
            if (_host != null)
            {
                _host.Abort();
                _host = null;
            }
        }

        public void Pause()
        {
            // Waits for a tick in progress, so that no build starts once paused or stopped
            lock (_pollLock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        public void Resume()
        {
            if (_timer == null)
                _timer = new Timer(Poll, null, _pollInterval, _pollInterval);
        }

        /// <summary>
        /// The binding the clients build for the service: no security, no reliable session and
        /// every quota at its maximum.
        /// </summary>
        private static NetTcpBinding CreateBinding()
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None, false);
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            return binding;
        }

        private void Poll(object state)
        {
            // A tick that finds the previous one still running is skipped
            if (!Monitor.TryEnter(_pollLock))
                return;

            try
            {
                // A tick queued before a pause
                if (_timer == null)
                    return;

                try
                {
                    QueueScheduledBuilds();
                }
                catch (Exception e)
                {
                    Trace.TraceError("{0} Queueing the scheduled builds failed: {1}", DateTime.Now, e);
                }

                try
                {
                    QueueEntry entry;
                    while ((entry = _queueRepository.PeekNextBuildOnQueue(-1)) != null)
                        StartQueuedBuild(entry);
                }
                catch (Exception e)
                {
                    Trace.TraceError("{0} Reading the build queue failed: {1}", DateTime.Now, e);
                }
            }
            finally
            {
                Monitor.Exit(_pollLock);
            }
        }

        /// <summary>
        /// Starts the entry's build on the server of its current attempt. A build that starts
        /// leaves the queue; one that fails moves the entry on to its next server.
        /// </summary>
        private void StartQueuedBuild(QueueEntry entry)
        {
            try
            {
                BuildType buildType = LoadBuildType(entry.TeamProjectName, entry.BuildTypeName);

                BuildParameters parameters = new BuildParameters();
                parameters.TeamFoundationServer = ConfigurationManager.AppSettings["TeamFoundationServer"];
                parameters.TeamProject = entry.TeamProjectName;
                parameters.BuildType = entry.BuildTypeName;
                parameters.BuildMachine = entry.BuildServer;
                parameters.BuildDirectoryPath = buildType.DefaultBuildDirectory;

                string buildUri = GetService<BuildController>().StartBuild(parameters);
                _queueRepository.PopBuildFromQueue(entry.ID);

                lock (_overriddenParameters)
                    _overriddenParameters[buildUri] = entry.OverriddenBuildParameters;

                BuildLog.WriteEntryToLog(EventType.BuildStarted, entry.TeamProjectName, entry.BuildTypeName, entry.TriggeringUser, buildUri);
            }
            catch (Exception e)
            {
                _queueRepository.IncrementBuildDeliveryAttempts(entry.ID);
                BuildLog.WriteEntryToLog(EventType.BuildStartFailed, entry.TeamProjectName, entry.BuildTypeName, entry.TriggeringUser, "", e.Message);
            }
        }

        /// <summary>
        /// Queues each build type whose schedule trigger's time of day ("HH:mm") has passed,
        /// once a day.
        /// </summary>
        private void QueueScheduledBuilds()
        {
            DateTime now = DateTime.Now;

            foreach (BuildType buildType in GetBuildTypes(string.Empty, null))
            {
                foreach (Trigger trigger in buildType.Triggers.Values)
                {
                    if (trigger.Type == TriggerType.Schedule && now >= now.Date + TimeSpan.Parse(trigger.Data)
                        && !(_scheduleQueuedOn.ContainsKey(trigger.ID) && _scheduleQueuedOn[trigger.ID] == now.Date))
                    {
                        _scheduleQueuedOn[trigger.ID] = now.Date;
                        QueueBuild(buildType, "", null, buildType.GetAvailableBuildServers(new List<Model.Changeset>()), new Dictionary<string, string>());
                    }
                }
            }
        }

        private void QueueBuild(BuildType buildType, string user, int? changesetId, List<string> buildServers, Dictionary<string, string> parameters)
        {
            _queueRepository.PushBuildToQueue(new QueueEntry(-1, buildType.TeamProjectName, buildType.Name, string.Join(";", buildServers.ToArray()), user, changesetId, parameters));
            BuildLog.WriteEntryToLog(EventType.Queued, buildType.TeamProjectName, buildType.Name, user);
        }

        /// <summary>
        /// Queues every build type of the team project that the changeset triggers.
        /// </summary>
        private void OnCheckin(string eventXml)
        {
            CheckinEvent checkin = Common.Deserialize<CheckinEvent>(eventXml);
            Model.Changeset changeset = Model.Changeset.CreateFromEvent(checkin);
            List<Model.Changeset> changesets = new List<Model.Changeset>();
            changesets.Add(changeset);

            foreach (BuildType buildType in GetBuildTypes(checkin.TeamProject, null))
            {
                if (buildType.HasMatchingTrigger(changeset))
                {
                    QueueBuild(buildType, changeset.Comitter, changeset.Id, buildType.GetAvailableBuildServers(changesets), buildType.GetBuildParametersForMatchingTriggers(changeset));
                }
            }

            Forward(EventType.Checkin, eventXml);
        }

        /// <summary>
        /// Runs the retention policies of the completed build's build type over its builds.
        /// </summary>
        private void OnBuildCompletion(string eventXml)
        {
            BuildCompletionEvent completion = Common.Deserialize<BuildCompletionEvent>(eventXml);
            BuildType buildType;

            if (_buildTypeRepository.GetTeamProject(completion.TeamProject).BuildTypes.TryGetValue(completion.Type, out buildType))
            {
                BuildStore store = GetService<BuildStore>();
                foreach (RetentionPolicy policy in buildType.RetentionPolicies.Values)
                {
                    policy.EnforceRetentionPolicy(GetBuilds(store, completion.TeamProject, completion.Type), store.DeleteBuild, BuildLog.WriteEntryToLog);
                }
            }

            BuildLog.WriteEntryToLog(EventType.BuildCompletion, completion.TeamProject, completion.Type, "");
            Forward(EventType.BuildCompletion, eventXml);
        }

        private void Forward(EventType eventType, string eventXml)
        {
            lock (_subscribers)
            {
                foreach (ISubscriptionCallback subscriber in _subscribers.ToArray())
                {
                    try
                    {
                        subscriber.Notify(eventType, eventXml);
                    }
                    catch (Exception)
                    {
                        // A subscriber that can't be reached is dropped
                        _subscribers.Remove(subscriber);
                    }
                }
            }
        }

        private static List<TeamBuild> GetBuilds(BuildStore store, string teamProject, string buildType)
        {
            List<TeamBuild> builds = new List<TeamBuild>();
            foreach (BuildData data in store.GetListOfBuilds(teamProject, buildType))
                builds.Add(new TeamBuild(data));
            return builds;
        }
    }
}
