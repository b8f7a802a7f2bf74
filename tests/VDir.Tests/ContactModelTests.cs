/*
 * Exercises VDCContact built from a dictionary of directory attributes. It covers the mapping of
 * attribute names onto typed fields and property names, equality by field values and adapter, a
 * DataContract round trip, fields merged in from a reference contact, and vCard output. Each test
 * builds its contacts from the shared unit-test adapter and the Data helper.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Reference;
using Xunit;

namespace VDir.Tests
{
    public class ContactModelTests
    {
        /// <summary>
        /// One adapter is shared by all tests; contacts made with it compare equal when their data
        /// does, which the equality and round-trip tests rely on.
        /// </summary>
        private static readonly IVDCAdapter Adapter = VDCAdapter.CreateInstanceForUnitTest("adapter=Crm,vdir=VDir", "Crm", "", "ODBC", VDCCategory.Common, VDCProvider.VDir);

        /// <summary>
        /// Only the surname varies, so contacts built from two different names differ in exactly
        /// one field.
        /// </summary>
        private static Dictionary<string, object> Data(string a_name) => new Dictionary<string, object>
        {
            { "givenName", "Anna" }, { "sn", a_name }, { "Department", "Sales" },
            { "telephoneNumber", "+49 711 4711" }, { "mail", "anna.meier@example.com" }
        };

        [Fact]
        public void FieldsMapToTypedPropertiesAndContactsCompareByValue()
        {
            var contact = new VDCContact(Adapter, Data("Meier"));

            // Directory attribute names and property names reach the same typed fields.
            Assert.Equal("Anna", contact.FirstName.Value);
            // The field carries the lower-case name department although the input key was
            // Department.
            Assert.Equal("department", contact.Department.Name);
            Assert.Equal("Sales", contact.Department.Value);
            Assert.IsType<VDCFieldCallNumber>(contact.CnoCompany);
            Assert.IsType<VDCFieldEMail>(contact.EMail1);
            Assert.Equal("CnoMobile", VDCContact.ToProperty("mobile"));
            Assert.Equal("mobile", VDCContact.ToField("CnoMobile").Name);

            Assert.True(contact.Equals(new VDCContact(Adapter, Data("Meier"))));
            Assert.False(contact.Equals(new VDCContact(Adapter, Data("Maier"))));
            // The same data under VDCAdapter.Temporary is not equal, so the adapter takes part in
            // the comparison.
            Assert.False(contact.Equals(new VDCContact(VDCAdapter.Temporary, Data("Meier"))));
        }

        [Fact]
        public void ContactKeepsFieldsAndWellKnownAdapterThroughTheWire()
        {
            var contact = new VDCContact(Adapter, Data("Meier"));
            var serializer = new DataContractSerializer(typeof(VDCContact), VDCContact.GetKnownTypes());
            var stream = new MemoryStream();
            serializer.WriteObject(stream, contact);
            // Rewinding is needed because WriteObject leaves the position at the end of the
            // stream, where ReadObject would find nothing.
            stream.Position = 0;

            var copy = (VDCContact)serializer.ReadObject(stream);

            Assert.True(contact.Equals(copy));
            Assert.Equal(Adapter.Id, copy.AdapterRef.Id);
            Assert.Equal("+49 711 4711", copy.CnoCompany.RawValue);
        }

        [Fact]
        public void FieldsMergedFromAReferenceLeaveWithIt()
        {
            var owner = new VDCContact(Adapter, Data("Meier"));
            var reference = new VDCContact(Adapter, Data("Ref"));
            owner.AddOrUpdateReferences(new[] { reference });
            var extension = owner.Extensions.Find<VDCContactReferenceExtension>();
            extension.AddOrUpdateReferenceData(reference, new VDCContact(Adapter, new Dictionary<string, object> { { "title", "Dr" } }), false);
            Assert.Equal("Dr", owner.Title.Value);

            // Passing an empty set drops the reference, and the title it contributed goes with it.
            owner.AddOrUpdateReferences(new VDCContact[0]);

            Assert.True(string.IsNullOrEmpty(owner.Title.GetValueOrDefault()));
        }

        [Fact]
        public void VcfNamesAContactWithoutFirstName()
        {
            var contact = new VDCContact(Adapter, new Dictionary<string, object> { { "sn", "Lovelace" } });
            var path = contact.ToVcf(Path.GetTempPath());

            var fn = File.ReadAllLines(path).Single(l => l.StartsWith("FN"));
            // The file is deleted before the asserts, so a failing check leaves nothing behind in
            // the temp folder.
            File.Delete(path);
            Assert.StartsWith("FN;CHARSET=utf-8:", fn);
            Assert.EndsWith("Lovelace", fn);
        }
    }
}
