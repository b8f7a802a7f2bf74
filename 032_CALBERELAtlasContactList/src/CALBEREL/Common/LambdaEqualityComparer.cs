using System;
using System.Collections.Generic;

namespace CALBEREL.Common
{
    /// <summary>
    /// <para>Comparer used for value comparison based on: </para>
    /// <para>
    /// 1. Input is a key getter function (lambda-like): <example> LambdaEqualityComparer&lt;User>(u => u.UserId) </example>
    /// </para>
    /// <para>
    /// 2. Input is a custom comparer: <example> LambdaEqualityComparer&lt;User>((x, y) => x.UserId == y.UserID, u => u.GetHashCode())</example>
    /// </para>
    /// </summary>
    /// <typeparam name="TComparable">Value to compare</typeparam>
    internal class LambdaEqualityComparer<TSource, TComparable> : IEqualityComparer<TSource>
    {
        /// <summary>
        /// Projects each value to the key that decides equality. The key's own Equals and
        /// GetHashCode are used.
        /// </summary>
        private readonly Func<TSource, TComparable> _keyGetter;

        public LambdaEqualityComparer(Func<TSource, TComparable> keyGetter)
        {
            _keyGetter = keyGetter;
        }

        /// <summary>
        /// Two nulls are equal. A null and a non-null are never equal.
        /// </summary>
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

            // Uses static object.Equals, so two null keys count as equal and value-type keys are
            // boxed.
            return Equals(_keyGetter(x), _keyGetter(y));
        }

        /// <summary>
        /// The hash must match Equals: values with equal keys get the same key hash. All nulls
        /// share one fixed value.
        /// </summary>
        public int GetHashCode(TSource obj)
        {
            if (obj == null)
            {
                return int.MinValue;
            }

            var compable = _keyGetter(obj);

            // A null key hashes to a fixed value, the same for every value whose key is null.
            if (compable == null)
            {
                return int.MaxValue;
            }

            return compable.GetHashCode();
        }
    }

    /// <summary>
    /// <para>Comparer used for value comparison using a custom comparer: </para>
    /// <para>
    /// Input is a custom comparer: <example> LambdaEqualityComparer&lt;User>((x, y) => x.UserId == y.UserID, u => u.GetHashCode())</example>
    /// </para>
    /// </summary>
    internal class LambdaEqualityComparer<TSource> : IEqualityComparer<TSource>
    {
        /// <summary>
        /// The second comparer: equality comes from a delegate, and hashing comes from an optional
        /// delegate.
        /// </summary>
        private readonly Func<TSource, TSource, bool> _equals;
        private readonly Func<TSource, int> _haschcode;

        /// <summary>
        /// If no hash delegate is given, the fallback hash is constant, so it is always consistent
        /// with any equality delegate.
        /// </summary>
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

        /// <summary>
        /// The supplied hash delegate is called even for null, so it has to handle null itself.
        /// </summary>
        public int GetHashCode(TSource obj)
        {
            if (_haschcode != null)
            {
                return _haschcode(obj);
            }

            if (obj == null)
            {
                return 0;
            }

            // Every non-null value hashes to 1, so hashed collections check each entry with the
            // equality delegate.
            return 1;
        }
    }
}
