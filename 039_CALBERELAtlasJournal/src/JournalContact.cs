/*
 * Builds a journal-owned copy of a directory contact. Create keeps only whitelisted fields, adds
 * the source's distinguished name and adapter id, and constructs a contact bound to
 * JournalAdapter.Instance. UpdateAdapter reapplies that adapter whenever the base refreshes it, so
 * the copy stays bound to the journal rather than its origin. JournalGuid links the copy to a
 * journal entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.Journal
{
    [DataContract]
    public class JournalContact : VDCContact
    {
        /// <summary>
        /// The base always receives the journal adapter, whatever adapter produced a_data.
        /// </summary>
        public JournalContact(IReadOnlyDictionary<string, object> a_data)
            : base(JournalAdapter.Instance, a_data)
        {
        }

        [DataMember]
        public Guid JournalGuid { get; set; }

        #region Private 

        /// <summary>
        /// Field names that Create copies from the source contact; every other field is dropped.
        /// </summary>
        private static readonly HashSet<string> s_relevantFieldsSet = new HashSet<string>
                                                {
                                                    "recordInfo",
                                                    "editInfo",
                                                    "entryID",
                                                    "displayName",
                                                    "sn",
                                                    "givenName",
                                                    "title",
                                                    "personalTitle",
                                                    "salutation",
                                                    "company",
                                                    "department",
                                                    "mobile",
                                                    "telephoneNumber",
                                                    "telephoneNumber2",
                                                    "telephoneNumber3",
                                                    "homePhone",
                                                    "facsimileTelephoneNumber",
                                                    "facsimileTelephoneNumber2",
                                                    "mail",
                                                    "mail2",
                                                    "mail3",
                                                    "url",
                                                    "l",
                                                    "intuserguid",
                                                    "sipAddress",
                                                    "custom1",
                                                    "custom2",
                                                    "custom3"
                                                };

        protected override void UpdateAdapter()
        {
            // Assigned before calling the base, so the base implementation already sees the
            // journal adapter in place.
            base.m_adapter = JournalAdapter.Instance;

            base.UpdateAdapter();
        }

        #endregion

        public static JournalContact Create(VDCContact a_contact)
        {
            // ToDictionary throws ArgumentException if the source holds two fields with the same
            // whitelisted name. A null a_contact throws NullReferenceException.
            Dictionary<string, object> contactData = a_contact.Data
                                              .Where((a_field, a_i) => s_relevantFieldsSet.Contains(a_field.Name))
                                              .ToDictionary(a_field => a_field.Name, a_field => (object)a_field.Value);
            // Added after filtering. Neither this key nor "adapterId" is in s_relevantFieldsSet,
            // so Add cannot collide with a copied field.
            contactData.Add("distinguishedName", a_contact.OriginalDistinguishedName);
            // Records the source adapter's id as a string, because the new contact's own adapter
            // is the journal one.
            contactData.Add("adapterId", a_contact.OriginalAdapterRef.Id.ToString());

            return new JournalContact(contactData);
        }
    }
}
