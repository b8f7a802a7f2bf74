/*
 * Checks how the model maps its own values to SDK values and back. The simple cases call extension
 * methods directly. Others build a model root and reach non-public constructors, fields and
 * methods by reflection: an XPCMember, the journal client, the contact-list command provider, and
 * the team list's sort. Each test builds its own root, so no state carries over between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using Xunit;

namespace Model.Tests
{
    /// <summary>States and options the model maps between its own and the SDK's values.</summary>
    public class FirstCommitMappingTests
    {
        [Fact]
        public void AgentStatesOfTheTeamDeskKeepTheirTelephonyState()
        {
            // WrapUp is expected to map to the ready agent state, and OnBreak to
            // working-after-call.
            Assert.Equal(enumAgentStates.AGENTSTATE_READY, ATCallCenterAgentSimpleState.WrapUp.ToAgentState());
            Assert.Equal(enumAgentStates.AGENTSTATE_WORKINGAFTERCALL, ATCallCenterAgentSimpleState.OnBreak.ToAgentState());
            Assert.Equal(enumAgentStates.DoNotDisturb, ATCallCenterAgentSimpleState.DoNotDisturb.ToAgentState());
            // a known state without its own telephony state is not an unknown (non-agent) state
            Assert.Equal(enumAgentStates.Other, ATCallCenterAgentSimpleState.InAQueueCall.ToAgentState());
        }

        [Fact]
        public async Task AnInternalModeratorIsInvitedToAMeetingAsModerator()
        {
            var root = Model.Create(XPComponentType.Contacts);
            var uri = new ATUri("xmpp:bob@example.test");
            // XPCMember has a non-public constructor taking the contact, its URI and a third
            // argument passed as null.
            var member = (XPCMember)Activator.CreateInstance(typeof(XPCMember), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { XPContact.CreateFromUri(root, uri), uri, null }, null);

            // Passing true is expected to invite the member as moderator; with no argument the
            // member is expected to be invited as external.
            Assert.Equal(ATCMeetingMemberRole.Moderator, (await member.ToMeetingMemberRequestAsync(true)).Role);
            Assert.Equal(ATCMeetingMemberRole.External, (await member.ToMeetingMemberRequestAsync()).Role);
        }

        [Fact]
        public void OnlyForwardingToANumberNeedsANumber()
        {
            Assert.False(ATTSimpleForwardMode.Off.ForwardNumberRequired());
            Assert.False(ATTSimpleForwardMode.DoNotDisturb.ForwardNumberRequired());
            // Of the three modes, only forwarding to an external number needs a number.
            Assert.True(ATTSimpleForwardMode.UnconditionalExternal.ForwardNumberRequired());
        }

        [Fact]
        public void AMissedCallForwardedOnNamesWhereItWent()
        {
            var journal = Model.Create(XPComponentType.Journal).GetComponent<XPComponentJournal>();
            var server = (JournalClient)typeof(XPComponentJournal).GetField("m_journalClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(journal);
            var call = new ATTCallSerial();
            // The forwarding target is stored as the redirection party of the call.
            call.SetCallParty(new ATTCallNumber("+49 7031 500"), enumCallNumbers.CN_REDIRECTION);
            var entry = new JournalEntry { Guid = Guid.NewGuid(), TimeStarted = DateTime.UtcNow, ComState = ATComStateEnum.Incall_NoConnect_ForwardTo_Missed, CallSerial = call };

            // A null partner contact: the description has to come from the call data alone.
            server.NewJournalEntry(Tuple.Create(entry, (JournalContact)null));

            XPJournalEntry shown = null;
            // Polls up to 100 times, 50 ms apart, until the pushed entry appears.
            for (var i = 0; i < 100 && (shown = journal.FindFirstEntry(e => e.BaseEntry.Guid == entry.Guid)) == null; i++)
                System.Threading.Thread.Sleep(50);
            // The forwarding number's digits are expected to appear in the missed-call
            // description.
            Assert.Contains("500", shown.AdditionalCallStateDescription);
        }

        [Fact]
        public void TheOneLineTeamLayoutIsCheckedForAOneLineGroup()
        {
            var root = Model.Create(XPComponentType.Contacts);
            // The contact list's command provider is a private field of the contacts component.
            var provider = (IXPCommandProvider<CLSGroup>)typeof(XPComponentContacts).GetField("m_contactListCommandProvider", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(root.GetComponent<XPComponentContacts>());
            var group = new CLSGroup(Guid.NewGuid(), "Team") { TeamDisplayOptions = CLSDisplayOptions.OneLine };
            var toolbar = root.Main.CommandManager.CreateCommandToolbar<CLSGroup>(XPCommandToolbarId.TeamPanelDisplayDropDown);

            // Adds the display-option entries for this group to the toolbar.
            provider.AddCommand(ATCommandId.ContactTeamDisplayOptionSet, group, toolbar);

            // two lines, one line
            Assert.Equal(new[] { false, true }, toolbar.Collection.Select(e => e.IsChecked).ToArray());
        }

        [Fact]
        public void HidingTheInfoTextIsNotCheckedForATeamShowingItsDisplayNumber()
        {
            var root = Model.Create(XPComponentType.Contacts);
            var provider = (IXPCommandProvider<CLSGroup>)typeof(XPComponentContacts).GetField("m_contactListCommandProvider", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(root.GetComponent<XPComponentContacts>());
            var toolbar = root.Main.CommandManager.CreateCommandToolbar<CLSGroup>(XPCommandToolbarId.TeamPanelDisplayDropDown);

            // A new group with default options, which show the display number.
            provider.AddCommand(ATCommandId.TeamSetInfoTextToHideInfo, new CLSGroup(Guid.NewGuid(), "Team"), toolbar);

            // The command adds one entry, and it is expected to be unchecked.
            Assert.False(toolbar.Collection.Single().IsChecked);
        }

        [Fact]
        public void ATeamSortedByNameShowsItsContactsByName()
        {
            var root = Model.Create(XPComponentType.Contacts);
            // Builds a team item from a temporary directory contact with the given given name and
            // surname.
            XPTeamItem Item(string a_first, string a_last) => new XPTeamItem(XPContact.Create(root,
                new VDCContact(VDCAdapter.Temporary, new Dictionary<string, object> { { "givenName", a_first }, { "sn", a_last } })));
            // Deliberately out of order: Zorn first, Berg second.
            var team = new ATThreadSafeList<XPTeamItem> { Item("Zora", "Zorn"), Item("Anna", "Berg") };
            // XPTeamList has a non-public constructor taking the root.
            var teamList = Activator.CreateInstance(typeof(XPTeamList), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { root }, null);

            // SortContacts sorts the passed list in place, which is why the assertion reads team
            // afterwards.
            typeof(XPTeamList).GetMethod("SortContacts", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(teamList, new object[] { new CLSGroup(Guid.NewGuid(), "Team") { TeamContactSortOrder = CLSContactSortOrder.ByName }, team });

            Assert.Equal(new[] { "Anna Berg", "Zora Zorn" }, team.Select(t => t.Contact.DisplayName).ToArray());
        }
    }
}
