/*
 * Holds one dial-parameter set inside an ATTDPConfig root. It stores the own exchange's number
 * parts, the internal number length and match pattern, trunk access codes, node ID, display
 * formats, flags, a string dictionary of extra variables and nine regular-expression lists.
 * Property changes reported through OnPropertyChanged set IsDirty, which drops the cached
 * CnoService and marks the root dirty. The object is written to and read from an XML element
 * (ToXML, FromXML) and an ATTDialParamObjectSerial (ToConfig, FromConfig); version 3 embeds the
 * full XML there, while older versions get flat fields and converted lists. RunScriptsAsync first
 * adds or removes the built-in "VarConfig" scripts, then runs every list concurrently.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.TPL;
using CALBEREL.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace CALBEREL.Atlas.Telephony.DialParam
{
    /// <summary>
    /// Implements the owner interface for its regexp lists and the internal config interfaces, so
    /// the lists and the root can mark this object dirty, reach its root and move it to and from
    /// serial form.
    /// </summary>
    public class ATTDPDialParam : ATPropertyChangedBase, IATTDPRegExpListOwner, IATTDPConfigInternal, IATTDPConfigBase
    {
        #region PropertyInfo

        /// <summary>
        /// Property descriptors bound by lambda; AutoGet, AutoSet and the change notifications use
        /// them to identify each stored value.
        /// </summary>
        public static readonly ATPropertyInfo NameProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.Name);
        public static readonly ATPropertyInfo DescriptionProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.Description);
        public static readonly ATPropertyInfo CountryCodeProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.CountryCode);
        public static readonly ATPropertyInfo AreaCodeProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.AreaCode);
        public static readonly ATPropertyInfo HomeNumberProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.HomeNumber);
        public static readonly ATPropertyInfo InternalLengthProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.InternalLength);
        public static readonly ATPropertyInfo InternalRegExpMatchProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.InternalRegExpMatch);
        public static readonly ATPropertyInfo TrunkAccessCodeProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.TrunkAccessCode);
        public static readonly ATPropertyInfo TrunkAccessCodePrivateProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.TrunkAccessCodePrivate);
        public static readonly ATPropertyInfo StripTruncAccessCodeIncomingProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.StripTruncAccessCodeIncoming);
        public static readonly ATPropertyInfo StripTruncAccessCodeOutgoingProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.StripTruncAccessCodeOutgoing);
        public static readonly ATPropertyInfo NodeIDProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.NodeID);
        public static readonly ATPropertyInfo DefaultGroupProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.DefaultGroup);
        public static readonly ATPropertyInfo DefaultPhoneToDisplayFormatProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.DefaultPhoneToDisplayFormat);
        public static readonly ATPropertyInfo DefaultLineToDisplayFormatProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.DefaultLineToDisplayFormat);
        public static readonly ATPropertyInfo FlagsProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.Flags);
        public static readonly ATPropertyInfo TemplateNamesProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.TemplateNames);
        public static readonly ATPropertyInfo VarConfigProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.VarConfig);
        public static readonly ATPropertyInfo ScriptsAreRunningProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.ScriptsAreRunning);
        /// <summary>
        /// Unlike the other descriptors, this one is created with an extra false argument.
        /// </summary>
        public static readonly ATPropertyInfo RegExpListsProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.RegExpLists, false);
        /// <summary>
        /// Raised by ResetCnoService, with the discarded service as the old value, whenever a
        /// change clears the cached service.
        /// </summary>
        internal static readonly ATPropertyInfo CnoServiceProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.CnoService);
        /// <summary>
        /// OnPropertyChanged skips this descriptor, so a change of IsDirty itself does not call
        /// SetDirty again.
        /// </summary>
        public static readonly ATPropertyInfo IsDirtyProperty = ATPropertyInfo.Create<ATTDPDialParam>(c => c.IsDirty);

        #endregion

        #region Static readonly members

        /// <summary>
        /// Shared empty array that TemplateNames returns when nothing is stored and stores in place
        /// of null. ToXML checks its Length, so an empty list writes no Templates element.
        /// </summary>
        private static readonly string[] m_emptyTemplateNames = new string[0];
        /// <summary>
        /// Comparer that calls every pair unequal. AddVarConfig edits the stored dictionary in
        /// place and passes this comparer to AutoSet, so the store and the change notification
        /// happen even though old and new are the same instance.
        /// </summary>
        private static readonly LambdaEqualityComparer2<Dictionary<string, string>> m_alwaysUnequal = new LambdaEqualityComparer2<Dictionary<string, string>>((a, b) => false);
        /// <summary>
        /// Keys that FromConfig passes to ConvertToGeneric when it copies the serial object's
        /// VarConfig. Their values are read into dedicated properties just before that call:
        /// internal length, internal pattern, node ID, default group, both display formats and
        /// flags.
        /// </summary>
        private static readonly ICollection<string> m_varConfigHidden = new HashSet<string>()
        {
            "InternalCnoLengthMin", "InternalCnoRegExpMatch", "NodeID", "DefaultGroup", "DefaultPhoneToDisplayFmt", "DefaultLineToDisplayFmt", "Flags"
        };
        /// <summary>
        /// Keys that EvaluateVarConfig adds and then removes again when the target version is
        /// positive and at most Version_3. The display-format keys and Flags are not in this set,
        /// so they stay in the output.
        /// </summary>
        private static readonly ICollection<string> m_varConfigV3 = new HashSet<string>()
        {
            "InternalCnoLengthMin", "InternalCnoRegExpMatch", "NodeID", "DefaultGroup"
        };
        /// <summary>
        /// If VarConfig holds any of these keys, HasActiveVarConfigScripts returns true, and
        /// RunScriptsAsync then adds the built-in scripts below to the lists.
        /// </summary>
        private static readonly HashSet<string> m_varConfigWithScript = new HashSet<string>()
        {
            "MulapPrefix",  "TieLineCodes", "NodeIDs"
        };

        /// <summary>
        /// Built-in script text per list type, added under the script key "VarConfig". Each script
        /// reads the owner's TieLineCodes, NodeIDs or MulapPrefix lists, some with modifier
        /// characters, and emits ^...$ match or match-replace patterns around Own.InternalMatch.
        /// Item2 is an optional description resource and is null in each entry. IntToExt and
        /// DisplayToSearch have no entry, so they never get a built-in script. The PhoneToDisplay
        /// and LineToDisplay entries use identical text.
        /// </summary>
        private static readonly IReadOnlyDictionary<ATTDPRegExpType, Tuple<string, ATResourceString>> m_varConfigWithScriptScripts = new Dictionary<ATTDPRegExpType, Tuple<string, ATResourceString>>()
        {
            { ATTDPRegExpType.TieLineMatch, Tuple.Create<string,ATResourceString>(
@"var t = Own.TieLineCodes(); var n = Own.NodeIDs(); var m = Own.MulapPrefix();
if(t.Count > 0) Output.AddMatch(""^"" + Service.JoinGroupNBR(t) + Own.InternalMatch + ""$"");
if(n.Count > 0) Output.AddMatch(""^"" + Service.JoinGroupNBR(n) + Service.JoinGroupNBR(m, Service.EmptyGroup) + Own.InternalMatch + ""$"");", null) },
            { ATTDPRegExpType.ExtToInt, Tuple.Create<string,ATResourceString>(
@"var n = Own.NodeIDs('!'); var m = Own.MulapPrefix();
if(n.Count + m.Count > 0) Output.AddMatch(Own.CountryCode + Own.AreaCode + Own.HomeNumber + Service.JoinGroupNBR(n, m.Count > 0?Service.EmptyGroup:string.Empty) + Service.JoinGroupNBR(m, n.Count > 0?Service.EmptyGroup:string.Empty) + Own.InternalMatch + ""$"");", null) },
            { ATTDPRegExpType.DisplayToDisplay, Tuple.Create<string,ATResourceString>(
@"var m = Own.MulapPrefix('x', 'X');
if(m.Count > 0) Output.AddMatchReplace(""^"" + Service.JoinGroupNBR(m) + Own.InternalMatchGroup + ""$"", ""$1"");", null) },
            { ATTDPRegExpType.DisplayToDialable, Tuple.Create<string,ATResourceString>(
@"var m = Own.MulapPrefix('x', 'X');
if(m.Count > 0) Output.AddMatchReplace(""^"" + Service.JoinGroupNBR(m) + Own.InternalMatchGroup + ""$"", ""i$1"");", null) },
            { ATTDPRegExpType.DisplayToHashCode, Tuple.Create<string,ATResourceString>(
@"var m = Own.MulapPrefix('X');
if(m.Count > 0) Output.AddMatchReplace(""^"" + Service.JoinGroup(Own.CountryCode + Own.AreaCode + Own.HomeNumber) + Service.JoinGroupNBR(m) + Own.InternalMatchGroup + ""$"", ""$1$2"");", null) },
            { ATTDPRegExpType.PhoneToDisplay, Tuple.Create<string,ATResourceString>(
@"var n = Own.NodeIDs('!'); var m = Own.MulapPrefix('!', 'x', 'X'); 
var n0 = Own.NodeIDs(); n0.RemoveAll(x=>n.Contains(x));
var m0 = Own.MulapPrefix(); m0.RemoveAll(x=>m.Contains(x));
if(n.Count + m.Count > 0) Output.AddMatchReplace(""^"" + 
    Service.JoinGroupNBR(Service.JoinGroup(n0), Service.JoinGroupNBR(n), m0.Count + m.Count > 0?Service.EmptyGroup:string.Empty) + 
    Service.JoinGroupNBR(Service.JoinGroup(m0), Service.JoinGroupNBR(m), n0.Count + n.Count > 0?Service.EmptyGroup:string.Empty) +
    Own.InternalMatch + ""$"", ""$1$2$3"");", null) },
            { ATTDPRegExpType.LineToDisplay, Tuple.Create<string,ATResourceString>(
@"var n = Own.NodeIDs('!'); var m = Own.MulapPrefix('!', 'x', 'X'); 
var n0 = Own.NodeIDs(); n0.RemoveAll(x=>n.Contains(x));
var m0 = Own.MulapPrefix(); m0.RemoveAll(x=>m.Contains(x));
if(n.Count + m.Count > 0) Output.AddMatchReplace(""^"" + 
    Service.JoinGroupNBR(Service.JoinGroup(n0), Service.JoinGroupNBR(n), m0.Count + m.Count > 0?Service.EmptyGroup:string.Empty) + 
    Service.JoinGroupNBR(Service.JoinGroup(m0), Service.JoinGroupNBR(m), n0.Count + n.Count > 0?Service.EmptyGroup:string.Empty) +
    Own.InternalMatch + ""$"", ""$1$2$3"");", null) },
        };
        #endregion

        #region Class members

        /// <summary>
        /// Owning config, set once and never null. It is used for name checks, dirty propagation,
        /// group lookup, logging and creating copies or templates.
        /// </summary>
        internal readonly ATTDPConfig Root;
        /// <summary>
        /// Backing store for RegExpLists. It is filled once in the constructor, and its order sets
        /// the order in which ToXML, Trace, FromXML and RunScriptsAsync visit the lists.
        /// </summary>
        private readonly ATObservableCollection<ATTDPRegExpList> m_regexpLists = new ATObservableCollection<ATTDPRegExpList>(true);

        #endregion

        #region Construction

        /// <summary>
        /// Builds an empty dial param tied to a_root; the object is not added to the root here,
        /// which CreateNew does. Each of the nine lists is created with this object as owner, so
        /// list edits reach SetDirty through the owner interface.
        /// </summary>
        internal ATTDPDialParam(ATTDPConfig a_root)
        {
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));

            this.Root = a_root;
            // Starting version. FromXML, FromConfig and any "Version" key in VarConfig can change
            // it later.
            Version = ATTDPConfigVersion.Version_3;

            this.TieLineMatch = new ATTDPRegExpList(this, ATTDPRegExpType.TieLineMatch);
            this.ExtToInt = new ATTDPRegExpList(this, ATTDPRegExpType.ExtToInt);
            this.IntToExt = new ATTDPRegExpList(this, ATTDPRegExpType.IntToExt);
            this.PhoneToDisplay = new ATTDPRegExpList(this, ATTDPRegExpType.PhoneToDisplay);
            this.DisplayToDialable = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToDialable);
            this.LineToDisplay = new ATTDPRegExpList(this, ATTDPRegExpType.LineToDisplay);
            this.DisplayToDisplay = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToDisplay);
            this.DisplayToHashCode = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToHashCode);
            this.DisplayToSearch = new ATTDPRegExpList(this, ATTDPRegExpType.DisplayToSearch);
            // This insertion order is the order of the RegExpList elements in ToXML and of the
            // blocks in Trace.
            this.m_regexpLists.Add(this.TieLineMatch);
            this.m_regexpLists.Add(this.ExtToInt);
            this.m_regexpLists.Add(this.IntToExt);
            this.m_regexpLists.Add(this.PhoneToDisplay);
            this.m_regexpLists.Add(this.DisplayToDialable);
            this.m_regexpLists.Add(this.LineToDisplay);
            this.m_regexpLists.Add(this.DisplayToDisplay);
            this.m_regexpLists.Add(this.DisplayToHashCode);
            this.m_regexpLists.Add(this.DisplayToSearch);
            // Public read-only view over m_regexpLists, with this object passed as the last
            // argument. Callers enumerate it but cannot add or remove lists.
            this.RegExpLists = new ATReadOnlyObservableCollection<ATTDPRegExpList>(this.m_regexpLists, true, null, this);
        }

        #endregion

        #region Overrides

        protected override bool HasPropertyOverride { get { return true; } }
        /// <summary>
        /// Any stored property other than IsDirty that changes marks the object dirty. So editing a
        /// number part, a format or VarConfig clears the cached CnoService and tells Root through
        /// the IsDirty setter.
        /// </summary>
        protected override void OnPropertyChanged(ATPropertyInfo a_property, object a_oldValue, object a_newValue)
        {
            base.OnPropertyChanged(a_property, a_oldValue, a_newValue);
            // Without this check, clearing IsDirty would raise a change for IsDirty, re-enter
            // SetDirty(true) and set the flag straight back to true.
            if (a_property != IsDirtyProperty)
                SetDirty();
        }
        #endregion

        #region IsDirty

        /// <summary>
        /// Gets if the data inside is changed
        /// </summary>
        [ATSupportPropertyChanged]
        public bool IsDirty
        {
            get { return AutoGet<bool>(false); }
            // The two branches have different rules. Clearing cascades to the lists only when the
            // stored value actually changes. Setting true runs on every call, even if already
            // dirty, so each edit clears the CnoService again and calls Root.SetDirty again.
            private set
            {
                // Clearing the flag here also clears the dirty flag of every regexp list, so a
                // saved object reports nothing pending below it.
                if (AutoSet(value))
                {
                    if (!value) this.RegExpLists.ForEach(x => x.SetDirty(false));
                }
                // Any cached service was built from the old values, so it is discarded; the next
                // GetCnoService call rebuilds it from a fresh ToConfig.
                if (value)
                {
                    ResetCnoService();
                    Root.SetDirty();
                }
            }
        }

        /// <summary>
        /// Sets if data inside is changed
        /// </summary>
        /// <param name="a_dirty">Dirty</param>
        internal void SetDirty(bool a_dirty = true)
        {
            // Passing false is the way to clear the flag after saving; the no-argument form marks
            // the object changed.
            this.IsDirty = a_dirty;
        }
        /// <summary>
        /// Explicit interface version that the root uses; it forwards to the same setter path.
        /// </summary>
        void IATTDPConfigInternal.SetDirty(bool a_dirty) { SetDirty(a_dirty); }
        #endregion

        #region Creation

        /// <summary>
        /// Creates a new DialParam object with the given name and add to root
        /// </summary>
        /// <param name="a_root">Root object</param>
        /// <param name="a_name">Name of the DialParam</param>
        /// <returns>New dial param object</returns>
        public static ATTDPDialParam CreateNew(ATTDPConfig a_root, string a_name)
        {
            // The root is checked here before the constructor runs, so the argument name reported
            // is this method's.
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));

            // The Name initializer already runs Root.ValidateName(this, name, true), before the
            // object is in the root.
            ATTDPDialParam ret = new ATTDPDialParam(a_root) { Name = a_name };
            try
            {
                // The object must be in the root before the second check. If either the add or the
                // check throws, it is removed again so the root does not keep a half-created
                // entry, and the exception is rethrown unchanged.
                a_root.Add(ret);
                a_root.ValidateName(ret, a_name, true);
            }
            catch
            {
                // Runs for any exception from Add or ValidateName, including the case where Add
                // itself failed; the original exception is then rethrown.
                a_root.Remove(ret);
                throw;
            }
            return ret;
        }
        /// <summary>
        /// Creates a new dial param object which is a copy of current object. The copy object has a unique new name and equals to current object
        /// </summary>
        /// <param name="a_name">Name of the new copied object, null or white space means "Copy of [Name]" where [Name] is current Name</param>
        /// <returns>The newly created DialParam</returns>
        public ATTDPDialParam CreateCopy(string a_name = null)
        {
            // An empty or whitespace name is replaced by a generated one; any other name is used
            // as given and checked by CreateNew.
            if (string.IsNullOrWhiteSpace(a_name))
            {
                // The loop tries "Copy of X", then "Copy of X (1)", "Copy of X (2)" and so on
                // until ValidateName with no owner and false accepts the candidate. For example,
                // if the name is "Main" and "Copy of Main" is taken, the result is "Copy of Main
                // (1)". The loop has no upper bound.
                for (int i = 0; true; i++)
                {
                    if (i == 0)
                        a_name = string.Format("Copy of {0}", Name);
                    else
                        a_name = string.Format("Copy of {0} ({1})", Name, i);
                    // This check passes null as the object and false as the last argument, and its
                    // boolean result decides whether the candidate is free.
                    if (Root.ValidateName(null, a_name, false)) break;
                }
            }

            // The copy is created and registered in the root before any data is copied, so its
            // name is already taken while FromXML runs.
            var dpNew = CreateNew(Root, a_name);

            // The copy goes through XML: this object is written to a scratch element and read back
            // into the new one, so every property and list is copied by the same code used for
            // saving and loading.
            XmlDocument xDoc = new XmlDocument();
            var xDP = xDoc.CreateElement("DPDialParam");
            this.ToXML(xDP);
            // Guid and LastModified are dropped so the copy does not take over this object's
            // identity; FromXML then reads them as absent.
            xDP.RemoveAttribute("Guid");
            xDP.RemoveAttribute("LastModified");
            // Passing a_name makes FromXML ignore the Name attribute, which still holds the
            // source's name, and keep the copy's unique name.
            dpNew.FromXML(xDP, a_name);

            return dpNew;
        }
        /// <summary>
        /// Create a template object from current DialParam
        /// </summary>
        /// <param name="a_name">Name of the new template object, null or white space means "Template of [Name]" where [Name] is current Name</param>
        /// <returns>Newly create template object</returns>
        /// <exception cref="InvalidOperationException">Thrown when no valid data inside object to create a template</exception>
        public ATTDPTemplate CreateTemplate(string a_name = null)
        {
            // Fails when no list holds a script flagged IsTemplate; CanCreateTemplate gives the
            // same answer without throwing.
            if (!this.CanCreateTemplate)
                throw new InvalidOperationException("No data for template");

            if (string.IsNullOrWhiteSpace(a_name))
            {
                // Same naming scheme as CreateCopy, with the prefix "Template of", for example
                // "Template of Main", then "Template of Main (1)".
                for (int i = 0; true; i++)
                {
                    if (i == 0)
                        a_name = string.Format("Template of {0}", this.Name);
                    else
                        a_name = string.Format("Template of {0} ({1})", this.Name, i);
                    if (Root.ValidateName(null, a_name, false)) break;
                }
            }

            // The template is created in the same root, and its lists are then filled only with
            // scripts flagged as template.
            ATTDPTemplate ret = ATTDPTemplate.CreateNew(Root, a_name);
            // Lists without template scripts are skipped, so their counterparts in the template
            // stay empty.
            foreach (var source in this.RegExpLists)
            {
                // ToList takes a snapshot before AddObject runs, so adding to the template does
                // not change the sequence being read.
                List<ATTDPRegExpScript> templateScript = source.Script.Where(s => s.IsTemplate).ToList();
                if (templateScript.Count > 0)
                {
                    // Matches lists by RegExpType. First requires the template to have a list of
                    // every type that holds template scripts here.
                    var target = ret.RegExpLists.First(x => x.RegExpType == source.RegExpType);
                    templateScript.ForEach(d => target.AddObject(d));
                }
            }
            return ret;
        }
        #endregion

        #region Public members

        /// <summary>
        /// Gets if DialParam has template script which can create a template
        /// </summary>
        public bool CanCreateTemplate
        {
            // True as soon as one script in any of the nine lists is flagged IsTemplate.
            get { return this.RegExpLists.Any(x => x.Script.Any(y => y.IsTemplate)); }
        }
        /// <summary>
        /// Clear scripts which marked as template
        /// </summary>
        public void ClearTemplateData()
        {
            // Each list drops only its template-flagged scripts; other scripts stay.
            RegExpLists.ForEach(x => x.ClearTemplateData());
        }
        /// <summary>
        /// Add/overwrite template data to current DialParam
        /// </summary>
        /// <param name="a_template">New template object</param>
        /// <param name="a_merge">True to add the data into current DialParam, else use new template to replace</param>
        public void AddTemplateData(ATTDPTemplate a_template, bool a_merge = true)
        {
            // Two modes. Merge syncs this object's template scripts to the template's, list by
            // list. Replace (a_merge false) appends all of the template's template scripts without
            // removing anything.
            if (a_template == null)
                throw new ArgumentNullException(nameof(a_template));

            // Lists are matched by RegExpType. Each template list with template scripts changes
            // the target; an empty one clears the target only in merge mode.
            foreach (var source in a_template.RegExpLists)
            {
                // Only scripts flagged IsTemplate in the template take part; other scripts in the
                // template are ignored.
                List<ATTDPRegExpScript> templateScript = source.Script.Where(s => s.IsTemplate).ToList();
                // The target is looked up even when it is not needed, because the merge-mode clear
                // further down uses it too.
                var target = this.RegExpLists.First(x => x.RegExpType == source.RegExpType);
                if (templateScript.Count > 0)
                {
                    // Merge starts by treating every existing template script in the target as
                    // stale, then keeps those that match an incoming script.
                    if (a_merge)
                    {
                        // Snapshot of the current template scripts; any that are still here after
                        // the loop are removed.
                        List<ATTDPRegExpScript> toBeRemovedScripts = target.Script.Where(s => s.IsTemplate).ToList();
                        List<ATTDPRegExpScript> toBeAddedScripts = new List<ATTDPRegExpScript>();
                        // For each incoming script, an existing one with an equal value or script
                        // key counts as the same entry.
                        foreach (var dnew in templateScript)
                        {
                            //overwrite if orderkeys are equal
                            ATTDPRegExpScript old = target.Script.FirstOrDefault(x => x.HasEqualValueOrScriptKey(dnew));
                            // A match is kept whether or not it is a template script, and the
                            // incoming script is then dropped. Only a template-flagged match takes
                            // the new description and value; a non-template match is left as it
                            // is.
                            if (old != null)
                            {
                                // Non-template scripts written locally are never overwritten by
                                // template data.
                                if (old.IsTemplate)
                                {
                                    old.Description = dnew.Description;
                                    old.Value = dnew.Value;
                                }
                                // A matched entry is no longer stale, so it survives the removal
                                // pass.
                                toBeRemovedScripts.Remove(old);
                            }
                            else
                            {
                                // Additions are gathered and applied after the loop, so the
                                // FirstOrDefault lookups above see only the scripts the target
                                // held before.
                                toBeAddedScripts.Add(dnew);
                            }
                        }
                        // Removal runs after the loop for the same reason: the lookups above must
                        // not see partly changed lists.
                        toBeRemovedScripts.ForEach(d => d.Remove());
                        toBeAddedScripts.ForEach(d => target.AddObject(d));
                    }
                    else
                    {
                        // Replace mode does not look for duplicates, so applying the same template
                        // twice adds its scripts twice.
                        templateScript.ForEach(d => target.AddObject(d));
                    }
                }
                else if (a_merge)
                {
                    // In merge mode, a template list with no template scripts still removes the
                    // target's template scripts, so the target ends up matching the template.
                    target.ClearTemplateData();
                }
            }
            // The names list changes only when this template's name is not in it yet. In merge
            // mode the list becomes just this name, for example ["A","B"] merged with "C" gives
            // ["C"], while merging "A" leaves ["A","B"]. Replace mode appends, for example ["A"]
            // plus "C" gives ["A","C"].
            if (!this.TemplateNames.Contains(a_template.Name))
            {
                // A merge is treated as applying a single template, so earlier names are dropped.
                if (a_merge)
                {
                    this.TemplateNames = new string[] { a_template.Name };
                }
                else
                {
                    // The array is copied rather than changed, so the setter gets a new instance
                    // and stores and reports the change.
                    var list = this.TemplateNames.ToList();
                    list.Add(a_template.Name);
                    this.TemplateNames = list.ToArray();
                }
            }

        }
        /// <summary>
        /// DialParam description as string
        /// </summary>
        public string Context { get { return string.Format("DialParam[{0}]", this.Name); } }
        /// <summary>
        /// DialParam description as string
        /// </summary>
        public override string ToString() { return this.Context; }
        /// <summary>
        /// Builds a multi-line text of this object: one header line, then each list's own trace in
        /// list order.
        /// </summary>
        public string Trace()
        {
            StringBuilder ret = new StringBuilder();
            // The header line is the name, then QuickDisplay, for example "Main: +86(10)-xxx",
            // before the per-list blocks.
            ret.AppendFormat("{0}: {1}", Name, QuickDisplay);
            ret.AppendLine();
            // Each list's Trace output is appended as given, so line breaks inside it come from
            // the list.
            this.RegExpLists.ForEach(x => ret.Append(x.Trace()));
            return ret.ToString();
        }

        #endregion

        #region IATTDPConfigBase Members

        /// <summary>
        /// Guid of this config
        /// </summary>
        public ATGuid Guid { get; private set; }
        /// <summary>
        /// Last modified time of the object, is UTC time, equals to 00:00:00, 01.01.1601 for any invalid time 
        /// </summary>
        public DateTime LastModified { get; private set; }
        /// <summary>
        /// Gets if the root is readonly
        /// </summary>
        public bool IsReadonly { get { return false; } }

        #endregion
        #region Miscellaneous

        /// <summary>
        /// Version of config
        /// </summary>
        public ATTDPConfigVersion Version { get; private set; }
        /// <summary>
        /// Name of dial param
        /// </summary>
        [ATSupportPropertyChanged]
        public string Name
        {
            // No default, so a fresh object has a null name until the constructor initializer or
            // FromXML sets one.
            get { return AutoGet<string>(); }
            set
            {
                // The root checks the name before it is stored, so a name rejected by a throwing
                // ValidateName never replaces the current one. The object itself is passed, as in
                // the second check in CreateNew.
                Root.ValidateName(this, value, true);
                AutoSet(value);
            }
        }
        /// <summary>
        /// Description of dial param
        /// </summary>
        [ATSupportPropertyChanged]
        public string Description
        {
            get { return AutoGet<string>(); }
            set { AutoSet(value); }
        }

        #endregion

        #region Number format config

        /// <summary>
        /// Country code of own exchange without leading 0 (e.g. 49 for german phone code)
        /// </summary>
        [ATSupportPropertyChanged]
        public string CountryCode
        {
            // Never set means "49"; the setter also maps null back to that value.
            get { return AutoGet("49"); }
            set
            {
                // Null falls back to the default rather than an empty value. Whitespace around the
                // value is trimmed before it is checked.
                if (value == null)
                    value = "49";
                value = value.Trim();
                // Applied after trimming, so " 049" becomes "049" and is rejected.
                if (value.StartsWith("0"))
                    throw new ArgumentOutOfRangeException(nameof(CountryCode), "Country code should not start with '0'");
                // Unlike AreaCode, this check also runs on an empty string, so the country code is
                // never accepted empty when IsNumericNumber rejects it.
                if (!ATTDPExtensionMethods.IsNumericNumber(value, 1))
                    throw new ArgumentOutOfRangeException(nameof(CountryCode), "Country code is invalid");
                AutoSet(value);
            }
        }
        /// <summary>
        /// Area code of own exchange without leading 0
        /// </summary>
        [ATSupportPropertyChanged]
        public string AreaCode
        {
            // The default is empty, so a new dial param has no area code, and DialRoute leaves out
            // the brackets unless the PBX format is asked for.
            get { return AutoGet("", nameof(AreaCode)); }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                // A value such as "030" is rejected here, before the numeric check.
                if (value.StartsWith("0"))
                    throw new ArgumentOutOfRangeException(nameof(AreaCode), "Area code should not start with '0'");
                // An empty area code is allowed and skips the numeric check; together with an
                // empty HomeNumber it makes IsUniversal true.
                if (!string.IsNullOrEmpty(value) && !ATTDPExtensionMethods.IsNumericNumber(value, 1))
                    throw new ArgumentOutOfRangeException(nameof(AreaCode), "Area code is invalid");
                AutoSet(value);
            }
        }
        /// <summary>
        /// Number represents the own exchange
        /// </summary>
        [ATSupportPropertyChanged]
        public string HomeNumber
        {
            // The default is empty; together with an empty AreaCode it makes the object universal.
            get { return AutoGet("", nameof(this.HomeNumber)); }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                // Unlike the country and area codes, there is no leading-zero rule here; empty
                // passes, and any other value must pass the numeric check.
                if (!string.IsNullOrEmpty(value) && !ATTDPExtensionMethods.IsNumericNumber(value, 1))
                    throw new ArgumentOutOfRangeException(nameof(HomeNumber), "Home number is invalid");
                AutoSet(value);
            }
        }
        /// <summary>
        /// Min and max digits length of internal numbers
        /// </summary>
        [ATSupportPropertyChanged]
        public Tuple<int, int> InternalLength
        {
            // Item1 is the minimum and Item2 the maximum digit count; never set means (2, 3).
            get { return AutoGet(Tuple.Create(2, 3)); }
            set
            {
                // Null restores (2, 3). A -1 in only one item keeps the current value of that
                // item: with (2, 3) stored, (-1, 5) becomes (2, 5) and (4, -1) becomes (4, 3).
                if (value == null)
                    value = Tuple.Create(2, 3);
                // The fill-in happens before validation, so with (2, 3) stored, (5, -1) becomes
                // (5, 3) and is then rejected. (-1, -1) is left as it is and fails the minimum
                // check.
                if (value.Item1 == -1 && value.Item2 != -1)
                    value = Tuple.Create(this.InternalLength.Item1, value.Item2);
                else if (value.Item2 == -1 && value.Item1 != -1)
                    value = Tuple.Create(value.Item1, this.InternalLength.Item2);
                // The rules are minimum ≥ 0 and maximum ≥ minimum; (0, 0) is allowed, which is
                // what FromXML gives when both attributes are missing.
                if (value.Item1 < 0 || value.Item2 < value.Item1)
                    throw new ArgumentOutOfRangeException(nameof(this.InternalLength), "Internal number length is invalid");

                bool changed = AutoSet(value);
                // When no custom pattern is stored, InternalRegExpMatch is derived from the
                // length, so its visible value has just changed too and listeners are told.
                if ( changed && InternalRegExpMatchUnprotected == null)
                    RaisePropertyChanged<string>(InternalRegExpMatchProperty);
            }
        }
        /// <summary>
        /// Raw stored pattern; null means "derived from InternalLength". ToXML, EvaluateVarConfig
        /// and the InternalLength setter read this so that the derived form is never persisted.
        /// </summary>
        internal string InternalRegExpMatchUnprotected { get { return AutoGet<string>(InternalRegExpMatchProperty, (string)null); } }
        /// <summary>
        /// Specific internal regular expression
        /// </summary>
        [ATSupportPropertyChanged]
        public string InternalRegExpMatch
        {
            get 
            { 
                // Null in the store means no custom pattern, so the pattern is built from the
                // current InternalLength on every read.
                string ret = AutoGet((string)null);
                if (ret == null)
                    ret = ATTDPExtensionMethods.InternalNumberRegExpMatch(this.InternalLength);
                return ret;
            }
            set
            {
                // The value is trimmed first, so a value of only spaces counts as empty.
                if (value != null) value = value.Trim();
                if (value != null)
                {
                    // An empty value, or one equal to the pattern derived from the current length,
                    // is stored as null. For example, with (2, 3) stored, setting exactly the
                    // derived pattern stores null; after InternalLength becomes (3, 4), the getter
                    // returns the pattern for (3, 4).
                    if (value == ATTDPExtensionMethods.InternalNumberRegExpMatch(this.InternalLength) || value.Length == 0)
                        value = null;
                }
                AutoSet(value);
            }
        }
        /// <summary>
        /// Gets the Trunk access level for public network
        /// </summary>
        [ATSupportPropertyChanged]
        public string TrunkAccessCode
        {
            // Never set means "0"; null also maps back to "0".
            get { return AutoGet("0"); }
            set
            {
                // Only null restores "0"; an empty or whitespace string is stored as empty and
                // skips the numeric check.
                if (value == null)
                    value = "0";
                value = value.Trim();
                // Checked with 0 as the second argument, while the country, area and home checks
                // use 1.
                if (!string.IsNullOrEmpty(value) && !ATTDPExtensionMethods.IsNumericNumber(value, 0))
                    throw new ArgumentOutOfRangeException(nameof(TrunkAccessCode), "TrunkAccessCode is invalid");
                AutoSet(value);
            }
        }
        /// <summary>
        /// Gets Trunk access level to PSTN (private network)
        /// </summary>
        [ATSupportPropertyChanged]
        public string TrunkAccessCodePrivate
        {
            // The default is empty, and null is turned into empty too, so this property never
            // returns null.
            get { return AutoGet(""); }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!string.IsNullOrEmpty(value) && !ATTDPExtensionMethods.IsNumericNumber(value, 0))
                    throw new ArgumentOutOfRangeException(nameof(TrunkAccessCodePrivate), "TrunkAccessCodePrivate is invalid");
                AutoSet(value);
            }
        }
        /// <summary>
        /// Gets if system has strip truncAccessCode for incoming external phone number display
        /// </summary>
        [ATSupportPropertyChanged]
        public bool StripTruncAccessCodeIncoming { get { return AutoGet(false); } set { AutoSet(value); } }
        /// <summary>
        /// Gets if system has strip truncAccessCode for outgoing external phone number display
        /// </summary>
        [ATSupportPropertyChanged]
        public bool StripTruncAccessCodeOutgoing { get { return AutoGet(false); } set { AutoSet(value); } }
        /// <summary>
        /// Gets NodeID value for outgoing dialing
        /// </summary>
        [ATSupportPropertyChanged]
        public string NodeID
        {
            // The default is empty; the empty value is left out of EvaluateVarConfig because it is
            // whitespace.
            get { return AutoGet(""); }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                // A non-empty node ID must pass the dialable-number check with no digit limits on
                // either side.
                if (!string.IsNullOrEmpty(value) && !ATTDPExtensionMethods.IsDialableNumber(value, ATTDPExtensionMethods.NumberDigits.Any, ATTDPExtensionMethods.NumberDigits.Any, true))
                    throw new ArgumentOutOfRangeException(nameof(NodeID), "NodeID is invalid");
                AutoSet(value);
            }
        }
        /// <summary>
        /// Gets or Sets default group for number place (can be null)
        /// </summary>
        [ATSupportPropertyChanged]
        public ATTDPGroup DefaultGroup
        {
            // Reading this does not change the group; the group's own membership is kept by its
            // Add and Remove calls.
            get { return AutoGet<ATTDPGroup>(); }
            set 
            {
                // A group from another root is rejected, so the lookups in FromXML and FromConfig,
                // which search Root.Groups, always meet this rule.
                if (value != null && value.Root != this.Root)
                    throw new ArgumentOutOfRangeException(nameof(DefaultGroup), "Invalid object");
                // Adds this object to the new group only when the value actually changed. This
                // setter never removes it from the previous group; ReplaceDefaultGroup is the
                // variant that does both.
                var changed = AutoSet(value);
                // Setting null changes the stored value but touches no group.
                if (changed && value != null)
                {
                    value.Add(this);
                }
            }
        }
        /// <summary>
        /// Replaces the default group, removing the dial param from the old group and adding it to the new one
        /// </summary>
        /// <param name="a_newGroup"></param>
        public void ReplaceDefaultGroup(ATTDPGroup a_newGroup)
        {
            // Same root rule as the DefaultGroup setter.
            if (a_newGroup != null && a_newGroup.Root != this.Root)
                throw new ArgumentOutOfRangeException(nameof(a_newGroup), "Invalid object");
            // The old group is read before AutoSet, so it can be detached afterwards.
            var old = this.DefaultGroup;
            // Nothing happens when the group is unchanged. Otherwise the old group loses this
            // object and the new one gains it; either may be null.
            if (AutoSet(a_newGroup, DefaultGroupProperty))
            {
                // The old group is detached before the new one is joined.
                if (old != null)
                    old.Remove(this);
                if (a_newGroup != null)
                    a_newGroup.Add(this);
            }
        }
        /// <summary>
        /// Gets or Sets default display format for phone numbers. This is only used for debugging
        /// </summary>
        [ATSupportPropertyChanged]
        public ATTDPNumberDisplayFormat DefaultPhoneToDisplayFormat { get { return AutoGet(ATTDPNumberDisplayFormat.Default); } set { AutoSet(value); } }
        /// <summary>
        /// Gets or Sets default display format for line numbers (MULAP/Entity/Node)
        /// </summary>
        [ATSupportPropertyChanged]
        public ATTDPNumberDisplayFormat DefaultLineToDisplayFormat { get { return AutoGet(ATTDPNumberDisplayFormat.Default); } set { AutoSet(value); } }
        /// <summary>
        /// Gets or Sets more settings via flags
        /// </summary>
        [ATSupportPropertyChanged]
        public enumCnoFlags Flags { get { return AutoGet(default(enumCnoFlags)); } set { AutoSet(value); } }
        #endregion

        #region Template

        /// <summary>
        /// Gets or Sets list of name of templates
        /// </summary>
        [ATSupportPropertyChanged]
        public string[] TemplateNames
        {
            // Falls back to the shared empty array, so callers such as ToXML and AddTemplateData
            // never see null.
            get { return AutoGet(m_emptyTemplateNames); }
            set
            {
                // Null is stored as the shared empty array, keeping the no-null rule of the
                // getter.
                if (value == null)
                    value = m_emptyTemplateNames;
                AutoSet(value); 
            }
        }

        #endregion

        #region VarConfig & Scripts

        /// <summary>
        /// Gets if there is a running thread for running the scripts
        /// </summary>
        [ATSupportPropertyChanged]
        public bool ScriptsAreRunning { get { return AutoGet(false); } private set { AutoSet(value); } }
        /// <summary>
        /// Gets dictionary for extra config properties, key=Property name, value=content
        /// </summary>
        internal Dictionary<string, string> VarConfigUnproteced { get { return AutoGet(VarConfigProperty, (Dictionary<string, string>)null); } }
        /// <summary>
        /// Gets fix named variable as string
        /// </summary>
        /// <param name="a_key">Variable name</param>
        /// <param name="a_default">result if not found</param>
        /// <returns>Value</returns>
        public string GetVarConfigString(string a_key, string a_default = null)
        {
            // A missing dictionary or key gives a_default. A null key is passed to
            // Dictionary.TryGetValue, which throws ArgumentNullException when a dictionary exists.
            if (this.VarConfigUnproteced != null && this.VarConfigUnproteced.TryGetValue(a_key, out string value))
                return value;
            return a_default;
        }
        /// <summary>
        /// Gets fix named variable as string list, it is only valid for string list WITH bracket 
        /// </summary>
        /// <param name="a_key">Variable name</param>
        /// <returns>null if not a list or not exist</returns>
        public List<ATTStringListItem> GetVarConfigStringList(string a_key, params char[] a_modifiers)
        {
            // A missing key passes null on to SplitString; the modifier characters are the same
            // kind the built-in scripts pass, for example NodeIDs('!').
            return ATTStringListItem.SplitString(GetVarConfigString(a_key), a_modifiers);
        }
        /// <summary>
        /// Gets fix named variable as int
        /// </summary>
        /// <param name="a_key">Variable name</param>
        /// <param name="a_default">result if not found or not a int</param>
        /// <returns>int value</returns>
        public int GetVarConfigInt(string a_key, int a_default = 0)
        {
            // For example, "Version" = "3" gives 3; a missing key or "abc" gives a_default,
            // because int.TryParse returns false for null and for non-numeric text.
            if (!int.TryParse(GetVarConfigString(a_key), out int ret))
                return a_default;
            return ret;
        }
        /// <summary>
        /// Gets VarConfig dictionary
        /// </summary>
        [ATSupportPropertyChanged]
        public Dictionary<string, string> VarConfig
        {
            // Returns a copy each time, so callers can edit the result without changing the stored
            // state or skipping notification.
            get
            {
                var ret = AutoGet<Dictionary<string, string>>();
                // Null stays null, so an empty configuration shows as null rather than an empty
                // dictionary.
                if (ret != null) ret = new Dictionary<string, string>(ret);
                return ret;
            }
            set
            {
                // Keeps the rule that the store holds either null or a non-empty dictionary.
                if (value != null)
                {
                    // An empty dictionary is stored as null, the same as in AddVarConfig when the
                    // last key is removed.
                    if (value.Count == 0)
                        value = null;
                    else
                    {
                        var oldValue = AutoGet<Dictionary<string, string>>();
                        // SequenceEqual compares entries in enumeration order, so equal content in
                        // the same order returns early, with no notification and no version
                        // refresh.
                        if (oldValue != null && oldValue.SequenceEqual(value))
                            return;
                        // A private copy is stored so the caller's later edits to its dictionary
                        // do not leak into this object.
                        value = new Dictionary<string, string>(value);
                    }
                }
                AutoSet(value);
                // The refresh runs on every store, including null, so a "Version" key takes effect
                // at once; when the key is missing, the current version is kept.
                RefreshVarConfigProperties();
            }
        }
        private void RefreshVarConfigProperties()
        {
            // A missing or non-numeric "Version" keeps the current value; any parsed integer is
            // cast straight to the enum.
            this.Version = (ATTDPConfigVersion)GetVarConfigInt("Version", (int)this.Version);
        }
        /// <summary>
        /// Add a variable into VarConfig
        /// </summary>
        /// <param name="a_name">Name of the variable</param>
        /// <param name="a_value">Value of the variable, null to remove an existing one</param>
        public void AddVarConfig(string a_name, object a_value)
        {
            // A null value means "remove". Removing a key that is absent, or working on an empty
            // store, returns without any notification.
            if (string.IsNullOrEmpty(a_name))
                throw new ArgumentNullException(nameof(a_name));

            var p = AutoGet(VarConfigProperty, (Dictionary<string, string>)null);
            // With nothing stored and a removal requested, there is nothing to do.
            if (a_value == null && p == null)
                return;
            if (p == null)
                p = new Dictionary<string, string>();
            if (a_value == null)
            {
                // A key that is not present leaves the store unchanged and raises nothing.
                if (!p.Remove(a_name))
                    return;
                // Removing the last key stores null, keeping the rule that empty is null.
                if (p.Count == 0)
                    p = null;
            }
            else
            {
                // The value is stored as its ToString text. For example, AddVarConfig("Version",
                // 2) stores "2", and the refresh below then sets Version from it.
                p[a_name] = a_value.ToString();
            }
            // The stored dictionary was changed in place, so the always-unequal comparer forces
            // the store and the notification.
            AutoSet(p, m_alwaysUnequal, VarConfigProperty);
            RefreshVarConfigProperties();
        }
        /// <summary>
        /// Remove a variable from VarConfig, this is a wrap of AddVarConfig(a_name, null)
        /// </summary>
        /// <param name="a_name">Name of the variable</param>
        public void RemoveVarConfig(string a_name)
        {
            // Same no-op rules as AddVarConfig when the key is absent.
            AddVarConfig(a_name, null);
        }
        /// <summary>
        /// Gets a custom defined variable in generic way
        /// </summary>
        /// <typeparam name="T">
        /// The Type of variable, for following types the default conversion is supported:
        /// Any type with type converter, involves
        /// Primitive types, such as bool, byte, char, float, int, float, double
        /// </typeparam>
        /// <param name="a_name">Name of the variable</param>
        /// <param name="a_default">return if the variable doesn't exist</param>
        /// <returns>Converted value, a_default if variable not exist or conversion failed</returns>
        public T GetVarConfig<T>(string a_name, T a_default = default(T))
        {
            // A null or empty name throws before the try block, so it is not turned into the
            // default.
            if (string.IsNullOrEmpty(a_name))
                throw new ArgumentNullException(nameof(a_name));
            try
            {
                var value = AutoGet(VarConfigProperty, (Dictionary<string, string>)null);
                if (value != null && value.TryGetValue(a_name, out var strValue))
                {
                    Type type = typeof(T);
                    // Strings are returned unchanged, with no converter.
                    if (type == typeof(string))
                        return (T)(object)strValue;
                    // For Nullable<T> the converter of the underlying type is used, so "5" read as
                    // int? gives 5.
                    Type underlyingType = Nullable.GetUnderlyingType(type) ?? type;
                    var converter = TypeDescriptor.GetConverter(underlyingType);
                    // Any converter error, such as "yes" for bool, is caught below and turned into
                    // a_default.
                    if (converter != null)
                        return (T)converter.ConvertFromString(strValue);
                }
            }
            catch { }
            // Reached for a missing key, a missing dictionary or a failed conversion.
            return a_default;
        }

        #endregion

        #region RegExpList

        /// <summary>
        /// Regular expression lists to check the string matches
        /// </summary>
        public ATTDPRegExpList TieLineMatch { get; private set; }
        /// <summary>
        /// Regular expression lists to transfer digits called on an outgoing line
        /// </summary>
        public ATTDPRegExpList ExtToInt { get; private set; }
        /// <summary>
        /// Regular expression lists to transfer digits from a network operator to access an internal number
        /// </summary>
        public ATTDPRegExpList IntToExt { get; private set; }
        /// <summary>
        /// Regular expression lists to get a new display format only for internal numbers (auto detection by UniPhone)
        /// </summary>
        public ATTDPRegExpList PhoneToDisplay { get; private set; }
        /// <summary>
        /// Regular expression lists to get a new format for dialing automation
        /// </summary>
        public ATTDPRegExpList DisplayToDialable { get; private set; }
        /// <summary>
        /// Regular expression lists to format internal line numbers (MULAP/Entity/Node) for display
        /// </summary>
        public ATTDPRegExpList LineToDisplay { get; private set; }
        /// <summary>
        /// Regular expression lists to map one display format to another
        /// </summary>
        public ATTDPRegExpList DisplayToDisplay { get; private set; }
        /// <summary>
        /// Regular expression lists to convert the display number to a number for HashCode
        /// </summary>
        public ATTDPRegExpList DisplayToHashCode { get; private set; }
        /// <summary>
        /// Regular expression lists to convert a display number to a number for search
        /// </summary>
        public ATTDPRegExpList DisplayToSearch { get; private set; }

        /// <summary>
        /// Read-only view over all nine lists in construction order; used by templates, XML,
        /// tracing and script runs.
        /// </summary>
        public ATReadOnlyObservableCollection<ATTDPRegExpList> RegExpLists { get; private set; }

        #endregion

        #region Calculated Properties

        /// <summary>
        /// Gets dial route for one directional lines
        /// </summary>
        /// <param name="a_dialTarget">Target dial param</param>
        /// <returns>External dial route</returns>
        public string ExternalDialRoute(ATTDPDialParam a_dialTarget)
        {
            // Delegates to the shared route helper; any exception is logged through the root's log
            // and becomes an empty string.
            try
            {
                return ATTDPExtensionMethods.GetExternalDialRoute(this, a_dialTarget, true);
            }
            catch (Exception ex)
            {
                // The exception is logged and not passed on, so callers cannot tell an error from
                // a genuinely empty route.
                Root.Log.ERROR(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets dial route as string
        /// </summary>
        /// <param name="a_pbxFormat">
        /// true uses pbx format for area code, 
        /// false uses normal format for area code, i.e. area code could be empty, e.g.+86 01012344321 => +86(10)12344321
        /// </param>
        /// <returns>E.g. +86(10)12344321</returns>
        public string DialRoute(bool a_pbxFormat = false)
        {
            // For example, country 86, area 10 and home 12344321 give "+86(10)12344321". With an
            // empty area code, the default form gives "+8612344321" and the PBX form gives
            // "+86()12344321".
            StringBuilder ret = new StringBuilder("+");
            ret.Append(CountryCode);
            // The brackets are always written in PBX form, even around an empty area code.
            if (a_pbxFormat || !string.IsNullOrEmpty(AreaCode))
                ret.AppendFormat("({0})", AreaCode);
            ret.Append(HomeNumber);
            return ret.ToString();
        }
        /// <summary>
        /// Gets if the dial param is universal, i.e. it has empty AreaCode and HomeNumber
        /// </summary>
        public bool IsUniversal { get { return string.IsNullOrEmpty(AreaCode) && string.IsNullOrEmpty(HomeNumber); } }
        /// <summary>
        /// Gets simplified format for quick display of CNO details, e.g. +86(10)-xxx, +86(510)-xxxx
        /// </summary>
        public string QuickDisplay
        {
            get
            {
                // Uses the PBX route plus the length hint, for example "+86(10)-xxx".
                return string.Format("{0}-{1}", DialRoute(true), ATTDPExtensionMethods.InternalNumberQuickDisplay(this.InternalLength));
            }
        }
        /// <summary>
        /// Runs all lists' scripts at once and returns the sum of their results. It returns 1 when
        /// a run is already active or when anything throws, including cancellation.
        /// </summary>
        public async Task<int> RunScriptsAsync(CancellationToken a_cancel, ATTDPScriptEngine.ExecutionContext a_context = null, bool a_compileOnly = false)
        {
            // Sets the flag only if it was false, so a second call while one run is active returns
            // 1 at once and does not start another run.
            if (!AutoSet(true, ScriptsAreRunningProperty))
               return 1;
            try
            {
                // Before running, the built-in "VarConfig" scripts are added or removed to match
                // the current VarConfig keys.
                AddOrRemoveVarConfigScripts();
                ATTDPScriptEngine.ExecutionContext.StartExcution(a_context, this);
                // Every list starts at once, sharing the same token, context and compile-only
                // flag.
                List<Task<int>> tasks = this.RegExpLists.Select(x => x.RunScriptsAsync(a_cancel, a_context, a_compileOnly)).ToList();
                await Task.WhenAll(tasks).ContinueWithThreadPool();
                // All tasks have finished at this point, so reading Result does not block.
                return tasks.Sum(x => x.Result);
            }
            catch { }
            finally
            {
                // The finally block pairs with StartExcution and clears the flag even on
                // exceptions, which allows the next run.
                ATTDPScriptEngine.ExecutionContext.FinishExcution(a_context, this);
                this.ScriptsAreRunning = false;
            }
            return 1;
        }
        /// <summary>
        /// Removes this object from the root, then from every group in the root, so no group keeps
        /// a reference to it.
        /// </summary>
        public void Delete()
        {
            // Removed from the root first; the groups are then swept whether or not this object
            // was a default member.
            Root.Remove(this);
            // Every group is asked to remove this object, not just DefaultGroup, because the
            // DefaultGroup setter adds it to a group without ever detaching it.
            Root.Groups.ForEach(x => x.Remove(this));
        }
        #endregion

        #region Load from XML/DB/Config

        internal void FromXML(XmlNode a_node, string a_overwriteName = null, Func<ATTDPRegExpList, List<Tuple<string, string>>> a_initRegExp = null)
        {
            // Only an XmlElement is accepted; any other node kind is reported the same way as
            // null.
            XmlElement node = a_node as XmlElement;
            if (node == null)
                throw new ArgumentNullException(nameof(a_node));

            // An overwrite name, as used by CreateCopy, takes the place of the Name attribute.
            // Either way the Name setter validates it against the root.
            if (a_overwriteName != null)
                Name = a_overwriteName;
            else
                Name = node.ParseAttribute("Name", (string)null, true);
            // Values go through the property setters, so the same validation runs as on user
            // edits; a bad attribute throws and leaves the properties set before it already
            // changed.
            Guid = node.ParseAttributeGuid("Guid", false);
            LastModified = node.ParseAttributeFileTime("LastModified");
            Description = node.ParseAttribute("Description", (string)null, false);
            CountryCode = node.ParseAttribute("CountryCode", (string)null, true);
            AreaCode = node.ParseAttribute("AreaCode", (string)null, true);
            HomeNumber = node.ParseAttribute("HomeNumber", (string)null, true);
            TrunkAccessCode = node.ParseAttribute("TrunkAccessCode", (string)null, true);
            TrunkAccessCodePrivate = node.ParseAttribute("TrunkAccessCodePrivate", (string)null, true);
            StripTruncAccessCodeIncoming = node.ParseAttribute<bool>("StripTruncAccessCodeIncoming", false, true);
            StripTruncAccessCodeOutgoing = node.ParseAttribute<bool>("StripTruncAccessCodeOutgoing", false, true);
            NodeID = node.ParseAttribute("NodeID", (string)null, true);
            // Both length attributes default to 0, so a missing pair loads as (0, 0).
            InternalLength = Tuple.Create<int, int>(node.ParseAttribute<int>("InternalLengthMin", 0, true), node.ParseAttribute<int>("InternalLengthMax", 0, true));
            // Set after InternalLength so the check for a derived pattern compares against the
            // loaded length, and an unchanged derived pattern is stored as null.
            InternalRegExpMatch = node.ParseAttribute("InternalRegExpMatch", (string)null, false);
            // Groups are matched by name. A missing attribute leaves DefaultGroup unchanged; a
            // name with no match in Root.Groups sets it to null.
            var defaultGroup = node.ParseAttribute("DefaultGroup", (string)null, false);
            // Uses the plain setter, so the group gains this object without the old group losing
            // it.
            if (defaultGroup != null)
                DefaultGroup = Root.Groups.FirstOrDefault(g => string.Equals(g.Name, defaultGroup));
            DefaultLineToDisplayFormat = (ATTDPNumberDisplayFormat)node.ParseAttribute<int>("DefaultLineToDisplayFormat", 0, true);
            DefaultPhoneToDisplayFormat = (ATTDPNumberDisplayFormat)node.ParseAttribute<int>("DefaultPhoneToDisplayFormat", 0, true);
            Flags = (enumCnoFlags)node.ParseAttribute<int>("Flags", 0, true);
            // Each attribute of the VarConfig child becomes one entry. Without the child, the
            // current VarConfig is kept.
            XmlElement sub = node.SelectSingleNode("./VarConfig") as XmlElement;
            if (sub != null)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                foreach (XmlAttribute attr in sub.Attributes)
                    dict[attr.Name] = attr.Value;
                VarConfig = dict;
            }
            // Reset from "Version" with Version_3 as the fallback, whatever the version was before
            // loading.
            Version = (ATTDPConfigVersion)GetVarConfigInt("Version", (int)ATTDPConfigVersion.Version_3);
            // The text of each Templates/Item element becomes one name; no items give the shared
            // empty array through the null path.
            var templateNames = node.SelectNodes("./Templates/Item").Cast<XmlElement>().Select(x => x.InnerText).ToList();
            if (templateNames.Count > 0)
                this.TemplateNames = templateNames.ToArray();
            else
                this.TemplateNames = null;
            // Each list reads the RegExpList element whose Type matches its own; without one, the
            // list is cleared, so no stale entries survive a reload.
            foreach (var regex in RegExpLists)
            {
                // The type's XML form selects the element, so the Type attribute written by the
                // list's ToXML must match it.
                sub = node.SelectSingleNode(string.Format("./RegExpList[@Type='{0}']", regex.RegExpType.ToXML())) as XmlElement;
                if (sub != null)
                    regex.FromXML(sub, a_initRegExp);
                else
                    regex.ClearUnprotected();
            }
        }
        internal void ToXML(XmlElement a_node, bool a_withScriptResult = false)
        {
            if (a_node == null)
                throw new ArgumentNullException(nameof(a_node));

            // All attributes and children are cleared first, so a reused element never keeps stale
            // data.
            a_node.RemoveAll();
            a_node.SetAttribute("Name", Name);
            // Guid and LastModified are written only for an object that has an identity;
            // LastModified is stored as a UTC FILETIME integer.
            if (!Guid.IsEmptyGuid)
            {
                a_node.SetAttribute("Guid", Guid.ToString());
                a_node.SetAttribute("LastModified", LastModified.ToFileTimeUtc().ToString());
            }
            if (!string.IsNullOrEmpty(Description))
                a_node.SetAttribute("Description", Description);
            a_node.SetAttribute("CountryCode", CountryCode);
            a_node.SetAttribute("AreaCode", AreaCode);
            a_node.SetAttribute("HomeNumber", HomeNumber);
            a_node.SetAttribute("TrunkAccessCode", TrunkAccessCode);
            a_node.SetAttribute("TrunkAccessCodePrivate", TrunkAccessCodePrivate);
            a_node.SetAttribute("StripTruncAccessCodeIncoming", StripTruncAccessCodeIncoming.ToString());
            a_node.SetAttribute("StripTruncAccessCodeOutgoing", StripTruncAccessCodeOutgoing.ToString());
            a_node.SetAttribute("NodeID", NodeID);
            a_node.SetAttribute("InternalLengthMin", InternalLength.Item1.ToString());
            a_node.SetAttribute("InternalLengthMax", InternalLength.Item2.ToString());
            // Only a custom pattern is written; the derived one is rebuilt from the length when
            // loading.
            if (!string.IsNullOrEmpty(InternalRegExpMatchUnprotected))
                a_node.SetAttribute("InternalRegExpMatch", InternalRegExpMatchUnprotected);
            var group = DefaultGroup;
            if (group != null)
                a_node.SetAttribute("DefaultGroup", group.Name);
            a_node.SetAttribute("DefaultLineToDisplayFormat", ((int)DefaultLineToDisplayFormat).ToString());
            a_node.SetAttribute("DefaultPhoneToDisplayFormat", ((int)DefaultPhoneToDisplayFormat).ToString());
            a_node.SetAttribute("Flags", ((int)Flags).ToString());
            Dictionary<string, string> configDict = VarConfigUnproteced;
            // An empty dictionary writes no VarConfig child; entries with an empty key or a null
            // value are skipped.
            if (configDict != null && configDict.Count > 0)
            {
                XmlElement sub = a_node.OwnerDocument.CreateElement("VarConfig");
                foreach (KeyValuePair<string, string> kv in configDict)
                {
                    // Each entry becomes an attribute whose name is the key, which FromXML reads
                    // back one attribute per key.
                    if (!string.IsNullOrEmpty(kv.Key) && kv.Value != null)
                    {
                        sub.SetAttribute(kv.Key, kv.Value);
                    }
                }
                a_node.AppendChild(sub);
            }
            var names = this.TemplateNames;
            // Checked by length because the getter never returns null.
            if (names.Length > 0)
            {
                XmlElement templates = a_node.OwnerDocument.CreateElement("Templates");
                foreach (var name in names)
                {
                    var t = a_node.OwnerDocument.CreateElement("Item");
                    t.InnerText = name;
                    templates.AppendChild(t);
                }
                a_node.AppendChild(templates);
            }
            // Each of the nine lists writes its own element, empty or not, with script results
            // included only when a_withScriptResult is set.
            foreach (var regex in RegExpLists)
            {
                XmlElement sub = a_node.OwnerDocument.CreateElement("RegExpList");
                regex.ToXML(sub, a_withScriptResult);
                a_node.AppendChild(sub);
            }
        }
        /// <summary>
        /// Builds the flat VarConfig for the serial form: a copy of VarConfig plus entries derived
        /// from dedicated properties, with the version-3 hidden keys removed again for versions up
        /// to 3.
        /// </summary>
        private Dictionary<string, string> EvaluateVarConfig(ATTDPConfigVersion a_version = ATTDPConfigVersion.Version_3)
        {
            // Copies the already-copied VarConfig, or starts empty, so adding keys here never
            // touches the stored dictionary.
            var ret = new Dictionary<string, string>(VarConfig ?? new Dictionary<string, string>());
            // An explicit "Version" in VarConfig wins; otherwise the target version is recorded
            // when it is positive.
            if (a_version > 0 && !ret.ContainsKey("Version"))
                ret.Add("Version", ((int)a_version).ToString());
            ret.Add("InternalCnoLengthMin", InternalLength.Item1.ToString());
            if (DefaultGroup != null)
                ret.Add("DefaultGroup", DefaultGroup.Name);
            // A format of 0 writes nothing. A key already present wins over the conversion;
            // FromConfig stores the raw text of a Custom format under this key, so that text is
            // what gets written back.
            if (DefaultLineToDisplayFormat != 0 && !ret.ContainsKey("DefaultLineToDisplayFmt"))
                ret.Add("DefaultLineToDisplayFmt", ((int)ATTDPExtensionMethods.ConvertToNativeFormat(DefaultLineToDisplayFormat)).ToString());
            if (DefaultPhoneToDisplayFormat != 0 && !ret.ContainsKey("DefaultPhoneToDisplayFmt"))
                ret.Add("DefaultPhoneToDisplayFmt", ((int)ATTDPExtensionMethods.ConvertToNativeFormat(DefaultPhoneToDisplayFormat)).ToString());
            if (Flags != default(enumCnoFlags))
                ret.Add("Flags", ((int)Flags).ToString());
            if (!string.IsNullOrWhiteSpace(NodeID))
                ret.Add("NodeID", NodeID);
            // Only a custom pattern is written, matching ToXML.
            if (!string.IsNullOrWhiteSpace(InternalRegExpMatchUnprotected))
                ret.Add("InternalCnoRegExpMatch", InternalRegExpMatchUnprotected);
            // For example, with a_version = Version_3, InternalCnoLengthMin,
            // InternalCnoRegExpMatch, NodeID and DefaultGroup are removed, while Flags and the
            // display-format keys stay.
            if (a_version > 0 && a_version <= ATTDPConfigVersion.Version_3)
                m_varConfigV3.ForEach(x => ret.Remove(x));
            return ret;
        }

        /// <summary>
        /// Loads from a serial record. A non-empty XMLConfig is parsed and loaded through FromXML,
        /// with the serial RR_ and RM_ values handed to the lists. Otherwise the flat fields are
        /// used. Name, Guid and LastModified are always taken from the record at the end.
        /// </summary>
        void IATTDPConfigInternal.FromConfig(ATTDialParamObjectSerial a_config)
        {
            if (a_config == null)
                throw new ArgumentNullException(nameof(a_config));
            if (a_config.ObjectType != ATTDialParamObjectType.DialParam)
                throw new ArgumentOutOfRangeException(nameof(a_config), "ObjectType should be DialParam");

            // Version-3 records carry XML, written by ToConfig; an empty or whitespace XMLConfig
            // selects the flat, older layout.
            if (!string.IsNullOrWhiteSpace(a_config.XMLConfig))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(a_config.XMLConfig);

                // The document element must be DPDialParam, the name ToConfig serializes under;
                // anything else is rejected.
                XmlElement root = doc.SelectSingleNode("./DPDialParam") as XmlElement;
                if (root == null) throw new ArgumentException("Invalid XML");

                // The callback gives each list its values from the matching serial field, selected
                // by RegExpType.
                FromXML(root, null, (target =>
                {
                    switch (target.RegExpType)
                    {
                        case ATTDPRegExpType.DisplayToDialable: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RR_DisplayToDialable, target);
                        case ATTDPRegExpType.DisplayToDisplay: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RR_DisplayToDisplay, target);
                        case ATTDPRegExpType.DisplayToHashCode: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RR_DisplayToHashCode, target);
                        case ATTDPRegExpType.PhoneToDisplay: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RR_PhoneToDisplay, target);
                        case ATTDPRegExpType.LineToDisplay: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RR_LineToDisplay, target);

                        case ATTDPRegExpType.ExtToInt: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RM_ExtToInt, target);
                        case ATTDPRegExpType.IntToExt: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RM_IntToExt, target);
                        case ATTDPRegExpType.TieLineMatch: return ATTDPExtensionMethods.CreateRegExpValues(a_config.RM_TieLineCodes, target);
                        // DisplayToSearch has no serial field, so it gets null from the callback.
                        default: return null;
                    }
                }));
            }
            else
            {
                // Flat path: each value goes through its setter's validation, so invalid record
                // data throws here.
                Description = a_config.Description;
                CountryCode = a_config.CountryCode;
                AreaCode = a_config.AreaCode;
                HomeNumber = a_config.HomeNumber;
                TrunkAccessCode = a_config.TrkAccessCode;
                TrunkAccessCodePrivate = a_config.TrkAccessCodePrivate;
                StripTruncAccessCodeIncoming = a_config.StripTrkAccessCodeInc;
                StripTruncAccessCodeOutgoing = a_config.StripTrkAccessCodeOut;
                // The minimum comes from the "InternalCnoLengthMin" variable, defaulting to 1, and
                // the maximum from InternalCnoLength. For example, a missing variable and a length
                // of 4 give (1, 4).
                InternalLength = Tuple.Create(a_config.GetVarConfigInt("InternalCnoLengthMin", 1), a_config.InternalCnoLength); 
                // Set after InternalLength so a pattern equal to the derived one is stored as
                // null.
                InternalRegExpMatch = a_config.GetVarConfigString("InternalCnoRegExpMatch");
                NodeID = a_config.GetVarConfigString("NodeID");
                // An empty name leaves DefaultGroup unchanged; a name with no match in Root.Groups
                // sets it to null.
                var defaultGroup = a_config.GetVarConfigString("DefaultGroup");
                if (!string.IsNullOrEmpty(defaultGroup))
                    DefaultGroup = Root.Groups.FirstOrDefault(x => string.Equals(x.Name, defaultGroup));
                // The numeric native formats are mapped to display formats; a missing variable
                // reads as 0.
                DefaultLineToDisplayFormat = ATTDPExtensionMethods.ConvertToDisplayFormat((enumCallNumberFormat)a_config.GetVarConfigInt("DefaultLineToDisplayFmt", 0));
                DefaultPhoneToDisplayFormat = ATTDPExtensionMethods.ConvertToDisplayFormat((enumCallNumberFormat)a_config.GetVarConfigInt("DefaultPhoneToDisplayFmt", 0));
                Flags = (enumCnoFlags)a_config.GetVarConfigInt("Flags", 0);
                // The generic VarConfig drops the hidden keys already read into properties above.
                // Assigning it replaces the whole dictionary, so the Custom-format entries are
                // added only after this line.
                VarConfig = ATTDPExtensionMethods.ConvertToGeneric(a_config.VarConfig, m_varConfigHidden);
                // The flat layout falls back to version 2 when the record has no "Version"
                // variable.
                Version = (ATTDPConfigVersion)GetVarConfigInt("Version", 2);
                //if display format is custom, keep original string in VarConfig
                if (DefaultLineToDisplayFormat == ATTDPNumberDisplayFormat.Custom)
                    AddVarConfig("DefaultLineToDisplayFmt", a_config.GetVarConfigString("DefaultLineToDisplayFmt", "0"));
                // Added after the VarConfig assignment so the replacement cannot discard it.
                // EvaluateVarConfig later finds this key and writes the raw text back rather than
                // converting Custom.
                if (DefaultPhoneToDisplayFormat == ATTDPNumberDisplayFormat.Custom)
                    AddVarConfig("DefaultPhoneToDisplayFmt", a_config.GetVarConfigString("DefaultPhoneToDisplayFmt", "0"));

                // Each list is filled from its serial field; DisplayToSearch has none and stays as
                // it was.
                ATTDPExtensionMethods.LoadFromConfig(DisplayToDialable, a_config.RR_DisplayToDialable);
                ATTDPExtensionMethods.LoadFromConfig(DisplayToDisplay, a_config.RR_DisplayToDisplay);
                ATTDPExtensionMethods.LoadFromConfig(DisplayToHashCode, a_config.RR_DisplayToHashCode);
                ATTDPExtensionMethods.LoadFromConfig(PhoneToDisplay, a_config.RR_PhoneToDisplay);
                ATTDPExtensionMethods.LoadFromConfig(LineToDisplay, a_config.RR_LineToDisplay);
                ATTDPExtensionMethods.LoadFromConfig(ExtToInt, a_config.RM_ExtToInt);
                ATTDPExtensionMethods.LoadFromConfig(IntToExt, a_config.RM_IntToExt);
                ATTDPExtensionMethods.LoadFromConfig(TieLineMatch, a_config.RM_TieLineCodes);
            }
            // Set after everything else through the validating setter, so a name clash throws only
            // after the content is loaded.
            Name = a_config.Name;
            // Identity comes from the record in both paths, overriding any Guid or LastModified
            // read from the XML.
            Guid = a_config.Guid;
            LastModified = a_config.ModifyTimeStamp;
        }
        ATTDialParamObjectSerial IATTDPConfigInternal.ToConfig(ATTDialParamObjectSerial a_config) { return ToConfig(a_config); }
        /// <summary>
        /// Called by the root after saving, to take over the stored identity and timestamp.
        /// </summary>
        void IATTDPConfigInternal.UpdateConfig(ATGuid a_guid, DateTime a_lastModified)
        {
            // An empty Guid is never accepted as an identity.
            if (a_guid.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(a_guid));
            // The first Guid sets the identity; any later, different Guid is rejected, so one
            // object cannot be rebound to another record.
            if (Guid.IsEmptyGuid)
                Guid = a_guid;
            else if (a_guid != Guid)
                throw new ArgumentOutOfRangeException(nameof(a_guid), "Guid should be equal");
            // The timestamp is always replaced, even when the Guid was already set.
            LastModified = a_lastModified;
        }
        internal ATTDialParamObjectSerial ToConfig(ATTDialParamObjectSerial a_config = null, ATTDPConfigVersion a_version = ATTDPConfigVersion.Version_3)
        {
            // A new record takes this object's identity; an existing one must carry the same Guid
            // and is cleared before it is filled.
            if (a_config == null)
                a_config = new ATTDialParamObjectSerial(Guid, LastModified);
            else if(Guid != a_config.Guid)
                throw new ArgumentOutOfRangeException(nameof(a_config), "Guid should be equal");
            else
                a_config.Clear();
            // The cleared or new record must be of dial-param type before any field is written.
            if (a_config.ObjectType != ATTDialParamObjectType.DialParam)
                throw new ArgumentOutOfRangeException(nameof(a_config), "ObjectType should be DialParam");

            // Version 3 and later embed the full XML without script results; earlier versions get
            // an empty XMLConfig and rely only on the flat fields below.
            if(a_version >= ATTDPConfigVersion.Version_3)
                 a_config.XMLConfig = ATTDPExtensionMethods.SerializeXML("DPDialParam", root => ToXML(root));
            else a_config.XMLConfig = string.Empty;

            a_config.Name = Name;
            a_config.Description = Description;
            a_config.CountryCode = CountryCode;
            a_config.AreaCode = AreaCode;
            a_config.HomeNumber = HomeNumber;
            a_config.TrkAccessCode = TrunkAccessCode;
            a_config.TrkAccessCodePrivate = TrunkAccessCodePrivate;

            a_config.StripTrkAccessCodeInc = StripTruncAccessCodeIncoming;
            a_config.StripTrkAccessCodeOut = StripTruncAccessCodeOutgoing;

            // Only the maximum has its own field; the minimum goes through VarConfig, where
            // EvaluateVarConfig removes it again for versions up to 3.
            a_config.InternalCnoLength = InternalLength.Item2;
            // The evaluated dictionary, with the derived and hidden-key rules applied, is written
            // into the record's VarConfig.
            ATTDPExtensionMethods.LoadFromGeneric(a_config.VarConfig, EvaluateVarConfig(a_version));

            // Below version 3 the list contents are converted for the older layout, and the record
            // then evaluates its own VarConfig.
            bool convert = a_version < ATTDPConfigVersion.Version_3;
            ATTDPExtensionMethods.ConvertToConfig(DisplayToDialable, a_config.RR_DisplayToDialable, convert);
            ATTDPExtensionMethods.ConvertToConfig(DisplayToDisplay, a_config.RR_DisplayToDisplay, convert);
            ATTDPExtensionMethods.ConvertToConfig(DisplayToHashCode, a_config.RR_DisplayToHashCode, convert);
            ATTDPExtensionMethods.ConvertToConfig(PhoneToDisplay, a_config.RR_PhoneToDisplay, convert);
            ATTDPExtensionMethods.ConvertToConfig(LineToDisplay, a_config.RR_LineToDisplay, convert);
            ATTDPExtensionMethods.ConvertToConfig(ExtToInt, a_config.RM_ExtToInt, convert);
            ATTDPExtensionMethods.ConvertToConfig(IntToExt, a_config.RM_IntToExt, convert);
            ATTDPExtensionMethods.ConvertToConfig(TieLineMatch, a_config.RM_TieLineCodes, convert);
            // Runs after the lists are written, so the record's evaluation sees their converted
            // content.
            if (convert)
                a_config.EvaluateVarConfig();
            return a_config;
        }
        #endregion

        #region IATTDPRegExpListOwner Members

        /// <summary>
        /// A dial param is never a template and never read-only, so its lists stay editable.
        /// </summary>
        bool IATTDPRegExpListOwner.IsTemplate { get { return false; } }
        bool IATTDPRegExpListOwner.IsReadonly { get { return false; } }
        ATTDPConfig IATTDPRegExpListOwner.Root { get { return this.Root; } }
        /// <summary>
        /// List edits reach this object's SetDirty, which sets IsDirty and then reaches the root.
        /// </summary>
        void IATTDPRegExpListOwner.SetDirty(bool a_dirty) { SetDirty(a_dirty); }

        #endregion

        #region VarConfig scripts

        /// <summary>
        /// Adds or removes the built-in script, keyed "VarConfig", in one list. It skips null or
        /// read-only lists and types without a built-in entry, and swallows any exception.
        /// </summary>
        private static void AddOrRemoveVarConfigScript(ATTDPRegExpList a_regexpList, bool a_add = true)
        {
            // Types without an entry in the built-in table, IntToExt and DisplayToSearch, are
            // skipped.
            if (a_regexpList == null || a_regexpList.IsReadonly || !m_varConfigWithScriptScripts.ContainsKey(a_regexpList.RegExpType))
                return;
            try
            {
                // The script key "VarConfig" marks the built-in script, which keeps adding
                // idempotent and lets removal find exactly that one.
                ATTDPRegExpScript script = a_regexpList.Script.FirstOrDefault(x => x.IsScriptKey("VarConfig"));
                // Adding does nothing if the keyed script already exists, so repeated runs do not
                // stack copies.
                if (a_add)
                {
                    if (script != null)
                        return;
                    else if (m_varConfigWithScriptScripts.TryGetValue(a_regexpList.RegExpType, out var s))
                    {
                        // Added with -1 and the key; the description is set only when the table
                        // supplies a resource.
                        script = a_regexpList.AddScript(s.Item1, -1, "VarConfig");
                        if (s.Item2 != null)
                            script.Description = s.Item2.Value;
                    }
                }
                else
                {
                    // Removing when no keyed script exists does nothing.
                    if (script == null)
                        return;
                    script.Remove();
                }
            }
            catch { }
        }
        /// <summary>
        /// One decision for the whole object: every eligible list gains the built-in script or
        /// every one loses it.
        /// </summary>
        internal void AddOrRemoveVarConfigScripts()
        {
            // Checked once, so all lists act on the same VarConfig state.
            bool addDefaultVarConfig = this.HasActiveVarConfigScripts();
            RegExpLists.ForEach(x => AddOrRemoveVarConfigScript(x, addDefaultVarConfig));
        }
        /// <summary>
        /// True when VarConfig holds MulapPrefix, TieLineCodes or NodeIDs; false when it is empty
        /// or null.
        /// </summary>
        internal bool HasActiveVarConfigScripts()
        {
            var dict = VarConfigUnproteced;
            if (dict == null)
                return false;
            // Only the presence of a key counts, whatever its value.
            return dict.Any(x => m_varConfigWithScript.Contains(x.Key));
        }
        /// <summary>
        /// True when built-in scripts would be needed, or when any list reports its own active
        /// scripts.
        /// </summary>
        internal bool HasActiveScripts()
        {
            if (HasActiveVarConfigScripts())
                return true;
            return RegExpLists.Any(x => x.HasActiveScripts());
        }
        #endregion

        #region Cno Services

        /// <summary>
        /// The property is built on first read and cleared on every dirty transition, so readers
        /// always get a service that matches the current values.
        /// </summary>
        [ATSupportPropertyChanged]
        internal CnoServiceClass CnoService { get { return GetCnoService(); } }
        /// <summary>
        /// Cached service; cleared by ResetCnoService and filled lazily by GetCnoService.
        /// </summary>
        private CnoServiceClass m_cnoService;
        /// <summary>
        /// Clears the cache and, only if something was cached, raises a change with the old
        /// instance, so the next read builds from current data.
        /// </summary>
        private void ResetCnoService()
        {
            // Reads and clears the field in one atomic call and keeps the previous value for the
            // notification.
            var ori = Interlocked.CompareExchange(ref m_cnoService, null, m_cnoService);
            if(ori != null)
                RaisePropertyChanged(CnoServiceProperty, null, ori);
        }

        /// <summary>
        /// Returns the cached service or builds one from a fresh ToConfig. a_skipCreate returns
        /// only what is cached, possibly null. On failure the error is logged and null is returned,
        /// unless a_throw rethrows it.
        /// </summary>
        internal CnoServiceClass GetCnoService(bool a_skipCreate = false, bool a_throw = false)
        {
            var ret = m_cnoService; 
            // Builds only on a cache miss, and only when building was not turned off.
            if (ret == null && !a_skipCreate)
            {
                try
                {
                    // The service is built from a fresh version-3 serial form of this object.
                    ret = ToConfig().CreateCnoService(false, false, true);
                    // The service is stored only if the field is still null, so a service stored
                    // first by another thread is kept. This call still returns its own new
                    // instance.
                    Interlocked.CompareExchange(ref m_cnoService, ret, null);
                }
                catch (Exception ex)
                {
                    // Building errors are always logged; whether they reach the caller depends on
                    // a_throw.
                    Root.Log.ERROR(ex);
                    if (a_throw)
                        throw;
                }
            }
            return ret;
        }

        #endregion
    }
}
