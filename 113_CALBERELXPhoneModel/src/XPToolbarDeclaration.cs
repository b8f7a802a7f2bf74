using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Class for toolbars for XPhone
    /// </summary>
    class XPToolbarDeclaration
    {
        /// <summary>
        /// The owning client. It is used to look up the configuration component each time the
        /// toolbars are evaluated, so it must not be null.
        /// </summary>
        private readonly XPhoneClient Root;
        /// <summary>
        /// This holds the evaluated toolbars. It is null until the first change of the client
        /// template is observed. After that, only the handler registered in the constructor
        /// replaces it, and it swaps in the whole dictionary at once.
        /// </summary>
        private IReadOnlyDictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> m_toolbars;
        /// <summary>
        /// The observer reports changes of the client template so the toolbars can be rebuilt.
        /// Sources are added to it only from the Toolbars getter, not here.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create((ATPropertyObserver.SourceReference)2, null, true, true);

        /// <summary>
        /// Creates the toolbar declaration for the given client
        /// </summary>
        /// <param name="a_root">Client</param>
        public XPToolbarDeclaration(XPhoneClient a_root)
        {
            this.Root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            // Rebuild the whole layout whenever the client template changes. A single reference
            // assignment publishes the new dictionary, so readers see either the old layout or the
            // new one, never a half-edited one.
            this.m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty, (_, __) => { this.m_toolbars = this.EvaluateToolbars(); });
        }

        /// <summary>
        /// Builds the toolbar layout from the defaults, minus the commands listed in the template
        /// setting "Command.Remove". The setting holds entries of the form
        /// "&lt;toolbar&gt;:&lt;command&gt;" separated by ';'. For example,
        /// "5:115;TestSubmenu2:372" removes command 115 from toolbar 5 and command 372 from
        /// TestSubmenu2. This method never throws: errors are logged and the current state of the
        /// result is returned.
        /// </summary>
        private IReadOnlyDictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> EvaluateToolbars()
        {
            // With no configuration component, callers get the shared static default dictionary
            // itself, not a copy.
            var toolbars = m_toolbarsDefault;        // use fallback by default

            try
            {
                // get configuration
                var config = this.Root.GetComponent<XPComponentConfiguration>();
                // The configuration component may be missing. In that case the defaults are
                // returned unchanged.
                if (config != null)
                {
                    // get list of commands to be removed
                    var remove_config = config.ClientTemplate.GetString("Command.Remove", null) ?? string.Empty;
                    // An empty or missing setting still splits into one empty entry. That entry
                    // has no ':', so it is skipped, and the result equals the defaults.
                    var cmds = remove_config.Split(';');
                    if (cmds.Length > 0)
                    {
                        // there are commands to be removed

                        // start with hard-coded toolbar
                        toolbars = new Dictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>>(m_toolbarsDefault);
                        // This counts entries that removed something, not list items. A toolbar
                        // that contains the command twice still adds one.
                        var removed = 0;
                        foreach (var cmd in cmds)
                        {
                            // <toolbartype>:<commandid>
                            var toks = cmd.Split(':');
                            // Entries without a ':' are ignored. Anything after a second ':' is
                            // ignored as well, so "5:115:x" acts like "5:115".
                            if (toks.Length > 1)
                            {
                                // remove command from correponding toolbar
                                if (Enum.TryParse(toks[0], true, out XPCommandToolbarId tbid) &&
                                    Enum.TryParse(toks[1], true, out ATCommandId cid) &&
                                    toolbars.TryGetValue(tbid, out var toolbar) &&
                                    toolbar.Item2.Contains(cid))
                                {
                                    // Every occurrence of the command is dropped, and the order of
                                    // the remaining items is kept. For example, toolbar 61 lists
                                    // 402, 402, 403, so "61:402" leaves only 403. Item1, the
                                    // button to activate, is kept even when that same command is
                                    // removed from the list. For example, "112:370" still leaves
                                    // 370 as Item1.
                                    toolbars[tbid] = new Tuple<ATCommandId, IReadOnlyList<ATCommandId>>(toolbar.Item1, toolbar.Item2.Where(x => x != cid).ToList());
                                    removed++;
                                }
                            }
                        }
                        // The lambda defers building the message until trace output is enabled.
                        XPLog.Command.TRACE(() => $"Removed {removed} commands: {remove_config}");
                    }
                }
            }
            catch (Exception ex)
            {
                // If an exception occurs partway through the loop, the copy is returned with the
                // removals made so far.
                XPLog.Command.ERROR(ex);
            }
            return toolbars;
        }

        /// <summary>
        /// Toolbars for XPhone
        /// Key is toolbar id
        /// Item1 = id of button to activate
        /// Item2 = ids of items in dropdown menu
        /// </summary>
        public IReadOnlyDictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> Toolbars
        {
            // Until the first template change sets m_toolbars, each read re-evaluates the layout
            // and calls TryAddSource again. The evaluated result is not stored here.
            get
            {
                var toolbars = m_toolbars;
                if (toolbars == null)
                {
                    // register for changes after the initial evaluation of the configuration, otherwise the configuration
                    // component might not have acquired the settings from the server in time.
                    this.m_observer.TryAddSource(this.Root.GetComponent<XPComponentConfiguration>(), (ATPropertyObserver.SourceReference)0);
                    toolbars = this.EvaluateToolbars();
                }
                return toolbars;
            }
        }

        /// <summary>
        /// This is the layout used when nothing is removed. List order is display order, and an id
        /// may occur more than once in a list. Keys must be unique: a duplicate key makes the
        /// initializer throw at type initialization, which breaks every use of this class. These
        /// lists are never modified, because removal builds new lists.
        /// </summary>
        static readonly Dictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> m_toolbarsDefault = new Dictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>>()
        {
            {(XPCommandToolbarId)6, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)115, (ATCommandId)103, (ATCommandId)118, (ATCommandId)116, (ATCommandId)102, (ATCommandId)(-4), (ATCommandId)(-4), (ATCommandId)105, (ATCommandId)101, (ATCommandId)(-4), (ATCommandId)136, (ATCommandId)135, (ATCommandId)(-4), (ATCommandId)189, (ATCommandId)187, (ATCommandId)(-4), (ATCommandId)197, (ATCommandId)198, (ATCommandId)(-4), (ATCommandId)289, (ATCommandId)290
                })},
            {(XPCommandToolbarId)7, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)135
                })},
            {(XPCommandToolbarId)8, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)188
                })},
            {(XPCommandToolbarId)9, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)197
                })},
            {(XPCommandToolbarId)10, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)118, (ATCommandId)116, (ATCommandId)102
                })},
            {(XPCommandToolbarId)11, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)138, (ATCommandId)(-4), (ATCommandId)120, (ATCommandId)(-4), (ATCommandId)134, (ATCommandId)(-4), (ATCommandId)123, (ATCommandId)113, (ATCommandId)(-4), (ATCommandId)171, (ATCommandId)(-4), (ATCommandId)140, (ATCommandId)(-4), (ATCommandId)178
                })},
            {(XPCommandToolbarId)12, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)139
                })},
            {(XPCommandToolbarId)13, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)126, (ATCommandId)127, (ATCommandId)125, (ATCommandId)121, (ATCommandId)122
                })},
            {(XPCommandToolbarId)5, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)175, (ATCommandId)176, (ATCommandId)(-4), (ATCommandId)141, (ATCommandId)(-4), (ATCommandId)177, (ATCommandId)(-4), (ATCommandId)115, (ATCommandId)(-4), (ATCommandId)173, (ATCommandId)(-1), (ATCommandId)(-4), (ATCommandId)207
                })},
            {(XPCommandToolbarId)21, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)182, (ATCommandId)(-1), (ATCommandId)(-4), (ATCommandId)370, (ATCommandId)179, (ATCommandId)180, (ATCommandId)183
                })},
            {(XPCommandToolbarId)36, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)119, (ATCommandId)133, (ATCommandId)130, (ATCommandId)131, (ATCommandId)132, (ATCommandId)129, (ATCommandId)(-1), (ATCommandId)187
                })},
            {(XPCommandToolbarId)37, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)115, (ATCommandId)124
                })},
            {(XPCommandToolbarId)38, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)128, (ATCommandId)193, (ATCommandId)172
                })},
            {(XPCommandToolbarId)1, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                ((ATCommandId)283, new List<ATCommandId>
                {
                    (ATCommandId)105, (ATCommandId)101, (ATCommandId)146, (ATCommandId)192, (ATCommandId)207, (ATCommandId)208
                })},
            {(XPCommandToolbarId)95, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                ((ATCommandId)283, new List<ATCommandId>
                {
                    (ATCommandId)105, (ATCommandId)101, (ATCommandId)362, (ATCommandId)207, (ATCommandId)208
                })},
            {(XPCommandToolbarId)2, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)260, (ATCommandId)(-1), (ATCommandId)362, (ATCommandId)284, (ATCommandId)104, (ATCommandId)363, (ATCommandId)364, (ATCommandId)(-1), (ATCommandId)146, (ATCommandId)192, (ATCommandId)370, (ATCommandId)285, (ATCommandId)286, (ATCommandId)207, (ATCommandId)325, (ATCommandId)(-1), (ATCommandId)166, (ATCommandId)206, (ATCommandId)210, (ATCommandId)211, (ATCommandId)209, (ATCommandId)263
                })},
            {(XPCommandToolbarId)89, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)106, (ATCommandId)105
                })},
            {(XPCommandToolbarId)45, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)221
                })},
            {(XPCommandToolbarId)3, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                ((ATCommandId)312, new List<ATCommandId>
                {
                    (ATCommandId)294, (ATCommandId)298, (ATCommandId)297, (ATCommandId)299, (ATCommandId)207, (ATCommandId)314, (ATCommandId)295
                })},
            {(XPCommandToolbarId)4, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)294, (ATCommandId)(-1), (ATCommandId)298, (ATCommandId)297, (ATCommandId)299, (ATCommandId)370, (ATCommandId)321, (ATCommandId)207, (ATCommandId)325, (ATCommandId)314, (ATCommandId)302, (ATCommandId)(-1), (ATCommandId)296, (ATCommandId)293, (ATCommandId)306, (ATCommandId)310, (ATCommandId)311, (ATCommandId)(-1), (ATCommandId)309, (ATCommandId)313
                })},
            {(XPCommandToolbarId)92, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)315, (ATCommandId)316, (ATCommandId)320, (ATCommandId)317, (ATCommandId)318, (ATCommandId)319
                })},
            {(XPCommandToolbarId)93, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)315, (ATCommandId)316, (ATCommandId)173, (ATCommandId)170, (ATCommandId)317, (ATCommandId)318, (ATCommandId)319
                })},
            {(XPCommandToolbarId)104, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)322, (ATCommandId)323, (ATCommandId)324
                })},
            {(XPCommandToolbarId)35, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)302, (ATCommandId)325, (ATCommandId)321, (ATCommandId)296, (ATCommandId)293, (ATCommandId)306, (ATCommandId)310, (ATCommandId)311, (ATCommandId)(-1), (ATCommandId)370, (ATCommandId)309, (ATCommandId)313
                })},
            {(XPCommandToolbarId)94, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)173, (ATCommandId)170
                })},
            {(XPCommandToolbarId)114, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)168
                })},
            {(XPCommandToolbarId)96, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                ((ATCommandId)372, new List<ATCommandId>
                {
                    (ATCommandId)378, (ATCommandId)372, (ATCommandId)373, (ATCommandId)375, (ATCommandId)376
                })},
            {(XPCommandToolbarId)97, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)386, (ATCommandId)(-1), (ATCommandId)387, (ATCommandId)388, (ATCommandId)(-1), (ATCommandId)381, (ATCommandId)382, (ATCommandId)383, (ATCommandId)384, (ATCommandId)374
                })},
            {(XPCommandToolbarId)98, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                ((ATCommandId)372, new List<ATCommandId>
                {
                    (ATCommandId)372, (ATCommandId)373, (ATCommandId)375, (ATCommandId)(-1), (ATCommandId)378, (ATCommandId)386, (ATCommandId)(-1), (ATCommandId)387, (ATCommandId)388, (ATCommandId)(-1), (ATCommandId)381, (ATCommandId)382, (ATCommandId)383, (ATCommandId)384, (ATCommandId)374
                })},
            {(XPCommandToolbarId)99, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)373, (ATCommandId)375, (ATCommandId)374
                })},
            {(XPCommandToolbarId)18, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)118, (ATCommandId)191, (ATCommandId)199, (ATCommandId)105, (ATCommandId)(-1), (ATCommandId)116, (ATCommandId)(-1), (ATCommandId)181
                })},
            {(XPCommandToolbarId)19, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)395, (ATCommandId)(-1), (ATCommandId)397
                })},
            {(XPCommandToolbarId)20, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)119, (ATCommandId)133, (ATCommandId)130, (ATCommandId)131, (ATCommandId)132, (ATCommandId)129, (ATCommandId)(-1), (ATCommandId)117
                })},
            {(XPCommandToolbarId)22, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)191
                })},
            {(XPCommandToolbarId)90, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)105, (ATCommandId)(-1), (ATCommandId)185, (ATCommandId)(-1), (ATCommandId)184
                })},
            {(XPCommandToolbarId)91, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)192, (ATCommandId)285
                })},
            {(XPCommandToolbarId)14, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)142, (ATCommandId)143, (ATCommandId)144
                })},
            {(XPCommandToolbarId)15, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)195, (ATCommandId)190
                })},
            {(XPCommandToolbarId)16, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)169, (ATCommandId)170
                })},
            {(XPCommandToolbarId)32, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)104
                })},
            {(XPCommandToolbarId)33, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)165
                })},
            {(XPCommandToolbarId)34, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)165
                })},
            {(XPCommandToolbarId)58, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)401, (ATCommandId)402, (ATCommandId)403, (ATCommandId)398, (ATCommandId)399, (ATCommandId)400
                })},
            {(XPCommandToolbarId)59, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)401, (ATCommandId)402, (ATCommandId)403
                })},
            {(XPCommandToolbarId)60, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)402
                })},
            {(XPCommandToolbarId)61, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)402, (ATCommandId)402, (ATCommandId)403
                })},
            {(XPCommandToolbarId)46, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)168, (ATCommandId)167, (ATCommandId)(-1), (ATCommandId)225, (ATCommandId)229, (ATCommandId)226, (ATCommandId)(-1), (ATCommandId)223
                })},
            {(XPCommandToolbarId)17, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)227, (ATCommandId)224
                })},
            {(XPCommandToolbarId)48, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)370, (ATCommandId)166, (ATCommandId)206, (ATCommandId)285, (ATCommandId)286, (ATCommandId)325, (ATCommandId)210, (ATCommandId)211, (ATCommandId)209, (ATCommandId)263
                })},
            {(XPCommandToolbarId)47, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)264, (ATCommandId)(-1), (ATCommandId)265, (ATCommandId)(-1), (ATCommandId)273
                })},
            {(XPCommandToolbarId)49, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)212
                })},
            {(XPCommandToolbarId)50, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)213
                })},
            {(XPCommandToolbarId)51, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)331
                })},
            {(XPCommandToolbarId)52, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)326, (ATCommandId)327, (ATCommandId)328
                })},
            {(XPCommandToolbarId)53, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)112
                })},
            {(XPCommandToolbarId)54, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)329
                })},
            {(XPCommandToolbarId)55, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)332
                })},
            {(XPCommandToolbarId)56, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)196
                })},
            {(XPCommandToolbarId)57, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)291
                })},
            {(XPCommandToolbarId)41, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)335
                })},
            {(XPCommandToolbarId)42, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)168, (ATCommandId)344, (ATCommandId)345, (ATCommandId)346, (ATCommandId)167, (ATCommandId)341, (ATCommandId)340, (ATCommandId)370, (ATCommandId)(-1), (ATCommandId)342, (ATCommandId)343, (ATCommandId)(-1), (ATCommandId)336, (ATCommandId)337, (ATCommandId)339, (ATCommandId)338, (ATCommandId)(-1), (ATCommandId)347
                })},
            {(XPCommandToolbarId)64, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)360, (ATCommandId)361
                })},
            {(XPCommandToolbarId)39, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)148, (ATCommandId)149, (ATCommandId)150, (ATCommandId)151, (ATCommandId)152, (ATCommandId)153
                })},
            {(XPCommandToolbarId)62, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)292
                })},
            {(XPCommandToolbarId)23, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)282
                })},
            {(XPCommandToolbarId)24, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)168, (ATCommandId)167, (ATCommandId)(-1), (ATCommandId)274, (ATCommandId)275, (ATCommandId)276, (ATCommandId)277
                })},
            {(XPCommandToolbarId)25, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)274, (ATCommandId)275, (ATCommandId)276, (ATCommandId)277
                })},
            {(XPCommandToolbarId)26, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)278
                })},
            {(XPCommandToolbarId)27, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)279
                })},
            {(XPCommandToolbarId)28, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)280, (ATCommandId)(-1), (ATCommandId)281
                })},
            {(XPCommandToolbarId)29, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)303
                })},
            {(XPCommandToolbarId)30, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)303, (ATCommandId)304, (ATCommandId)305
                })},
            {(XPCommandToolbarId)31, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)308, (ATCommandId)307
                })},
            {(XPCommandToolbarId)43, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)(-4), (ATCommandId)203, (ATCommandId)204, (ATCommandId)(-4), (ATCommandId)200, (ATCommandId)(-4)
                })},
            {(XPCommandToolbarId)44, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)201
                })},
            {(XPCommandToolbarId)63, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)349, (ATCommandId)(-1), (ATCommandId)350, (ATCommandId)351, (ATCommandId)352, (ATCommandId)353, (ATCommandId)354, (ATCommandId)(-1), (ATCommandId)355
                })},
            {(XPCommandToolbarId)65, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)356, (ATCommandId)357, (ATCommandId)358, (ATCommandId)359
                })},
            {(XPCommandToolbarId)67, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)394, (ATCommandId)392, (ATCommandId)393
                })},
            {(XPCommandToolbarId)68, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)227, (ATCommandId)394
                })},
            {(XPCommandToolbarId)66, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)260, (ATCommandId)(-1), (ATCommandId)284, (ATCommandId)104, (ATCommandId)(-1), (ATCommandId)192, (ATCommandId)370, (ATCommandId)285, (ATCommandId)286, (ATCommandId)207, (ATCommandId)179, (ATCommandId)(-1), (ATCommandId)166, (ATCommandId)210, (ATCommandId)211, (ATCommandId)209, (ATCommandId)263
                })},
            {(XPCommandToolbarId)69, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)260, (ATCommandId)(-1), (ATCommandId)284, (ATCommandId)104, (ATCommandId)(-1), (ATCommandId)192, (ATCommandId)370, (ATCommandId)285, (ATCommandId)286, (ATCommandId)207, (ATCommandId)179, (ATCommandId)(-1), (ATCommandId)166, (ATCommandId)210, (ATCommandId)263
                })},
            {(XPCommandToolbarId)70, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)168, (ATCommandId)167, (ATCommandId)(-1), (ATCommandId)274, (ATCommandId)275, (ATCommandId)276, (ATCommandId)277
                })},
            {(XPCommandToolbarId)71, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)168, (ATCommandId)167, (ATCommandId)(-1), (ATCommandId)274, (ATCommandId)277
                })},
            {(XPCommandToolbarId)116, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)391
                })},
            {(XPCommandToolbarId)72, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)260, (ATCommandId)(-1), (ATCommandId)284, (ATCommandId)104
                })},
            {(XPCommandToolbarId)73, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)231
                })},
            {(XPCommandToolbarId)77, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)227, (ATCommandId)394, (ATCommandId)(-1), (ATCommandId)255, (ATCommandId)259, (ATCommandId)(-1), (ATCommandId)225, (ATCommandId)230, (ATCommandId)226
                })},
            {(XPCommandToolbarId)74, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)254
                })},
            {(XPCommandToolbarId)81, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)255, (ATCommandId)259
                })},
            {(XPCommandToolbarId)76, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)237, (ATCommandId)238, (ATCommandId)235
                })},
            {(XPCommandToolbarId)82, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)240, (ATCommandId)241, (ATCommandId)247, (ATCommandId)242, (ATCommandId)(-1), (ATCommandId)248, (ATCommandId)249, (ATCommandId)250, (ATCommandId)251, (ATCommandId)252, (ATCommandId)(-1), (ATCommandId)232
                })},
            {(XPCommandToolbarId)75, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)257
                })},
            {(XPCommandToolbarId)83, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)256
                })},
            {(XPCommandToolbarId)84, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)240, (ATCommandId)242, (ATCommandId)247, (ATCommandId)(-1), (ATCommandId)248, (ATCommandId)249, (ATCommandId)250, (ATCommandId)251, (ATCommandId)252
                })},
            {(XPCommandToolbarId)78, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)261
                })},
            {(XPCommandToolbarId)79, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)154
                })},
            {(XPCommandToolbarId)80, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)262
                })},
            {(XPCommandToolbarId)87, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)165
                })},
            {(XPCommandToolbarId)85, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)258
                })},
            {(XPCommandToolbarId)86, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)223, (ATCommandId)230
                })},
            {(XPCommandToolbarId)88, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)202
                })},
            {(XPCommandToolbarId)40, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)123, (ATCommandId)135
                })},
            {(XPCommandToolbarId)100, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)378, (ATCommandId)(-1), (ATCommandId)373, (ATCommandId)(-1), (ATCommandId)379
                })},
            {(XPCommandToolbarId)101, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)372, (ATCommandId)381, (ATCommandId)382, (ATCommandId)383, (ATCommandId)384, (ATCommandId)385, (ATCommandId)(-1), (ATCommandId)386
                })},
            {(XPCommandToolbarId)102, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)372, (ATCommandId)(-1), (ATCommandId)373, (ATCommandId)(-1), (ATCommandId)380
                })},
            {(XPCommandToolbarId)103, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)381, (ATCommandId)382, (ATCommandId)383, (ATCommandId)384
                })},
            {(XPCommandToolbarId)105, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)370
                })},
            {(XPCommandToolbarId)112, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                ((ATCommandId)370, new List<ATCommandId>
                {
                    (ATCommandId)370, (ATCommandId)371, (ATCommandId)373, (ATCommandId)375, (ATCommandId)374
                })},
            {(XPCommandToolbarId)113, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)373, (ATCommandId)375, (ATCommandId)374
                })},
            {(XPCommandToolbarId)115, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                ((ATCommandId)389, new List<ATCommandId>
                {
                    (ATCommandId)389, (ATCommandId)390
                })},
            {(XPCommandToolbarId)106, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)363, (ATCommandId)364, (ATCommandId)(-1), (ATCommandId)365
                })},
            {(XPCommandToolbarId)107, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)104, (ATCommandId)(-1), (ATCommandId)192, (ATCommandId)207, (ATCommandId)325
                })},
            {(XPCommandToolbarId)108, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)363, (ATCommandId)364, (ATCommandId)(-1), (ATCommandId)104, (ATCommandId)(-1), (ATCommandId)192, (ATCommandId)207, (ATCommandId)325
                })},
            {(XPCommandToolbarId)111, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)367
                })},
            {(XPCommandToolbarId)109, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)366
                })},
            {(XPCommandToolbarId)110, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)104, (ATCommandId)(-1), (ATCommandId)192, (ATCommandId)207, (ATCommandId)325
                })},
            {(XPCommandToolbarId)117, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    (ATCommandId)396
                })}
        };

        /// <summary>
        /// This covers only the drop-downs listed here. The two values in use tell how a drop-down
        /// executes its items, either only the first one or all of them.
        /// </summary>
        internal static readonly IReadOnlyDictionary<XPCommandToolbarId, XPCommand.DropDownTypeEnum> m_toolbarTypes = new Dictionary<XPCommandToolbarId, XPCommand.DropDownTypeEnum>
        {
            { XPCommandToolbarId.TestSubmenu2, XPCommand.DropDownTypeEnum.ExecuteFirstOnly },
            { XPCommandToolbarId.TestSubmenu3, XPCommand.DropDownTypeEnum.ExecuteAll },
            { XPCommandToolbarId.DropDownConversationMemberRemove, XPCommand.DropDownTypeEnum.ExecuteAll }
        };

        /// <summary>
        /// Each command id listed here is treated as long-running. This is a set, so adding an id
        /// that is already listed has no effect.
        /// </summary>
        internal static readonly HashSet<ATCommandId> m_longRunningCommands = new HashSet<ATCommandId>
        {
            (ATCommandId)276,
            (ATCommandId)278,
            (ATCommandId)279,
            (ATCommandId)209,
            (ATCommandId)212,
            (ATCommandId)213,
            (ATCommandId)214,
            (ATCommandId)215,
            (ATCommandId)216,
            (ATCommandId)217,
            (ATCommandId)218,
            (ATCommandId)219,
            (ATCommandId)225,
            (ATCommandId)229,
            (ATCommandId)230,
            (ATCommandId)226,
            (ATCommandId)313,
            (ATCommandId)264,
            (ATCommandId)265,
            (ATCommandId)280,
            (ATCommandId)281,
            (ATCommandId)273
        };
    }
}
