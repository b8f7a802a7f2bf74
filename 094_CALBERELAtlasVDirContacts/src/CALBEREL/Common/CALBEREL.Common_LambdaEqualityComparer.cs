/*
 * Two IEqualityComparer implementations: one compares items by a key taken from each item, the
 * other by a supplied equality function with an optional hash function. Both treat the same
 * reference, or two nulls, as equal, and a single null as unequal, before calling any delegate.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Common 
{    
    internal class LambdaEqualityComparer1<TSource, TComparable> : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TComparable> _keyGetter;

        public LambdaEqualityComparer1(Func<TSource, TComparable> keyGetter)
        {
            _keyGetter = keyGetter;
        }

        public bool Equals(TSource x, TSource y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;
            // object.Equals treats two null keys as equal, so items that both lack a key match
            // each other.
            return object.Equals(_keyGetter(x), _keyGetter(y));
        }

        public int GetHashCode(TSource obj)
        {
            // Null items and items with a null key get fixed, distinct hash values.
            if (ReferenceEquals(obj, null)) return int.MinValue;
            var key = _keyGetter(obj);
            return ReferenceEquals(key,null) ? int.MaxValue : key.GetHashCode();
        }
    }

    internal class LambdaEqualityComparer2<TSource> : IEqualityComparer<TSource>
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
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;
            return _equals(x, y);
        }

        public int GetHashCode(TSource obj)
        {
            if ( !ReferenceEquals(_haschcode, null) )
            {
                return _haschcode(obj);
            }

            // Without a hash function every non-null item hashes to 1, so hashed lookups must call
            // _equals on each candidate.
            return ReferenceEquals(obj, null) ? 0 : 1;
        }
    }
}
