/*
 * Carries property change notifications with typed old and new values, and groups several of them
 * into one event argument. PropertiesChangedEventArgs snapshots PropertyChangedEventArgs entries
 * into a read-only list and answers queries by matching each entry's PropertyName against an
 * ATPropertyInfo. PropertyChangedEventArgs<T> adds the ATPropertyInfo plus the values. The
 * extension methods let code holding a plain PropertyChangedEventArgs test, cast or trace it,
 * whether or not it is the typed form.
 */
namespace CALBEREL.Atlas.Model
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class PropertiesChangedEventArgs : EventArgs
    {
        #region Members

        private readonly IReadOnlyList<PropertyChangedEventArgs> m_properties;

        #endregion Members


        #region Interface

        #region Constructor

        public PropertiesChangedEventArgs(IEnumerable<PropertyChangedEventArgs> a_list)
        {
            // Copies the sequence, so later changes to the caller's collection do not change the
            // event; unlike the params overload, null entries are kept.
            m_properties = (new List<PropertyChangedEventArgs>(a_list)).AsReadOnly();
        }

        public PropertiesChangedEventArgs(PropertyChangedEventArgs a_single)
        {
            m_properties = (new List<PropertyChangedEventArgs>() { a_single }).AsReadOnly();
        }

        public PropertiesChangedEventArgs(params PropertyChangedEventArgs[] a_params)
        {
            List<PropertyChangedEventArgs> props = new List<PropertyChangedEventArgs>();
            // Null entries are dropped, so passing (a, null) yields a one-element list.
            a_params.Where(x => x != null).ForEach(x => props.Add(x));
            m_properties = props.AsReadOnly();
        }

        #endregion Constructor

        #region Properties | Fields

        public IReadOnlyList<PropertyChangedEventArgs> Properties
        {
            get { return m_properties; }
        }

        #endregion Properties | Fields

        public List<PropertyChangedEventArgs<T>> OfType<T>()
        {
            return m_properties.OfType<PropertyChangedEventArgs<T>>().ToList();
        }

        /// <summary>
        /// Takes the first entry whose PropertyName ATPropertyInfo.Equals accepts and casts it. No
        /// match gives null, and an entry of another type makes the explicit cast throw
        /// InvalidCastException.
        /// </summary>
        public PropertyChangedEventArgs<T> OfType<T>(ATPropertyInfo a_property)
        {
            if (a_property == null)
            {
                return null;
            }

            return (PropertyChangedEventArgs<T>)m_properties.FirstOrDefault(x => a_property.Equals(x.PropertyName));
        }

        public Boolean Contains(ATPropertyInfo a_property)
        {
            if (a_property == null)
            {
                return false;
            }

            return m_properties.FirstOrDefault(x => a_property.Equals(x.PropertyName)) != null;
        }

        /// <summary>
        /// Stops at the first requested property that is present; an empty array returns false.
        /// </summary>
        public Boolean ContainsAny(params ATPropertyInfo[] a_property)
        {
            if (a_property == null)
            {
                return false;
            }

            foreach (ATPropertyInfo p in a_property)
            {
                if (m_properties.FirstOrDefault(x => p.Equals(x.PropertyName)) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null or empty request returns false rather than a vacuous true, so callers must pass
        /// at least one property.
        /// </summary>
        public Boolean ContainsAll(params ATPropertyInfo[] a_property)
        {
            if (a_property == null || a_property.Length == 0)
            {
                return false;
            }

            foreach (ATPropertyInfo p in a_property)
            {
                if (m_properties.FirstOrDefault(x => p.Equals(x.PropertyName)) == null)
                {
                    return false;
                }
            }
            return true;
        }

        public override String ToString()
        {
            // Two entries named Name and Age give "PropertiesChangedEventArgs(2): [Name,Age]".
            return String.Format("PropertiesChangedEventArgs({0}): [{1}]", m_properties.Count, String.Join(",", m_properties.Select(x => x.PropertyName)));
        }

        #endregion Interface
    }

    public class PropertyChangedEventArgs<T> : PropertyChangedEventArgs, IATPropertyInfo
    {
        #region Members

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
        public ATPropertyInfo Property { get; private set; }

        #endregion Members

        #region Interface

        /// <summary>
        /// The base is built from a_property.Name, so a null a_property throws before the body
        /// runs.
        /// </summary>
        public PropertyChangedEventArgs(ATPropertyInfo a_property, T a_oldValue, T a_newValue) : base(a_property.Name)
        {
            Property = a_property;
            OldValue = a_oldValue;
            NewValue = a_newValue;
        }

        public override String ToString()
        {
            // Prints as "PropertyChangedEventArgs<System.Int32>({Property}): 1->2", with "<null>"
            // standing in for a null value.
            return String.Format("PropertyChangedEventArgs<{1}>({0}): {2}->{3}",
                this.Property,
                typeof(T),
                Object.Equals(OldValue, null) ? "<null>" : OldValue.ToString(),
                Object.Equals(NewValue, null) ? "<null>" : NewValue.ToString());
        }

        #endregion Interface
    }

    public static class PropertyChangedEventArgsExtensions
    {
        #region Contains

        /// <summary>
        /// Only typed args implementing IATPropertyInfo can match, compared with the == operator. A
        /// plain PropertyChangedEventArgs yields false, unlike PropertiesChangedEventArgs.Contains,
        /// which matches by name.
        /// </summary>
        public static Boolean Contains(this PropertyChangedEventArgs a_this, ATPropertyInfo a_property)
        {
            if (a_property == null)
            {
                return false;
            }

            if (a_this is IATPropertyInfo availabilityArgs)
            {
                return availabilityArgs.Property == a_property;
            }

            return false;
        }

        #endregion Contains

        #region OfType<T>

        /// <summary>
        /// Returns the args only when they are a PropertyChangedEventArgs&lt;T&gt; and, if
        /// a_property is given, their Property is == to it; otherwise null. The cast to
        /// IATPropertyInfo always succeeds because the typed class implements it.
        /// </summary>
        public static PropertyChangedEventArgs<T> OfType<T>(this PropertyChangedEventArgs a_this, ATPropertyInfo a_property = null)
        {
            if (a_this is PropertyChangedEventArgs<T> typedArgs)
            {
                if (a_property == null || (a_property == ((IATPropertyInfo)a_this).Property))
                {
                    return typedArgs;
                }
            }

            return null;
        }

        #endregion OfType<T>

        #region GetProperty

        /// <summary>
        /// Typed args already carry their ATPropertyInfo. Plain ones get one built by
        /// ATPropertyInfo.Create from the name and a_source, with its two flags passed as false and
        /// true.
        /// </summary>
        public static ATPropertyInfo GetProperty<TPropertySource>(this PropertyChangedEventArgs a_this, object a_source)
        {
            if (a_this is IATPropertyInfo args)
            {
                return args.Property;
            }
            return ATPropertyInfo.Create<TPropertySource>(a_this.PropertyName, a_source, false, true);
        }

        #endregion GetProperty

        #region Trace

        /// <summary>
        /// Typed args use their ToString, which includes the old and new values; plain args show
        /// only the property name.
        /// </summary>
        public static String Trace(this PropertyChangedEventArgs a_this)
        {
            if (a_this is IATPropertyInfo args)
            {
                return a_this.ToString();
            }
            return String.Format("PropertyChangedEventArgs({0})", a_this.PropertyName);
        }

        #endregion Trace
    }
}
