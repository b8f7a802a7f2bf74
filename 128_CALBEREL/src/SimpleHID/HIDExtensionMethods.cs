/*
 * Compares, merges and translates collections of HID button items, matching buttons by their usage
 * page and usage pair. Raw (page, usage, state) tuples are turned into a report of cloned
 * capability buttons. Reports are then merged, checked for equality, or diffed into toggled and
 * absolute button states. Other helpers remap usages or absolute flags, and map telephony buttons
 * and lamps to softphone flags through two static lookup tables. Several helpers change the passed
 * items in place unless a clone is requested.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using CALBEREL.Atlas.Telephony.Softphone;

using SimpleHID.Report;

#endregion

namespace SimpleHID
{
    public static class HIDExtensionMethods
    {
        #region Interface: HIDExtensionMethods
        #region public:

        /// <summary>
        /// Returns the first ButtonItem with the given page/usage pair. Items of other
        /// ButtonBaseItem types are skipped, and a null collection or no match gives null.
        /// </summary>
        public static ButtonItem FindButton( this IEnumerable<ButtonBaseItem> a_buttons, ushort a_usagePage, ushort a_usage)
        {
            if ( a_buttons == null)
                return null;
            return a_buttons.OfType<ButtonItem>().FirstOrDefault( x => x.UsagePage == a_usagePage && x.Usage == a_usage);
        }

        /// <summary>
        /// Looks up by the page/usage of a_button, so it finds the equivalent entry in another list
        /// rather than the same instance; an a_button that is not a ButtonItem gives null.
        /// </summary>
        public static ButtonItem FindButton( this IEnumerable<ButtonBaseItem> a_buttons, ButtonBaseItem a_button)
        {
            if (a_buttons == null || a_button == null)
                return null;
            var bt = a_button as ButtonItem;
            if ( bt == null)
                return null;
            return a_buttons.OfType<ButtonItem>().FirstOrDefault( b => b.UsagePage == bt.UsagePage && b.Usage == bt.Usage);
        }

        /// <summary>
        /// A null or non-ButtonItem a_button gives false, because the cast yields null.
        /// </summary>
        public static bool IsButton( this ButtonBaseItem        a_button, 
                                                    ushort      a_usagePage,
                                                    ushort      a_usage)
        {
            ButtonItem bt = a_button as ButtonItem;
            if (bt == null)
                return false;
            return bt.UsagePage == a_usagePage && bt.Usage == a_usage;
        }

        /// <summary>
        /// Compares by page/usage only, ignoring On and IsAbsolute; gives false when a_other is not
        /// a ButtonItem.
        /// </summary>
        public static bool IsButton( this ButtonBaseItem        a_button, 
                                                    ButtonBaseItem a_other)
        {
            ButtonItem other = a_other as ButtonItem;
            return (other == null) ? false : a_button.IsButton( other.UsagePage, other.Usage);
        }

        /// <summary>
        /// Adapts flat (page, usage, state) triples to the nested-pair overload. The Select is
        /// lazy, so the triples are read only when that overload enumerates them.
        /// </summary>
        public static List<ButtonBaseItem> CreateReport( this IEnumerable<ButtonBaseItem>   a_buttons, 
                                                         IEnumerable<Tuple<ushort, ushort, bool>>  a_report)
        {
            if ( a_buttons == null || a_report == null)
                return null;
            return a_buttons.CreateReport( a_report.Select( x => Tuple.Create( Tuple.Create(x.Item1, x.Item2), x.Item3)));
        }

        /// <summary>
        /// Each pair found in a_buttons is cloned once into the result and unknown pairs are
        /// dropped. The result is null rather than empty when no pair matched.
        /// </summary>
        public static List<ButtonBaseItem>  CreateReport( this IEnumerable<ButtonBaseItem> a_buttons, 
                                                          IEnumerable<Tuple<Tuple<ushort, ushort>, bool>> a_report)
        {
            if ( a_buttons == null || a_report == null)
                return null;
            List<ButtonBaseItem> list = null;

            foreach ( var item in a_report)
            {
                var btOrg = a_buttons.FindButton( item.Item1.Item1, item.Item1.Item2);
                if ( btOrg == null)
                    continue;

                if (list == null)
                    list = new List<ButtonBaseItem>();
                // A pair that repeats in a_report reuses the clone already added, so each button
                // appears at most once.
                ButtonItem bt = (ButtonItem) list.FindButton( btOrg);
                if ( bt == null)
                {
                    bt = btOrg.Clone();
                    list.Add( bt);
                }
                // Only a true state is written. Once any entry for a button says pressed, a later
                // false for the same pair does not clear it; otherwise On stays as the clone has
                // it.
                if ( item.Item2)
                    bt.On = item.Item2;
            }

            if ( list != null)
                list = list.OrderBy( x =>
                {
                    if ( x.On == false)
                         return x.ReportId;
                    return x.ReportId + 1000;
                })
                .ToList();

            return list;
        }

        /// <summary>
        /// Merge "a_newReport" into "a_pendingReport" an clear entries from "a_newReport" all items that are already in "a_pendingReport".
        /// </summary>
        /// <param name="a_newReport">New report buttons.</param>
        /// <param name="a_pendingReport">Pending report buttons.</param>
        /// <returns>
        /// <para>'true':  'a_newReport' has at least one new entry that is not in 'a_pendingReport'.</para>
        /// <para>'false': 'a_newReport' is empty or has the same entries as an existing entry in 'a_pendingReport'.</para>
        /// </returns>
        public static bool MergeReport( this IEnumerable<ButtonBaseItem> a_newReport, ref List<ButtonBaseItem> a_pendingReport)
        {
            // A null new report leaves the pending list untouched.
            if (a_newReport == null)
                return false;
            // Copied to a list so that pending items can be appended without altering the caller's
            // sequence.
            var newReport = a_newReport.ToList();

            if (a_pendingReport == null)
            {
                // With no pending report yet, the new report becomes the pending one as it is.
                a_pendingReport = newReport;
                return true;
            }

            // The same page/usage pairs with the same On states (HasEqualButtons compares On by
            // default) mean nothing new, so the pending list is kept.
            if (newReport.HasEqualButtons(a_pendingReport))
                return false;

            // add missing "pending elements" to report items
            foreach (var item in a_pendingReport)
            {
                // Pending buttons missing from the new report are carried over: pending {A} merged
                // with new {B} becomes {A, B}. When both hold a pair, the new report's entry and
                // its On state win.
                if (newReport.FindButton(item) == null)
                    newReport.Add(item);
            }

            // Uses the same released-first ordering as CreateReport.
            a_pendingReport = newReport.OrderBy(x =>
                {
                    if (x.On == false)
                        return x.ReportId;
                    return x.ReportId + 1000;
                })
                .ToList();
            return true;
        }

        /// <summary>
        /// Collects page/usage pairs present in only one report. With 0→1 enabled, these are items
        /// of a_buttons2 absent from a_buttons1; with 1→0, items of a_buttons1 absent from
        /// a_buttons2. Gives null when a_buttons1 is null or neither direction is enabled.
        /// </summary>
        public static List<ButtonBaseItem> FindToggleButtons( this IEnumerable<ButtonBaseItem>    a_buttons1,
                                                              IEnumerable<ButtonBaseItem>    a_buttons2,
                                                              Func<ButtonBaseItem, bool>    a_filter = null,
                                                              bool a_enable_0_to_1 = true,
                                                              bool a_enable_1_to_0 = false)
        {
            if ( a_buttons1 == null || (a_enable_0_to_1 == false && a_enable_1_to_0 == false))
                return null;
            // The default filter keeps only non-absolute buttons.
            if ( a_filter == null)
                a_filter = (b) => b.IsAbsolute == false;

            bool both = a_enable_0_to_1 && a_enable_1_to_0;

            // With no second report, every filtered item of a_buttons1 counts as a 1→0 change,
            // while a 0→1-only request gets an empty list.
            if ( a_buttons2 == null)
            {
                if ( a_enable_1_to_0)
                    return a_buttons1.Where( a_filter).ToList();
                return new List<ButtonBaseItem>();
            }

            List<ButtonBaseItem> toggles = new List<ButtonBaseItem>();
            // Only one direction is scanned. When 1→0 alone is enabled, or both are enabled and
            // a_buttons1 is longer (for example 3 items against 2), a_buttons1 is scanned.
            // Otherwise, including both enabled with equal counts, a_buttons2 is scanned for 0→1
            // changes.
            if ( (both && (a_buttons1.Count() > a_buttons2.Count()))
                  || (a_enable_1_to_0 && a_enable_0_to_1 == false))
            {
                // The filter applies only to the scanned side; the lookup in the other report
                // matches any ButtonItem by page/usage.
                foreach ( var bt1 in a_buttons1.Where( a_filter).OfType<ButtonItem>())
                {
                    var bt2 = a_buttons2.OfType<ButtonItem>().FirstOrDefault( x => x.IsButton(bt1));
                    if ( bt2 == null)
                        toggles.Add( bt1);
                }
            }
            else if ( a_enable_0_to_1)
            {
                foreach ( var bt2 in a_buttons2.Where( a_filter).OfType<ButtonItem>())
                {
                    var bt1 = a_buttons1.OfType<ButtonItem>().FirstOrDefault( x => x.IsButton(bt2));
                    if ( bt1 == null)
                        toggles.Add( bt2);
                }
            }
            return toggles;
        }

        /// <summary>
        /// Find unpressed absolute buttons and copy those buttons with addition absolute buttons whose current state is needed.
        /// </summary>
        /// <param name="a_absoluteButtonCaps">All absolute buttons of a HID device.</param>
        /// <param name="a_buttons">Current HID report.</param>
        /// <param name="a_filter">Optional filter.</param>
        /// <returns>Collection of current absolute buttons (including pressed and unpressed buttons).</returns>
        public static List<ButtonBaseItem> FindAbsoluteButtons( this IEnumerable<ButtonBaseItem>   a_absoluteButtonCaps,
                                                                IEnumerable<ButtonBaseItem> a_buttons,
                                                                Func<ButtonBaseItem, bool>   a_filter = null)
        {
            if ( a_absoluteButtonCaps == null)
                return null;
            if ( a_filter == null)
                a_filter = (b) => true;
            // Starts from released clones of every filtered capability, so a button absent from
            // a_buttons ends up reported as released, and the capabilities themselves are not
            // modified.
            var absoluteButtons = a_absoluteButtonCaps.Where( a_filter)
                                                      .Select( x =>
                                                      {
                                                          var bt = x.Clone();
                                                          bt.On = false;
                                                          return bt;
                                                      })
                                                      .ToList();
            if ( a_buttons == null)
                return absoluteButtons;

            // Copies the On state of each filtered report button onto its capability clone; report
            // buttons with no matching capability are ignored.
            foreach ( var bt in a_buttons.Where( a_filter).OfType<ButtonItem>())
            {
                var bt2 = absoluteButtons.OfType<ButtonItem>().FirstOrDefault( x => x.UsagePage == bt.UsagePage && x.Usage == bt.Usage);
                if ( bt2 != null)
                    bt2.On = bt.On;
            }

            return absoluteButtons;
        }

        /// <summary>
        /// Check, if buttons in "a_buttons1" are exactly in "a_buttons2".
        /// </summary>
        /// <param name="a_buttons1">Collection of button items.</param>
        /// <param name="a_buttons2">Collection of button items.</param>
        /// <param name="a_compareOn">Compare "On" states, too.</param>
        /// <returns>
        /// <para>'true':  'a_buttons1' are exactly in 'a_buttons2'.</para>
        /// <para>'false': Otherwise.</para>
        /// </returns>
        public static bool HasEqualButtons( this IEnumerable<ButtonBaseItem>   a_buttons1,
                                                            IEnumerable<ButtonBaseItem>     a_buttons2,
                                                            bool                            a_compareOn = true)
        {
            // A null collection counts as equal to a null or empty one.
            if ( a_buttons1 == null)
                return a_buttons2 == null || a_buttons2.Count() == 0;
            if ( a_buttons2 == null)
                return a_buttons1 == null || a_buttons1.Count() == 0;

            // The count includes non-ButtonItem entries, while the loop below checks only
            // ButtonItems, each of which needs a same-pair entry in a_buttons2.
            if (a_buttons1.Count() != a_buttons2.Count())
                return false;

            foreach ( var bt1 in a_buttons1.OfType<ButtonItem>())
            {
                var bt2 = a_buttons2.OfType<ButtonItem>().FirstOrDefault( x => x.UsagePage == bt1.UsagePage && x.Usage == bt1.Usage);
                if (bt2 == null)
                    return false;
                if ( a_compareOn && (bt1.On != bt2.On))
                    return false;
            }

            return true;
        } 

        #endregion
        #region internal: 

        /// <summary>
        /// When either array is null or empty, the other is returned as the same instance, and two
        /// nulls give null. For example, lengths 3 and 2 give a new 5-byte array with second
        /// starting at index 3.
        /// </summary>
        internal static byte[] Combine( this byte[] first, byte[] second)
        {
            if ( second == null || second.Length == 0)
                return first;
            if ( first == null || first.Length == 0)
                return second;
            byte[] ret = new byte[first.Length + second.Length];
            System.Buffer.BlockCopy( first, 0, ret, 0, first.Length);
            System.Buffer.BlockCopy( second, 0, ret, first.Length, second.Length);
            return ret;
        }
        #endregion
        #region public: Convert buttons to CALBEREL.Atlas.Telephony.Softphone.HidButtonState

        /// <summary>
        /// Rewrites UsagePage and Usage of matching ButtonItems in place and returns the same
        /// sequence. Items without a mapping, or an empty map, leave the sequence unchanged.
        /// </summary>
        public static IEnumerable<ButtonBaseItem> ConvertButtons( this IEnumerable<ButtonBaseItem> a_buttons,
                                                                  IReadOnlyDictionary<Tuple<ushort, ushort>, Tuple<ushort, ushort>> a_convert = null)
        {
            if ( a_buttons == null || a_convert == null || a_convert.Count == 0)
                return a_buttons;

            foreach ( var bt in a_buttons.OfType<ButtonItem>())
            {
                Tuple<ushort, ushort>    convert;
                if ( ! a_convert.TryGetValue( Tuple.Create( bt.UsagePage, bt.Usage), out convert))
                continue;
                bt.UsagePage = convert.Item1;
                bt.Usage = convert.Item2;
            }

            return a_buttons;
        }

        /// <summary>
        /// Returns null when nothing applies: no map, not a ButtonItem, or no mapping. Otherwise it
        /// remaps the given item, or with a_clone a copy, which leaves the original untouched.
        /// </summary>
        public static ButtonItem ConvertButton( this ButtonBaseItem a_button,
                                                IReadOnlyDictionary<Tuple<ushort, ushort>, Tuple<ushort, ushort>> a_convert = null,
                                                bool a_clone = false)
        {
            if (a_button == null || a_convert == null || a_convert.Count == 0)
                return null;

            ButtonItem bt = a_button as ButtonItem;
            if ( bt == null)
                return null;
            Tuple<ushort, ushort>   convert;
            if ( ! a_convert.TryGetValue( Tuple.Create( a_button.UsagePage, bt.Usage), out convert))
                return null;
            var ret = a_clone ? bt.Clone() : bt;
            ret.UsagePage = convert.Item1;
            ret.Usage = convert.Item2;
            return ret;
        }

        /// <summary>
        /// Sets IsAbsolute in place on every ButtonItem whose pair has an override entry, even when
        /// the entry equals the current value.
        /// </summary>
        public static IEnumerable<ButtonBaseItem> ConvertButtons( this IEnumerable<ButtonBaseItem> a_buttons,
                                                                  IReadOnlyDictionary<Tuple<ushort, ushort>, bool> a_overrideAbsolute)
        {
            if (a_buttons == null || a_overrideAbsolute == null || a_overrideAbsolute.Count == 0)
                return a_buttons;

            foreach ( var bt in a_buttons.OfType<ButtonItem>())
            {
                bool    convertAbsolute;
                if ( ! a_overrideAbsolute.TryGetValue( Tuple.Create( bt.UsagePage, bt.Usage), out convertAbsolute))
                continue;
                bt.IsAbsolute = convertAbsolute;
            }

            return a_buttons;
        }

        /// <summary>
        /// Unlike the remapping overload, this also returns null when the override equals the
        /// current IsAbsolute, so a non-null result means the flag changed.
        /// </summary>
        public static ButtonItem ConvertButton( this ButtonBaseItem a_button,
                                                IReadOnlyDictionary<Tuple<ushort, ushort>, bool> a_overrideAbsolute = null,
                                                bool a_clone = false)
        {
            if (a_button == null || a_overrideAbsolute == null || a_overrideAbsolute.Count == 0)
                return null;

            ButtonItem bt = a_button as ButtonItem;
            if ( bt == null)
                return null;
            bool    convertAbsolute;
            if ( ! a_overrideAbsolute.TryGetValue( Tuple.Create( a_button.UsagePage, bt.Usage), out convertAbsolute))
                return null;
            if ( convertAbsolute == bt.IsAbsolute)
                return null;
            
            var ret = a_clone ? bt.Clone() : bt;
            ret.IsAbsolute = convertAbsolute;
            return ret;
        }

        /// <summary>
        /// Convert HID button item to "CALBEREL.Atlas.Telephony.Softphone.HidButtonState" used for transmission to softphone plattform.
        /// </summary>
        /// <param name="a_button">HID button item.</param>
        public static HidButtonState? ToButtonState( this ButtonItem a_button)
        {
            if (a_button == null)
                return null;

            // Only telephony-page buttons have a state mapping; other pages give null.
            if (a_button.UsagePage != (ushort)NativeMethods.HidPage.Telephony)
                return null;

            HidButtonState  state;
            if ( ! m_convertToButtonState.TryGetValue( a_button.Usage, out state))
                return null;
            // ORs the button's flag with On or Off for absolute buttons, or with Toggle for
            // non-absolute ones; a pressed absolute Mute yields Mute | On.
            return state | (a_button.IsAbsolute ? (a_button.On ? HidButtonState.On : HidButtonState.Off) : HidButtonState.Toggle);
        }

        /// <summary>
        /// Convert HID button item to "CALBEREL.Atlas.Telephony.Softphone.HidButtonLamp" used for transmission to softphone plattform.
        /// </summary>
        /// <param name="a_button">HID button item.</param>
        public static HidButtonLamp ToButtonLamp(this ButtonItem a_button)
        {
            if (a_button == null)
                return HidButtonLamp.Empty;

            HidButtonLamp state;
            // Tuple keys compare by value, so a freshly created pair finds the table entry.
            if (!m_convertToButtonLamp.TryGetValue( Tuple.Create( a_button.UsagePage, a_button.Usage), out state))
                return HidButtonLamp.Empty;
            return state;
        }

        /// <summary>
        /// Does the same lookup for a bare (page, usage) pair; unmapped pairs give Empty.
        /// </summary>
        public static HidButtonLamp ToButtonLamp( this Tuple<ushort, ushort> a_button)
        {
            HidButtonLamp state;
            if (!m_convertToButtonLamp.TryGetValue( a_button, out state))
                return HidButtonLamp.Empty;
            return state;
        }
        #endregion
        #region privates:

        // HID button usage IDs used by the hard phone
        private static readonly IReadOnlyDictionary<ushort, HidButtonState> m_convertToButtonState = new Dictionary<ushort, HidButtonState>
        {
            {(ushort)NativeMethods.HidUsageTelephony.HookSwitch,    HidButtonState.HookSwitch},
            {(ushort)NativeMethods.HidUsageTelephony.Flash,         HidButtonState.Flash},
            {(ushort)NativeMethods.HidUsageTelephony.Drop,          HidButtonState.Drop},
            {(ushort)NativeMethods.HidUsageTelephony.Mute,          HidButtonState.Mute},
        };

        // Lamp usage IDs used by the hard phone
        private static readonly IReadOnlyDictionary<Tuple<ushort, ushort>, HidButtonLamp> m_convertToButtonLamp = new Dictionary<Tuple<ushort, ushort>, HidButtonLamp>
        {
            {Tuple.Create( (ushort)NativeMethods.HidPage.Tonegen, (ushort)NativeMethods.HidUsageTonegen.Hold),                 HidButtonLamp.Hold},
            {Tuple.Create( (ushort)NativeMethods.HidPage.Tonegen, (ushort)NativeMethods.HidUsageTonegen.Off_hook),              HidButtonLamp.OffHook | HidButtonLamp.Connected},
            {Tuple.Create( (ushort)NativeMethods.HidPage.Tonegen, (ushort)NativeMethods.HidUsageTonegen.Led_Mute),              HidButtonLamp.Mute},
            {Tuple.Create( (ushort)NativeMethods.HidPage.Tonegen, (ushort)NativeMethods.HidUsageTonegen.Ring_enable),           HidButtonLamp.Ringing},
            {Tuple.Create( (ushort)NativeMethods.HidPage.Telephony, (ushort)NativeMethods.HidUsageTelephony.PhoneRingerIndicator),  HidButtonLamp.Ringing},
        };
#endregion
        #endregion
    }

}
