/*
 * Builds IEqualityComparer instances from delegates, for dictionaries, sets or LINQ operators. The
 * two-parameter class compares items by a key projected from each one. The one-parameter class
 * uses a supplied equality function and an optional hash function. In Equals, both classes treat
 * the same reference as equal and a single null as unequal before any delegate runs, so the
 * delegates never see null there.
 */
using System;
using System.Collections.Generic;
namespace CALBEREL.Common
{
    class LambdaEqualityComparer<TSource, TComparable> : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TComparable> _keyGetter;
        public LambdaEqualityComparer(Func<TSource, TComparable> keyGetter)
        {
            _keyGetter = keyGetter;
        }
        public bool Equals(TSource x, TSource y)
        {
            if (Object.ReferenceEquals(x, y)) return true;
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;
            // Two non-null items whose keys are both null compare equal, because
            // Object.Equals(null, null) is true.
            return Object.Equals(_keyGetter(x), _keyGetter(y));
        }
        /// <summary>
        /// A null item hashes to Int32.MinValue and a null key to Int32.MaxValue, so both cases
        /// stay consistent with Equals.
        /// </summary>
        public int GetHashCode(TSource obj)
        {
            if (Object.ReferenceEquals(obj, null))
                return Int32.MinValue;
            TComparable k = _keyGetter(obj);
            if (Object.ReferenceEquals(k, null))
                return Int32.MaxValue;
            return k.GetHashCode();
        }
    }
    class LambdaEqualityComparer<TSource> : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TSource, bool> _equals;
        private readonly Func<TSource,int> _haschcode;
        public LambdaEqualityComparer(Func<TSource, TSource, bool> equals, Func<TSource,int> hashcode = null)
        {
            _equals = equals;
            _haschcode = hashcode;
        }
        public bool Equals(TSource x, TSource y)
        {
            if (Object.ReferenceEquals(x, y)) return true;
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;
            return _equals(x, y);
        }
        /// <summary>
        /// Without a hash delegate, every non-null item hashes to 1, so a hashed collection keeps
        /// them all in one bucket and decides every lookup with Equals. When a delegate is given,
        /// it also receives null items.
        /// </summary>
        public int GetHashCode(TSource obj)
        {
            if (_haschcode != null) return _haschcode(obj);
            else if (Object.ReferenceEquals(obj, null))
                return 0;
            return 1;
        }
    }
}
