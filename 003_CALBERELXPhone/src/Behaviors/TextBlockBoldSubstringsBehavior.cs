/*
 * Rebuilds a TextBlock's Inlines from its Text so that selected parts are shown in SemiBold. Text
 * containing a <b> tag, in any letter case, is split by the tags. Otherwise the '|'-separated
 * BoldSubstrings are searched in the text and each match is emphasised. With neither, the text
 * becomes one plain run. The rebuild runs when the behavior attaches and whenever BoldSubstrings
 * changes while attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// Behavior that formats bold text of a <see cref="TextBlock"/>.
    /// </summary>
    public sealed class TextBlockBoldSubstringsBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// Identifies the <see cref="BoldSubstrings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BoldSubstringsProperty =
            DependencyProperty.Register(
                nameof(BoldSubstrings),
                typeof(string),
                typeof(TextBlockBoldSubstringsBehavior),
                new PropertyMetadata(null, OnBoldSubstringsChanged));

        /// <summary>
        /// Gets or sets text that should appear bold, separated by '|'.
        /// </summary>
        public string BoldSubstrings
        {
            get { return (string)GetValue(BoldSubstringsProperty); }
            set { SetValue(BoldSubstringsProperty, value); }
        }

        //#########################################################################
        private static void OnBoldSubstringsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as TextBlockBoldSubstringsBehavior;
            if (behavior != null && behavior.AssociatedObject != null)
            {
                behavior.Apply();
            }
        }

        //#########################################################################
        protected override void OnAttached()
        {
            base.OnAttached();
            Apply();
        }

        //#########################################################################
        private void Apply()
        {
            TextBlock tb = AssociatedObject;
            if (tb == null)
            {
                return;
            }

            string text = tb.Text;
            // An empty Text leaves the existing Inlines as they are.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Tags take precedence: when the text contains <b>, BoldSubstrings is not consulted at
            // all.
            if (ContainsBoldTags(text))
            {
                ParseBoldTags(tb, text);
            }
            else if (!string.IsNullOrWhiteSpace(BoldSubstrings))
            {
                ApplySubstringBold(tb, text);
            }
            else
            {
                tb.Inlines.Clear();
                tb.Inlines.Add(new Run(text));
            }
        }

        //#########################################################################
        private static bool ContainsBoldTags(string text)
        {
            return text.IndexOf("<b>", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        //#########################################################################
        private static void ParseBoldTags(TextBlock tb, string text)
        {
            const string openTag = "<b>";
            const string closeTag = "</b>";
            StringComparison comparison = StringComparison.OrdinalIgnoreCase;

            int pos = 0;
            tb.Inlines.Clear();

            // Trace for 'a<b>x</b>c': openIdx 1 adds plain 'a', contentStart 4 and closeIdx 5 add
            // SemiBold 'x', and pos becomes 9. The next pass finds no tag and adds plain 'c'.
            while (pos < text.Length)
            {
                int openIdx = text.IndexOf(openTag, pos, comparison);
                if (openIdx < 0)
                {
                    if (pos < text.Length)
                    {
                        tb.Inlines.Add(new Run(text.Substring(pos)));
                    }

                    break;
                }

                if (openIdx > pos)
                {
                    tb.Inlines.Add(new Run(text.Substring(pos, openIdx - pos)));
                }

                int contentStart = openIdx + openTag.Length;
                int closeIdx = text.IndexOf(closeTag, contentStart, comparison);
                // An opening tag without a closing one ends parsing, and everything from that tag
                // on, the tag included, is shown as plain text.
                if (closeIdx < 0)
                {
                    tb.Inlines.Add(new Run(text.Substring(openIdx)));
                    break;
                }

                string boldText = text.Substring(contentStart, closeIdx - contentStart);
                // An empty pair '<b></b>' produces an empty SemiBold run.
                tb.Inlines.Add(new Run(boldText) { FontWeight = FontWeights.SemiBold });
                pos = closeIdx + closeTag.Length;
            }
        }

        //#########################################################################
        private void ApplySubstringBold(TextBlock tb, string text)
        {
            // Empty entries from '||' or a trailing '|' are dropped and duplicates are removed, so
            // 'ab||ab|c' yields 'ab' and 'c'.
            var substrings = (BoldSubstrings ?? string.Empty)
                .Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Distinct(StringComparer.CurrentCulture)
                .ToList();

            // Reached when every entry was empty, for example BoldSubstrings '|||', which passes
            // the whitespace check in Apply.
            if (substrings.Count == 0)
            {
                tb.Inlines.Clear();
                tb.Inlines.Add(new Run(text));
                return;
            }

            var ranges = new List<(int start, int len)>();
            foreach (string sub in substrings)
            {
                int searchFrom = 0;
                while (searchFrom < text.Length)
                {
                    int index = text.IndexOf(sub, searchFrom, StringComparison.CurrentCulture);
                    if (index < 0)
                    {
                        break;
                    }

                    var range = (start: index, len: sub.Length);
                    // A match that overlaps an already kept range is dropped, so earlier list
                    // entries win. With 'ab|bc' on 'abc', 'ab' keeps start 0, length 2, and 'bc'
                    // at 1 is skipped. The result is SemiBold 'ab' and plain 'c'.
                    if (!ranges.Any(m => RangeOverlaps(m.start, m.len, range.start, range.len)))
                    {
                        ranges.Add(range);
                    }

                    // Resuming after the match finds only non-overlapping occurrences of one
                    // substring: 'aa' in 'aaa' matches at 0 only.
                    searchFrom = index + sub.Length;
                }
            }

            if (ranges.Count == 0)
            {
                tb.Inlines.Clear();
                tb.Inlines.Add(new Run(text));
                return;
            }

            // Ranges were collected substring by substring, not in text order. Sorting by start
            // lets the loop below emit text left to right, and because kept ranges never overlap,
            // pos never passes a later start.
            ranges = ranges.OrderBy(m => m.start).ToList();

            tb.Inlines.Clear();
            int pos = 0;
            foreach (var range in ranges)
            {
                if (range.start > pos)
                {
                    tb.Inlines.Add(new Run(text.Substring(pos, range.start - pos)));
                }

                tb.Inlines.Add(new Run(text.Substring(range.start, range.len)) { FontWeight = FontWeights.SemiBold });
                pos = range.start + range.len;
            }

            if (pos < text.Length)
            {
                tb.Inlines.Add(new Run(text.Substring(pos)));
            }
        }

        //#########################################################################
        private static bool RangeOverlaps(int s1, int l1, int s2, int l2)
        {
            // Treats ranges as half-open [start, start+len). (0,2) and (2,1) only touch, since 2 <
            // 2 fails, so both are kept.
            return s1 < s2 + l2 && s2 < s1 + l1;
        }
    }
}
