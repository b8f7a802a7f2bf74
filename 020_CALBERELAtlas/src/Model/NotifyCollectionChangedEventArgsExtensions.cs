/*
 * Formats NotifyCollectionChangedEventArgs into one diagnostic string for tracing. Trace reports
 * the action and, optionally, the current collection size. It then gives either counts of old and
 * new items or, in detail mode, their starting indices and items, plus the full current list on a
 * Reset. A private Count helper sizes a non-generic sequence for the summary mode.
 */
namespace CALBEREL.Atlas.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;

    public static class NotifyCollectionChangedEventArgsExtensions
    {
        #region Count

        /// <summary>
        /// Needed because LINQ's Count only extends IEnumerable&lt;T&gt;, while a_currentItems is
        /// non-generic. It uses ICollection.Count when available; otherwise it enumerates once,
        /// counts, and disposes the enumerator through ATCSServices.SafeDispose.
        /// </summary>
        private static Int32 Count(this IEnumerable source)
        {
            ICollection collectionInterface = source as ICollection;
            if (collectionInterface != null)
            {
                return collectionInterface.Count;
            }
            Int32 count = 0;
            IEnumerator enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    count++;
                }
            }
            finally
            {
                ATCSServices.SafeDispose(enumerator, null);
            }
            return count;
        }

        #endregion Count

        #region Trace

        public static String Trace(this NotifyCollectionChangedEventArgs a_this, Boolean a_details = false, IEnumerable a_currentItems = null, String a_detailsLineBreak = null, String a_itemsLineBreak = null)
        {
            try
            {
                // Null or empty separators fall back to ", " between sections and "|" between
                // items.
                if (String.IsNullOrEmpty(a_detailsLineBreak))
                {
                    a_detailsLineBreak = ", ";
                }
                if (String.IsNullOrEmpty(a_itemsLineBreak))
                {
                    a_itemsLineBreak = "|";
                }
                StringBuilder o_details = new StringBuilder();

                List<Object> itemList = null;
                // In detail mode the current items are copied once, so the count and a later Reset
                // listing share one snapshot; otherwise they are only counted.
                if (a_currentItems != null)
                {
                    if (a_details)
                    {
                        itemList = new List<Object>(a_currentItems.OfType<Object>());
                        o_details.AppendFormat("Count={0}", itemList.Count);
                    }
                    else
                    {
                        o_details.AppendFormat("Count={0}", a_currentItems.Count());
                    }
                }

                if (a_details)
                {
                    if (a_this.OldItems != null)
                    {
                        // A section separator is added only when text already precedes it, so the
                        // output never starts with one.
                        if (o_details.Length > 0) { o_details.Append(a_detailsLineBreak); };
                        o_details.AppendFormat("Old=(StartingIndex={0}, Items={1}: [", a_this.OldStartingIndex, a_this.OldItems.Count);
                        foreach (Object item in a_this.OldItems)
                        {
                            o_details.Append(item);
                            o_details.Append(a_itemsLineBreak);
                        }
                        o_details.Append("])");
                    }
                    if (a_this.NewItems != null)
                    {
                        if (o_details.Length > 0) { o_details.Append(a_detailsLineBreak); };
                        o_details.AppendFormat("New=(StartingIndex={0}, Items={1}: [", a_this.NewStartingIndex, a_this.NewItems.Count);
                        // firstElem suppresses the separator before the first item, so new items a
                        // and b give "a|b".
                        Boolean firstElem = true;
                        foreach (Object item in a_this.NewItems)
                        {
                            if (firstElem == false)
                            {
                                o_details.Append(a_itemsLineBreak);
                            }
                            firstElem = false;
                            o_details.Append(item);
                        }
                        o_details.Append("])");
                    }

                    // The full current list is added only for Reset, whose event carries no
                    // changed items, and only when detail mode made a snapshot.
                    if ((a_this.Action == NotifyCollectionChangedAction.Reset) && (itemList != null))
                    {
                        if (o_details.Length > 0) { o_details.Append(a_detailsLineBreak); };
                        o_details.AppendFormat("List={0}: [", itemList.Count);
                        Boolean firstItem = true;
                        foreach (Object item in itemList)
                        {
                            if (firstItem == false)
                            {
                                o_details.Append(a_itemsLineBreak);
                            }
                            firstItem = false;
                            o_details.Append(item);
                        }
                        o_details.Append("]");
                    }
                }
                else
                {
                    if (a_this.OldItems != null)
                    {
                        if (o_details.Length > 0) { o_details.Append(a_detailsLineBreak); };
                        o_details.AppendFormat("Old={0}", a_this.OldItems.Count);
                    }
                    if (a_this.NewItems != null)
                    {
                        if (o_details.Length > 0) { o_details.Append(a_detailsLineBreak); };
                        o_details.AppendFormat("New={0}", a_this.NewItems.Count);
                    }
                }

                // An Add of one item with three current items and no details gives
                // "NotifyCollectionChangedEventArgs(Add): Count=3, New=1".
                return String.Format("NotifyCollectionChangedEventArgs({0}): {1}", a_this.Action, o_details);
            }
            catch
            {
                // Intentionally empty to avoid exceptions caused by trace
            }

            // Returned when formatting threw, for example from an item's ToString or from
            // enumeration.
            return "NotifyCollectionChangedEventArgs: Trace failed";
        }

        #endregion Trace
    }

}
