/*
 * Provides two IEqualityComparer implementations built from delegates: one compares items by a key
 * selected from each, the other by a supplied equality function with an optional hash function.
 * Both treat the same reference as equal and a null against a non-null as unequal before calling
 * any delegate.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Common
{
    internal class LambdaEqualityComparer1<TSource, TComparable>
        : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TComparable> _keyGetter;

        public LambdaEqualityComparer1(Func<TSource, TComparable> keyGetter)
        {
            _keyGetter = keyGetter;
        }

        public bool Equals(TSource x, TSource y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;

            // The static object.Equals compares the keys, so two null keys are equal, and
            // value-type keys are boxed.
            return Equals(_keyGetter(x), _keyGetter(y));
        }

        public int GetHashCode(TSource obj)
        {
            // Null items and null keys get fixed hash codes, which keeps hashing consistent with
            // Equals, since two null keys count as equal.
            if (obj == null)
                return Int32.MinValue;

            var key = _keyGetter(obj);
            if (key == null)
                return Int32.MaxValue;

            return key.GetHashCode();
        }
    }

    internal class LambdaEqualityComparer2<TSource>
        : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TSource, bool> _equals;

        private readonly Func<TSource, int> _haschcode;

        public LambdaEqualityComparer2(Func<TSource, TSource, bool> equals, Func<TSource, int> hashcode = null)
        {
            _equals = equals;
            _haschcode = hashcode;
        }

        public bool Equals(TSource x, TSource y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;

            return _equals(x, y);
        }

        public int GetHashCode(TSource obj)
        {
            // A supplied hash function is called even for null items.
            if (_haschcode != null)
                return _haschcode(obj);

            if (obj == null)
                return 0;

            // Without a hash function, every non-null item hashes to 1, so hash-based collections
            // put them all in one bucket and call _equals for each comparison.
            return 1;
        }
    }
}
