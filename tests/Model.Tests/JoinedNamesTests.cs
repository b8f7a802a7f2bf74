/*
 * Tests model behaviour hidden behind non-public members, reached by reflection with Flags and,
 * where services or lines are needed, with Moq mocks put into private fields. Each test builds its
 * own model root with Model.Create, then starts the internal path directly: creating a
 * conversation, resolving relationship names, changing the active device, sending a conference
 * mail, processing a federation request, adding a member by media, or resuming a sign-in. The
 * assertions check a single result of that path, such as a reason flag, a match mode, a member
 * count, a server call, or how many times an action resumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Federation;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using Moq;
using Xunit;

namespace Model.Tests
{
    /// <summary>Model names that share no value with another member: each means something of its own.</summary>
    public class JoinedNamesTests
    {
        /// <summary>
        /// Covers instance and static members of any visibility, so one flag set works for every
        /// reflection lookup here.
        /// </summary>
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        [Fact]
        public void OnlyAMeetingNotYetStoredOpensAsScheduled()
        {
            var manager = Model.Create(XPComponentType.Contacts).Main.ConversationManager;
            // Builds a conference starting now with the given flags, wraps it in an
            // XPMeetingEntry, opens a conversation through the private Create overload, and
            // returns the conversation's Reason.
            XPCReason Open(ATTSetupConferenceFlags a_flags)
            {
                var conference = new ATTSetupConference(ATTSetupConferenceSender.XPhoneClient, Guid.NewGuid()) { Flags = a_flags, StartTime = DateTime.Now };
                var entry = Activator.CreateInstance(typeof(XPMeetingEntry), Flags, null, new object[] { conference, manager.Root }, null);
                // Create has several overloads, so this one is picked by its exact parameter
                // types.
                var conversation = (XPConversation)typeof(XPConversationManager).GetMethod("Create", Flags, null, new[] { typeof(XPMeetingEntry), typeof(Action<XPConversation>), typeof(CALBEREL.Atlas.Model.IATCommandData) }, null)
                    .Invoke(manager, new[] { entry, null, null });
                return (XPCReason)typeof(XPConversation).GetProperty("Reason", Flags).GetValue(conversation);
            }

            // neither meeting has started
            Assert.True(Open(ATTSetupConferenceFlags.Empty).HasFlag(XPCReason.Scheduled));
            // Once a meeting is stored, it no longer opens as scheduled.
            Assert.False(Open(ATTSetupConferenceFlags.Meeting_Flag_ExistsInDB).HasFlag(XPCReason.Scheduled));
        }

        [Fact]
        public void ASearchSortedByMatchLevelRanksExactMatchesFirstWithoutTurningFuzzyMatchingOff()
        {
            var contacts = Model.Create(XPComponentType.Contacts).GetComponent<XPComponentContacts>();

            // Fuzzy priority is requested together with the IM address mode.
            var search = contacts.CreateSearch(new SearchRequest { MatchMode = VDCMatchMode.PrioFuzzy | VDCMatchMode.IMAddress });

            // The priority bit is expected to become exact while the IM address mode stays.
            Assert.Equal(VDCMatchMode.IMAddress | VDCMatchMode.PrioExact, search.Request.MatchMode);
        }

        [Fact]
        public void ABossIsNamedWithTheSubordinatesText()
        {
            var contacts = Model.Create(XPComponentType.Contacts).GetComponent<XPComponentContacts>();
            var provider = typeof(XPComponentContacts).GetField("m_contactListCommandProvider", Flags).GetValue(contacts);
            // Calls the provider's private GetDefaultRelationshipNames with a list of the given
            // relationship types.
            List<string> Names(params ATUserRelationshipType[] a_types) => (List<string>)provider.GetType().GetMethod("GetDefaultRelationshipNames", Flags)
                .Invoke(provider, new object[] { new List<ATUserRelationshipType>(a_types) });

            // The boss relationship is expected to yield one default name.
            Assert.Single(Names(ATUserRelationshipType.Boss));
            // the assistant is not the boss
            Assert.Empty(Names(ATUserRelationshipType.Assistant));
        }
            [Fact]
        public void ALineOutOfServiceForCallControlIsNotOnline()
        {
            // Uses a fresh telephony component per call, makes a mocked on-hook line with the
            // extra flags the active device, and returns whether the component counts as online.
            bool Online(enumLineStates a_flags)
            {
                var telephony = Model.Create(XPComponentType.Telephony).GetComponent<XPComponentTelephony>();
                // DefaultValue.Mock makes members without a setup return mocks instead of null.
                var line = new Mock<IATTLine> { DefaultValue = DefaultValue.Mock };
                line.SetupGet(l => l.Flags).Returns(enumLineStates.LS_ONHOOK | a_flags);
                // Gives the line its own extension collection, owned by the mocked line.
                line.SetupGet(l => l.Extensions).Returns(new System.ServiceModel.ExtensionCollection<IATTLine>(line.Object));
                var device = Activator.CreateInstance(typeof(XPDevice), Flags, null, new object[] { telephony, line.Object, null }, null);

                // Passes null event args, false and the text "test" to the private handler.
                typeof(XPComponentTelephony).GetMethod("HandleActiveDeviceChanged", Flags, null, new[] { typeof(XPDevice), typeof(ATTClientLineEventArgs), typeof(bool), typeof(string) }, null)
                    .Invoke(telephony, new[] { device, null, false, "test" });
                return telephony.IsOnline;
            }

            Assert.False(Online(enumLineStates.LSA_OUTOFSERVICE_CALLCONTROL));
            // Another line flag is expected to leave the component online.
            Assert.True(Online(enumLineStates.LSATTOUT_IOFAC));
        }

        [Fact]
        public async Task TheDelayedConferenceMailIsForXPhoneMembersUnlessSwitchedOff()
        {
            var root = Model.Create(XPComponentType.Telephony);
            var caps = (CALBEREL.Atlas.Conference.ATCConversationCaps)typeof(XPConversationManager).GetProperty("Caps", Flags).GetValue(root.Main.ConversationManager);
            // A 1 ms delay lets the delayed mail go out within the test.
            caps.AdHocMeetingEMailDelay = TimeSpan.FromMilliseconds(1);
            var telephony = root.GetComponent<XPComponentTelephony>();
            // the members the mail still has to reach; none of these has a conversation member that noticed the conference
            async Task<int> Left(ATTSetupConferenceUser a_user, ATTSetupConferenceSendMail a_mail)
            {
                // The member is identified by a user URI built from a new Guid, with the given
                // user type.
                var member = new ATTSetupConferenceMember(null, ATUri.FromUserGuid(Guid.NewGuid()), a_user);
                var conference = new ATTSetupConference(null, new List<ATTSetupConferenceMember> { member }) { SendMailFlags = a_mail, IsActive = true };
                // The private method returns a Task, which is awaited so the mail has been handled
                // before the count is read.
                await (Task)typeof(XPComponentTelephony).GetMethod("SendConferenceEmailAsync", Flags).Invoke(telephony, new object[] { null, conference });
                return conference.Members.Count;
            }

            // Count 0: the member was handled by the mail path.
            Assert.Equal(0, await Left(ATTSetupConferenceUser.XPhone, ATTSetupConferenceSendMail.All));
            // untouched: no XPhone member to wait for, or no mail wanted
            Assert.Equal(1, await Left(ATTSetupConferenceUser.External, ATTSetupConferenceSendMail.All));
            Assert.Equal(1, await Left(ATTSetupConferenceUser.XPhone, ATTSetupConferenceSendMail.NoSendEmail));
        }

        [Fact]
        public async Task AcceptingAFederationRequestAsksTheServerToStoreTheContact()
        {
            // Federation needs the contacts component for the requesting contact.
            var root = Model.Create(XPComponentType.Contacts | XPComponentType.Federation);
            var federation = root.GetComponent<XPComponentFederation>();
            var server = new Mock<IFederationClientContract>();
            // Only request id 7 with this name gets a completed task back.
            server.Setup(s => s.UpdateContactRequestAsync(7, It.IsAny<FederationContactRequestState>(), "Anna Berg", null)).Returns(Task.CompletedTask);
            var service = new Mock<ATContractWrapper<IFederationClientContract>>();
            service.SetupGet(s => s.Interface).Returns(server.Object);
            // The wrapper reports itself connected, so the request goes to the mocked server.
            service.SetupGet(s => s.IsConnected).Returns(true);
            // Puts the mock wrapper into the component's private service field.
            typeof(XPComponentFederation).GetField("m_service", Flags).SetValue(federation, service.Object);
            typeof(XPComponentFederation).GetProperty("IsEnabled").SetValue(federation, true);
            var uri = new ATUri("xmpp:anna@partner.test");
            // Request id 7 matches the setup; the request starts in state New.
            var request = (XPFederationContactRequest)Activator.CreateInstance(typeof(XPFederationContactRequest), Flags, null,
                new object[] { federation, XPContact.CreateFromUri(root, uri), 7L, DateTime.UtcNow, FederationContactRequestState.New, null }, null);

            await request.ProcessRequestAsync("Anna Berg");

            // Accepting is expected to send DoStore for the same id and name.
            server.Verify(s => s.UpdateContactRequestAsync(7, FederationContactRequestState.DoStore, "Anna Berg", null));
        }
            [Fact]
        public async Task AMemberAddedByMediaIsLeftToTheServerThatAddsChatMembers()
        {
            var manager = Model.Create(XPComponentType.Contacts).Main.ConversationManager;
            var caps = (CALBEREL.Atlas.Conference.ATCConversationCaps)typeof(XPConversationManager).GetProperty("Caps", Flags).GetValue(manager);
            // An hour-long delay keeps the client-side wait from finishing during the test.
            caps.AddMemberMediaByClientDelay = TimeSpan.FromHours(1);
            var conversation = (XPConversation)typeof(XPConversationManager).GetMethod("Create", Flags, null,
                    new[] { typeof(XPContact), typeof(XPCReason), typeof(Action<XPConversation>), typeof(bool), typeof(CALBEREL.Atlas.Model.IATCommandData) }, null)
                .Invoke(manager, new object[] { XPContact.CreateFromUri(manager.Root, new ATUri("xmpp:bob@example.test")), XPCReason.Chat, null, false, null });
            // Parses the comma-separated names into a combined value of the private flags enum.
            var flags = Enum.Parse(typeof(XPConversation).GetNestedType("AddMemberFlags", Flags), "AddByMedia, AddMemberMediaChat");
            // done at once, or still waiting for the client's own turn to add the member
            async Task<bool> AddedAtOnce(CALBEREL.Atlas.Conference.ATCConversationCaps.FeatureFlags a_features)
            {
                caps.Features = a_features;
                var add = (Task)typeof(XPConversation).GetMethod("AddMemberMedia", Flags).Invoke(conversation, new object[] { conversation.Members[0], flags, false });
                // True only if the add task completes before the one-second delay.
                return await Task.WhenAny(add, Task.Delay(1000)) == add;
            }

            // With the server-side add flag, the add is expected to finish at once.
            Assert.True(await AddedAtOnce(CALBEREL.Atlas.Conference.ATCConversationCaps.FeatureFlags.Flag_AddMemberMediaByServer));
            // Without it, the add is expected to keep waiting.
            Assert.False(await AddedAtOnce(CALBEREL.Atlas.Conference.ATCConversationCaps.FeatureFlags.Flag_SearchMemberContactsByServer));
        }
            [Fact]
        public async Task TheActionWaitingForAOneTimePasswordResumesOnceItsSignInIsActive()
        {
            var telephony = Model.Create(XPComponentType.Telephony).GetComponent<XPComponentTelephony>();
            // DefaultValue.Mock keeps unset service members from returning null.
            var service = new Mock<ATContractWrapper<ITelephonyUserService, ITelephonyUserServiceCallback>> { DefaultValue = DefaultValue.Mock };
            service.SetupGet(s => s.ClientVersion).Returns(ATClientVersionInfo.Version_Current);
            var userService = typeof(XPComponentTelephony).GetProperty("UserService", Flags).GetValue(telephony);
            // Puts the mocked service into the user service, which is then marked started.
            typeof(ATTUserService).GetField("m_service", Flags).SetValue(userService, service.Object);
            typeof(ATTUserService).GetProperty("IsStarted").SetValue(userService, true);
            // CreateSimulation is static, so it is invoked with a null target; it starts
            // unauthenticated, with 0 as its last argument.
            var authentication = (XPDeviceAuthentication)typeof(XPDeviceAuthentication).GetMethod("CreateSimulation", Flags).Invoke(null, new object[] { telephony, ATTAuthenticationStatus.Unauthenticated, 0 });
            string lineData = null;
            // Writes the account as the BSUserId option, so the line's feature data names the same
            // account as the authentication.
            ATTCltRoot.AddOptionString(ref lineData, "BSUserId", authentication.Authentication.Account);
            var line = new Mock<IATTLine>();
            line.SetupGet(l => l.LineFlags).Returns(enumLineFlags.FLAG_AUTHENTICATION | enumLineFlags.LineSupportsAuthenticationCode);
            // Moq hands back the value lineData holds at setup time for the out parameter, so the
            // option has to be written first.
            line.Setup(l => l.GetFeatureData(enumFeatures.FEATURE_MXP_SERVICE, out lineData));
            var device = new Mock<IXPDevice>();
            device.SetupGet(d => d.Line).Returns(line.Object);
            // Picks the two-parameter AutoSet overload whose second parameter is an ATPropertyInfo
            // and uses it to make the mocked device the active device.
            typeof(ATPropertyChangedBase).GetMethods(Flags).Single(m => m.Name == "AutoSet" && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType == typeof(ATPropertyInfo))
                .MakeGenericMethod(typeof(IXPDevice)).Invoke(telephony, new object[] { device.Object, XPComponentTelephony.ActiveDeviceProperty });
            ((ICollection<XPDeviceAuthentication>)typeof(XPComponentTelephony).GetField("m_deviceAuthentication", Flags).GetValue(telephony)).Add(authentication);
            var resumed = 0;
            // Turns on the one-time-password flow, so the authentication has an action to resume.
            authentication.ShowOTPWorkflow = true;
            // Counts resumes instead of doing real work.
            authentication.ResumeActionUserAuthentication = () => { resumed++; return Task.CompletedTask; };

            var update = typeof(XPComponentTelephony).GetMethod("UpdateActiveDeviceAuthentication", Flags);
            update.Invoke(telephony, null);
            // A second update must not resume the action again.
            update.Invoke(telephony, null);

            // Polls up to 100 times, 50 ms apart, for the first resume.
            for (var i = 0; i < 100 && resumed == 0; i++)
                await Task.Delay(50);
            Assert.Same(authentication, telephony.ActiveDeviceAuthentication?.Authentication);
            // Exactly one resume across both updates.
            Assert.Equal(1, resumed);
        }
    }
}
