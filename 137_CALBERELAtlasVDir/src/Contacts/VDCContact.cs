/*
 * Holds one contact as a concurrent map from field name to VDCField, and exposes a typed property
 * for each well-known field by mapping directory attribute names such as "givenName" or "mail" to
 * property descriptors in two static lookup tables. Every write goes through AssignData and then
 * DoAssignData. These resolve the name to a template field and property, create, update or clear
 * the stored field under a lock on the map, collect the changed fields for FieldsChanged, raise
 * property notifications and finally recompute the derived "imAddress" field. Property getters
 * read through GetPropertyData, which can add an empty field on first read when a default is given
 * or an edit is pending. For data-contract serialization the map and adapter are copied into data
 * members before writing and replayed afterwards, filtered by a known-type list that AddKnownTypes
 * can extend.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts.Edit;
using CALBEREL.Atlas.VDir.Contacts.Reference;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using IExtensionCollection = System.ServiceModel.IExtensionCollection<CALBEREL.Atlas.VDir.Contacts.VDCContact>;
using static CALBEREL.Atlas.VDir.Contacts.VDCFieldExtensionMethods;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// VDir native provided Contact..
    /// </summary>
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class VDCContact : ATPropertyChangedBase, IExtensibleDataObject, IATExtensibleObject<VDCContact>, ICloneable
    {
        /// <summary>
        /// Static descriptors, one per typed property; the static constructor pairs most of them
        /// with a field name to build the lookup maps, and the notification calls below use them to
        /// name the changed property.
        /// </summary>
        public static readonly ATPropertyInfo XmppAddressProperty = ATPropertyInfo.Create<VDCContact>(c => c.XmppAddress);

        public static readonly ATPropertyInfo UserGuidProperty = ATPropertyInfo.Create<VDCContact>(c => c.UserGuid);

        public static readonly ATPropertyInfo SipAddressProperty = ATPropertyInfo.Create<VDCContact>(c => c.SipAddress);

        public static readonly ATPropertyInfo XmppAccountProperty = ATPropertyInfo.Create<VDCContact>(c => c.XmppAccount);

        public static readonly ATPropertyInfo IMAddressProperty = ATPropertyInfo.Create<VDCContact>(c => c.IMAddress);

        public static readonly ATPropertyInfo PictureProperty = ATPropertyInfo.Create<VDCContact>(c => c.Picture);

        public static readonly ATPropertyInfo HasPictureProperty = ATPropertyInfo.Create<VDCContact>(c => c.HasPicture);

        public static readonly ATPropertyInfo DisplayNameProperty = ATPropertyInfo.Create<VDCContact>(c => c.DisplayName);

        public static readonly ATPropertyInfo FirstNameProperty = ATPropertyInfo.Create<VDCContact>(c => c.FirstName);

        public static readonly ATPropertyInfo NameProperty = ATPropertyInfo.Create<VDCContact>(c => c.Name);

        public static readonly ATPropertyInfo TitleProperty = ATPropertyInfo.Create<VDCContact>(c => c.Title);

        public static readonly ATPropertyInfo PositionProperty = ATPropertyInfo.Create<VDCContact>(c => c.Position);

        public static readonly ATPropertyInfo SalutationProperty = ATPropertyInfo.Create<VDCContact>(c => c.Salutation);

        public static readonly ATPropertyInfo CompanyProperty = ATPropertyInfo.Create<VDCContact>(c => c.Company);

        public static readonly ATPropertyInfo DepartmentProperty = ATPropertyInfo.Create<VDCContact>(c => c.Department);

        public static readonly ATPropertyInfo CnoCompanyProperty = ATPropertyInfo.Create<VDCContact>(c => c.CnoCompany);

        public static readonly ATPropertyInfo CnoMobileProperty = ATPropertyInfo.Create<VDCContact>(c => c.CnoMobile);

        public static readonly ATPropertyInfo CnoPrivateProperty = ATPropertyInfo.Create<VDCContact>(c => c.CnoPrivate);

        public static readonly ATPropertyInfo CnoOtherProperty = ATPropertyInfo.Create<VDCContact>(c => c.CnoOther);

        public static readonly ATPropertyInfo CnoOther2Property = ATPropertyInfo.Create<VDCContact>(c => c.CnoOther2);

        public static readonly ATPropertyInfo CnoFaxProperty = ATPropertyInfo.Create<VDCContact>(c => c.CnoFax);

        public static readonly ATPropertyInfo CnoFax2Property = ATPropertyInfo.Create<VDCContact>(c => c.CnoFax2);

        public static readonly ATPropertyInfo EMail1Property = ATPropertyInfo.Create<VDCContact>(c => c.EMail1);

        public static readonly ATPropertyInfo EMail2Property = ATPropertyInfo.Create<VDCContact>(c => c.EMail2);

        public static readonly ATPropertyInfo EMail3Property = ATPropertyInfo.Create<VDCContact>(c => c.EMail3);

        public static readonly ATPropertyInfo WebProperty = ATPropertyInfo.Create<VDCContact>(c => c.Web);

        public static readonly ATPropertyInfo BirthdayProperty = ATPropertyInfo.Create<VDCContact>(c => c.Birthday);

        public static readonly ATPropertyInfo NoteProperty = ATPropertyInfo.Create<VDCContact>(c => c.Note);

        public static readonly ATPropertyInfo EntryIdProperty = ATPropertyInfo.Create<VDCContact>(c => c.EntryId);

        public static readonly ATPropertyInfo DistinguishedNameProperty = ATPropertyInfo.Create<VDCContact>(c => c.DistinguishedName);

        public static readonly ATPropertyInfo EditInfoProperty = ATPropertyInfo.Create<VDCContact>(c => c.EditInfo);

        public static readonly ATPropertyInfo RecordInfoProperty = ATPropertyInfo.Create<VDCContact>(c => c.RecordInfo);

        public static readonly ATPropertyInfo DataSourceProperty = ATPropertyInfo.Create<VDCContact>(c => c.DataSource);

        public static readonly ATPropertyInfo DocRefProperty = ATPropertyInfo.Create<VDCContact>(c => c.DocRef);

        public static readonly ATPropertyInfo ModificationTimeProperty = ATPropertyInfo.Create<VDCContact>(c => c.ModificationTime);

        public static readonly ATPropertyInfo FuzzyMatchProperty = ATPropertyInfo.Create<VDCContact>(c => c.FuzzyMatch);

        public static readonly ATPropertyInfo StreetProperty = ATPropertyInfo.Create<VDCContact>(c => c.Street);

        public static readonly ATPropertyInfo PostalCodeProperty = ATPropertyInfo.Create<VDCContact>(c => c.PostalCode);

        public static readonly ATPropertyInfo CityProperty = ATPropertyInfo.Create<VDCContact>(c => c.City);

        public static readonly ATPropertyInfo CountryProperty = ATPropertyInfo.Create<VDCContact>(c => c.Country);

        /// <summary>
        /// This descriptor and the next two have no field entry in CreateFieldToPropertyMapping;
        /// their properties are computed, and their changes are raised explicitly from
        /// UpdateOriginalAdapterRef and DoAssignData.
        /// </summary>
        public static readonly ATPropertyInfo OriginalAdapterRefProperty = ATPropertyInfo.Create<VDCContact>(c => c.OriginalAdapterRef);

        public static readonly ATPropertyInfo OriginalDistinguishedNameProperty = ATPropertyInfo.Create<VDCContact>(c => c.OriginalDistinguishedName);

        public static readonly ATPropertyInfo VDirOriginalDistinguishedNameProperty = ATPropertyInfo.Create<VDCContact>(c => c.VDirOriginalDistinguishedName);

        public static readonly ATPropertyInfo AdapterTypeProperty = ATPropertyInfo.Create<VDCContact>(c => c.AdapterType);

        public static readonly ATPropertyInfo AdapterDisplayNameProperty = ATPropertyInfo.Create<VDCContact>(c => c.AdapterDisplayName);

        public static readonly ATPropertyInfo SortPrefixProperty = ATPropertyInfo.Create<VDCContact>(c => c.SortPrefix);

        public static readonly ATPropertyInfo ProviderInfoProperty = ATPropertyInfo.Create<VDCContact>(c => c.ProviderInfo);

        /// <summary>
        /// Adapter this contact belongs to, set by the constructors and replaced from
        /// m_serializableAdapter on deserialization; AdapterRef throws while it is null.
        /// </summary>
        protected IVDCAdapter m_adapter;

        /// <summary>
        /// Data member holding a copy of m_data for serialization: filled by OnSerializing,
        /// replayed into m_data and set back to null by OnDeserialized.
        /// </summary>
        [DataMember]
        private Dictionary<string, VDCField> m_serializable;

        /// <summary>
        /// Adapter as written to the stream, in the form returned by VDCAdapter.ToWellKnown;
        /// OnDeserialized moves it into m_adapter and resets this to null.
        /// </summary>
        [DataMember]
        private IVDCAdapter m_serializableAdapter;

        /// <summary>
        /// Live field store keyed by field name (for example "sn"), not by property name. It is not
        /// a data member, so its content travels through m_serializable, and DoAssignData locks on
        /// it while changing a field.
        /// </summary>
        private readonly ConcurrentDictionary<string, VDCField> m_data = new ConcurrentDictionary<string, VDCField>();
        /// <summary>
        /// Raised with a map from field name to field for each assignment batch that changed
        /// something; a cleared field appears as its emptied stored object.
        /// </summary>
        public event EventHandler<ATEventArg<IReadOnlyDictionary<string, VDCField>>> FieldsChanged;

        /// <summary>
        /// Types the serializer may meet in the two data members. OnSerializing also drops any
        /// field whose runtime type is not in the active list, so a new field subclass must be
        /// registered here or through AddKnownTypes to be written.
        /// </summary>
        private static readonly Type[] m_knownTypesDefault = new Type[]
        {
                    typeof(VDCAdapter),
                    typeof(VDCField),
                    typeof(VDCFieldCallNumber),
                    typeof(VDCFieldEMail),
                    typeof(VDCFieldPicture),
                    typeof(VDCField<Boolean?>),
                    typeof(VDCField<DateTime?>),
                    typeof(VDCField<DateTime>),
                    typeof(Byte[]),
                    typeof(VDCFieldXmppAddress),
                    typeof(VDCField<ATUri>),
                    typeof(VDCFieldUri),
                    typeof(VDCFieldUserGuid),
                    typeof(VDCFieldSipAddress),
        };

        /// <summary>
        /// Extended list built by AddKnownTypes; while null, GetKnownTypes returns the default
        /// list.
        /// </summary>
        private static Type[] m_knownTypes = null;
        /// <summary>
        /// Null resets to the default list. Otherwise the new types are merged into the current
        /// list without duplicates, so calls accumulate: adding {A} and then {B} gives the default
        /// types followed by A and B.
        /// </summary>
        public static void AddKnownTypes(IEnumerable<Type> a_additionalKnownTypes)
        {
            if (a_additionalKnownTypes == null)
            {
                VDCContact.m_knownTypes = null;
            }
            else
            {
                List<Type> types = new List<Type>(VDCContact.GetKnownTypes());
                foreach (Type type in a_additionalKnownTypes)
                    if (!types.Contains(type))
                        types.Add(type);
                VDCContact.m_knownTypes = types.ToArray();
            }
        }

        /// <summary>
        /// Named by the KnownType attribute on the class, so the serializer calls it to get the
        /// list; it has to stay static, parameterless and return the types.
        /// </summary>
        public static Type[] GetKnownTypes()
        {
            return VDCContact.m_knownTypes ?? VDCContact.m_knownTypesDefault;
        }

        #region DataContract OnDeserialized and OnSerializing

        /// <summary>
        /// Runs after the serializer has filled the data members. Field entries are applied first,
        /// the adapter is restored next, and only then are the adapter notifications and imAddress
        /// recomputed, so both see the restored fields.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (m_data == null)
            {
                // The serializer creates the object without running constructors or field
                // initializers, so m_data arrives null; being readonly, it can only be set here by
                // reflection.
                typeof(VDCContact).GetField(nameof(m_data), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
                    .SetValue(this, new ConcurrentDictionary<string, VDCField>());
            }

            if (m_serializable != null)
            {
                // Each entry is replayed through DoAssignData with no change map, so neither
                // FieldsChanged nor property notifications fire, and an entry that cannot be
                // assigned is dropped.
                foreach (var item in m_serializable)
                {
                    //do not complain about errors while deserializing...
                    try
                    {
                        DoAssignData(item.Key, item.Value, null);
                    }
                    catch (Exception) { }
                }
                // Released once replayed so the restored m_data is the only copy of the fields.
                m_serializable = null;
            }

            if (m_serializableAdapter != null)
            {
                this.m_adapter = m_serializableAdapter;
                m_serializableAdapter = null;
            }

            // UpdateAdapter lets derived classes tie fields to the restored adapter; in this class
            // it only raises the adapter notifications.
            UpdateAdapter();
            // Called with no name, UpdateIMAddress skips its field filter and attempts to write
            // imAddress, setting it to ATUri.Empty when no IM field holds a usable address.
            UpdateIMAddress();
        }

        /// <summary>
        /// Snapshots m_data into m_serializable just before the data members are written.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            Dictionary<string, VDCField> dict = new Dictionary<string, VDCField>();

            Type[] knownTypes = VDCContact.GetKnownTypes();

            foreach (KeyValuePair<string, VDCField> item in m_data)
            {
                // imAddress is derived from the IM fields and rebuilt in OnDeserialized, so it is
                // not written.
                if (item.Key == "imAddress")
                    continue;
                // A field is written only if AllowSerialize accepts it and it is null or of an
                // exact known type; a field of an unregistered subclass is skipped rather than
                // making the serializer fail on an unknown type.
                if (AllowSerialize(item.Key, item.Value) && ((item.Value == null) || knownTypes.Contains(item.Value.GetType())))
                {
                    dict.Add(item.Key, item.Value);
                }
            }

            m_serializable = dict;
            // The adapter is written in the form VDCAdapter.ToWellKnown returns for it, not as the
            // live instance.
            m_serializableAdapter = VDCAdapter.ToWellKnown(m_adapter);
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        { }

        #endregion DataContract OnDeserialized and OnSerializing

        /// <summary>
        /// Initial values are assigned without FieldsChanged; each value may be a VDCField, a
        /// string or another value the mapped field type accepts, as DoAssignData converts them.
        /// Adapter notifications are raised after the data so they see the initial fields.
        /// </summary>
        public VDCContact(IVDCAdapter a_adapter, IReadOnlyDictionary<string, object> a_data = null)
        {
            m_adapter = a_adapter;
            if (a_data != null)
                AssignData(a_data, a_fireChanged: false);
            UpdateOriginalAdapterRef();
        }

        /// <summary>
        /// Fields are keyed by their Name while being assigned, so two fields with the same name
        /// make the dictionary conversion in AssignData throw.
        /// </summary>
        public VDCContact(IVDCAdapter a_adapter, IEnumerable<VDCField> a_data)
        {
            m_adapter = a_adapter;
            if (a_data != null)
                AssignData(a_data, a_fireChanged: false);
            UpdateOriginalAdapterRef();
        }

        /// <summary>
        /// Throws ApplicationException when no adapter is set; ToString, Equals and Clone read it
        /// and therefore throw in that case too.
        /// </summary>
        public IVDCAdapter AdapterRef
        {
            get
            {
                if (this.m_adapter == null)
                {
                    throw new ApplicationException("Invalid VDCContact Instance. Review Design");
                }

                return this.m_adapter;
            }
        }

        

        [ATSupportPropertyChanged]
        public IVDCAdapter OriginalAdapterRef => this.GetOriginalAdapterRef() ?? this.m_adapter ?? VDCAdapter.Unknown;

        /// <summary>
        /// Raises notifications for the derived properties that depend on the adapter. The VDir
        /// property is raised only when the contact has no vdirOriginalDistinguishedName value of
        /// its own, since only then does it fall through to the same sources as
        /// OriginalDistinguishedName.
        /// </summary>
        internal void UpdateOriginalAdapterRef()
        {
            this.RaisePropertyChanged<IVDCAdapter>(OriginalAdapterRefProperty, VDCAdapter.Unknown, this.OriginalAdapterRef);
            this.RaisePropertyChanged<string>(OriginalDistinguishedNameProperty);
            if (this.GetData("vdirOriginalDistinguishedName").GetValueOrDefault((string)null, VDCStringDisplay.Native) == null)
                this.RaisePropertyChanged<string>(VDirOriginalDistinguishedNameProperty);
        }

        [ATSupportPropertyChanged]
        public string OriginalDistinguishedName => this.GetOriginalDistinguishedName() ?? this.DistinguishedName.GetValueOrDefault("", VDCStringDisplay.Native);

        /// <summary>
        /// Order of preference: the raw vdirOriginalDistinguishedName field, which has no property
        /// mapping and is stored under that name, then the original distinguished name, then the
        /// contact's own distinguishedName, then an empty string.
        /// </summary>
        [ATSupportPropertyChanged]
        public string VDirOriginalDistinguishedName => this.GetData("vdirOriginalDistinguishedName").GetValueOrDefault((string)null, VDCStringDisplay.Native) ?? this.GetOriginalDistinguishedName() ?? this.DistinguishedName.GetValueOrDefault("", VDCStringDisplay.Native);

        /// <summary>
        /// Each getter passes its own name through CallerMemberName to GetPropertyData, which looks
        /// it up in the property-name map; without a default it returns null when the field is
        /// absent and no edit is pending.
        /// </summary>
        [ATSupportPropertyChanged]
        public VDCField SortPrefix => GetPropertyData<VDCField>();


        [ATSupportPropertyChanged]
        public VDCField ProviderInfo => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField AdapterType => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField AdapterDisplayName => GetPropertyData<VDCField>();

        /// <summary>
        /// The empty-string default makes GetPropertyData create and store an empty field on first
        /// read instead of returning null.
        /// </summary>
        [ATSupportPropertyChanged]
        public VDCFieldXmppAddress XmppAddress => GetPropertyData<VDCFieldXmppAddress>(()=> string.Empty);

        [ATSupportPropertyChanged]
        public VDCFieldSipAddress SipAddress => GetPropertyData<VDCFieldSipAddress>(() => string.Empty);

        [ATSupportPropertyChanged]
        public VDCFieldXmppAddress XmppAccount => GetPropertyData<VDCFieldXmppAddress>(()=> string.Empty);

        [ATSupportPropertyChanged]
        public VDCFieldXmppAddress IMAddress => GetPropertyData<VDCFieldXmppAddress>(()=>string.Empty);

        /// <summary>
        /// This is the internal unique identifier of the Contact
        /// </summary>
        [ATSupportPropertyChanged]
        public VDCFieldUserGuid UserGuid => GetPropertyData<VDCFieldUserGuid>(()=>ATUri.Empty);

        [ATSupportPropertyChanged]
        public VDCFieldPicture Picture => GetPropertyData<VDCFieldPicture>();

        /// <summary>
        /// The factory returns null, which is not a string, so the four-argument constructor is
        /// used with a null value; the field is still created and stored.
        /// </summary>
        [ATSupportPropertyChanged]
        public VDCField<Boolean?> HasPicture => GetPropertyData<VDCField<Boolean?>>(() => null);

        #region Well known properties

        [ATSupportPropertyChanged]
        public VDCField DisplayName => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField FirstName => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Name => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Title => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Position => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Salutation => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Company => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Department => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Street => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField PostalCode => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField City => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField Country => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCFieldCallNumber CnoCompany => GetPropertyData<VDCFieldCallNumber>();

        [ATSupportPropertyChanged]
        public VDCFieldCallNumber CnoMobile => GetPropertyData<VDCFieldCallNumber>();

        [ATSupportPropertyChanged]
        public VDCFieldCallNumber CnoPrivate => GetPropertyData<VDCFieldCallNumber>();

        [ATSupportPropertyChanged]
        public VDCFieldCallNumber CnoOther => GetPropertyData<VDCFieldCallNumber>();

        [ATSupportPropertyChanged]
        public VDCFieldCallNumber CnoOther2 => GetPropertyData<VDCFieldCallNumber>();

        [ATSupportPropertyChanged]
        public VDCFieldCallNumber CnoFax => GetPropertyData<VDCFieldCallNumber>();

        [ATSupportPropertyChanged]
        public VDCFieldCallNumber CnoFax2 => GetPropertyData<VDCFieldCallNumber>();

        [ATSupportPropertyChanged]
        public VDCFieldEMail EMail1 => GetPropertyData<VDCFieldEMail>();

        [ATSupportPropertyChanged]
        public VDCFieldEMail EMail2 => GetPropertyData<VDCFieldEMail>();

        [ATSupportPropertyChanged]
        public VDCFieldEMail EMail3 => GetPropertyData<VDCFieldEMail>();

        [ATSupportPropertyChanged]
        public VDCField Web => GetPropertyData<VDCField>();

        /// <summary>
        /// No default: the field is created on read only while an edit is pending, and then through
        /// the two-argument constructor with a null text.
        /// </summary>
        [ATSupportPropertyChanged]
        public VDCField<DateTime?> Birthday => GetPropertyData<VDCField<DateTime?>>();

        [ATSupportPropertyChanged]
        public VDCField Note => GetPropertyData<VDCField>();

        #region Non Standard Fields

        // those are used internally, but should not be 
        // exposed into the QDD!

        [ATSupportPropertyChanged]
        public VDCField EntryId => GetPropertyData<VDCField>();

        /// <summary>
        /// Always materialized on first read, which lets ToString and the distinguished-name
        /// properties call GetValueOrDefault on it without a null check.
        /// </summary>
        [ATSupportPropertyChanged]
        public VDCField DistinguishedName => GetPropertyData<VDCField>(() => string.Empty);

        [ATSupportPropertyChanged]
        public VDCField EditInfo => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField RecordInfo => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField DataSource => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField DocRef => GetPropertyData<VDCField>();

        [ATSupportPropertyChanged]
        public VDCField<DateTime> ModificationTime => GetPropertyData<VDCField<DateTime>>();

        /// <summary>
        /// Same null default as HasPicture, so a stored field with no value is created on first
        /// read.
        /// </summary>
        [ATSupportPropertyChanged]
        public VDCField<Boolean?> FuzzyMatch => GetPropertyData<VDCField<Boolean?>>(()=>null);

        #endregion Non Standard Fields

        #endregion

        #region Standard property conversion

        /// <summary>
        /// Keyed by field name, for example "givenName" to the pair of FirstNameProperty and the
        /// "givenName" template; both maps share the tuples built in the static constructor.
        /// </summary>
        private static readonly Dictionary<string, Tuple<ATPropertyInfo, VDCField>> m_mapFieldNameToPropertyField;

        /// <summary>
        /// Keyed by the descriptor's Name; ToField and GetPropertyData use it to turn a property
        /// name into its field template.
        /// </summary>
        private static readonly Dictionary<string, Tuple<ATPropertyInfo, VDCField>> m_mapPropertyNameToPropertyField;

        /// <returns>The property name, NULL if this is no well known property</returns>
        public static String ToProperty(string a_fieldName)
        {
            if (string.IsNullOrEmpty(a_fieldName))
                return null;

            if (m_mapFieldNameToPropertyField.TryGetValue(a_fieldName, out var x))
            {
                return x.Item1.Name;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as ToProperty, returning the whole descriptor so callers can reach its
        /// PropertyInfo.
        /// </summary>
        public static ATPropertyInfo ToPropertyInfo(string a_fieldName)
        {
            if (string.IsNullOrEmpty(a_fieldName))
                return null;

            if (m_mapFieldNameToPropertyField.TryGetValue(a_fieldName, out var x))
            {
                return x.Item1;
            }

            return null;
        }

        /// <summary>
        /// a_field must not be null, because its Name is read directly.
        /// </summary>
        public static String ToProperty(VDCField a_field)
        {
            return ToProperty(a_field.Name);
        }

        public static ATPropertyInfo ToPropertyInfo(VDCField a_field)
        {
            return ToPropertyInfo(a_field.Name);
        }

        public static VDCField ToField(string a_propertyOrFieldName)
        {
            return ToField(a_propertyOrFieldName, out string _);
        }

        /// <param name="a_propertyName">The property name, or NULL if a_propertyOrFieldName is no property name.</param>
        public static VDCField ToField(string a_propertyOrFieldName, out string a_propertyName)
        {
            a_propertyName = null;
            ATPropertyInfo info;
            var f = ToField(a_propertyOrFieldName, out info);
            if (info != null)
                a_propertyName = info.Name;
            return f;
        }

        /// <summary>
        /// Accepts either name form. A property name hits the property map and returns its template
        /// field; any other name is treated as a field name, its descriptor is looked up by field
        /// name, and the field comes from VDCFields.At. So "FirstName" and "givenName" both yield
        /// FirstNameProperty. Blank or whitespace names give null here, while ToPropertyInfo
        /// rejects only null or empty ones.
        /// </summary>
        public static VDCField ToField(string a_propertyOrFieldName, out ATPropertyInfo a_propertyInfo)
        {
            a_propertyInfo = null;
            if (string.IsNullOrWhiteSpace(a_propertyOrFieldName))
                return null;

            if (m_mapPropertyNameToPropertyField.TryGetValue(a_propertyOrFieldName, out var x))
            {
                a_propertyInfo = x.Item1;
                return x.Item2;
            }

            a_propertyInfo = ToPropertyInfo(a_propertyOrFieldName);
            return VDCFields.At(a_propertyOrFieldName); ;
        }

        #endregion standard property conversion

        /// <summary>
        /// Builds both lookup maps from one field-to-property list. C# runs the static field
        /// initializers before this body, so the descriptors used by CreateFieldToPropertyMapping
        /// already exist; a repeated field or property name makes Dictionary.Add throw and the type
        /// fail to initialize.
        /// </summary>
        static VDCContact()
        {
            m_mapFieldNameToPropertyField = new Dictionary<string, Tuple<ATPropertyInfo, VDCField>>();
            m_mapPropertyNameToPropertyField = new Dictionary<string, Tuple<ATPropertyInfo, VDCField>>();
            m_emtpyFields = new HashSet<string>();

            var dict = new Dictionary<VDCField, ATPropertyInfo>();
            CreateFieldToPropertyMapping(dict);

            foreach (var item in dict)
            {
                var propertyInfo = new Tuple<ATPropertyInfo, VDCField>(item.Value, item.Key);

                m_mapFieldNameToPropertyField.Add(item.Key.Name, propertyInfo);
                m_mapPropertyNameToPropertyField.Add(item.Value.Name, propertyInfo);
            }
        }

        /// <summary>
        /// Adding a well-known field needs a typed property, its descriptor and an entry here. The
        /// templates carry only a name, and the property's type decides which field class
        /// DoAssignData and GetPropertyData create for the name.
        /// </summary>
        private static void CreateFieldToPropertyMapping(Dictionary<VDCField, ATPropertyInfo> a_mapping)
        {
            a_mapping.Add(new VDCField("jpegPhoto", null), PictureProperty);
            a_mapping.Add(new VDCField("hasPhoto", null), HasPictureProperty);
            a_mapping.Add(new VDCField("givenName", null), FirstNameProperty);
            a_mapping.Add(new VDCField("displayName", null), DisplayNameProperty);
            a_mapping.Add(new VDCField("sn", null), NameProperty);
            a_mapping.Add(new VDCField("title", null), TitleProperty);
            a_mapping.Add(new VDCField("personalTitle", null), PositionProperty);
            a_mapping.Add(new VDCField("salutation", null), SalutationProperty);
            a_mapping.Add(new VDCField("company", null), CompanyProperty);
            a_mapping.Add(new VDCField("department", null), DepartmentProperty);
            a_mapping.Add(new VDCField("telephoneNumber", null), CnoCompanyProperty);
            a_mapping.Add(new VDCField("mobile", null), CnoMobileProperty);
            a_mapping.Add(new VDCField("homePhone", null), CnoPrivateProperty);
            a_mapping.Add(new VDCField("telephoneNumber2", null), CnoOtherProperty);
            a_mapping.Add(new VDCField("telephoneNumber3", null), CnoOther2Property);
            a_mapping.Add(new VDCField("facsimileTelephoneNumber", null), CnoFaxProperty);
            a_mapping.Add(new VDCField("facsimileTelephoneNumber2", null), CnoFax2Property);
            a_mapping.Add(new VDCField("mail", null), EMail1Property);
            a_mapping.Add(new VDCField("mail2", null), EMail2Property);
            a_mapping.Add(new VDCField("mail3", null), EMail3Property);
            a_mapping.Add(new VDCField("notice", null), NoteProperty);
            a_mapping.Add(new VDCField("birthdate", null), BirthdayProperty);
            a_mapping.Add(new VDCField("contactUrl", null), WebProperty);
            a_mapping.Add(new VDCField("intuserguid", null), UserGuidProperty);
            a_mapping.Add(new VDCField("entryID", null), EntryIdProperty);
            a_mapping.Add(new VDCField("distinguishedName", null), DistinguishedNameProperty);
            a_mapping.Add(new VDCField("editInfo", null), EditInfoProperty);
            a_mapping.Add(new VDCField("recordInfo", null), RecordInfoProperty);
            a_mapping.Add(new VDCField("dataSource", null), DataSourceProperty);
            a_mapping.Add(new VDCField("docref", null), DocRefProperty);
            a_mapping.Add(new VDCField("xmppAddress", null), XmppAddressProperty);
            a_mapping.Add(new VDCField("sipAddress", null), SipAddressProperty);
            a_mapping.Add(new VDCField("xmppAccount", null), XmppAccountProperty);
            a_mapping.Add(new VDCField("imAddress", null), IMAddressProperty);
            a_mapping.Add(new VDCField("modificationTime", null), ModificationTimeProperty);
            a_mapping.Add(new VDCField("fuzzyMatch", null), FuzzyMatchProperty);
            a_mapping.Add(new VDCField("streetAddress", null), StreetProperty);
            a_mapping.Add(new VDCField("postalCode", null), PostalCodeProperty);
            a_mapping.Add(new VDCField("l", null), CityProperty);
            a_mapping.Add(new VDCField("co", null), CountryProperty);
            a_mapping.Add(new VDCField("adapterDisplayName", null), AdapterDisplayNameProperty);
            a_mapping.Add(new VDCField("adapterType", null), AdapterTypeProperty);
            a_mapping.Add(new VDCField("sortPrefix", null), SortPrefixProperty);
            a_mapping.Add(new VDCField("providerInfo", null), ProviderInfoProperty);
        }

        private void DoCreateFieldToPropertyMapping<T>(Dictionary<VDCField, string> a_mapping, string a_field, Expression<Func<T>> propertyExpression)
        {
            var memberExpression = propertyExpression.Body as System.Linq.Expressions.MemberExpression;
            a_mapping.Add(new VDCField(a_field, null), memberExpression .Member.Name);
        }

        #region Values
        public IEnumerable<VDCField> Data => m_data.Values;

        /// <summary>
        /// Indexed by field name, not property name; the getter returns null when the field is
        /// absent.
        /// </summary>
        public VDCField this[string a_fieldName]
        {
            get => this.GetData(a_fieldName);
            set => this.AddOrUpdateData(a_fieldName, value);
        }

        /// <summary>
        /// Clearing empties field objects in place instead of removing them, so this stays false
        /// after Clear.
        /// </summary>
        public bool IsEmpty => m_data.Count == 0;

        /// <summary>
        /// Returns the stored field for the calling property or, when it is absent, creates one
        /// only if a default factory was given or an edit is pending. The Lazy defers the
        /// edit-extension lookup, so it is skipped when the field exists or a default is given. A
        /// string default selects the (name, text) constructor, with an empty string passed as
        /// null; any other default selects (name, null, value, false). The new field bypasses
        /// DoAssignData, so no change notification is raised for it.
        /// </summary>
        protected T GetPropertyData<T>(Func<object> a_createDefault = null, [CallerMemberName] string a_propertyName = null)
            where T : VDCField
        {
            T value = null;
            if (m_mapPropertyNameToPropertyField.TryGetValue(a_propertyName, out var fieldData))
            {
                value = this.GetData<T>(fieldData.Item2.Name);
                var contactEdit = new Lazy<Edit.VDCContactEditExtension>(() => Edit.VDCContactEditExtension.Lookup(this));
                if (value == null)
                {
                    if (a_createDefault != null || contactEdit.Value != null && contactEdit.Value.IsEditPending(this))
                    {
                        object @default = string.Empty; // define an empty string as the default default.
                        if (a_createDefault != null)
                            @default = a_createDefault();

                        if (@default is string)
                        {
                            if ((string)@default == string.Empty)
                            {
                                value = (T)Activator.CreateInstance(fieldData.Item1.Info.PropertyType, new object[] { fieldData.Item2.Name, null });
                            }
                            else
                            {
                                value = (T)Activator.CreateInstance(fieldData.Item1.Info.PropertyType, new object[] { fieldData.Item2.Name, (string)@default });
                            }
                        }
                        else
                            value = (T)Activator.CreateInstance(fieldData.Item1.Info.PropertyType, new object[] { fieldData.Item2.Name, null, @default, false });

                        // GetOrAdd returns the field another thread may have stored first, so the
                        // caller gets the instance held in m_data rather than a discarded copy.
                        value = (T)m_data.GetOrAdd(fieldData.Item2.Name, value);
                        // Runs after the field is stored, so UpdateFieldExtensions can see the new
                        // field in m_data.
                        if (contactEdit.Value != null && contactEdit.Value.IsEditPending(this))
                        {
                            contactEdit.Value.UpdateFieldExtensions(this);
                        }
                        return value;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns null both when the field is missing and when it is stored with another type,
        /// since the as cast yields null.
        /// </summary>
        public T GetData<T>(string a_fieldName) where T : VDCField
        {
            if (m_data.TryGetValue(a_fieldName, out var data))
                return data as T;
            return null;
        }

        /// <summary>
        /// Output order follows a_fieldNames; with a_includeNull, missing names and type mismatches
        /// add null so positions line up, for example names [a, b] with only b stored give [null,
        /// b].
        /// </summary>
        public List<T> GetData<T>(IEnumerable<string> a_fieldNames, bool a_includeNull=false) where T : VDCField
        {
            var result = new List<T>();
            foreach (var fieldName in a_fieldNames)
            {
                if (m_data.TryGetValue(fieldName, out var data))
                {
                    var item = data as T;
                    if (item != null || a_includeNull)
                        result.Add(item);
                }
                else if (a_includeNull)
                    result.Add(null);
            }
            return result;
        }

        public bool ContainsData(string a_fieldName)
        {
            return m_data.ContainsKey(a_fieldName);
        }

        /// <summary>
        /// A null name makes the concurrent dictionary throw ArgumentNullException.
        /// </summary>
        public VDCField GetData(string a_fieldName)
        {
            if (m_data.TryGetValue(a_fieldName, out var data))
                return data;
            return null;
        }

        public List<VDCField> GetData(IEnumerable<string> a_fieldNames, bool a_includeNull = false)
        {
            var result = new List<VDCField>();
            foreach (var fieldName in a_fieldNames)
            {
                if (m_data.TryGetValue(fieldName, out var data))
                    result.Add(data);
                else if (a_includeNull)
                    result.Add(null);
            }
            return result;
        }

        /// <summary>
        /// Every requested name gets a key, with null for a missing field; a repeated name makes
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, VDCField> GetDataTable(IEnumerable<string> a_fieldNames)
        {
            var result = new Dictionary<string, VDCField>();
            foreach (var fieldName in a_fieldNames)
            {
                if (m_data.TryGetValue(fieldName, out var data))
                    result.Add(fieldName, data);
                else
                    result.Add(fieldName, null);
            }
            return result;
        }

        /// <summary>
        /// Assigns null to every stored name, which empties the fields but keeps their keys. The
        /// imAddress key is refused by DoAssignData, but clearing the IM fields makes
        /// UpdateIMAddress reset it to empty.
        /// </summary>
        internal protected void Clear(bool a_firePropertyChanged = true)
        {
            var dict = new Dictionary<string, Object>();
            foreach (var fieldName in m_data.Keys)
                dict.Add(fieldName, null);
            AssignData(dict, a_firePropertyChanged);
        }

        /// <summary>
        /// A null name throws; a name with no stored field, or an already empty one, changes
        /// nothing and raises no event.
        /// </summary>
        protected internal void ClearField(string a_fieldName, bool a_firePropertyChanged = true)
        {
            if (a_fieldName == null)
                throw new ArgumentNullException(nameof(a_fieldName));
            var dict = new Dictionary<string, Object>();
            dict.Add(a_fieldName, null);
            AssignData(dict, a_firePropertyChanged);
        }

        /// <summary>
        /// Duplicate names in the list make Dictionary.Add throw before anything is assigned.
        /// </summary>
        protected internal void ClearFields(IEnumerable<string> a_fieldNames, bool a_firePropertyChanged = true)
        {
            if (a_fieldNames == null || a_fieldNames.Count() == 0)
                return;
            var dict = new Dictionary<string, Object>();
            a_fieldNames.ForEach(f => dict.Add(f, null));
            AssignData(dict, a_firePropertyChanged);
        }

        /// <summary>
        /// Will return the already loaded Picture in the base implementation. 
        /// The Contacts are loaded without Picture during Search operations to accelerate the search
        /// op. If a user select a contact from a list to view details the picture may be asynchronously loaded.
        /// </summary>
        /// <param name="a_cancellationToken"></param>
        /// <returns></returns>
        public virtual Task<VDCFieldPicture> LoadPictureAsync(CancellationToken? a_cancellationToken = default)
        {
            // The base returns a completed task carrying the Picture already loaded, which may be
            // null.
            return Task.FromResult(Picture);
        }

        /// <summary>
        /// This will actively (and asynchronously) fetch all data required by the passed property list.
        /// In a base implementation it will do nothing, the properties commonly fetch their data themselves.
        /// <para>
        /// You should prefer using <see cref="LoadPictureAsync"/> that uses a less resource consuming
        /// search attribute.
        /// </para>
        /// </summary>
        /// <param name="a_properties"></param>
        /// <param name="a_cancellationToken"></param>
        /// <returns></returns>
        public virtual Task LoadDataAsync(List<string> a_properties, CancellationToken? a_cancellationToken = default)
        {
            // The base completes at once without loading anything.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Applies every entry even when some fail: the first exception is kept and rethrown only
        /// when a_throw is set, after FieldsChanged has fired for the entries that succeeded.
        /// FieldsChanged is raised while still inside the SuspendPropertyChanged scope.
        /// </summary>
        protected internal void AssignData(IReadOnlyDictionary<string, Object> a_data, bool a_fireChanged = true, bool a_throw = false)
        {
            var changed = a_fireChanged ? new Dictionary<string, VDCField>() : null;
            Exception exception = null;
            using (this.SuspendPropertyChanged())
            {
                foreach (var item in a_data)
                {
                    try
                    {
                        DoAssignData(item.Key, item.Value, changed);
                    }
                    catch (Exception ex)
                    {
                        if (exception == null)
                            exception = ex;
                    }
                }

                // changed is null only when a_fireChanged is false, and the && test stops before
                // it is read.
                if (a_fireChanged && changed.Count > 0)
                {
                    ATCSServices.SaveInvoke(FieldsChanged, this, () => new ATEventArg<IReadOnlyDictionary<string, VDCField>>(changed));
                }

                if (a_throw && exception != null)
                    throw exception;
            }
        }

        /// <summary>
        /// Fields are keyed by Name, so two fields with the same name make ToDictionary throw.
        /// </summary>
        protected internal void AssignData(IEnumerable<VDCField> a_data, bool a_fireChanged = true)
        {
            AssignData(a_data.ToDictionary(x => x.Name, x => (Object)x), a_fireChanged);
        }

        protected internal void AssignData(IReadOnlyDictionary<string, VDCField> a_data, bool a_fireChanged = true)
        {
            AssignData(a_data.ToDictionary(x => x.Key, x => (Object)x.Value), a_fireChanged);
        }

        /// <summary>
        /// Routes to the single-name overload, which neither suspends property notifications nor
        /// catches exceptions.
        /// </summary>
        protected internal void AssignData(VDCField a_data, bool a_fireChanged = true)
        {
            if (a_data == null)
                return;
            AssignData(a_data.Name, a_data, a_fireChanged);
        }

        /// <summary>
        /// Re-announces the current stored fields without changing them; names with no stored field
        /// are left out, and the event map is keyed by each field's Name.
        /// </summary>
        protected internal void RaiseFieldsChanged(IEnumerable<string> a_fieldNames, bool a_includeNull = false)
        {
            if (a_fieldNames == null)
                return;
            var data = GetData(a_fieldNames, false);
            ATCSServices.SaveInvoke(FieldsChanged, this, () => new ATEventArg<IReadOnlyDictionary<string, VDCField>>(data.ToDictionary(x=>x.Name, x=>x)));
        }

        /// <summary>
        /// With a_includeNull the event fires even for a missing field, carrying null under the
        /// requested name.
        /// </summary>
        protected internal void RaiseFieldChanged(string a_fieldName, bool a_includeNull = false)
        {
            if (String.IsNullOrEmpty(a_fieldName))
                return;
            var data = GetData(a_fieldName);
            if (data == null && !a_includeNull)
                return;
            ATCSServices.SaveInvoke(FieldsChanged, this, () => new ATEventArg<IReadOnlyDictionary<string, VDCField>>(new Dictionary<string, VDCField>() { { a_fieldName,data } }));
        }

        /// <summary>
        /// If derived classes define any sort of dependencies between an adapter and the fields
        /// the contact holds, s/o add up to the contact then they should override this and call
        /// the base implementation....
        /// </summary>
        virtual protected void UpdateAdapter()
        {
            // Called from OnDeserialized after the adapter is restored.
            UpdateOriginalAdapterRef();
        }

        /// <summary>
        /// Consulted for each stored field in OnSerializing; a false result drops the field from
        /// the written data.
        /// </summary>
        virtual protected bool AllowSerialize(String a_name, VDCField a_field)
        {
            return true;
        }

        /// <summary>
        /// Unlike the dictionary overload, it does not suspend property notifications, and
        /// exceptions from DoAssignData reach the caller. FieldsChanged fires only when
        /// DoAssignData reports a change.
        /// </summary>
        protected internal void AssignData(string a_name, Object a_value, bool a_fireChanged = true)
        {
            var changed = a_fireChanged ? new Dictionary<string, VDCField>() : null;
            if (DoAssignData(a_name, a_value, changed) && a_fireChanged)
            {
                ATCSServices.SaveInvoke(FieldsChanged, this, () => new ATEventArg<IReadOnlyDictionary<string, VDCField>>(changed));
            }
        }

        /// <summary>
        /// Wraps the core assignment: blank names throw, imAddress is refused unless written by
        /// UpdateIMAddress, and the core runs under a lock on m_data so concurrent writers change
        /// fields one at a time. The property notification is raised only when a change map is
        /// given, so assignments from the constructors and deserialization stay silent. Returns
        /// true when something was stored or cleared.
        /// </summary>
        private bool DoAssignData(string a_name, Object a_value, Dictionary<string, VDCField> a_changed, bool fromUpdateIMAddress = false)
        {
            if (string.IsNullOrWhiteSpace(a_name))
                throw new ArgumentNullException(nameof(a_name));

            if (a_name == "imAddress" && !fromUpdateIMAddress)
            {
                // never assign this from outside UpdateIMAddress!
                // Why? Think about a field that assigns data after imAddress while foreaching over Data collection.
                // This will lead to msg: "Collection modified"
                // and can neverbe fixed. So if a field is modified after imAddress has changed we won't
                // be able to fix this. We could never get a valid imAddress then. Therefore we will
                // calculate the imAddress in the the UpdateIMAddress function. This is guaranteed being 
                // the last function executed in a DoAssignData function.
                // To make a long story short: NO METHOD SHALL REFER TO THIS MY NAME :-)
                return false;
            }
            ATPropertyInfo propertyInfo = null;
            // The notifications below run after the lock is released, so their handlers do not
            // hold it.
            lock (m_data)
            {
                if (!DoAssignData(a_name, a_value, a_changed, out propertyInfo))
                    return false;
            }

            if (a_changed != null && propertyInfo != null)
            {
                this.RaisePropertyChanged<VDCField>(propertyInfo);
            }

            // This field has no property mapping, so its derived property is raised here by name,
            // even when no change map is given.
            if (String.Equals(a_name, "vdirOriginalDistinguishedName"))
            {
                this.RaisePropertyChanged<string>(VDirOriginalDistinguishedNameProperty);
            }

            // This must stay the last step: it may recompute "imAddress" from the field just
            // assigned, and it returns at once unless the field name of a_name is one of
            // VDCFields.IMFieldNames.
            UpdateIMAddress(ToField(a_name)?.Name ?? a_name, a_changed);
            return true;
        }

        /// <summary>
        /// Resolves the name to a template and descriptor, then handles three value kinds. Null
        /// clears the stored field in place. A VDCField is stored as given. A string or other value
        /// becomes the property's field type through its (name, text) or (name, null, value, true)
        /// constructor, while a name with no mapping accepts only strings, as a plain VDCField.
        /// Returns false when nothing changed or conversion failed.
        /// </summary>
        private bool DoAssignData(string a_name, Object a_value, Dictionary<string, VDCField> a_changed, out ATPropertyInfo a_propertyInfo)
        {
            var field = ToField(a_name, out a_propertyInfo);
            if (field == null)
            {
                if (string.IsNullOrWhiteSpace(a_name))
                    throw new ArgumentOutOfRangeException(nameof(a_name), a_name, "Invalid name.");
                // When no template exists, the name is used as is for a plain untyped field.
                field = new VDCField(a_name, null);
            }
            PropertyInfo info = null;
            if (a_propertyInfo != null)
                info = a_propertyInfo.Info;

            VDCField oldField = null;
            VDCField newField = null;

            m_data.TryGetValue(field.Name, out oldField);
            // Clearing an absent or already empty field reports no change, so clearing twice
            // raises one event.
            if (a_value == null)
            {
                // clear de dato...
                if (oldField == null || oldField.IsEmpty)
                    return false;
                oldField.Clear();
            }
            else
            {
                if (a_value is VDCField vdcXX)
                {
                    newField = vdcXX;
                    if (oldField == null)
                    {
                        if (info != null)
                        {
                            // When nothing is stored yet, a field supplied for a mapped property
                            // must have exactly the property's type, not a subclass, and the
                            // template's field name: a VDCField named "givenName" passed as
                            // "FirstName" is accepted, one named "FirstName" is not.
                            if (newField.GetType() != info.PropertyType)
                                throw new ArgumentOutOfRangeException(nameof(a_value), newField.GetType(), $"Invalid valuetype for VDCContact property '{a_propertyInfo}' {field}");
                            if (newField.Name != field.Name)
                                throw new ArgumentOutOfRangeException(nameof(a_value), newField.Name, $"Invalid valuename for VDCContact property '{a_propertyInfo}' {field}");
                        }
                    }
                }
                else if (a_value is string)
                {
                    if (info != null)
                    {
                        try
                        {
                            // A string the field type's constructor rejects is dropped without an
                            // exception, and the method reports no change.
                            newField = (VDCField)Activator.CreateInstance(info.PropertyType, field.Name, a_value);
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    else
                    {
                        newField = new VDCField(field.Name, a_value.ToString());
                    }
                }
                else
                {
                    // Values other than strings and fields are accepted only for mapped
                    // properties, whose field type knows how to hold them; for other names this
                    // throws.
                    if (info == null)
                        throw new ArgumentOutOfRangeException(nameof(a_value), a_value.GetType(), $"Invalid valuetype for VDCContact field '{field.ToString()}'");

                    try
                    {
                        newField = (VDCField)Activator.CreateInstance(info.PropertyType, field.Name, null, a_value, true);
                    }
                    catch
                    {
                        return false;
                    }
                }

                // Passing the very instance already stored is not a change; a writable mapped
                // property is still set to it.
                if (oldField != null && (object)oldField == (object)newField)
                {
                    if ((info != null) && (info.CanWrite))
                        info.SetValue(this, newField);
                    return false;
                }
                else if (oldField == null)
                {
                    // The supplied field object itself is stored, so the caller's VDCField becomes
                    // the contact's own, and later assignments change that same instance in place.
                    if (!m_data.TryAdd(newField.Name, newField))
                        return false;
                    if ((info != null) && (info.CanWrite))
                        info.SetValue(this, newField);
                }
                else if (newField != null)
                {
                    // An existing field is updated in place through Assign, keeping its identity
                    // for anyone holding it; equal content counts as no change.
                    if (oldField.Equals(newField))
                        return false;

                    oldField.Assign(newField);

                    // Only an update of an existing jpegPhoto field with a non-empty picture adds
                    // hasPhoto = true, and only when hasPhoto is not stored yet; the first
                    // insertion of jpegPhoto does not add it.
                    if (newField.Name == "jpegPhoto" && !newField.IsEmpty)
                    {
                        if (!m_data.ContainsKey("hasPhoto"))
                        {
                            var f = new VDCField<Boolean?>("hasPhoto", (string)null, true, true);
                            if (m_data.TryAdd(f.Name, f) && a_changed != null)
                                a_changed[f.Name] = f;
                        }
                    }
                }
            }

            // For a clear, the emptied stored field is the one reported.
            if (a_changed != null)
            {
                if (newField != null)
                    a_changed[newField.Name] = newField;
                else
                    a_changed[oldField.Name] = oldField;
            }

            // adapterId has no property mapping, so a change to it refreshes the adapter
            // notifications here, while still inside the caller's lock.
            if (field.Name == "adapterId")
            {
                UpdateOriginalAdapterRef();
            }

            return true;
        }

        /// <summary>
        /// Sets imAddress from the first name in VDCFields.IMFieldNames whose value is a valid
        /// non-empty SIP uri, or converts to one through TryConvert; if none qualifies, imAddress
        /// becomes ATUri.Empty. A changed name outside that list returns at once. The writes pass
        /// fromUpdateIMAddress so the guard in DoAssignData lets them through, and they use the
        /// same change map so imAddress is reported in the same FieldsChanged event.
        /// </summary>
        private void UpdateIMAddress(string a_changedName = null, Dictionary<string, VDCField> a_changed = null)
        {
            if ((a_changedName != null) && (!VDCFields.IMFieldNames.Contains(a_changedName)))
                return;

            foreach (var fieldName in VDCFields.IMFieldNames)
            {
                var uri = GetData(fieldName).TryGetValueOrDefault<ATUri>((ATUri)null);
                if (ATUri.IsUriValidAndNotEmpty(uri, true, ATUri.UriKind.Sip))
                {
                    DoAssignData("imAddress", uri, a_changed, true);
                    return;
                }
                else if (uri != null)
                {
                    var test = uri.TryConvert(ATUri.UriKind.Sip);
                    if (test?.Item1 == true)
                    {
                        DoAssignData("imAddress", test.Item2, a_changed, true);
                        return; ;
                    }
                }
            }
            DoAssignData("imAddress", ATUri.Empty, a_changed, true);
        }


        /// <summary>
        /// Builds a new contact with only the fields VDCFields.Contains accepts or whose name
        /// appears in a_wellKnownFields, and with the adapter converted by VDCAdapter.ToWellKnown;
        /// a_originalAdapter picks OriginalAdapterRef over AdapterRef. Without a_cloneFields the
        /// new contact stores the same field objects, so changes to them show in both. imAddress is
        /// not copied but rebuilt by the constructor when an IM field is kept.
        /// </summary>
        public static VDCContact ToWellKnown(VDCContact a_contact, bool a_originalAdapter = true, IReadOnlyList<VDCField> a_wellKnownFields = null, bool a_cloneFields = false)
        {
            if (a_contact == null)
                return a_contact;
            if (a_wellKnownFields == null)
                a_wellKnownFields = VDCFields.EmptyFields;
            var data = a_contact.Data;
            data = data.Where(f => VDCFields.Contains(f) || a_wellKnownFields.Contains(f, VDCField.CompareByName));
            if (a_cloneFields)
            {
                data = data.Select(f => f.Clone());
            }
            return new VDCContact(VDCAdapter.ToWellKnown(a_originalAdapter ? a_contact.OriginalAdapterRef : a_contact.AdapterRef), data);
        }

        /// <summary>
        /// Empty name set used as the default filter, so only fields VDCFields.Contains accepts are
        /// kept.
        /// </summary>
        private static readonly HashSet<string> m_emtpyFields;

        /// <summary>
        /// Same as the list overload, but the extra names are matched as strings in a hash set
        /// instead of by field comparison.
        /// </summary>
        public static VDCContact ToWellKnown(VDCContact a_contact, bool a_originalAdapter, HashSet<string> a_wellKnownFields, bool a_cloneFields = false)
        {
            if (a_contact == null)
                return a_contact;
            if (a_wellKnownFields == null)
                a_wellKnownFields = VDCContact.m_emtpyFields;
            var data = a_contact.Data;
            data = data.Where(f => VDCFields.Contains(f) || a_wellKnownFields.Contains(f.Name));
            if (a_cloneFields)
            {
                data = data.Select(f => f.Clone());
            }
            return new VDCContact(VDCAdapter.ToWellKnown(a_originalAdapter ? a_contact.OriginalAdapterRef : a_contact.AdapterRef), data);
        }

        /// <summary>
        /// Reads AdapterRef, so it throws for a contact without an adapter.
        /// </summary>
        public override String ToString()
        {
           return $"VDCContact({this.GetDisplayName()}, dn={this.DistinguishedName.GetValueOrDefault("", VDCStringDisplay.Native)}{this.GetOriginalDistinguishedName()}, provider={this.AdapterRef.Provider})";
        }

        /// <summary>
        /// Equal when both adapters have the same Id and both hold the same field names with equal
        /// fields; counts must match, so an empty stored field differs from an absent one. Reading
        /// AdapterRef throws when either contact has no adapter.
        /// </summary>
        public bool Equals(VDCContact a_other)
        {
            if (Object.ReferenceEquals(a_other, this))
                return true;
            if (Object.ReferenceEquals(a_other, null))
                return false;
            if (this.AdapterRef.Id != a_other.AdapterRef.Id)
                return false;
            if (a_other.m_data.Count != m_data.Count)
                return false;
            foreach (var item in a_other.Data)
            {
                VDCField x;
                if (!m_data.TryGetValue(item.Name, out x) || !item.Equals(x))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Two nulls are equal and a null first argument with a non-null second is not; a null
        /// second argument reaches the instance method, which returns false.
        /// </summary>
        public static bool Equals(VDCContact a_contact1, VDCContact a_contact2)
        {
            if (Object.ReferenceEquals(a_contact1, a_contact2))
                return true;
            if (Object.ReferenceEquals(a_contact1, null))
                return false;
            return a_contact1.Equals(a_contact2);
        }
        #endregion

        #region Extensions
        /// <summary>
        /// Part of IExtensibleDataObject: the serializer keeps data members it does not recognise
        /// here and writes them back on the next serialization.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #region IExtensibleObject<VDCContact> Implementation
        /// <summary>
        /// Created on first access to Extensions; HasExtensions and ClearExtensions read it without
        /// creating it.
        /// </summary>
        private IExtensionCollection m_extensions;

        public IExtensionCollection Extensions
        {
            get
            {
                if (m_extensions == null)
                {
                    // The new collection is installed only if none exists yet, so concurrent first
                    // reads get the same collection, and a thread that loses the race drops its
                    // own.
                    Interlocked.CompareExchange(ref m_extensions, new System.ServiceModel.ExtensionCollection<VDCContact>(this), null);
                }
                return m_extensions;
            }
        }

        /// <summary>
        /// Does not create the collection, unlike Extensions.
        /// </summary>
        public bool HasExtensions => (m_extensions != null) && (m_extensions.Count > 0);

        public void ClearExtensions()
        {
            if (m_extensions != null)
                m_extensions.Clear();
        }
        #endregion
        #endregion

        /// <param name="a_newAdapter">If null, the existing adapter-ref is used</param>
        public virtual VDCContact Clone(IVDCAdapter a_newAdapter = null, Func<string, bool> a_filterData = null)
        {
            // Each kept field is cloned, so the copy does not share field objects with this
            // contact; a_filterData receives field names and keeps those for which it returns
            // true. Extensions are not copied, and reading AdapterRef throws when no adapter is
            // passed and this contact has none.
            if (a_newAdapter == null)
                a_newAdapter = this.AdapterRef;
            Dictionary<string, object> newData;
            if (a_filterData == null)
            {
                newData = Data.ToDictionary(f => f.Name, f => (object)f.Clone());
            }
            else
            {
                newData = new Dictionary<string, object>();
                foreach (var item in Data)
                    if (a_filterData(item.Name))
                        newData.Add(item.Name, item.Clone());
            }
            return new VDCContact(a_newAdapter, newData);
        }

        /// <summary>
        /// Copies all fields and keeps the current adapter.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone(null, null);
        }
    }
}
