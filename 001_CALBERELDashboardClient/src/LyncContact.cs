/*
 * Holds one contact as a set of named string fields, filled from a dashboard data row, from a Lync
 * conversation participant, or from a plain key/value map. Every public string property keeps its
 * value in one shared concurrent dictionary. GetData and SetData key that dictionary by the
 * calling property's own name, which they get through CallerMemberName, so a new property needs
 * only the same two-line getter and setter. Lync data goes through GetContactData into a map, and
 * the dictionary constructor copies a few of its keys onto properties. AsReadOnly freezes a
 * contact so its setters throw, Clone copies the fields with a chosen read-only flag, and Equals
 * compares only the stored fields.
 */
using CALBEREL.DashboardLibrary;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// Absent fields are not stored at all, so a getter returns null, or DisplayName's fallback,
    /// unless a value such as an empty string was explicitly stored.
    /// </summary>
    public class LyncContact : IDashboardContact, IEquatable<LyncContact>, ICloneable
    {
        /// <summary>
        /// The eight Lync contact information types that GetContactData queries one at a time. Each
        /// string result is stored under the type's enum name, such as "LastName" or
        /// "PrimaryEmailAddress", which is the key spelling the dictionary constructor looks for.
        /// </summary>
        private static readonly ContactInformationType[] m_contactData = new ContactInformationType[]
        {
            ContactInformationType.Company,
            ContactInformationType.Department,
            ContactInformationType.Description,
            ContactInformationType.DisplayName,
            ContactInformationType.FirstName,
            ContactInformationType.LastName,
            ContactInformationType.PrimaryEmailAddress,
            ContactInformationType.Title
        };

        /// <summary>
        /// Backing store for every property, keyed by the exact property name such as "NAME" or
        /// "USERDEF_7". A key is present only while its value is non-null, because SetData removes
        /// the key when given null. Equals and Clone work directly on this dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> m_data = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Creates an empty, writable contact in which every getter returns null. DisplayName is
        /// also null here because both name parts are missing. Clone starts from this constructor.
        /// </summary>
        public LyncContact()
        {
        }

        /// <summary>
        /// Copies six known keys onto properties: LastName to NAME, FirstName to FIRSTNAME, Title
        /// to TITLE, PrimaryEmailAddress to EMAIL1, SIP to Uri, and DisplayName to DisplayName. Any
        /// other key, such as Company, Department or an endpoint type name, is dropped. Keys are
        /// matched with the map's own comparer, which is case-sensitive for a default Dictionary.
        /// </summary>
        public LyncContact(Dictionary<string, string> values)
        {
            if (values == null) throw new ArgumentNullException("values");

            string val;
            // A null value found under a key goes through SetData, which leaves the field unset
            // instead of storing null.
            if (values.TryGetValue("LastName", out val)) NAME = val;
            if (values.TryGetValue("FirstName", out val)) FIRSTNAME = val;
            if (values.TryGetValue("Title", out val)) TITLE = val;
            if (values.TryGetValue("PrimaryEmailAddress", out val)) EMAIL1 = val;
            if (values.TryGetValue("SIP", out val)) Uri = val;
            if (values.TryGetValue("DisplayName", out val)) DisplayName = val;
        }

        /// <summary>
        /// Loads each field the dashboard data row carries, by fixed column name. A missing column
        /// makes the row indexer throw and the constructor fails. Uri, DisplayName and the
        /// DB-prefixed fields are not read from the row, so DisplayName is computed from FIRSTNAME
        /// and NAME unless it is set later.
        /// </summary>
        public LyncContact(DataRow row)
        {
            if (row == null) throw new ArgumentNullException("row");

            // ToString turns a DBNull cell into an empty string, so every field below is stored,
            // as "" when its column is null. Getters then return "" rather than null.
            ID = row["ID"].ToString();
            NAME = row["NAME"].ToString();
            FIRSTNAME = row["FIRSTNAME"].ToString();
            TITLE = row["TITLE"].ToString();
            SALUTATION = row["SALUTATION"].ToString();
            CNOCOMPANY = row["CNOCOMPANY"].ToString();
            CNOPRIVATE = row["CNOPRIVATE"].ToString();
            CNOMOBILE = row["CNOMOBILE"].ToString();
            CNOMAIN = row["CNOMAIN"].ToString();
            CNOOTHER = row["CNOOTHER"].ToString();
            CNOFAX = row["CNOFAX"].ToString();
            CNOFAX2 = row["CNOFAX2"].ToString();
            EMAIL1 = row["EMAIL1"].ToString();
            EMAIL2 = row["EMAIL2"].ToString();
            EMAIL3 = row["EMAIL3"].ToString();
            WEB = row["WEB"].ToString();
            COMPANY = row["COMPANY"].ToString();
            COMPANY2 = row["COMPANY2"].ToString();
            DEPARTMENT = row["DEPARTMENT"].ToString();
            PRIVATE = row["PRIVATE"].ToString();
            STREET1 = row["STREET1"].ToString();
            ZIP1 = row["ZIP1"].ToString();
            CITY1 = row["CITY1"].ToString();
            COUNTRY1 = row["COUNTRY1"].ToString();
            STREET2 = row["STREET2"].ToString();
            ZIP2 = row["ZIP2"].ToString();
            CITY2 = row["CITY2"].ToString();
            COUNTRY2 = row["COUNTRY2"].ToString();
            BIRTHDAY = row["BIRTHDAY"].ToString();
            ACCOUNTCODE = row["ACCOUNTCODE"].ToString();
            CUSTOMERNO = row["CUSTOMERNO"].ToString();
            POSITION = row["POSITION"].ToString();
            NOTE = row["NOTE"].ToString();
            CATEGORY = row["CATEGORY"].ToString();
            STATE1 = row["STATE1"].ToString();
            STATE2 = row["STATE2"].ToString();
            USERDEF_1 = row["USERDEF_1"].ToString();
            USERDEF_2 = row["USERDEF_2"].ToString();
            USERDEF_3 = row["USERDEF_3"].ToString();
            USERDEF_4 = row["USERDEF_4"].ToString();
            USERDEF_5 = row["USERDEF_5"].ToString();
            USERDEF_6 = row["USERDEF_6"].ToString();
            USERDEF_7 = row["USERDEF_7"].ToString();
            USERDEF_8 = row["USERDEF_8"].ToString();
            USERDEF_9 = row["USERDEF_9"].ToString();
            USERDEF_10 = row["USERDEF_10"].ToString();
            USERDEF_11 = row["USERDEF_11"].ToString();
            USERDEF_12 = row["USERDEF_12"].ToString();
            USERDEF_13 = row["USERDEF_13"].ToString();
            USERDEF_14 = row["USERDEF_14"].ToString();
            USERDEF_15 = row["USERDEF_15"].ToString();
            USERDEF_16 = row["USERDEF_16"].ToString();
            USERDEF_17 = row["USERDEF_17"].ToString();
            USERDEF_18 = row["USERDEF_18"].ToString();
            USERDEF_19 = row["USERDEF_19"].ToString();
            USERDEF_20 = row["USERDEF_20"].ToString();
            ADAPTER = row["ADAPTER"].ToString();
            VDIR = row["VDIR"].ToString();
            DISTINGUISHEDNAME = row["DISTINGUISHEDNAME"].ToString();
            ADAPTERCLASSIFICATION = row["ADAPTERCLASSIFICATION"].ToString();
            PRIORITY = row["PRIORITY"].ToString();
            FUZZYMATCH = row["FUZZYMATCH"].ToString();
            HASPHOTO = row["HASPHOTO"].ToString();
            AGGREGATEDMATCH = row["AGGREGATEDMATCH"].ToString();
            ICONINDEX = row["ICONINDEX"].ToString();
        }

        /// <summary>
        /// Getter helper. For a property getter the compiler supplies the property name, which is
        /// used as the key. Returns the stored value, or a_default when the key is absent or the
        /// name is empty.
        /// </summary>
        private string GetData(string a_default = null, [CallerMemberName] string a_propertyName = null)
        {
            string value;
            if (!string.IsNullOrEmpty(a_propertyName) && m_data.TryGetValue(a_propertyName, out value))
            {
                return value;
            }

            return a_default;
        }

        /// <summary>
        /// Same lookup as the overload above, but the fallback is a function that runs only on a
        /// miss. DisplayName's name combination therefore runs only when no display name is stored,
        /// and the computed value is never written back.
        /// </summary>
        private string GetData(Func<string> a_default, [CallerMemberName] string a_propertyName = null)
        {
            string value;
            if (!string.IsNullOrEmpty(a_propertyName) && m_data.TryGetValue(a_propertyName, out value))
            {
                return value;
            }

            if (a_default != null)
            {
                return a_default();
            }

            return null;
        }

        /// <summary>
        /// Setter helper, keyed the same way as GetData. With an empty member name it does nothing,
        /// not even the read-only check. Otherwise a read-only contact throws
        /// InvalidOperationException before any change. A null value deletes the key, and any other
        /// value, including an empty string, adds or replaces the entry.
        /// </summary>
        private void SetData(string a_value, [CallerMemberName] string a_propertyName = null)
        {
            if (!string.IsNullOrEmpty(a_propertyName))
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("LyncContact is readonly");
                }

                if (a_value == null)
                {
                    // only remove the property from the dictionary instead of storing a global null value
                    string dummy;
                    m_data.TryRemove(a_propertyName, out dummy);
                    return;
                }

                // The update delegate ignores the old value, so the last write wins.
                m_data.AddOrUpdate(a_propertyName, a_value, (k, v) => { return a_value; });
            }
        }

        /// <summary>
        /// Starts false. AsReadOnly sets it to true and Clone sets it freely on the copy. Nothing
        /// here sets it back to false on the same instance, so a frozen contact can become writable
        /// again only through Clone(false).
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Freezes the given instance in place and returns the same reference, not a copy, so every
        /// other holder of that reference also loses write access. Null is returned unchanged.
        /// </summary>
        public static LyncContact AsReadOnly(LyncContact a_contact)
        {
            if (a_contact == null || a_contact.IsReadOnly)
                return a_contact;

            a_contact.IsReadOnly = true;
            return a_contact;
        }

        /// <summary>
        /// Returns a stored display name if one exists, otherwise combines FIRSTNAME and NAME. For
        /// example, FIRSTNAME "Jo" and NAME "Doe" give "Jo Doe", FIRSTNAME alone gives "Jo", and
        /// NAME alone gives "Doe". With neither set, the result is whatever NAME holds, null or "".
        /// </summary>
        public string DisplayName
        {
            get
            {
                return GetData(() =>
                {
                    string lastName = NAME;
                    string firstName = FIRSTNAME;
                    // Empty strings, as the DataRow constructor stores for null cells, count as
                    // missing here, so no stray space is added.
                    if (!string.IsNullOrEmpty(firstName))
                    {
                        if (!string.IsNullOrEmpty(lastName))
                        {
                            return firstName + " " + lastName;
                        }

                        return firstName;
                    }

                    return lastName;
                });
            }
            set
            {
                // Storing any value, even an empty string, hides the computed fallback. Setting
                // null removes the stored value and brings the fallback back.
                SetData(value);
            }
        }

        /// <summary>
        /// Holds the Lync SIP URI, which the dictionary constructor fills from the "SIP" key; the
        /// DataRow constructor leaves it unset.
        /// </summary>
        public string Uri
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// Uses DisplayName, so the computed fallback shows here too, for example "LyncContact(Jo
        /// Doe)". A contact with no names gives "LyncContact()".
        /// </summary>
        public override string ToString()
        {
            return string.Format("LyncContact({0})", DisplayName);
        }

        /// <summary>
        /// This and the other DB-prefixed properties follow the common pattern, but neither
        /// constructor fills them. They hold values only after a caller sets them or Clone copies
        /// them.
        /// </summary>
        public string DBAPPLICATION
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DBNATIVEID
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DBPARENTID
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DBSERVER
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DBAPPVERSION
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DBINSTANCE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DBDATABASE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DBENTITYTYPE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// ID, like each field after it up to ICONINDEX, is loaded from the DataRow column of the
        /// same name.
        /// </summary>
        public string ID
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// NAME is filled from "LastName" by the dictionary constructor and is the second part of
        /// the DisplayName fallback.
        /// </summary>
        public string NAME
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// FIRSTNAME is filled from "FirstName" and is the first part of the DisplayName fallback.
        /// </summary>
        public string FIRSTNAME
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// TITLE can come either from the Lync "Title" information or from the row's TITLE column.
        /// </summary>
        public string TITLE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string SALUTATION
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CNOCOMPANY
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CNOPRIVATE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CNOMOBILE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CNOMAIN
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CNOOTHER
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CNOFAX
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CNOFAX2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// EMAIL1 is the only address field the Lync path fills, from "PrimaryEmailAddress"; EMAIL2
        /// and EMAIL3 come only from the row.
        /// </summary>
        public string EMAIL1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string EMAIL2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string EMAIL3
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string WEB
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// GetContactData reads Company and Department from Lync, but the dictionary constructor
        /// does not map them, so COMPANY and DEPARTMENT stay unset for contacts built from Lync.
        /// </summary>
        public string COMPANY
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string COMPANY2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DEPARTMENT
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string PRIVATE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string STREET1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string ZIP1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CITY1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string COUNTRY1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string STREET2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string ZIP2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CITY2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string COUNTRY2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string BIRTHDAY
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string ACCOUNTCODE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CUSTOMERNO
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string POSITION
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string NOTE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CATEGORY
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string STATE1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string STATE2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// USERDEF_1 through USERDEF_20 are twenty general-purpose fields read from columns of the
        /// same names; this class gives them no fixed meaning.
        /// </summary>
        public string USERDEF_1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_2
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_3
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_4
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_5
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_6
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_7
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_8
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_9
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_10
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_11
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_12
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_13
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_14
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_15
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_16
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_17
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_18
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_19
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string USERDEF_20
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// ADAPTER through ICONINDEX are the last fields loaded from the row. All are kept as text,
        /// including PRIORITY, FUZZYMATCH and HASPHOTO, and none is parsed here.
        /// </summary>
        public string ADAPTER
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string VDIR
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string DISTINGUISHEDNAME
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string ADAPTERCLASSIFICATION
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string PRIORITY
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string FUZZYMATCH
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string HASPHOTO
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string AGGREGATEDMATCH
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string ICONINDEX
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        /// <summary>
        /// Neither constructor reads APPINFO1 or the five properties after it. They carry values
        /// only when set directly or copied by Clone.
        /// </summary>
        public string APPINFO1
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string SELECTORDISPLAYNAME
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string SELECTORID
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string TEMP
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string WEATHERIMAGE
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }

        public string CREATENEWDATA
        {
            get
            {
                return GetData();
            }
            set
            {
                SetData(value);
            }
        }


        /// <summary>
        /// Builds a contact for one participant through GetContactData and the dictionary
        /// constructor. GetContactData returns an empty map for a null participant, but this method
        /// throws ArgumentNullException instead.
        /// </summary>
        internal static LyncContact Create(Participant a_participant)
        {
            if (a_participant == null) throw new ArgumentNullException("a_participant");

            var data = GetContactData(a_participant);
            return new LyncContact(data);
        }

        /// <summary>
        /// Collects participant data into a map whose keys match the dictionary constructor. A null
        /// participant yields an empty map, and a participant without a Contact yields at most the
        /// DisplayName entry.
        /// </summary>
        internal static Dictionary<string, string> GetContactData(Participant a_participant)
        {
            var data = new Dictionary<string, string>();

            if (a_participant == null)
                return data;

            // display name
            try
            {
                object participantDisplayName;
                // The participant's Name property seeds "DisplayName". Any exception while reading
                // it is swallowed so the remaining data can still be gathered.
                if (a_participant.Properties.TryGetValue(ParticipantProperty.Name, out participantDisplayName) && participantDisplayName != null)
                {
                    data["DisplayName"] = participantDisplayName.ToString();
                }
            }
            catch
            {
                // ignore
            }

            // further data
            var contact = a_participant.Contact;
            if (contact == null)
                return data;

            // Add cannot hit a duplicate key here, because only "DisplayName" can be present yet.
            // A null Uri is stored as null, which the constructor later turns into an unset Uri.
            data.Add("SIP", contact.Uri);

            // Each endpoint is stored under its type name, with the endpoint's display name as the
            // value. When several endpoints share a type, each overwrites the previous one, so the
            // last wins. The dictionary constructor does not read these keys.
            var list = contact.GetContactInformation(ContactInformationType.ContactEndpoints) as List<object>;
            if (list != null)
            {
                foreach (var o in list)
                {
                    try
                    {
                        var contactEndpoint = o as ContactEndpoint;
                        if (contactEndpoint != null)
                        {
                            data[contactEndpoint.Type.ToString()] = contactEndpoint.DisplayName;
                        }
                    }
                    catch
                    {
                        // ignore
                    }
                }
            }

            // Runs after the participant name and the endpoints, so a string DisplayName from the
            // contact replaces the participant's Name. Writing through the indexer overwrites
            // existing keys instead of throwing.
            foreach (var type in m_contactData)
            {
                try
                {
                    var value = contact.GetContactInformation(type);
                    // Non-string results, including null, are skipped and leave that key absent.
                    // If a type cannot be read, the exception is caught for that type alone and
                    // the loop goes on.
                    if (value is string)
                    {
                        data[type.ToString()] = value.ToString();
                    }
                }
                catch
                {
                    // ignore, this information is not available
                }
            }

            return data;
        }

        /// <summary>
        /// Returns one contact per participant, in participant order. It skips participants whose
        /// Contact is null and, when a filter is given, those for which the filter returns false. A
        /// null conversation gives an empty list. Each contact is built through GetContactData, so
        /// the same key mapping applies.
        /// </summary>
        internal static List<LyncContact> GetContacts(Microsoft.Lync.Model.Conversation.Conversation a_conversation, Func<Contact, bool> a_filter = null)
        {
            var contacts = new List<LyncContact>();

            if (a_conversation == null)
                return contacts;

            foreach (var participant in a_conversation.Participants)
            {
                var contact = participant.Contact;
                if (contact == null)
                    continue; // anonymous

                if (a_filter != null && !a_filter(contact))
                    continue; // filtered

                contacts.Add(new LyncContact(GetContactData(participant)));
            }
            return contacts;
        }

        /// <summary>
        /// Two contacts are equal when their stored fields match key for key under ordinal string
        /// comparison. IsReadOnly is ignored, and a computed DisplayName plays no part because it
        /// is never stored. For example, a contact with NAME "" stored differs from one with NAME
        /// unset, since their counts are 1 and 0.
        /// </summary>
        public bool Equals(LyncContact other)
        {
            // The class declares no == operator, so these two checks compare references.
            if (other == this) return true;
            if (other == null) return false;
            // With equal counts, finding every key of this contact in the other means both key
            // sets are identical.
            if (m_data.Count != other.m_data.Count) return false;

            foreach (var kvp in m_data)
            {
                string otherValue;
                if (!other.m_data.TryGetValue(kvp.Key, out otherValue))
                {
                    return false;
                }

                if (!string.Equals(kvp.Value, otherValue))
                {
                    return false;
                }
            }

            return true;
        }

        #region IClonable

        /// <summary>
        /// Creates a separate contact with the same stored fields, so later writes to one do not
        /// affect the other. If a_readonly is null the copy keeps this contact's flag; true or
        /// false overrides it. This is the only way shown to get a writable copy of a frozen
        /// contact.
        /// </summary>
        public LyncContact Clone(bool? a_readonly = null)
        {
            var result = new LyncContact();

            if (a_readonly != null)
            {
                result.IsReadOnly = a_readonly.Value;
            }
            else
            {
                result.IsReadOnly = this.IsReadOnly;
            }

            // Entries go straight into the new dictionary with TryAdd and bypass SetData, so
            // setting the flag first does not block filling a read-only copy.
            foreach (var kvp in m_data)
            {
                result.m_data.TryAdd(kvp.Key, kvp.Value);
            }

            return result;
        }

        /// <summary>
        /// The interface version passes no flag, so the copy keeps this contact's read-only state.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
