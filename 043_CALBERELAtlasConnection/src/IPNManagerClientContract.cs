using System.ServiceModel;

namespace CALBEREL.Atlas.PushNotifications.Client.Wcf.Contracts
{
    /// <summary>
    /// The push notification operations of a client (no client calls one yet).
    /// </summary>
    [ServiceContract]
    public interface IPNManagerClientContract
    {
    }
}
