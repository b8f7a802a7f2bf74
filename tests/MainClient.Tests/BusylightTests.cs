/*
 * Checks the busylight argument string built from the user's own presence and telephone state. It
 * calls the non-public GetBusylightArgs through reflection on the shared
 * PresenceExternalClientConnect instance.
 */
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
        /// <summary>
        /// The last argument is always passed as 0.
        /// </summary>
        static string Args(ExternalClientStatusUpdate a_update, AUPStatusIcon a_status, USMDataTelephoneState a_telephone)
            => (string)typeof(PresenceExternalClientConnect).GetMethod("GetBusylightArgs", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(PresenceExternalClientConnect.Instance, new object[] { a_update, a_status, a_telephone, 0 });

        [Fact]
        public void Presence_colour_shows_until_the_phone_is_busy_or_rings()
        {
            // With both flags set, presence decides the colour until telephony takes over.
            var both = ExternalClientStatusUpdate.BusylightTelephony | ExternalClientStatusUpdate.BusylightPresence;
            Assert.Equal("BUSYLIGHT=green;", Args(both, AUPStatusIcon.Online, USMDataTelephoneState.Free));
            Assert.Equal("BUSYLIGHT=blue;", Args(both, AUPStatusIcon.Busy, USMDataTelephoneState.Free));
            // An externally busy line shows red even when the presence is Online.
            Assert.Equal("BUSYLIGHT=red;", Args(both, AUPStatusIcon.Online, USMDataTelephoneState.BusyExternal));
            // With only the telephony flag set, a ringing phone gives the blinking red value even
            // though the presence is Offline.
            Assert.Equal("BUSYLIGHT=bl_red;", Args(ExternalClientStatusUpdate.BusylightTelephony, AUPStatusIcon.Offline, USMDataTelephoneState.Ringing));
        }
    }
}
