/*
 * Provides two IEqualityComparer implementations built from delegates, for any collection or LINQ
 * operator that takes a comparer. The first compares items by a key taken from each item by a
 * selector. The second hands equality, and optionally hashing, to supplied functions. Both treat
 * reference-equal items as equal and a single null item as unequal before any delegate runs.
 */
namespace CALBEREL.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Comparer for IEnumerable
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TComparable"></typeparam>
    public class LambdaEqualityComparer1<TSource, TComparable> : IEqualityComparer<TSource>
    {
        /// <summary>
        /// Called by Equals and GetHashCode on every non-null item, so it must accept any non-null
        /// TSource.
        /// </summary>
        private readonly Func<TSource, TComparable> _keyGetter;

        public LambdaEqualityComparer1(Func<TSource, TComparable> keyGetter)
        {
            this._keyGetter = keyGetter;
        }

        public Boolean Equals(TSource x, TSource y)
        {
            if ((Object)x == (Object)y)
            {
                return true;
            }
            if ((x == null) || (y == null))
            {
                return false;
            }
            else
            {
                // Object.Equals handles null keys: two null keys count as equal, and one null key
                // against a non-null key does not.
                return Object.Equals(_keyGetter(x), _keyGetter(y));
            }
        }

        public Int32 GetHashCode(TSource obj)
        {
            // A null item and a null key get fixed, different hash values, which matches Equals
            // treating two nulls alike.
            if (obj == null)
            {
                return Int32.MinValue;
            }
            TComparable resultForTComparable = _keyGetter(obj);
            if (resultForTComparable == null)
            {
                return Int32.MaxValue;
            }
            else
            {
                return resultForTComparable.GetHashCode();
            }
        }
    }

    /// <summary>
    /// Comparer for nested IEnumerable
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    public class LambdaEqualityComparer2<TSource> : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TSource, bool> _equals;
        private readonly Func<TSource, Int32> _haschcode;

        public LambdaEqualityComparer2(Func<TSource, TSource, bool> equals, Func<TSource, Int32> hashcode = null)
        {
            this._equals = equals;
            // The hash function is optional; without it GetHashCode falls back to a constant.
            this._haschcode = hashcode;
        }

        public bool Equals(TSource x, TSource y)
        {
            if ((Object)x == (Object)y)
            {
                return true;
            }
            if ((x == null) || (y == null))
            {
                return false;
            }
            else
            {
                return _equals.Invoke(x, y);
            }
        }

        public int GetHashCode(TSource obj)
        {
            if (_haschcode != null)
            {
                return _haschcode.Invoke(obj);
            }
            // Without a hash delegate every non-null item hashes to 1, so hash-based lookups end
            // up comparing each non-null item through the equality delegate.
            return (obj == null) ? 0 : 1;
        }
    }
}
