/*
 * Models a named dial-parameter template that belongs to an ATTDPConfig root and owns nine fixed
 * regexp lists, and converts it to and from XML and ATTDialParamObjectSerial records. The
 * constructor builds the lists once and exposes them through a read-only collection. A change
 * notification for any property other than IsDirty marks the template dirty, which is passed up to
 * the root; clearing the flag is passed down to every list. CreateNew registers the template with
 * the root and validates its name, removing it again if either step throws. CreateCopy writes this
 * template to an XML element and loads that into a fresh template, keeping the fresh identity.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Config;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Telephony.DialParam
{
    /// <summary>
    /// set of RegExp lists that can assigned to telephone systems
    /// </summary>
    public class ATTDPTemplate : ATPropertyChangedBase, IATTDPRegExpListOwner, IATTDPConfigInternal, IATTDPConfigBase
    {
        #region Static members

        /// <summary>
        /// Descriptors used with AutoSet and OnPropertyChanged; IsDirtyProperty is the one
        /// OnPropertyChanged compares against, so a change of the dirty flag itself does not call
        /// SetDirty again.
        /// </summary>
        public static readonly ATPropertyInfo NameProperty = ATPropertyInfo.Create<ATTDPTemplate>(c => c.Name);
        public static readonly ATPropertyInfo DescriptionProperty = ATPropertyInfo.Create<ATTDPTemplate>(c => c.Description);
        public static readonly ATPropertyInfo RegExpListsProperty = ATPropertyInfo.Create<ATTDPTemplate>(c => c.RegExpLists, false, false);
        public static readonly ATPropertyInfo IsDirtyProperty = ATPropertyInfo.Create<ATTDPTemplate>(c => c.IsDirty);

        #endregion Static members

        #region Members

        /// <summary>
        /// Owning configuration: name validation, registration, removal and upward dirty marking
        /// all go through it.
        /// </summary>
        internal readonly ATTDPConfig Root;
        /// <summary>
        /// Backing store for RegExpLists, filled once by the constructor; nothing in this class
        /// adds or removes lists later.
        /// </summary>
        private readonly ATObservableCollection<ATTDPRegExpList> m_regexpLists = new ATObservableCollection<ATTDPRegExpList>(true);

        #endregion Members

        #region Constructor

        /// <summary>
        /// Each list receives this template as its owner, so the lists reach IsReadonly, Root and
        /// SetDirty through IATTDPRegExpListOwner.
        /// </summary>
        internal ATTDPTemplate(ATTDPConfig a_root)
            : base()
        {
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));

            Root = a_root;

            TieLineMatch = new ATTDPRegExpList(this, ATTDPRegExpType.TieLineMatch);
            ExtToInt = new ATTDPRegExpList(this, ATTDPRegExpType.ExtToInt);
            IntToExt = new ATTDPRegExpList(this, ATTDPRegExpType.IntToExt);
            PhoneToDisplay = new ATTDPRegExpList(this, ATTDPRegExpType.PhoneToDisplay);
            DisplayToDialable = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToDialable);
            LineToDisplay = new ATTDPRegExpList(this, ATTDPRegExpType.LineToDisplay);
            DisplayToDisplay = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToDisplay);
            DisplayToHashCode = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToHashCode);
            DisplayToSearch = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToSearch);

            // The order of these adds is the order in which RegExpLists enumerates and ToXML
            // writes its children; FromXML finds each list by its Type attribute, not by position.
            m_regexpLists.Add(TieLineMatch);
            m_regexpLists.Add(ExtToInt);
            m_regexpLists.Add(IntToExt);
            m_regexpLists.Add(PhoneToDisplay);
            m_regexpLists.Add(DisplayToDialable);
            m_regexpLists.Add(LineToDisplay);
            m_regexpLists.Add(DisplayToDisplay);
            m_regexpLists.Add(DisplayToHashCode);
            m_regexpLists.Add(DisplayToSearch);

            RegExpLists = new ATReadOnlyObservableCollection<ATTDPRegExpList>(m_regexpLists, true, null, this);
        }

        #endregion Constructor

        #region Properties

        protected override bool HasPropertyOverride { get { return true; } }

        /// <summary>
        /// Any notified change except IsDirty marks the template dirty, and through the IsDirty
        /// setter the root as well.
        /// </summary>
        protected override void OnPropertyChanged(ATPropertyInfo a_property, object a_oldValue, object a_newValue)
        {
            base.OnPropertyChanged(a_property, a_oldValue, a_newValue);

            if (a_property != IsDirtyProperty)
                SetDirty();
        }

        /// <summary>
        /// check if some properties has been changed since loading/saving last time
        /// </summary>
        [ATSupportPropertyChanged]
        public bool IsDirty
        {
            get { return AutoGet<bool>(); }
            private set
            {
                // A read-only template can be made clean but never dirty; a request to set true is
                // dropped without an error.
                if (value && IsReadonly)
                    return; // ignore silently

                // The side effects run only when AutoSet reports a change: true goes up to Root,
                // false goes down to each list so that a clean template has clean lists.
                if (AutoSet(value))
                {
                    if (value)
                    {
                        Root.SetDirty();
                    }
                    else
                    {
                        RegExpLists.ForEach(x => x.SetDirty(false));
                    }
                }
            }
        }

        internal void SetDirty(bool a_dirty = true)
        {
            IsDirty = a_dirty;
        }
        /// <summary>
        /// The explicit interface implementation forwards to the internal SetDirty so callers
        /// through the interface get the same propagation.
        /// </summary>
        void IATTDPConfigInternal.SetDirty(bool a_dirty)
        {
            SetDirty(a_dirty);
        }
        #endregion Properties

        #region Static methods

        /// <summary>
        /// CreateNew
        /// </summary>
        /// <param name="a_root">root</param>
        /// <param name="a_name">name</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static ATTDPTemplate CreateNew(ATTDPConfig a_root, string a_name)
        {
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));

            // The Name initializer already validates against the root before the template is
            // added; if it throws, nothing has been registered and no rollback is needed.
            var ret = new ATTDPTemplate(a_root) { Name = a_name };

            try
            {
                a_root.Add(ret);
                a_root.ValidateName(ret, a_name, true);
            }
            catch
            {
                // Undoes the Add when registration or the second name validation throws, then
                // rethrows the original exception.
                a_root.Remove(ret);
                throw;
            }

            return ret;
        }
        #endregion Static methods

        /// <summary>
        /// create a copy of this template
        /// </summary>
        /// <param name="a_name">name of the new template , or null for auto name</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public ATTDPTemplate CreateCopy(string a_name = null)
        {
            // Tries "Copy of X", then "Copy of X (1)", "Copy of X (2)" and so on, until the root
            // accepts the name; the loop has no upper bound. For example, if the first two names
            // are rejected, i = 2 yields "Copy of Main (2)" for a template named Main.
            if (string.IsNullOrWhiteSpace(a_name))
            {
                for (int i = 0; true; i++)
                {
                    if (i == 0)
                        a_name = $"Copy of {Name}";
                    else
                        a_name = $"Copy of {Name} ({i})";

                    if (Root.ValidateName(null, a_name, false))
                        break;
                }
            }

            var ret = CreateNew(Root, a_name);

            // FromXML reads the Guid and LastModified attributes from the source's XML, so the new
            // template's own values must be saved before it runs.
            var newGuid = ret.Guid;
            var newLastModified = ret.LastModified;
            var xml = new XmlDocument();
            var element = xml.CreateElement("DPTemplate");
            ToXML(element);
            ret.FromXML(element, a_name);
            // FromXML copies the source's IsReadonly, so a copy of a read-only template has to be
            // made editable again.
            ret.IsReadonly = false;
            // The copy keeps its own identity instead of the source's guid and timestamp.
            ret.Guid = newGuid;
            ret.LastModified = newLastModified;

            return ret;
        }

        #region IATContext membes

        public string Context
        {
            get { return $"Template[{Name}]"; }
        }

        #endregion IATContext membes

        public override string ToString()
        {
            return Context;
        }

        /// <summary>
        /// Can be empty until FromXML, FromConfig or UpdateConfig assigns it; ToXML leaves out Guid
        /// and LastModified while it is empty.
        /// </summary>
        public ATGuid Guid { get; private set; }

        public DateTime LastModified { get; private set; }

        /// <summary>
        /// A plain property that is not stored through AutoSet, unlike Name and Description.
        /// </summary>
        public bool IsReadonly { get; internal set; }

        [ATSupportPropertyChanged]
        public string Name
        {
            get { return AutoGet<string>(); }
            set
            {
                // The order is readonly check, then validation against the root, then store;
                // FromXML and FromConfig set the name through AutoSet directly and skip both
                // checks.
                ThrowReadonly();

                Root.ValidateName(this, value, true);
                AutoSet(value);
            }
        }

        [ATSupportPropertyChanged]
        public string Description
        {
            get { return AutoGet<string>(); }
            set
            {
                ThrowReadonly();
                AutoSet(value);
            }
        }

        public ATTDPRegExpList TieLineMatch { get; private set; }
        public ATTDPRegExpList ExtToInt { get; private set; }
        public ATTDPRegExpList IntToExt { get; private set; }
        public ATTDPRegExpList PhoneToDisplay { get; private set; }
        public ATTDPRegExpList DisplayToDialable { get; private set; }
        public ATTDPRegExpList LineToDisplay { get; private set; }
        public ATTDPRegExpList DisplayToDisplay { get; private set; }
        public ATTDPRegExpList DisplayToHashCode { get; private set; }
        public ATTDPRegExpList DisplayToSearch { get; private set; }
        public ATReadOnlyObservableCollection<ATTDPRegExpList> RegExpLists { get; private set; }

        /// <summary>
        /// delete this template
        /// </summary>
        public void Delete()
        {
            Root.Remove(this);
        }

        /// <summary>
        /// deserialize from XML
        /// </summary>
        /// <param name="a_overwriteName">optional overwrite name</param>
        /// <exception cref="ArgumentNullException"></exception>
        internal void FromXML(XmlNode a_node, string a_overwriteName = null)
        {
            // Null and non-element nodes are both rejected with ArgumentNullException.
            if (a_node as XmlElement is not XmlElement root)
                throw new ArgumentNullException(nameof(a_node));

            // A given override name takes precedence over the XML Name attribute; CreateCopy and
            // FromConfig both pass one.
            if (a_overwriteName != null)
                AutoSet(a_overwriteName, NameProperty);
            else
                AutoSet(root.ParseAttribute("Name", (string)null, true), NameProperty);

            Guid = root.ParseAttributeGuid("Guid", false);
            LastModified = root.ParseAttributeFileTime("LastModified", false);
            AutoSet(root.ParseAttribute("Description", (string)null), DescriptionProperty);
            IsReadonly = root.ParseAttribute<bool>("IsReadonly", false, false);

            // A list with no matching child element is cleared rather than left unchanged, so
            // loading replaces all nine lists. For example, XML that holds only an ExtToInt
            // element leaves the other eight lists empty.
            foreach (var list in RegExpLists)
            {
                if (root.SelectSingleNode($"./RegExpList[@Type='{list.RegExpType.ToXML()}']") as XmlElement is XmlElement list_xml)
                    list.FromXML(list_xml);
                else
                    list.ClearUnprotected();
            }
        }
        internal void ToXML(XmlElement a_node)
        {
            if (a_node == null)
                throw new ArgumentNullException(nameof(a_node));

            // Clears existing attributes and children, so reusing an element leaves no stale
            // content behind.
            a_node.RemoveAll();
            a_node.SetAttribute("Name", Name);

            if (!Guid.IsEmptyGuid)
            {
                a_node.SetAttribute("Guid", Guid.ToString());
                // Written as a UTC file time, the format that FromXML reads back through
                // ParseAttributeFileTime.
                a_node.SetAttribute("LastModified", LastModified.ToFileTimeUtc().ToString());
            }

            if (!string.IsNullOrEmpty(Description))
                a_node.SetAttribute("Description", Description);

            // Written only when true; FromXML defaults a missing attribute to false, so the value
            // still round-trips.
            if (IsReadonly)
                a_node.SetAttribute("IsReadonly", IsReadonly.ToString());

            foreach (var list in RegExpLists)
            {
                // Writes one RegExpList child per list, in RegExpLists order.
                var list_xml = a_node.OwnerDocument.CreateElement("RegExpList");
                list.ToXML(list_xml, false);
                a_node.AppendChild(list_xml);
            }
        }

        void IATTDPConfigInternal.FromConfig(ATTDialParamObjectSerial a_config)
        {
            if (a_config == null)
                throw new ArgumentNullException(nameof(a_config));

            if (a_config.ObjectType != ATTDialParamObjectType.Template)
                throw new ArgumentOutOfRangeException(nameof(a_config), "ObjectType should be Template");

            // The XML blob is optional; when it is empty, the lists keep their current content and
            // only the record's own fields are applied.
            if (!string.IsNullOrWhiteSpace(a_config.XMLConfig))
            {
                var xml = new XmlDocument();
                xml.LoadXml(a_config.XMLConfig);
                // The root element must be DPTemplate, the same name that ToConfig and CreateCopy
                // write.
                if (xml.SelectSingleNode("./DPTemplate") as XmlElement is not XmlElement el)
                    throw new ArgumentException("Invalid XML");
                FromXML(el, a_config.Name);
            }

            // These record fields are applied after the XML, so they override whatever the blob
            // contained.
            AutoSet(a_config.Name, NameProperty);
            Guid = a_config.Guid;
            LastModified = a_config.ModifyTimeStamp;
            IsReadonly = a_config.IsReadonly;
        }
        ATTDialParamObjectSerial IATTDPConfigInternal.ToConfig(ATTDialParamObjectSerial a_config)
        {
            return ToConfig(a_config);
        }
        void IATTDPConfigInternal.UpdateConfig(ATGuid a_guid, DateTime a_lastModified)
        {
            // An empty guid is always rejected. The first non-empty guid is adopted, later calls
            // must pass that same guid, and the timestamp is replaced every time.
            if (a_guid.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(a_guid));

            if (Guid.IsEmptyGuid)
                Guid = a_guid;
            else if (a_guid != Guid)
                throw new ArgumentOutOfRangeException(nameof(a_guid), "Guid should be equal");

            LastModified = a_lastModified;
        }

        /// <summary>
        /// create a config from this
        /// </summary>
        /// <param name="a_config">optional already existing config to overwrite (create new one if null)</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ATTDialParamObjectSerial ToConfig(ATTDialParamObjectSerial a_config = null, ATGuid? a_overwriteGuid = null, bool? a_overwriteReadonly = null)
        {
            // A new record takes the override guid or this template's own guid. An existing record
            // must carry that same guid and is cleared before it is refilled. For example, with
            // template guid G and override H, a new record gets H, while an existing record with
            // guid G throws because H ≠ G.
            if (a_config == null)
            {
                a_config = new ATTDialParamObjectSerial(a_overwriteGuid ?? Guid, LastModified)
                {
                    ObjectType = ATTDialParamObjectType.Template,
                };
            }
            else
            {
                if ((a_overwriteGuid ?? Guid) != a_config.Guid)
                    throw new ArgumentOutOfRangeException(nameof(a_config), "Guid should be equal");

                a_config.Clear();
            }

            // This check matters only for records passed in by the caller; new records were
            // already set to Template above.
            if (a_config.ObjectType != ATTDialParamObjectType.Template)
                throw new ArgumentOutOfRangeException(nameof(a_config), "ObjectType should be Template");

            a_config.Name = Name;
            a_config.Description = Description;
            a_config.IsReadonly = a_overwriteReadonly ?? IsReadonly;
            // The XML blob carries all nine lists; the calls below also copy eight of them into
            // separate RR_/RM_ collections, and DisplayToSearch is carried only in the blob.
            a_config.XMLConfig = ATTDPExtensionMethods.SerializeXML("DPTemplate", root => ToXML(root));

            DisplayToDialable.ConvertToConfig(a_config.RR_DisplayToDialable);
            DisplayToDisplay.ConvertToConfig(a_config.RR_DisplayToDisplay);
            DisplayToHashCode.ConvertToConfig(a_config.RR_DisplayToHashCode);
            PhoneToDisplay.ConvertToConfig(a_config.RR_PhoneToDisplay);
            LineToDisplay.ConvertToConfig(a_config.RR_LineToDisplay);
            ExtToInt.ConvertToConfig(a_config.RM_ExtToInt);
            IntToExt.ConvertToConfig(a_config.RM_IntToExt);
            TieLineMatch.ConvertToConfig(a_config.RM_TieLineCodes);

            return a_config;
        }

        #region Helpers

        /// <summary>
        /// Guards the public setters of Name and Description; the internal load paths bypass it.
        /// </summary>
        private void ThrowReadonly()
        {
            if (IsReadonly)
                throw new InvalidOperationException("Object/Property is readonly");
        }

        #endregion Helpers

        #region IATTDPRegExpListOwner members

        /// <summary>
        /// Owner view handed to the lists: it reports a template, forwards IsReadonly and Root, and
        /// routes dirty marking through SetDirty so it reaches the root.
        /// </summary>
        bool IATTDPRegExpListOwner.IsTemplate { get { return true; } }
        bool IATTDPRegExpListOwner.IsReadonly { get { return this.IsReadonly; } }
        ATTDPConfig IATTDPRegExpListOwner.Root { get { return this.Root; } }
        void IATTDPRegExpListOwner.SetDirty(bool a_dirty) { this.SetDirty(a_dirty); }

        #endregion IATTDPRegExpListOwner members
    }
}
