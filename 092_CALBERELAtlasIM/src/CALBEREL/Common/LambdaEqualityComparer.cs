/*
 * Two delegate-based IEqualityComparer implementations: one compares items by a projected key, the
 * other by a supplied equality function with an optional hash function. Both treat the same
 * reference, including two nulls, as equal, and a single null as unequal, before any delegate
 * runs.
 */
namespace CALBEREL.Common
{
    #region using

    using System;
    using System.Collections.Generic;

    #endregion

    class LambdaEqualityComparer<TSource, TComparable> : IEqualityComparer<TSource>
    {
        public LambdaEqualityComparer(Func<TSource, TComparable> keyGetter)
        {
            _keyGetter = keyGetter;
        }

        public bool Equals(TSource x, TSource y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // object.Equals copes with null keys and boxed value-type keys, so two items whose
            // keys are both null count as equal.
            return object.Equals(_keyGetter(x), _keyGetter(y));
        }

        public int GetHashCode(TSource obj)
        {
            if (obj == null)
            {
                // Null items and items with a null key get fixed hash values. Two nulls are equal
                // in Equals, so giving both int.MinValue keeps hashing consistent with equality.
                return int.MinValue;
            }

            var value = _keyGetter(obj);
            if (value == null)
            {
                return int.MaxValue;
            }

            return value.GetHashCode();
        }

        private readonly Func<TSource, TComparable> _keyGetter;

    }

    class LambdaEqualityComparer<TSource> : IEqualityComparer<TSource>
    {
        public LambdaEqualityComparer(Func<TSource, TSource, bool> equals, Func<TSource, int> hashcode = null)
        {
            _equals = equals;
            _haschcode = hashcode;
        }

        public bool Equals(TSource x, TSource y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return _equals(x, y);
        }

        public int GetHashCode(TSource obj)
        {
            if (_haschcode != null)
            {
                return _haschcode(obj);
            }

            // Without a hash delegate every non-null item hashes to 1. Hashed collections still
            // give correct results, but all items share one bucket and each lookup falls back to
            // calling the equality delegate.
            return obj == null ? 0 : 1;
        }


        private readonly Func<TSource, TSource, bool> _equals;

        private readonly Func<TSource, int> _haschcode;
    }

}
