using System.ServiceModel;

namespace Calrafen.BuildLab.Core
{
    /// <summary>
    /// The operation Team Foundation Server calls for each event a subscription delivers over
    /// SOAP.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03")]
    public interface INotificationService
    {
        [OperationContract(Action = "http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03/Notify")]
        void Notify(string eventXml, string tfsIdentityXml);
    }
}
