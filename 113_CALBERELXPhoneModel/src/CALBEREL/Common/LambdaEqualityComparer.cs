/*
 * Two IEqualityComparer implementations built from delegates: one compares items by a key taken
 * from each item, the other by an equality delegate with an optional hash delegate. Both treat the
 * same reference, including two nulls, as equal, and a null against a non-null as unequal.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Common
{
    internal class LambdaEqualityComparer1<TSource, TComparable>: IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TComparable> _keyGetter;

        public LambdaEqualityComparer1(Func<TSource, TComparable> keyGetter)
        {
            _keyGetter = keyGetter;
        }
#pragma warning disable CS8767
        public bool Equals(TSource x, TSource y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x != null && y != null)
                return Equals(_keyGetter(x), _keyGetter(y));
            return false;
        }

        /// <summary>
        /// A null item hashes to int.MinValue and an item with a null key to int.MaxValue, so items
        /// that compare equal also hash equal.
        /// </summary>
        public int GetHashCode(TSource obj)
        {
            if (obj == null)
                return int.MinValue;

            TComparable key = _keyGetter(obj);
            if (key == null)
                return int.MaxValue;

            int hash = key.GetHashCode();
            return hash;
        }
#pragma warning restore CS8767
    }

    internal class LambdaEqualityComparer2<TSource> : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TSource, bool> _equals;
        private readonly Func<TSource, int> _haschcode;

        public LambdaEqualityComparer2(Func<TSource, TSource, bool> equals, Func<TSource, int> hashcode = null)
        {
            this._equals = equals;
            this._haschcode = hashcode;
        }
#pragma warning disable CS8767
        public bool Equals(TSource x, TSource y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x != null && y != null)
                return _equals(x, y);

            return false;
        }

        /// <summary>
        /// A given hash delegate is called for null items too. Without one, every non-null item
        /// hashes to 1, so hash sets and Distinct fall back to calling the equality delegate for
        /// each pair.
        /// </summary>
        public int GetHashCode(TSource obj)
        {
            if (_haschcode != null)
                return _haschcode(obj);

            if (obj == null)
                return 0;

            return 1;
        }
#pragma warning restore CS8767
    }
}
