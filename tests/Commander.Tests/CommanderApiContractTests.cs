/*
 * Checks the WCF contract of the Commander API and that its data types survive
 * DataContractSerializer. The contract description is read from the service interface to check its
 * callback contract, which operations are one-way, and the operation count. RoundTrip writes each
 * value to a memory stream and reads it back. It serializes either under the value's own type or
 * as object with the known types of the UIAutomation operation, which is how that operation
 * declares its input.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using CALBEREL.Atlas;
using CALBEREL.XPhone.Commander.Api;
using Xunit;

namespace Commander.Tests
{
    public class CommanderApiContractTests
    {
        // A parameter of the data type, or (with known types) the UIAutomation input declared as object.
        static object RoundTrip(object a_value, Type[] a_knownTypes = null)
        {
            // With known types the root type is object, so the value is written with its type name
            // and only listed types can be read back; without them, the value's runtime type is
            // the root.
            var serializer = a_knownTypes == null ? new DataContractSerializer(a_value.GetType()) : new DataContractSerializer(typeof(object), a_knownTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, a_value);
                // Rewinds the stream so ReadObject starts at the first written byte.
                stream.Position = 0;
                return serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void Contract_describes_both_sides_and_every_Commander_data_type_round_trips_through_its_serializer()
        {
            var contract = ContractDescription.GetContract(typeof(ICommanderApi));
            Assert.Equal(typeof(ICommanderApiCallback), contract.CallbackContractType);
            // Fire-and-forget observer calls and all client notifications are one-way.
            Assert.Equal(new[] { "ReleaseContactObserver", "InitContactObserver", "RemoveFromContactObserver", "ContactsChanged", "Shutdown", "PropertiesChanged" },
                         contract.Operations.Where(o => o.IsOneWay).Select(o => o.Name));
            // The count covers every operation in the contract description, one-way and two-way
            // together.
            Assert.Equal(23, contract.Operations.Count);
            // First throws if no operation name starts with UIAutomation; that operation's known
            // types decide what its object-typed input may carry.
            var known = contract.Operations.First(o => o.Name.StartsWith("UIAutomation")).KnownTypes.ToArray();

            var mail = (CommanderEMailData)RoundTrip(new CommanderEMailData { Flags = CommanderEMailDataFlags.OpenEMail, To = "a@b", Subject = "s", Path2Attachment = "c:\\f.tif;c:\\g.tif", FaxNumber = "+49 30 1", NumberOfPages = "2" });
            // Cc was never set and must come back null.
            Assert.Equal(new object[] { CommanderEMailDataFlags.OpenEMail, "a@b", "s", "c:\\f.tif;c:\\g.tif", "+49 30 1", "2", null },
                         new object[] { mail.Flags, mail.To, mail.Subject, mail.Path2Attachment, mail.FaxNumber, mail.NumberOfPages, mail.Cc });
            Assert.Equal(CommanderActionDialogModeFlags.ClickToCallFax, ((CommanderActionDialogMode)RoundTrip(new CommanderActionDialogMode { Flags = CommanderActionDialogModeFlags.ClickToCallFax })).Flags);
            var id = new CommanderContactObserverId();
            Assert.Equal(id, RoundTrip(id));
            // Empty must still report IsEmpty after the round trip.
            Assert.True(((CommanderContactObserverId)RoundTrip(CommanderContactObserverId.Empty)).IsEmpty);

            // Flag enums are checked both combined and as None, so a combination or a zero value
            // the data contract cannot carry fails here.
            foreach (var value in new object[] { CommanderApiClientStateFlags.Connected | CommanderApiClientStateFlags.ProcessRunning | CommanderApiClientStateFlags.TelDeviceOnline,
                                                 CommanderApiClientStateFlags.None, CommanderFeatureFlags.OfficePresenceIntegration, CommanderApiProperties.ClientConfigIntegration,
                                                 CommanderApiConversationFlags.OnlyKnownMembers | CommanderApiConversationFlags.EmailAllowed, CommanderContactObserverFlags.ExistsInObserver,
                                                 CommanderUIElements.SearchContact, CommanderUIElements.ActivateMainWindow })
                Assert.Equal(value, RoundTrip(value));

            // UIAutomation inputs of the callers: a search title with URIs, a URI, a number text.
            var search = (Tuple<string, ATUri[]>)RoundTrip(Tuple.Create("External Search", new[] { new ATUri("tel:+4930123") }), known);
            // The tuple and its URI array are rebuilt through the known types; the tel URI comes
            // back as E.164 with the number alone as its value.
            Assert.Equal("External Search", search.Item1);
            Assert.Equal(ATUri.UriKind.Tel_E164, search.Item2.Single().Kind);
            Assert.Equal("+4930123", search.Item2.Single().Value);
            // A plain string goes through the same object-rooted serializer.
            Assert.Equal("0815", RoundTrip("0815", known));
            Assert.Equal(new ATUri("mailto:a@b").Value, ((ATUri)RoundTrip(new ATUri("mailto:a@b"), known)).Value);
        }
    }
}
