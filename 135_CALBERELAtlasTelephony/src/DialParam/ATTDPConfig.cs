/*
 * Keeps the dialing configuration in four observable collections shown to callers as read-only
 * views, and converts it to and from the flat server objects. FromConfig rebuilds every collection
 * from a server list: it creates groups first, runs the steps their loading returns only once all
 * other objects exist, and then clears the dirty state everywhere. Add and Remove keep IsDirty in
 * step with changes. ToConfig writes back either all objects or only the changed ones.
 * ValidateName checks a name against all four collections at once.
 */
namespace CALBEREL.Atlas.Telephony.DialParam {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.Telephony.Config;

    /// <summary>
    /// Root of the dialing configuration: the dial parameters, groups, templates and replace
    /// tables, as the server stores them (ATTDialParamObjectSerial, one object each).
    /// Names are unique over all objects of the root.
    /// </summary>
    public class ATTDPConfig : ATPropertyChangedBase {
        /// <summary>
        /// The backing collections; changes to them go through the internal Add and Remove methods
        /// below, while callers see only the read-only wrappers built in the constructor.
        /// </summary>
        private readonly ATObservableCollection<ATTDPDialParam> m_dialParams = new ATObservableCollection<ATTDPDialParam>(true);
        private readonly ATObservableCollection<ATTDPGroup> m_groups = new ATObservableCollection<ATTDPGroup>(true);
        private readonly ATObservableCollection<ATTDPTemplate> m_templates = new ATObservableCollection<ATTDPTemplate>(true);
        private readonly ATObservableCollection<ATTDPReplaceTable> m_replaceTables = new ATObservableCollection<ATTDPReplaceTable>(true);

        public ATTDPConfig() {
            // The wrappers are created once here and never reassigned, because the properties have
            // private setters.
            DialParams = new ATReadOnlyObservableCollection<ATTDPDialParam>(m_dialParams, true, null, this);
            Groups = new ATReadOnlyObservableCollection<ATTDPGroup>(m_groups, true, null, this);
            Templates = new ATReadOnlyObservableCollection<ATTDPTemplate>(m_templates, true, null, this);
            ReplaceTables = new ATReadOnlyObservableCollection<ATTDPReplaceTable>(m_replaceTables, true, null, this);
        }

        internal IATLoggingEx Log => ATTCltRoot.Log;

        public ATReadOnlyObservableCollection<ATTDPDialParam> DialParams { get; private set; }
        public ATReadOnlyObservableCollection<ATTDPGroup> Groups { get; private set; }
        public ATReadOnlyObservableCollection<ATTDPTemplate> Templates { get; private set; }
        public ATReadOnlyObservableCollection<ATTDPReplaceTable> ReplaceTables { get; private set; }

        [ATSupportPropertyChanged]
        public bool IsDirty {
            get => AutoGet<bool>();
            private set => AutoSet(value);
        }

        /// <summary>
        /// Clearing the flag clears it on every object of the root.
        /// </summary>
        internal void SetDirty(bool a_dirty = true) {
            // Setting true changes only the root flag. A reset to false is also pushed down to
            // each object, as FromConfig does after a load, so that no object keeps reporting
            // changes.
            IsDirty = a_dirty;
            if (!a_dirty) {
                AllObjects.ForEach(x => x.SetDirty(false));
            }
        }

        /// <summary>
        /// The order of groups, then replace tables, templates and dial parameters is also the
        /// order of ToConfig's result. ToList returns a snapshot list.
        /// </summary>
        private IEnumerable<IATTDPConfigInternal> AllObjects =>
            m_groups.Cast<IATTDPConfigInternal>().Concat(m_replaceTables).Concat(m_templates).Concat(m_dialParams).ToList();

        internal void Add(ATTDPDialParam a_object) { m_dialParams.Add(a_object); SetDirty(); }
        internal void Add(ATTDPGroup a_object) { m_groups.Add(a_object); SetDirty(); }
        internal void Add(ATTDPTemplate a_object) { m_templates.Add(a_object); SetDirty(); }
        internal void Add(ATTDPReplaceTable a_object) { m_replaceTables.Add(a_object); SetDirty(); }
        /// <summary>
        /// The root is marked dirty only when the object was actually in the collection, so
        /// removing an unknown object changes nothing.
        /// </summary>
        internal void Remove(ATTDPDialParam a_object) { if (m_dialParams.Remove(a_object)) SetDirty(); }
        internal void Remove(ATTDPGroup a_object) { if (m_groups.Remove(a_object)) SetDirty(); }
        internal void Remove(ATTDPTemplate a_object) { if (m_templates.Remove(a_object)) SetDirty(); }
        internal void Remove(ATTDPReplaceTable a_object) { if (m_replaceTables.Remove(a_object)) SetDirty(); }

        /// <summary>
        /// A name is valid when it is not blank and no other object of the root has it.
        /// a_object is the object that gets the name (null for a name not given yet).
        /// </summary>
        public bool ValidateName(object a_object, string a_name, bool a_throw = true) {
            string error = null;
            if (string.IsNullOrWhiteSpace(a_name)) {
                error = "Name is empty";
            } else if (AllObjects.Any(x => x != a_object && string.Equals(x.Name, a_name, StringComparison.OrdinalIgnoreCase))) {
                error = $"Name '{a_name}' already exists";
            }
            if (error != null && a_throw) {
                throw new ArgumentException(error, nameof(a_name));
            }
            return error == null;
        }

        /// <summary>
        /// Replaces the content with the objects as the server stores them.
        /// </summary>
        public void FromConfig(IEnumerable<ATTDialParamObjectSerial> a_objects) {
            if (a_objects == null) {
                throw new ArgumentNullException(nameof(a_objects));
            }
            // The collections are cleared in place, so the wrappers stay attached to them. The Add
            // calls below set IsDirty again, which the final SetDirty(false) undoes.
            m_dialParams.Clear();
            m_groups.Clear();
            m_templates.Clear();
            m_replaceTables.Clear();
            var objects = a_objects.ToList();
            // groups come first, a dial parameter names its default group
            var linkGroups = objects.Where(x => x.ObjectType == ATTDialParamObjectType.Group).Select(x => {
                var group = new ATTDPGroup(this);
                Add(group);
                // Each group loads its own data now and returns a step to run later. The ToList
                // after this Select forces the creation and Add to happen immediately rather than
                // lazily.
                return group.FromConfig(x);
            }).ToList();
            foreach (var obj in objects.Where(x => x.ObjectType != ATTDialParamObjectType.Group)) {
                IATTDPConfigInternal item;
                // Any object type other than Template or ReplaceTable, DialParam included, becomes
                // a dial parameter.
                switch (obj.ObjectType) {
                    case ATTDialParamObjectType.Template: { var o = new ATTDPTemplate(this); Add(o); item = o; break; }
                    case ATTDialParamObjectType.ReplaceTable: { var o = new ATTDPReplaceTable(this); Add(o); item = o; break; }
                    default: { var o = new ATTDPDialParam(this); Add(o); item = o; break; }
                }
                item.FromConfig(obj);
            }
            // The steps returned by the groups run only now, once every object of the list has
            // been created and added.
            linkGroups.ForEach(x => x());
            // Clears the dirty marks set during loading, so a freshly loaded configuration reports
            // no changes.
            SetDirty(false);
        }

        /// <summary>
        /// The objects as the server stores them; with a_dirtyOnly only the changed ones.
        /// </summary>
        public List<ATTDialParamObjectSerial> ToConfig(bool a_dirtyOnly = false) {
            // With a_dirtyOnly false every object is written; otherwise only those that
            // IsObjectDirty accepts.
            return AllObjects.Where(x => !a_dirtyOnly || IsObjectDirty(x)).Select(x => x.ToConfig()).ToList();
        }

        private static bool IsObjectDirty(IATTDPConfigInternal a_object) {
            switch (a_object) {
                case ATTDPDialParam o: return o.IsDirty;
                case ATTDPGroup o: return o.IsDirty;
                case ATTDPTemplate o: return o.IsDirty;
                case ATTDPReplaceTable o: return o.IsDirty;
            }
            // An object of any other type counts as changed, so a_dirtyOnly never leaves it out.
            return true;
        }

        public static readonly ATPropertyInfo DialParamsProperty = ATPropertyInfo.Create<ATTDPConfig>(c => c.DialParams, false, false);
        public static readonly ATPropertyInfo GroupsProperty = ATPropertyInfo.Create<ATTDPConfig>(c => c.Groups, false, false);
        public static readonly ATPropertyInfo TemplatesProperty = ATPropertyInfo.Create<ATTDPConfig>(c => c.Templates, false, false);
        public static readonly ATPropertyInfo ReplaceTablesProperty = ATPropertyInfo.Create<ATTDPConfig>(c => c.ReplaceTables, false, false);
        public static readonly ATPropertyInfo IsDirtyProperty = ATPropertyInfo.Create<ATTDPConfig>(c => c.IsDirty, true, false);
    }
}
