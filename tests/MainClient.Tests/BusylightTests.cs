using System.Reflection;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.XPhone.ViewModel.Classes;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The busylight command built from the own presence and telephone state.
    /// </summary>
    public class BusylightTests
    {
        static string Args(ExternalClientStatusUpdate a_update, AUPStatusIcon a_status, USMDataTelephoneState a_telephone)
            => (string)typeof(PresenceExternalClientConnect).GetMethod("GetBusylightArgs", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(PresenceExternalClientConnect.Instance, new object[] { a_update, a_status, a_telephone, 0 });

        [Fact]
        public void Visible_presence_is_blue_and_a_do_not_disturb_phone_blinks_red()
        {
            var both = ExternalClientStatusUpdate.BusylightTelephony | ExternalClientStatusUpdate.BusylightPresence;
            Assert.Equal("BUSYLIGHT=blue;", Args(both, AUPStatusIcon.Visible, USMDataTelephoneState.Unknown));
            Assert.Equal("BUSYLIGHT=bl_red;", Args(ExternalClientStatusUpdate.BusylightTelephony, AUPStatusIcon.Offline, USMDataTelephoneState.DoNotDisturb));
        }
    }
}
