/*
 * Exercises the instant-messaging client against a ContractFake of the IM contract, in a Unity
 * container that holds only the fake and ConnectedWrapper. Each chat test first registers the
 * client. It then drives the client through its callback interface as the server would, and uses
 * WaitFor to wait for work done on other threads. It checks the session's messages and state and
 * the arguments recorded in the fake's Calls. A separate test sends a failing file download
 * through fakes of the data transfer manager and its shared channel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using Unity;
using Xunit;

namespace Sdk.Tests
{
    public class IMTests
    {
        /// <summary>
        /// Me has a resource part and Partner has none, so the tests can check which form of the
        /// client's own address appears in User and as the sender.
        /// </summary>
        static readonly ATUri Me = new ATUri("xmpp:me@srv/res1"), Partner = new ATUri("xmpp:bob@srv");

        /// <summary>
        /// Same polling as TestConnectionState.WaitFor: 200 tries, 25 ms apart, about five seconds,
        /// then one final check.
        /// </summary>
        static void WaitFor(Func<bool> a_condition)
        {
            for (int i = 0; (i < 200) && !a_condition(); i++)
                Thread.Sleep(25);
            Assert.True(a_condition());
        }

        [Fact]
        public async Task ChatSessionReceivesMessagesAndAttachmentAndSendsThroughContract()
        {
            var server = new ContractFake<IIMClientContract>();
            // A UTC timestamp with milliseconds serves as the session id; the same value must
            // reach the session through the callbacks and must come back as the first argument of
            // SendMessageExAsync.
            var sessionId = new DateTime(2024, 5, 2, 10, 0, 0, 123, DateTimeKind.Utc);
            // Register answers with Me and the chat channel; the client's User is then expected to
            // be Me.ToXMPPUser().
            server.Handlers["Register"] = a => Tuple.Create(Me, IMChannels.Chat);
            server.Handlers["GetClientConfig"] = a => new IMClientConfig();
            // State is given for both forms of the client's own address and for the partner, so
            // the session finds its local state Starting and the partner's Active whichever key it
            // looks up.
            server.Handlers["GetSessionState"] = a => new Dictionary<ATUri, Tuple<IMChatState, string>>
            {
                [Me.ToXMPPUser()] = Tuple.Create(IMChatState.Starting, "me"),
                [Me] = Tuple.Create(IMChatState.Starting, "me"),
                [Partner] = Tuple.Create(IMChatState.Active, "bob"),
            };
            // An empty message history, so the session holds only what the callbacks deliver.
            server.Handlers["GetMemberMessagesAsync"] = a => Task.FromResult(Tuple.Create(new List<IMMessage>(), true));
            // The send result carries id 3 and state Sent; the sent message is expected to take id
            // 3, after the received 1 and 2.
            server.Handlers["SendMessageExAsync"] = a => Task.FromResult(new IMSendMessageInfo(3, IMMessageState.Sent));

            var unity = new UnityContainer();
            unity.RegisterInstance(server.Contract);
            // Unlike TestConnectionState.Container, this container has no connection state;
            // ConnectedWrapper is mapped directly.
            unity.RegisterType<ATContractWrapper<IIMClientContract, IIMClientCallbackContract>, ConnectedWrapper<IIMClientContract, IIMClientCallbackContract>>();

            using (var client = new IMClient(unity, ATLogFactory.GetOrCreateClientLog("IM"), TimeZoneInfo.Utc, IMChannels.Chat))
            {
                IMChatSession session = null;
                // The session arrives through this event, possibly on another thread, hence the
                // WaitFor below.
                client.OnNewChatSession += (s, e) => session = e.Session;
                await client.RegisterAsync(null, null, IMState.Registered, IMChannels.Chat, 0);
                Assert.Equal(Me.ToXMPPUser(), client.User);

                // The client itself implements the callback contract, so the test plays the server
                // by calling it directly.
                IIMClientCallbackContract callback = client;
                callback.NewSession(sessionId, Tuple.Create(Partner, "bob"), new IMSessionInfo(IMChannels.Chat, "subject", null, null), null, null);
                WaitFor(() => session != null);
                Assert.Equal("subject", session.Subject);
                Assert.Equal(IMChatState.Starting, session.LocalState);
                Assert.Equal(Partner, session.Partner.User);

                var attachment = new IMAttachment(Encoding.UTF8.GetBytes("file content"), "notes.txt", null, "text/plain");
                // Message 2 is the attachment's info message and carries the attachment itself, so
                // the session must keep both the text and the file data.
                callback.NewMessage(sessionId, new List<IMMessage>
                {
                    IMMessage.Create(1, Partner, "hello"),
                    IMMessage.Create(2, Partner, IMAttachment.CreateInfoMessage(attachment), IMMessageFlags.Empty, new[] { attachment }),
                });
                // This message belongs to another session id; the count of two below shows that it
                // did not reach this session.
                callback.NewMessage(new DateTime(2024, 5, 2, 11, 0, 0, 123, DateTimeKind.Utc), new List<IMMessage> { IMMessage.Create(9, Partner, "other session") });
                // System messages are left out, because the session may add its own lines to the
                // list.
                WaitFor(() => session.Messages.Count(m => !m.IsSystemMessage) == 2);

                // Awaited, so the sent message and the recorded call are both in place before the
                // checks.
                await session.SendMessageAsync("hi bob");

                var messages = session.Messages.Where(m => !m.IsSystemMessage).ToList();
                // Ids 1, 2 and 3 in order: the two received messages and the one sent, with no id
                // 9 from the other session.
                Assert.Equal(new long[] { 1, 2, 3 }, messages.Select(m => m.MessageId));
                Assert.True(messages[1].IsAttachmentMessage);
                Assert.Equal(attachment.FileGuid, messages[1].Attachments.Single().FileGuid);
                Assert.Equal(Me.ToXMPPUser(), messages[2].Sender);
                // Single also shows that the message was sent exactly once.
                var send = server.Calls.Single(c => c.Item1 == "SendMessageExAsync");
                Assert.Equal(sessionId, send.Item2[0]);
                Assert.Equal("hi bob", send.Item2[1]);

                // The partner closes: the one-to-one session goes offline and keeps its messages.
                callback.CloseSession(sessionId, Partner, IMCloseStateReason.ClientCloseSession);
                // Checked right after the callback, with no wait, so the close is expected to take
                // effect before the callback returns.
                Assert.True(session.IsOffline);
                Assert.Equal(Partner, session.LastOfflineOrCloseReason.Item1);
                Assert.Equal(3, session.Messages.Count(m => !m.IsSystemMessage));
            }
        }

        [Fact]
        public async Task AFailedDownloadToAFileReportsItsOwnError()
        {
            var channel = new ContractFake<CALBEREL.Atlas.Connection.DataTransfer.IATClientDataTransferAutoChannel>();
            // The download returns a task that is faulted with an IOException instead of throwing
            // at the call.
            channel.Handlers["DownloadFileAsync"] = a => Task.FromException(new IOException("disk full"));
            var transfer = new ContractFake<CALBEREL.Atlas.Connection.DataTransfer.IATClientDataTransferManager>();
            // The property getter is faked under its accessor name and returns the channel's
            // proxy.
            transfer.Handlers["get_SharedChannel"] = a => channel.Contract;
            var unity = new UnityContainer();
            unity.RegisterInstance<IATClientConnectionStateInfo>(new TestConnectionState("me", "srv"));
            unity.RegisterInstance(transfer.Contract);
            var attachment = new IMAttachment(Encoding.UTF8.GetBytes("file content"), "notes.txt", null, "text/plain");

            // The test expects the IOException itself, not an exception wrapping it, with its
            // message unchanged.
            var error = await Assert.ThrowsAsync<IOException>(() => IMFileTransfer.DownloadAsync<string>(unity, attachment, Path.Combine(Path.GetTempPath(), "notes.txt")));
            Assert.Equal("disk full", error.Message);
        }

        [Fact]
        public async Task FailedSendShowsTheTablesTextWithTheServersReason()
        {
            var server = new ContractFake<IIMClientContract>();
            var sessionId = new DateTime(2024, 5, 2, 10, 0, 0, 123, DateTimeKind.Utc);
            server.Handlers["Register"] = a => Tuple.Create(Me, IMChannels.Chat);
            server.Handlers["GetClientConfig"] = a => new IMClientConfig();
            server.Handlers["GetSessionState"] = a => new Dictionary<ATUri, Tuple<IMChatState, string>> { [Partner] = Tuple.Create(IMChatState.Active, "bob") };
            server.Handlers["GetMemberMessagesAsync"] = a => Task.FromResult(Tuple.Create(new List<IMMessage>(), true));
            // A failed send over SIP with the reason timeout and message id 0.
            server.Handlers["SendMessageExAsync"] = a => Task.FromResult(new IMSendMessageInfo(0, IMMessageState.Failed_Exception, IMSendMessageProtocol.SIP, 0, "timeout"));

            var unity = new UnityContainer();
            unity.RegisterInstance(server.Contract);
            unity.RegisterType<ATContractWrapper<IIMClientContract, IIMClientCallbackContract>, ConnectedWrapper<IIMClientContract, IIMClientCallbackContract>>();
            using (var client = new IMClient(unity, ATLogFactory.GetOrCreateClientLog("IM"), TimeZoneInfo.Utc, IMChannels.Chat))
            {
                IMChatSession session = null;
                client.OnNewChatSession += (s, e) => session = e.Session;
                await client.RegisterAsync(null, null, IMState.Registered, IMChannels.Chat, 0);
                ((IIMClientCallbackContract)client).NewSession(sessionId, Tuple.Create(Partner, "bob"), new IMSessionInfo(IMChannels.Chat, "subject", null, null), null, null);
                WaitFor(() => session != null);

                // The failed send is awaited with no exception expected; the failure must appear
                // as a system message instead.
                await session.SendMessageAsync("hi bob");

                // The "InstantMessaging" table of 092 gives the text its ResX class states, with the reason filled in.
                Assert.Contains("Message could not be sent!\nreason: SIP: timeout ", session.Messages.Where(m => m.IsSystemMessage).Select(m => m.Message));
            }
        }
    }
}
