using System.ServiceModel;
using Calrafen.BuildLab.Core.Model;

namespace Calrafen.BuildLab.Core.SubscriptionService
{
    /// <summary>
    /// Clients subscribe to receive the events the service handles.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.calrafen.example/TFSBuildManager/2007/04/Services/SubscriptionService", CallbackContract = typeof(ISubscriptionCallback))]
    public interface ISubscriptionService
    {
        [OperationContract]
        void Subscribe();

        [OperationContract]
        void Unsubscribe();
    }

    /// <summary>
    /// Implemented by subscribers: one call for each event, with the event's XML.
    /// </summary>
    public interface ISubscriptionCallback
    {
        [OperationContract(IsOneWay = true)]
        void Notify(EventType eventType, string eventXml);
    }
}
