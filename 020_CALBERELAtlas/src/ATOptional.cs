/*
 * A value with an explicit flag telling whether it was set, so a set null or default can be told
 * apart from no value at all. Set, the T constructor and the implicit conversion from T make set
 * instances; Unset and default(ATOptional<T>) are unset because IsSet starts false. Equality,
 * hashing and the operators check the flag first and then compare values with
 * EqualityComparer<T>.Default. ATOptionalExtensions repeats the queries for ATOptional<T>? and
 * treats a missing nullable like an unset optional.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas
{
    //----------------------------------------------------------------------


    [Serializable]
    [DataContract]
    public struct ATOptional<T>
        :
        IEquatable<ATOptional<T>>,
        IEquatable<T>
    {
        /// <summary>
        /// Called only by Unset; Value stays default(T), so an unset instance matches
        /// default(ATOptional&lt;T&gt;) field for field.
        /// </summary>
        private ATOptional(bool a_isSet)
        {
            Value = default(T);
            IsSet = a_isSet;
        }

        public ATOptional(T a_value)
        {
            Value = a_value;
            IsSet = true;
        }

        public static ATOptional<T> Unset
        {
            get { return new ATOptional<T>(false); }
        }

        public static ATOptional<T> Set(T a_value)
        {
            return new ATOptional<T>(a_value);
        }


        /// <summary>
        /// Two unset optionals are equal whatever their Value; a set one and an unset one never
        /// are, even when the set one holds default(T); two set ones compare their values, so
        /// Set(null) equals Set(null).
        /// </summary>
        public bool Equals(ATOptional<T> a_other)
        {
            if (IsUnset)
                return a_other.IsUnset;

            if (a_other.IsUnset)
                return false;

            return (EqualityComparer<T>.Default?.Equals(Value, a_other.Value) == true);
        }

        /// <summary>
        /// An unset optional equals no plain value: for an int optional, Unset == 0 is false while
        /// Set(0) == 0 is true.
        /// </summary>
        public bool Equals(T a_other)
        {
            if (IsUnset)
                return false;

            return (EqualityComparer<T>.Default?.Equals(Value, a_other) == true);
        }



        /// <summary>
        /// A boxed ATOptional&lt;T&gt; is compared as an optional and a boxed T as a plain value;
        /// anything else, including null, is unequal.
        /// </summary>
        public override bool Equals(object a_other)
        {
            if (a_other is ATOptional<T>)
            {
                ATOptional<T> other = (ATOptional<T>)a_other;
                return Equals(other);
            }

            if (a_other is T)
            {
                T other = (T)a_other;
                return Equals(other);
            }

            return false;
        }


        /// <summary>
        /// Unset and set-to-null both hash to 0 although they are not equal, which hash codes
        /// allow.
        /// </summary>
        public override int GetHashCode()
        {
            if (IsUnset)
                return 0;

            return (Value?.GetHashCode() ?? 0);
        }


        /// <summary>
        /// Unset and set-to-null both give an empty string, so the text cannot tell them apart.
        /// </summary>
        public override string ToString()
        {
            if (IsSet)
            {
                string result = Value?.ToString();

                if (result == null)
                    result = string.Empty;

                return result;
            }

            return string.Empty;
        }


        [DataMember]
        public T Value
        {
            get;
            private set;
        }


        /// <summary>
        /// Returns Value whenever set, even when it is null; the NotNull variants treat a set null
        /// as missing.
        /// </summary>
        public T GetOptionalValueOrDefault(T a_default = default)
        {
            if (IsSet)
                return Value;

            return a_default;
        }


        /// <summary>
        /// The factory runs only when unset, and a null factory gives default(T) instead of
        /// throwing.
        /// </summary>
        public T GetOptionalValueOrDefault(Func<T> a_getDefault)
        {
            if (IsSet)
                return Value;

            if (a_getDefault == null)
                return default(T);

            return a_getDefault();
        }


        public T GetOptionalValueNotNullOrDefault(T a_default = default)
        {
            if (IsNullOrUnset == false)
                return Value;

            return a_default;
        }


        public T GetOptionalValueNotNullOrDefault(Func<T> a_getDefault)
        {
            if (IsNullOrUnset == false)
                return Value;

            if (a_getDefault == null)
                return default(T);

            return a_getDefault();
        }


        /// <summary>
        /// For non-nullable value types Value == null is false, so this then matches IsUnset.
        /// </summary>
        public bool IsNullOrUnset
        {
            get { return IsSet == false || Value == null; }
        }


        public bool IsUnset
        {
            get { return IsSet == false; }
        }


        /// <summary>
        /// DataMember lets a data contract serializer restore the flag together with Value through
        /// the private setters.
        /// </summary>
        [DataMember]
        public bool IsSet
        {
            get;
            private set;
        }


        // IMPLICIT CONVERSION

        public static implicit operator ATOptional<T>(T a_value)
        {
            return new ATOptional<T>(a_value);
        }

        // IMPLICIT CONVERSION

        public static implicit operator T(ATOptional<T> a_value)
        {
            // An unset optional converts to default(T) without an error, since Value holds
            // default(T) then.
            return a_value.Value;
        }


        public static bool operator ==(ATOptional<T> a_obj1, ATOptional<T> a_obj2)
        {
            return a_obj1.Equals(a_obj2);
        }

        public static bool operator ==(ATOptional<T> a_obj1, T a_obj2)
        {
            return a_obj1.Equals(a_obj2);
        }

        public static bool operator ==(T a_obj1, ATOptional<T> a_obj2)
        {
            return a_obj2.Equals(a_obj1);
        }


        /// <summary>
        /// A nullable with no value makes == false and != true; otherwise Nullable.Equals boxes the
        /// T and reaches Equals(object), then Equals(T).
        /// </summary>
        public static bool operator ==(ATOptional<T>? a_obj1, T a_obj2)
        {
            if (a_obj1.HasValue == false)
                return false;

            return a_obj1.Equals(a_obj2);
        }

        public static bool operator ==(T a_obj1, ATOptional<T>? a_obj2)
        {
            if (a_obj2.HasValue == false)
                return false;

            return a_obj2.Equals(a_obj1);
        }


        public static bool operator !=(ATOptional<T> a_obj1, ATOptional<T> a_obj2)
        {
            return !a_obj1.Equals(a_obj2);
        }

        public static bool operator !=(ATOptional<T> a_obj1, T a_obj2)
        {
            return !a_obj1.Equals(a_obj2);
        }

        public static bool operator !=(T a_obj1, ATOptional<T> a_obj2)
        {
            return !a_obj2.Equals(a_obj1);
        }


        public static bool operator !=(ATOptional<T>? a_obj1, T a_obj2)
        {
            if (a_obj1.HasValue == false)
                return true;

            return !a_obj1.Equals(a_obj2);
        }

        public static bool operator !=(T a_obj1, ATOptional<T>? a_obj2)
        {
            if (a_obj2.HasValue == false)
                return true;

            return !a_obj2.Equals(a_obj1);
        }
    }



    //----------------------------------------------------------------------


    public static class ATOptionalExtensions
    {
        public static ATOptional<T> OptionalUnset<T>(this T a_value)
        {
            return ATOptional<T>.Unset;
        }


        public static ATOptional<T>? OptionalUnsetNullable<T>(this T a_value)
        {
            return ATOptional<T>.Unset;
        }


        /// <summary>
        /// T is inferred from the receiver, so 5.OptionalSet() gives a set ATOptional&lt;int&gt;
        /// holding 5.
        /// </summary>
        public static ATOptional<T> OptionalSet<T>(this T a_value)
        {
            return ATOptional<T>.Set(a_value);
        }


        public static ATOptional<T>? OptionalSetNullable<T>(this T a_value)
        {
            return ATOptional<T>.Set(a_value);
        }


        /// <summary>
        /// A nullable with no value acts like an unset optional, so a_default comes back.
        /// </summary>
        public static T GetOptionalValueOrDefault<T>(this ATOptional<T>? a_optional, T a_default = default)
        {
            if (a_optional.HasValue)
                return a_optional.Value.GetOptionalValueOrDefault(a_default);

            return a_default;
        }


        public static T GetOptionalValueOrDefault<T>(this ATOptional<T>? a_optional, Func<T> a_getDefault)
        {
            if (a_optional.HasValue)
                return a_optional.Value.GetOptionalValueOrDefault(a_getDefault);

            if (a_getDefault == null)
                return default(T);

            return a_getDefault();
        }

        public static T GetOptionalValueNotNullOrDefault<T>(this ATOptional<T>? a_optional, T a_default = default)
        {
            if (a_optional.HasValue)
                return a_optional.Value.GetOptionalValueNotNullOrDefault(a_default);

            return a_default;
        }


        public static T GetOptionalValueNotNullOrDefault<T>(this ATOptional<T>? a_optional, Func<T> a_getDefault)
        {
            if (a_optional.HasValue)
                return a_optional.Value.GetOptionalValueNotNullOrDefault(a_getDefault);

            if (a_getDefault == null)
                return default(T);

            return a_getDefault();
        }


        /// <summary>
        /// A missing nullable counts as unset and as null-or-unset, and IsSet reports false for it,
        /// matching an unset optional.
        /// </summary>
        public static bool IsNullOrUnset<T>(this ATOptional<T>? a_optional)
        {
            if (a_optional.HasValue)
                return a_optional.Value.IsNullOrUnset;

            return true;
        }


        public static bool IsUnset<T>(this ATOptional<T>? a_optional)
        {
            if (a_optional.HasValue)
                return a_optional.Value.IsUnset;

            return true;
        }


        public static bool IsSet<T>(this ATOptional<T>? a_optional)
        {
            if (a_optional.HasValue)
                return a_optional.Value.IsSet;

            return false;
        }
    }
}
