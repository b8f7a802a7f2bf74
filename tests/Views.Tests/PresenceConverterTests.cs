/*
 * Calls four view converters directly, as a binding would, with invariant culture and no
 * parameter: forwarding mode to visibility, forwarding values to an icon, an appointment status
 * checked against its list, and call center objects to a consolidated team desk state. The last
 * test builds its contact and agent objects without running their constructors and sets only the
 * state it needs by reflection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Converters;
using CALBEREL.XPhone.Model;
using Xunit;

namespace Views.Tests
{
    /// <summary>
    /// The forwarding and status converters of the main client's views.
    /// </summary>
    public class PresenceConverterTests
    {
        [Fact]
        public void Forwarding_details_are_hidden_when_forwarding_is_off_or_do_not_disturb()
        {
            var converter = new ForwardingModeToVisibilityConverter();
            // Local helper so that each assertion passes only the forwarding mode, with Visibility
            // as the target type.
            object Convert(ATTSimpleForwardMode a_mode) => converter.Convert(a_mode, typeof(Visibility), null, CultureInfo.InvariantCulture);

            Assert.Equal(Visibility.Collapsed, Convert(ATTSimpleForwardMode.Off));
            Assert.Equal(Visibility.Collapsed, Convert(ATTSimpleForwardMode.DoNotDisturb));
            // Unconditional forwarding is the case that keeps the details visible.
            Assert.Equal(Visibility.Visible, Convert(ATTSimpleForwardMode.Unconditional));
        }

        // While the view loads, the device collection binding is still unset: the icon stays unset too.
        [Fact]
        public void Forwarding_icon_stays_unset_while_the_device_list_is_not_bound_yet()
        {
            // The multi-binding supplies four values, all null here, and the converter answers
            // null rather than an icon.
            Assert.Null(new ForwardingToIconConverter().Convert(new object[] { null, null, null, null }, typeof(object), null, CultureInfo.InvariantCulture));
        }

        // Icon id 0 is no icon the server knows; the status reads the offline icon for it.
        [Fact]
        public void Statuses_with_the_offline_icon_are_no_pure_appointment_entries()
        {
            // Builds statuses that differ only in their fresh guid and icon index, with the
            // "Meeting" text under the "default" key.
            AUPAppointmentStatus Status(int a_index) => new AUPAppointmentStatus(ATGuid.NewGuid(), true, true, 0, AUPStatusFlags.Empty,
                new Hashtable { ["default"] = "Meeting" }, AUPStatusDurations.Unspecified, a_index, false);
            var list = new List<AUPAppointmentStatus> { Status(2), Status(5) };

            // The second status, index 5, reports the offline icon, and the converter check below
            // relies on that.
            Assert.Equal(AUPStatusIcon.Offline, list[1].Icon);
            // The converter receives the status being judged and the whole list it belongs to.
            Assert.Equal(false, new DuplicateAppointmentStatusToBoolConverter().Convert(new object[] { list[1], list }, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        // The queue is still the placeholder whose state has not come in: an available, online agent is not reachable yet.
        [Fact]
        public void An_available_agent_of_a_queue_that_is_not_open_reads_as_present()
        {
            // Created without a constructor, so only what the test sets on it counts as known
            // state.
            var queue = (XPContact)FormatterServices.GetUninitializedObject(typeof(XPContact));
            // Gives the contact's call center info a temporary queue built from a URI, an id and a
            // display name.
            typeof(XPContactCallCenterInfo).GetProperty("Queue").SetValue(queue.CallCenterInfo,
                ATCallCenterQueue.CreateTemporary(new ATUri("xmpp:hotline@example.test"), System.Guid.NewGuid(), "Hotline"));
            var agent = FormatterServices.GetUninitializedObject(typeof(ATCallCenterAgent));
            // Runs the first non-public constructor of the observable base on the uninitialized
            // agent, putting its object state at Online.
            typeof(ATCallCenterObservableBase).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0].Invoke(agent, new object[] { ATCallCenterObjectState.Online, null, false });
            typeof(ATCallCenterAgent).GetProperty("State").SetValue(agent, ATCallCenterAgentSimpleState.Available);

            // Values go in as an uninitialized member contact, the agent, a null third value, and
            // the queue contact.
            Assert.Equal(ConsolidatedTeamDeskState.Present, new ConsolidatedTeamDeskStateConverter().Convert(
                new object[] { FormatterServices.GetUninitializedObject(typeof(XPContact)), agent, null, queue }, typeof(object), null, CultureInfo.InvariantCulture));
        }
    }
}
