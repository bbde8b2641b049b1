using System;
using System.Configuration;
using System.ServiceModel;
using Calrafen.BuildLab.Core.Model;
using Calrafen.BuildLab.Core.SubscriptionService;

namespace Calrafen.BuildLab.NotifyClient
{
  /// <summary>
  /// Receives the events the service forwards and raises NotificationReceived with the formatted
  /// message of every registered notification that matches. The service calls it on its own
  /// threads, not the UI thread.
  /// </summary>
  [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
  public class NotificationListener : ISubscriptionCallback
  {
    public event Action<string> NotificationReceived;

    /// <summary>
    /// The service's net.tcp address, from TFSBuildLab (host:port) in the .config.
    /// </summary>
    public static string ServiceAddress
    {
      get { return "net.tcp://" + ConfigurationManager.AppSettings["TFSBuildLab"] + "/"; }
    }

    /// <summary>
    /// Subscribes this listener to the service's events; the returned channel stays open for the
    /// callbacks.
    /// </summary>
    public ISubscriptionService Subscribe()
    {
      ISubscriptionService service = new DuplexChannelFactory<ISubscriptionService>(new InstanceContext(this),
        new NetTcpBinding(SecurityMode.None, false), ServiceAddress).CreateChannel();
      // Opened at once: Mono's service side waits for each accepted session to open before it
      // takes the next one.
      ((ICommunicationObject)service).Open();
      service.Subscribe();
      return service;
    }

    public void Notify(EventType eventType, string eventXml)
    {
      // A copy, as the configuration dialog may change the list meanwhile
      foreach (Notification notification in Program.RegisteredNotifications.ToArray())
      {
        string message;
        try
        {
          if (!notification.IsMatch(eventType, eventXml))
            continue;
          message = notification.ExtractAndFormatNotification(eventType, eventXml);
        }
        catch (ArgumentException)
        {
          // Data that is not a valid regular expression matches nothing
          continue;
        }

        Action<string> handler = NotificationReceived;
        if (handler != null)
          handler(message);
      }
    }
  }
}
