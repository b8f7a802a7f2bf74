/*
 * Checks that the contact wrapper routes every property through GetString and SetString, keyed by
 * the property's own name, using a subclass that keeps the fields in a dictionary.
 */
using System.Collections.Generic;
using CALBEREL.DashboardLibrary;
using Xunit;

namespace Foundation.Tests
{
    public class DashboardLibraryTests
    {
        sealed class DictionaryContact : DashboardContactWrapper
        {
            public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
            /// <summary>
            /// a_callerMember receives the calling property's name; a key that was never set yields
            /// null, which is why EMAIL2 reads back as null.
            /// </summary>
            protected override string GetString(string a_callerMember = "") =>
                Fields.TryGetValue(a_callerMember, out var value) ? value : null;
            protected override void SetString(string a_value = "", string a_callerMember = "") =>
                Fields[a_callerMember] = a_value;
        }

        [Fact]
        public void Contact_wrapper_keys_every_field_by_its_property_name()
        {
            var store = new DictionaryContact();
            IDashboardContact contact = store;
            contact.EMAIL1 = "a@b.c";
            contact.USERDEF_20 = "x";
            Assert.Equal("a@b.c", store.Fields["EMAIL1"]);
            Assert.Equal("x", store.Fields["USERDEF_20"]);
            // Writing the dictionary directly and reading through the interface checks the getter
            // side of the same key.
            store.Fields["CNOMOBILE"] = "0171";
            Assert.Equal("0171", contact.CNOMOBILE);
            Assert.Null(contact.EMAIL2);
        }
    }
}
