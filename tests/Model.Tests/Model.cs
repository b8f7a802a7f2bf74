using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.XPhone.Model;

namespace Model.Tests
{
    /// <summary>The client model as a program creates it, on a connector that is not connected.</summary>
    internal static class Model
    {
        public static XPhoneClient Create(XPComponentType a_components)
        {
            // WPF's weak event manager does not run here; the model takes the Atlas one.
            CALBEREL.Atlas.Model.ATWeakEventManagerServices.UseWPFImplementation = false;
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            return new XPhoneClient(unity, XPComponentType.Main | a_components, XPComponentFlags.Default_Commander);
        }
    }
}
