/*
 * Adds extension methods over sequences: element loops that treat a null source as empty, a loop
 * that awaits a flush step every N items, disposal of each element, and conversion into an
 * ATOrderedDictionary keyed by a selector. The dictionary overloads without an element selector
 * pass an identity function, so each source item becomes its own value.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas
{    
    public static class ATCollectionExtensions
    {
        /// <summary>
        /// Supplies x =&gt; x for a given element type; the getter builds a new lambda on each
        /// call.
        /// </summary>
        private class IdentityFunction<TElement>
        {
            public static Func<TElement, TElement> Instance
            {
                get  { return x => x;   }
            }
        }

        /// <summary>
        /// A null source is treated as empty, while a null action throws before anything runs.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> a_this, Action<T> a_action)
        {
            if (a_action == null)
            {
                throw new ArgumentNullException("a_action");
            }

            if (a_this != null)
            {
                foreach (var item in a_this)
                {
                    a_action(item);
                }
            }            
        }

        /// <summary>
        /// With a_tryCast, elements that fail the 'is T' test, null included, are skipped; without
        /// it, the foreach cast throws at the first element that cannot be cast to T.
        /// </summary>
        public static void ForEach<T>(this IEnumerable a_this, Action<T> a_action, bool a_tryCast = false)
        {
            if (a_action == null)
            {
                throw new ArgumentNullException("a_action");
            }

            if (a_this != null)
            {
                if (a_tryCast)
                {
                    foreach (object item in a_this)
                    {
                        if (item is T)
                        {
                            a_action((T)item);
                        }
                    }
                }
                else
                {
                    foreach (T item in a_this)
                    {
                        a_action(item);
                    }
                }
            }
        }

        /// <summary>
        /// The counter restarts after each flush, and a final flush covers the leftovers: with 5
        /// items and an interval of 2, the flush runs after items 2 and 4 and once more after item
        /// 5, while 4 items give exactly two flushes.
        /// </summary>
        public static async Task ForEachAsync<T>(this IEnumerable<T> a_this, Action<T> a_action, Func<Task> a_flushAction, int a_flushInterval)
        {
            if (a_action == null)
            {
                throw new ArgumentNullException("a_action");
            }
            
            if (a_flushAction == null)
            {
                throw new ArgumentOutOfRangeException("a_flushAction");
            }

            if (a_flushInterval <= 0)
            {
                throw new ArgumentOutOfRangeException("a_flushInterval");
            }

            int a_counter = 0;
            foreach (var item in a_this)
            {
                a_action(item);
                a_counter++;
                if (a_counter >= a_flushInterval)
                {
                    if (a_flushAction != null)
                    {
                        // ConfigureAwait(false) lets the loop resume on any thread rather than the
                        // caller's context, so a_action may run on a pool thread after the first
                        // flush.
                        await a_flushAction().ConfigureAwait(false);
                    }
                    a_counter = 0;
                }
            }

            if (a_counter > 0 && a_flushAction != null)
            {
                await a_flushAction().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Each element goes through ATCSServices.SafeDispose with the given flag; any exception
        /// escaping the loop ends it silently, and the later elements are not disposed.
        /// </summary>
        public static void SafeDisposeAll(this IEnumerable a_this, bool? a_disposing = null)
        {
            if (a_this == null)
            {
                return;
            }
            try
            {
                foreach (object i in a_this)
                {
                    ATCSServices.SafeDispose(i, a_disposing);
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Items are added in source order, with keys from keySelector and values from
        /// elementSelector; the comparer, which may be null, is handed to the dictionary's
        /// constructor.
        /// </summary>
        public static ATOrderedDictionary<TKey, TElement> ToOrderedDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (keySelector == null)
            {
                throw new ArgumentNullException("keySelector");
            }
            if (elementSelector == null)
            {
                throw new ArgumentNullException("elementSelector");
            }

            var a_dict = new ATOrderedDictionary<TKey, TElement>(comparer);
            foreach (var item in source)
            {
                a_dict.Add(keySelector(item), elementSelector(item));
            }
            return a_dict;
        }

        public static ATOrderedDictionary<TKey, TElement> ToOrderedDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector)
        {
            return ToOrderedDictionary(source, keySelector, elementSelector, null);
        }

        public static ATOrderedDictionary<TKey, TSource> ToOrderedDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            return ToOrderedDictionary(source, keySelector, IdentityFunction<TSource>.Instance, comparer);
        }

        public static ATOrderedDictionary<TKey, TSource> ToOrderedDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return ToOrderedDictionary(source, keySelector, IdentityFunction<TSource>.Instance, null);
        } 
    }
}
