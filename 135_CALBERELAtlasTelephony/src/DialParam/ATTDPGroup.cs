/*
 * Holds a named group of dial parameters that belong to one ATTDPConfig root, tracks unsaved
 * edits, and converts the group to and from an XML-bearing serial record. A change to Name or
 * Description raises a property change, which sets IsDirty, and a true IsDirty is pushed up to the
 * root. Loading happens in two steps. FromXML and FromConfig set the scalar fields at once but
 * return an Action that looks up member dial params by name in Root.DialParams, so the caller must
 * run it once the root's dial params are present. ToConfig writes the same XML shape that FromXML
 * reads.
 */
namespace CALBEREL.Atlas.Telephony.DialParam {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.Telephony.Config;

    public class ATTDPGroup : ATPropertyChangedBase, IATTDPConfigInternal {

        /// <summary>
        /// Owning configuration: dial params added here must share it, and dirty propagation and
        /// name validation are delegated to it.
        /// </summary>
        internal readonly ATTDPConfig   Root;
        /// <summary>
        /// Backing member list, exposed only through the read-only DialParams wrapper so that
        /// changes go through Add and Remove.
        /// </summary>
        private readonly ATObservableCollection<ATTDPDialParam> m_dialParams = new ATObservableCollection<ATTDPDialParam>(true);

        internal ATTDPGroup(ATTDPConfig a_root) {
            if (a_root == null) {
                throw new ArgumentNullException(nameof(a_root));
            }
            Root = a_root;
            DialParams = new ATReadOnlyObservableCollection<ATTDPDialParam>(m_dialParams, true, null, this);
        }

        protected override bool HasPropertyOverride => true;
        protected override void OnPropertyChanged(ATPropertyInfo a_property, object a_oldValue, object a_newValue) {
            base.OnPropertyChanged(a_property, a_oldValue, a_newValue);
            // Excluding IsDirty itself is what lets SetDirty(false) stick; otherwise clearing the
            // flag would raise a change that immediately set it back to true.
            if (a_property != IsDirtyProperty) {
                SetDirty(true);
            }
        }

        [ATSupportPropertyChangedAttribute(true)]
        public bool IsDirty {
            get => AutoGet<bool>();
            private set {
                // Only a real change to true is propagated, so clearing the group's flag leaves
                // the root's dirty state untouched.
                if (AutoSet<bool>(value)) {
                    if (value) {
                        Root.SetDirty(true);
                    }
                }
            }
        }
        internal void SetDirty(bool a_dirty = true) {
            IsDirty = a_dirty;
        }
        void IATTDPConfigInternal.SetDirty(bool a_dirty) {
            SetDirty(a_dirty);
        }

        public static ATTDPGroup CreateNew(ATTDPConfig a_root, string a_name) {
            if (a_root == null) {
                throw new ArgumentNullException(nameof(a_root));
            }
            ATTDPGroup grp = new ATTDPGroup(a_root) { Name = a_name };
            // The Name setter already validated once, before the group joined the root. After Add
            // the name is checked again, and if Add or that check throws, the group is removed so
            // the root is left as it was.
            try {
                a_root.Add(grp);
                a_root.ValidateName(grp, a_name, true);
            } catch {
                a_root.Remove(grp);
                throw;
            }
            return grp;
        }

        public string Context => $"Group[{Name}]";
        public override string ToString() {
            return Context;
        }

        /// <summary>
        /// Guid and LastModified are plain auto-properties, so setting them raises no change and
        /// does not mark the group dirty.
        /// </summary>
        public ATGuid Guid { get; private set; }
        public DateTime LastModified { get; private set; }
        public bool IsReadonly => false;

        [ATSupportPropertyChangedAttribute(true)]
        public string Name {
            get => AutoGet<string>();
            set {
                // If ValidateName throws, AutoSet is never reached and the previous name stays in
                // place.
                Root.ValidateName(this, value, true);
                AutoSet<string>(value);
            }
        }

        [ATSupportPropertyChangedAttribute(true)]
        public string Description {
            get => AutoGet<string>();
            set => AutoSet<string>(value);
        }

        public ATReadOnlyObservableCollection<ATTDPDialParam> DialParams {
            get;
            private set;
        }

        public bool Add(ATTDPDialParam a_dialparam) {
            if (a_dialparam == null) {
                throw new ArgumentNullException(nameof(a_dialparam));
            }
            // A dial param from another configuration is refused, so every member shares this
            // group's root.
            if (a_dialparam.Root != this.Root) {
                throw new ArgumentOutOfRangeException(nameof(a_dialparam), "Invalid object");
            }
            // Returns what TryAdd reports, using a predicate that matches an existing entry equal
            // to the incoming dial param, so the caller learns whether anything was added.
            return m_dialParams.TryAdd(a_dialparam, (ATTDPDialParam x) => { return (x == a_dialparam); });
        }
        public bool Remove(ATTDPDialParam a_dialparam) {
            if (a_dialparam == null) {
                throw new ArgumentNullException(nameof(a_dialparam));
            }
            if (a_dialparam.Root != this.Root) {
                throw new ArgumentOutOfRangeException(nameof(a_dialparam), "Invalid object");
            }
            // A dial param whose default group is this one loses that link before it leaves, so it
            // is not left defaulting to a group it no longer belongs to.
            if (a_dialparam.DefaultGroup == this) {
                a_dialparam.DefaultGroup = null;
            }
            return m_dialParams.Remove(a_dialparam);
        }
        public void Clear() {
            // Enumerates a copy because each Remove changes m_dialParams.
            m_dialParams.ToList().ForEach((ATTDPDialParam x) => {
                this.Remove(x);
            });
        }
        public void Delete() {
            // Detaches from the root first, then drops every member, which also clears any
            // DefaultGroup that pointed here.
            Root.Remove(this);
            Clear();
        }

        public static readonly ATPropertyInfo NameProperty          = ATPropertyInfo.Create<ATTDPGroup>(c => c.Name         , true, false);
        public static readonly ATPropertyInfo DescriptionProperty   = ATPropertyInfo.Create<ATTDPGroup>(c => c.Description  , true, false);
        public static readonly ATPropertyInfo DialParamsProperty    = ATPropertyInfo.Create<ATTDPGroup>(c => c.DialParams   , false, false);
        public static readonly ATPropertyInfo IsDirtyProperty       = ATPropertyInfo.Create<ATTDPGroup>(c => c.IsDirty      , true, false);

        /// <summary>
        /// Shared no-op returned by the loaders when there are no member names to resolve.
        /// </summary>
        private static Action m_emptyAction = () => { };

        #region serializer
        internal Action FromXML(XmlNode a_node, string a_overwriteName = null) {
            XmlElement node = a_node as XmlElement;
            if(node == null) {
                throw new ArgumentNullException(nameof(a_node));                
            }
            // Existing members are dropped first, so the loaded list replaces the old one instead
            // of merging with it.
            Clear();

            if (a_overwriteName != null) {
                Name            = a_overwriteName;
            } else {
                Name            = node.ParseAttribute("Name", null, true);
            }
            Guid                = node.ParseAttributeGuid("Guid", false);
            LastModified        = node.ParseAttributeFileTime("LastModified", false);
            Description         = node.ParseAttribute("Description", null, false);

            // Only member names are captured at this point; a child DialParam element with text
            // DP1 yields the name DP1.
            List<string> members = (node.SelectNodes("./DialParam")
                .Cast<XmlElement>().Select(x => x.InnerText)).ToList();
            if (members.Count > 0) {
                // The returned action resolves names against Root.DialParams with an exact,
                // case-sensitive comparison and silently skips names that match nothing, so
                // running it before the root's dial params are loaded leaves the group empty.
                return () => {
                    foreach (string member in members) {
                        ATTDPDialParam dp = Root.DialParams.FirstOrDefault(x => string.Equals(x.Name, member));
                        if (dp != null) {
                            Add(dp);
                        }
                    }
                };
            }
            return m_emptyAction;
        }

        internal void ToXML(XmlElement a_node) {
            if (a_node == null) {
                throw new ArgumentNullException(nameof(a_node));
            }
            // RemoveAll clears both attributes and child elements, so members from an earlier
            // write don't survive.
            a_node.RemoveAll();
            a_node.SetAttribute("Name", Name);
            // Guid and LastModified are written only once the group has a non-empty Guid;
            // LastModified is stored as a UTC file-time integer.
            if ( !Guid.IsEmptyGuid ) {
                a_node.SetAttribute("Guid", Guid.ToString());
                a_node.SetAttribute("LastModified", LastModified.ToFileTimeUtc().ToString());
            }
            if (!string.IsNullOrEmpty(Description)) {
                a_node.SetAttribute("Description", Description);
            }
            // Members are stored by name only, in collection order, as the DialParam children that
            // FromXML reads.
            foreach (var DialParam in this.DialParams) {
                XmlElement elem = a_node.OwnerDocument.CreateElement("DialParam");
                elem.InnerText = DialParam.Name;
                a_node.AppendChild(elem);
            }
        }
        #endregion serializer

        #region persistence
        void IATTDPConfigInternal.FromConfig(ATTDialParamObjectSerial a_config) {
            // Through the interface the deferred member lookup runs at once, so Root.DialParams
            // must already hold the referenced dial params.
            this.FromConfig(a_config)();
        }
        internal Action FromConfig(ATTDialParamObjectSerial a_config) {
            if (a_config == null) {
                throw new ArgumentNullException(nameof(a_config));
            }
            if (a_config.ObjectType != ATTDialParamObjectType.Group) {
                throw new ArgumentOutOfRangeException(nameof(a_config), "ObjectType should be Group");
            }
            Action readNodes = null;
            if (!string.IsNullOrWhiteSpace(a_config.XMLConfig)) {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(a_config.XMLConfig);
                // The XML's document element must be DPGroup, the element name ToConfig writes.
                XmlElement node = doc.SelectSingleNode("./DPGroup") as XmlElement;
                if (node == null) {
                    throw new ArgumentException("Invalid XML");
                }
                // The config's Name overrides any name stored in the XML.
                readNodes = FromXML(node, a_config.Name);
            }
            // Name is set again so that it applies even when XMLConfig is blank; the Guid and
            // LastModified from the config win over any values read from the XML.
            Name                = a_config.Name;

            Guid                = a_config.Guid;
            LastModified        = a_config.ModifyTimeStamp;

            return readNodes ?? m_emptyAction;
        }

        void IATTDPConfigInternal.UpdateConfig(ATGuid a_guid, DateTime a_lastModified) {
            // The first non-empty Guid is adopted, and later calls must pass that same Guid, so
            // the group's identity cannot be switched.
            if (a_guid.IsEmptyGuid) {
                throw new ArgumentOutOfRangeException(nameof(a_guid));
            }
            if ( Guid.IsEmptyGuid ) {
                Guid = a_guid;
            } else {
                if (a_guid != Guid) {
                    throw new ArgumentOutOfRangeException(nameof(a_guid), "Guid should be equal");
                }
            }
            LastModified    = a_lastModified;
        }

        ATTDialParamObjectSerial IATTDPConfigInternal.ToConfig(ATTDialParamObjectSerial a_config) {
            if (a_config == null) {
                // A new record takes the current Guid and LastModified; an existing record must
                // carry the same Guid and is cleared before being refilled.
                a_config = new ATTDialParamObjectSerial(Guid, LastModified) {
                    ObjectType = ATTDialParamObjectType.Group,
                };
            } else {
                if (Guid != a_config.Guid) {
                    throw new ArgumentOutOfRangeException(nameof(a_config), "Guid should be equal");
                }
                a_config.Clear();
            }
            // Only a reused record can fail this check, since a new one was just created as Group.
            if (a_config.ObjectType != ATTDialParamObjectType.Group) {
                throw new ArgumentOutOfRangeException(nameof(a_config), "ObjectType should be Group");
            }
            a_config.Name               = Name;
            a_config.Description        = Description;
            // The group XML is wrapped in a DPGroup element, which FromConfig requires when
            // reading it back.
            a_config.XMLConfig          = ATTDPExtensionMethods.SerializeXML("DPGroup", root => {
                this.ToXML(root);
            });

            return a_config;
        }
        #endregion persistence
    }
}
