namespace CALBEREL.Atlas.ContactList
{
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.VDir.Contacts;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contact - ContactList Client API variant.
    /// </summary>
    /// <remarks>
    /// Use fields defined in CLSAdapter, @see CLSContact.m_clsFields.
    /// </remarks>
    [DataContract]
    public class CLSContact : VDCContact
    {
        //
        // Field keys _must_ correspond with CLSAdapter.m_fields.
        //

        #region Internal
        //
        // Additional fields stored locally (external, internal, private).
        //

        internal static readonly HashSet<string> m_clsFields = new HashSet<string>
        {
            "intuserguid",
            "entryID",
            "distinguishedName",
            "adapterId",
            // see VDAdapter.m_fields:
            "displayName",
            "givenName",
            "sn",
            "personalTitle",
            "salutation",
            "title",
            "birthdate",
            "company",
            "department",
            "streetAddress",
            "postalCode",
            "l",
            "co",
            "telephoneNumber",
            "mobile",
            "homePhone",
            "telephoneNumber2",
            "telephoneNumber3",
            "facsimileTelephoneNumber",
            "facsimileTelephoneNumber2",
            "mail",
            "mail2",
            "mail3",
            "contactUrl",
            "xmppAddress",
            "sipAddress",
            "notice",
            "hasPhoto",
            "jpegPhoto",
            // other optional fields:
            "fuzzyMatch",
            "sortPrefix",
            "providerInfo",
            "xmppAccount",
        };

        /// <summary>
        /// Contact list entry id.
        /// </summary>
        [DataMember]
        public readonly Guid Id;

        //
        // VDAdapter overrides ContactList-specific fileds into local container.
        //

        public CLSContact(Guid a_id, bool a_isUserContact, bool a_isDeletedUserContact, string a_OrigDistinguishedName, Guid a_OrigAdapterId, Guid a_groupId, System.Collections.Generic.IReadOnlyDictionary<string, object> a_data)
            : base(CLSAdapter.Instance)
        {
            // Stores the list-entry id and origin fields before any field data is assigned, so
            // that AssignVdirReferenceFields can run last and overwrite whatever "entryID" or
            // "distinguishedName" the incoming data carried.
            this.Id = a_id;
            this.IsUserContact = a_isUserContact;
            this.IsDeletedUserContact = a_isDeletedUserContact;
            // A null distinguished name is stored as an empty string, so OrigDistinguishedName is
            // never null after construction.
            this.OrigDistinguishedName = a_OrigDistinguishedName ?? string.Empty;
            this.OrigAdapterId = a_OrigAdapterId;
            // Starts with exactly one group; more groups can only arrive through CopyData or the
            // IEnumerable overloads.
            this.GroupIds = new System.Collections.Generic.List<Guid>() { a_groupId };
            this.AssignData(a_data);
            this.AssignVdirReferenceFields(a_id);
        }

        //
        // VDAdapter converts ContactList-specific contacts into well-known contacts.
        //

        public CLSContact(Guid a_id, bool a_isUserContact, bool a_isDeletedUserContact, string a_OrigDistinguishedName, Guid a_OrigAdapterId, Guid a_groupId, VDCContact a_other, bool a_bCloneData)
            : base(CLSAdapter.Instance)
        {
            if (a_other == null)
            {
                throw new System.ArgumentNullException(nameof(a_other));
            }

            this.Id = a_id;
            this.IsUserContact = a_isUserContact;
            this.IsDeletedUserContact = a_isDeletedUserContact;
            this.OrigDistinguishedName = a_OrigDistinguishedName ?? string.Empty;
            this.OrigAdapterId = a_OrigAdapterId;
            this.GroupIds = new System.Collections.Generic.List<Guid>() { a_groupId };
            // With cloning, this contact gets its own VDCField instances, so later changes to
            // a_other's fields do not show up here; without it, the field objects passed to
            // AssignData come straight from a_other.Data.
            if (a_bCloneData)
            {
                var data = this.CloneData(a_other.Data);
                this.AssignData(data);
            }
            else
            {
                this.AssignData(a_other.Data);
            }

            this.AssignVdirReferenceFields(a_id);
        }

        //
        // VDAdapter converts ContactList-specific contacts into well-known contacts.
        //

        public CLSContact(Guid a_id, bool a_isUserContact, bool a_isDeletedUserContact, string a_OrigDistinguishedName, Guid a_OrigAdapterId, System.Collections.Generic.IEnumerable<Guid> a_groupIds, VDCContact a_other, bool a_bCloneData)
            : base(CLSAdapter.Instance)
        {
            if (a_other == null)
            {
                throw new System.ArgumentNullException(nameof(a_other));
            }
            this.Id = a_id;
            this.IsUserContact = a_isUserContact;
            this.IsDeletedUserContact = a_isDeletedUserContact;
            this.OrigDistinguishedName = a_OrigDistinguishedName ?? string.Empty;
            this.OrigAdapterId = a_OrigAdapterId;
            // A null group list gives an empty list rather than null, and the incoming sequence is
            // copied, so later changes to the caller's collection do not affect GroupIds.
            this.GroupIds = a_groupIds == null ? (new System.Collections.Generic.List<Guid>()) : new System.Collections.Generic.List<Guid>(a_groupIds);
            if (a_bCloneData)
            {
                var data = this.CloneData(a_other.Data);
                this.AssignData(data);
            }
            else
            {
                this.AssignData(a_other.Data);
            }

            this.AssignVdirReferenceFields(a_id);
        }

        /// <summary>
        /// Clone field-set.
        /// </summary>
        /// <param name="a_data"></param>
        /// <returns></returns>
        private System.Collections.Generic.IList<VDCField> CloneData(IEnumerable<VDCField> a_data)
        {
            // Enumerates a_data once and materialises it, so a lazy source is not re-read when the
            // fields are assigned.
            return a_data.Select(a_field => a_field.Clone()).ToList();
        }

        public CLSContact(Guid a_id, bool a_isUserContact, bool a_isDeletedUserContact, string a_OrigDistinguishedName, Guid a_OrigAdapterId, System.Collections.Generic.IEnumerable<Guid> a_groupIds, System.Collections.Generic.IReadOnlyDictionary<string, object> a_data)
            : base(CLSAdapter.Instance)
        {
            this.Id = a_id;
            this.IsUserContact = a_isUserContact;
            this.IsDeletedUserContact = a_isDeletedUserContact;
            this.OrigDistinguishedName = a_OrigDistinguishedName ?? string.Empty;
            this.OrigAdapterId = a_OrigAdapterId;
            this.GroupIds = a_groupIds == null ? (new System.Collections.Generic.List<Guid>()) : new System.Collections.Generic.List<Guid>(a_groupIds);
            this.AssignData(a_data);
            this.AssignVdirReferenceFields(a_id);
        }

        /// <summary>
        /// Set CLS specific VDir reference field in fieldset.
        /// </summary>
        /// <param name="a_id"></param>
        private void AssignVdirReferenceFields(Guid a_id)
        {
            // This data is needed to create VDir URIs e.g. to be used in Call Lists.
            base.AssignData("vdir", "ROSTER");
            // Both "vdir" and "adapter" are set to the same roster value; the VDir URI built from
            // these fields depends on them.
            base.AssignData("adapter", "ROSTER");
            base.AssignData("entryID", a_id.ToString());
            // Reads EntryId after "entryID" was assigned on the line above, so this order must
            // stay as it is.
            base.AssignData("distinguishedName", CLSAdapter.BuildDistinguishedName(this.EntryId.Value));
        }

        protected override void UpdateAdapter()
        {
            // Restores the CLS adapter before the base update, so a contact created elsewhere or
            // deserialized still resolves its fields through CLSAdapter.
            this.m_adapter = CLSAdapter.Instance;
            base.UpdateAdapter();
        }
        #endregion

        #region Additional CLS-properties
        /// <summary>
        /// Identify the origin of this contact.
        /// True in case the contact is a user from an OCB master directory like AD, OpenLDAP etc.
        /// </summary>
        [DataMember]
        public bool IsUserContact { get; private set; }

        /// <summary>
        /// True in case the contact is a user removed from user directory.
        /// </summary>
        [DataMember]
        public bool IsDeletedUserContact { get; private set; }

        /// <summary>
        /// Original contact distinguished name, _without_ AdapterId query parameter.
        /// </summary>
        [DataMember]
        public string OrigDistinguishedName { get; private set; }

        /// <summary>
        /// Original contact VDir adapter Id.
        /// </summary>
        [DataMember]
        public Guid OrigAdapterId { get; private set; }

        /// <summary>
        /// List of counter contacts group ids.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<Guid> GroupIds { get; private set; }
        #endregion

        #region Helpers
        /// <summary>
        /// Copy data.
        /// </summary>
        /// <param name="a_from"></param>
        internal void CopyData(CLSContact a_from)
        {
            if (a_from == null)
            {
                return;
            }

            // Replaces the group membership rather than merging it, so after the copy this contact
            // is in exactly the groups of a_from.
            this.GroupIds.Clear();
            this.GroupIds.AddRange(a_from.GroupIds);

            this.IsUserContact = a_from.IsUserContact;
            this.IsDeletedUserContact = a_from.IsDeletedUserContact;
            this.OrigDistinguishedName = a_from.OrigDistinguishedName ?? string.Empty;
            this.OrigAdapterId = a_from.OrigAdapterId;
            // Use new instances:
            var data = a_from.GetDataTable(CLSContact.m_clsFields);
            this.AssignData(data);
        }

        /// <summary>
        /// Copy all fields of a contact which have to be compared.
        /// </summary>
        /// <param name="a_from"></param>
        /// <param name="a_to"></param>
        private static void CopyContactFieldsToCompare(VDCContact a_from, Dictionary<string, object> a_to)
        {
            if (a_from == null)
            {
                throw new ArgumentNullException(nameof(a_from));
            }

            if (a_to == null)
            {
                throw new ArgumentNullException(nameof(a_to));
            }

            a_to.Add("displayName", VDCField.GetValue(a_from.DisplayName));
            a_to.Add("givenName", VDCField.GetValue(a_from.FirstName));
            a_to.Add("sn", VDCField.GetValue(a_from.Name));
            a_to.Add("personalTitle", VDCField.GetValue(a_from.Position));
            a_to.Add("salutation", VDCField.GetValue(a_from.Salutation));
            a_to.Add("title", VDCField.GetValue(a_from.Title));

            // Birthdays that SQL Server cannot store, such as DateTime.MinValue (year 1), which
            // lies before SqlDateTime.MinValue (1753), count as no birthday, so such a value
            // compares equal to a stored null.
            DateTime? birthday = VDCField.GetValue<DateTime>(a_from.Birthday);
            if (birthday.HasValue && (birthday == DateTime.MinValue ||
                birthday == DateTime.MaxValue || birthday < SqlDateTime.MinValue.Value
                || birthday > SqlDateTime.MaxValue.Value))
            {
                birthday = null;
            }

            a_to.Add("birthdate", birthday);
            a_to.Add("company", VDCField.GetValue(a_from.Company));
            a_to.Add("department", VDCField.GetValue(a_from.Department));
            a_to.Add("streetAddress", VDCField.GetValue(a_from.Street));
            a_to.Add("postalCode", VDCField.GetValue(a_from.PostalCode));
            a_to.Add("l", VDCField.GetValue(a_from.City));
            a_to.Add("co", VDCField.GetValue(a_from.Country));
            a_to.Add("telephoneNumber", VDCField.GetValue(a_from.CnoCompany));
            a_to.Add("mobile", VDCField.GetValue(a_from.CnoMobile));
            a_to.Add("homePhone", VDCField.GetValue(a_from.CnoPrivate));
            a_to.Add("telephoneNumber2", VDCField.GetValue(a_from.CnoOther));
            a_to.Add("telephoneNumber3", VDCField.GetValue(a_from.CnoOther2));
            a_to.Add("facsimileTelephoneNumber", VDCField.GetValue(a_from.CnoFax));
            a_to.Add("facsimileTelephoneNumber2", VDCField.GetValue(a_from.CnoFax2));

            a_to.Add("mail", VDCField.GetValue(a_from.EMail1));
            a_to.Add("mail2", VDCField.GetValue(a_from.EMail2));
            a_to.Add("mail3", VDCField.GetValue(a_from.EMail3));

            a_to.Add("contactUrl", VDCField.GetValue(a_from.Web));
            a_to.Add("xmppAddress", VDCField.GetValue(a_from.XmppAddress));
            a_to.Add("sipAddress", VDCField.GetValue(a_from.SipAddress));
            a_to.Add("xmppAccount", VDCField.GetValue(a_from.XmppAccount));
            a_to.Add("notice", VDCField.GetValue(a_from.Note));

            a_to.Add("sortPrefix", VDCField.GetValue(a_from.SortPrefix));
            a_to.Add("providerInfo", VDCField.GetValue(a_from.ProviderInfo));

            // fuzzyMatch always goes in as false, so a value on the compared contact never counts
            // as a difference.
            a_to.Add("fuzzyMatch", false); // default

            // A photo counts only when the flag is set and actual picture data is present; a flag
            // without data is compared as having no photo.
            if (VDCField.GetValue<bool>(a_from.HasPicture) && a_from.Picture != null && !a_from.Picture.IsEmpty && a_from.Picture.Value != null)
            {
                a_to.Add("hasPhoto", true);
                // The picture is wrapped in a new field, so the comparison copy does not share the
                // source's picture field.
                a_to.Add("jpegPhoto", VDCFieldPicture.Create(a_from.Picture.Value));
            }
            else
            {
                a_to.Add("hasPhoto", false);
                a_to.Add("jpegPhoto", null);
            }
        }

        /// <summary>
        /// Compare all data of this with - Adapter may already be different.
        /// </summary>
        /// <param name="a_contact"></param>
        /// <returns></returns>
        internal bool CompareData(VDCContact a_contact)
        {
            if (a_contact == null)
            {
                throw new System.ArgumentNullException(nameof(a_contact));
            }

            // STEP-1 copy only fields which have to be compared:
            var fields = new Dictionary<string, object>();
            // Dictionary.Add throws on a duplicate key, so each key may appear only once in
            // CopyContactFieldsToCompare.
            CopyContactFieldsToCompare(a_contact, fields);

            // c1 holds only the normalised comparison fields; copying it into c2 overwrites the
            // CLS fields of a full clone of a_contact, so both sides are compared after the same
            // normalisation.
            var c1 = new CLSContact(this.Id, this.IsUserContact, this.IsDeletedUserContact, this.OrigDistinguishedName, this.OrigAdapterId, this.GroupIds, fields);
            // Built with cloning, so the CopyData on the next line cannot change the field
            // instances of a_contact.
            var c2 = new CLSContact(this.Id, this.IsUserContact, this.IsDeletedUserContact, this.OrigDistinguishedName, this.OrigAdapterId, this.GroupIds, a_contact, true);
            c2.CopyData(c1);

            // STEP-2 compare (only CLS fields):
            foreach (var name in CLSContact.m_clsFields)
            {
                // Compares this contact's stored fields with the normalised copy; fields outside
                // m_clsFields are never looked at.
                var f1 = this.GetData(name);
                var f2 = c2.GetData(name);
                if (f1 != null || f2 != null)
                {
                    if (f1 != null && f2 != null)
                    {
                        // compare:
                        //
                        // NOTE: If one is null/empty and the other just empty they should further
                        // on be the same, so we ignore this. This only may happen in data from
                        // directory-cache and fresh uploaded user data.
                        if ((f1.IsEmpty && f2.IsEmpty) || f1.Equals(f2))
                        {
                            // equal
                        }
                        else
                        {
                            CLSContactList.CltLog.TRACE("Fields not equal: {0} != {1}", new object[] { f1, f2 }, ATLogEventType.Auto, ATLogLevel.DebugHigh);
                            return false;
                        }
                    }
                    else if (f1 != null || !string.IsNullOrEmpty(f2.RawValue))
                    {
                        if (f2 != null || !string.IsNullOrEmpty(f1.RawValue))
                        {
                            CLSContactList.CltLog.TRACE("Fields not equal (null): {0} != {1}", new object[] { f1, f2 }, ATLogEventType.Auto, ATLogLevel.DebugHigh);

                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public override string ToString()
        {
            return string.Format("CLSContact({0})-{1}", this.GetHashCode(), base.ToString());
        }

        protected override bool AllowSerialize(string a_name, VDCField a_field)
        {
            // Only CLS fields are serialized; fields outside m_clsFields are left out of the data
            // contract.
            return CLSContact.m_clsFields.Contains(a_name);
        }

        internal static VDCContact ToWellKnown(VDCContact a_contact)
        {
            // A CLSContact is returned unchanged, not converted, and so keeps its CLS fields.
            if (a_contact == null || a_contact is CLSContact)
            {
                return a_contact;
            }
            // Exclude all CLSContact specific fields. Take all other.
            return VDCContact.ToWellKnown(a_contact, true, m_clsFields, false);
        }

        /// <summary>
        /// Check if this contact is member in at leased one of given group ids.
        /// </summary>
        /// <param name="a_searchOnlyInThisGroups"></param>
        /// <returns></returns>
        internal bool MatchGroup(HashSet<Guid> a_searchOnlyInThisGroups)
        {
            // No group filter means every contact matches, including one without groups.
            if (a_searchOnlyInThisGroups == null || a_searchOnlyInThisGroups.Count == 0)
            {
                return true;
            }

            var thisGroups = this.GroupIds;
            // With a filter set, a contact without any group never matches.
            if (thisGroups == null || thisGroups.Count == 0)
            {
                return false;
            }

            foreach (var gid in thisGroups)
            {
                if (a_searchOnlyInThisGroups.Contains(gid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Create call-number field/hashcode tuples.
        /// </summary>
        /// <param name="a_callNumberFields"></param>
        /// <param name="a_funcGetCallNumberHash"></param>
        /// <param name="a_diallingParam"></param>
        /// <param name="a_cltLog"></param>
        /// <returns></returns>
        /// <remarks>
        /// Do NOT create a callnumber hash in case the call-number has different params. This
        /// may cause problems in case of multiple callnumber entries or when querying.
        /// At least one call number with different dialling-params causes an empty result.
        /// </remarks>
        internal IEnumerable<(string PhoneType, string PhoneHashcode)> CreateCallNumberHashcodes(IEnumerable<string> a_callNumberFields, Func<string, Tuple<string, long>> a_funcGetCallNumberHash, long a_diallingParam, IATLog a_cltLog)
        {
            if (a_callNumberFields == null || a_funcGetCallNumberHash == null)
            {
                // Null means either missing input or a rejected number, while an empty list means
                // the contact has no call numbers; callers must tell these apart.
                return null;
            }

            var res = new System.Collections.Generic.List<(string, string)>();

            // Consider all contact call-numbers, e.g. telephoneNumber, mobile, homePhone ...
            try
            {
                foreach (var fieldName in a_callNumberFields)
                {
                    var callNumberField = this.GetData<VDCFieldCallNumber>(fieldName);
                    // Fields the contact does not have or that are empty give no number and are
                    // skipped, not treated as errors.
                    var callNumberUri = callNumberField.GetValueOrDefault();
                    var number = callNumberUri?.Number;
                    if (!string.IsNullOrEmpty(number))
                    {
                        var callNumberHashTuple = a_funcGetCallNumberHash(number);
                        // Item2 of the hash function's result is the dialling-parameter value the
                        // number was hashed with, and Item1 is the hash itself.
                        var dialParamHash = callNumberHashTuple.Item2;

                        // WARNING: Do not accept hashes with dial-params not matching the BlockingFilter,
                        // otherwise they will be dropped during filtering and a mismatch will be
                        // detected during MapperService - UpdateHandler.ValidateContactData!
                        if (dialParamHash != a_diallingParam)
                        {
                            // A single mismatching number throws away the hashes already
                            // collected, so the contact gets no hashes at all instead of a partial
                            // set.
                            return null; // error
                        }

                        var callNumberHash = callNumberHashTuple.Item1;

                        res.Add((fieldName, callNumberHash));
                    }
                }

                return res;
            }
            catch (Exception e)
            {
                a_cltLog.ERROR(e);
                // After an exception the hashes collected up to that point are returned, so the
                // result can be partial, unlike the null returned on a dial-param mismatch.
                return res;
            }
        }

        #endregion

    }
}
