using System;
using System.Collections.Generic;
using System.Threading;
using XpMessenger;
using Xunit;

namespace Commander.Tests
{
    /// <summary>
    /// The managed half of the Office IM provider as its native host drives it; the host's contact handler is
    /// ContactLibrary's stand-in. No client is reachable here (Mono has no duplex named pipe).
    /// </summary>
    public class XpMessengerTests
    {
        [Fact]
        public void Session_relays_contact_updates_and_a_lost_client_to_the_native_contact_handler()
        {
            var received = new List<Tuple<List<WCFContact>, List<WCFContact>>>();
            var contacts = new CountdownEvent(2);
            var shutdown = new ManualResetEventSlim();
            Action<List<WCFContact>, List<WCFContact>> onContacts = (u, m) => { lock (received) received.Add(Tuple.Create(u, m)); contacts.Signal(); };
            ContactLibrary.ContactsReceived += onContacts;
            ContactLibrary.ShutdownReceived += shutdown.Set;
            var session = WCFSession.Create(false);
            try
            {
                Assert.NotNull(session);
                Assert.False(session.OpenConnection());
                Assert.Equal(WCFSession.ErrorDisconnected, session.NewConversation(new List<WCFAddressData> { new WCFAddressData { Email = "a@b" } }));

                // Local and ad-hoc contacts are merged by the host, directory contacts update its list.
                var local = new WCFContact { ContactType = WCFContactType.ctLocal };
                var found = new WCFContact { ContactType = WCFContactType.CommanderContactForContactIdChanged, GeneratedKey = "k" };
                session.OnContactFieldsChanged(local);
                session.OnContactFieldsChanged(found);
                Assert.True(contacts.Wait(5000));
                Assert.Contains(received, r => r.Item1 == null && r.Item2.Count == 1 && r.Item2[0] == local);
                Assert.Contains(received, r => r.Item2 == null && r.Item1.Count == 1 && r.Item1[0] == found);

                // The keep-alive is a feature query; when it fails (no client) the host is told the messenger is gone.
                var client = WCFCommanderApiClient.InitClientChannel();
                client.Session = session;
                Assert.Equal(0, client.KeepAlive());
                Assert.True(shutdown.Wait(10000));
                client.Close();
            }
            finally
            {
                WCFSession.Destroy(session);
                ContactLibrary.ContactsReceived -= onContacts;
                ContactLibrary.ShutdownReceived -= shutdown.Set;
            }
        }
    }
}
