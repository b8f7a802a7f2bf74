using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts.Edit;
using CALBEREL.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// This class provides a field of a contact.
    /// </summary>
    [DataContract]
    public class VDCField : IATExtensibleObject<VDCField>, IExtensibleObject<VDCField>, IExtensibleDataObject, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Equal by name only, ignoring values. Intended for sets keyed by field name.
        /// </summary>
        public static readonly IEqualityComparer<VDCField> CompareByName = new LambdaEqualityComparer1<VDCField, string>(f => f.Name);
        /// <summary>
        /// Shared sentinel. A field whose collection is this instance refuses any access to
        /// Extensions. The dummy field only serves as the sentinel's owner.
        /// </summary>
        private static readonly ExtensionCollection<VDCField> st_readonlyExtension = new ExtensionCollection<VDCField>(new VDCField("dummy_for_readonlyExtension", null));
        private IExtensionCollection<VDCField> m_extensions;

        /// <summary>
        /// Initializes an instance of the <see cref="VDCField"/> class.
        /// </summary>
        /// <param name="a_name">name of field; case sensitive</param>
        /// <param name="a_value">value of field; can be null</param>
        public VDCField(string a_name, string a_value = null)
        {
            // The name is required and case sensitive. A null value marks the field as empty.
            if (a_name == null)
            {
                throw new ArgumentNullException(nameof(a_name));
            }
            Name = a_name;
            DoAssignData(a_value);
        }

        /// <summary>
        /// Returns false when nothing would change. The plain field has no separate typed value, so
        /// the string is passed to the comparer as both raw and generic value.
        /// </summary>
        private bool DoAssignData(string a_value, IVDCFieldComparer a_comparer = null)
        {
            if (a_comparer != null)
            {
                if (a_comparer.ValueEquals(this, a_value, a_value))
                {
                    return false;
                }
            }
            else if (string.Equals(a_value, RawValue))
            {
                return false;
            }
            // No notification here. Only AssignData adds OnChanged, so constructors stay silent.
            RawValue = a_value;
            return true;
        }

        internal bool AssignData(string a_value)
        {
            // The field's own comparer extension decides equality if present. Otherwise ordinal
            // string equality decides.
            if (DoAssignData(a_value, GetComparer()))
            {
                OnChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Take data from another vdc field
        /// </summary>
        /// <param name="a_value"></param>
        /// <exception cref="ArgumentException">Other vdc field <see cref="VDCField.Name"/> differ from <see cref="VDCField.Name"/> of this instance</exception>
        internal virtual void Assign(VDCField a_value)
        {
            // Names must match exactly, case included. Only the value is taken, not extensions.
            if (a_value.Name != Name)
            {
                throw new ArgumentException(nameof(a_value));
            }
            AssignData(a_value.Value);
        }

        internal void OnPropertyChanged(string a_name)
        {
            try
            {
                // Subscriber exceptions are swallowed so a failing handler cannot break an
                // assignment.
                ATCSServices.SaveInvoke(PropertyChanged, this, new PropertyChangedEventArgs(a_name));
            }
            catch (Exception)
            {
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// clear field without removing from contact
        /// </summary>
        internal virtual void Clear()
        {
            // Null keeps the field in the contact but makes IsEmpty true.
            AssignData(null);
        }

        /// <summary>
        /// called after changes to the instance were applied, must be used with care.
        /// </summary>
        protected virtual void OnChanged()
        {
        }

        /// <summary>
        /// Field name
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Field name is in list of well known field names
        /// </summary>
        public bool IsWellKnown => VDCFields.Contains(Name);

        /// <summary>
        /// True if <see cref="RawValue"/> is null; otherwise false
        /// </summary>
        public virtual bool IsEmpty => RawValue == null;

        /// <summary>
        /// Get/set raw value generically. Inherits classes must keep type of value.
        /// </summary>
        /// <remarks>
        /// Value and GenericValue are identical for all hearts and SubFields, which not inherit from VDCField.
        /// </remarks>
        public virtual Object GenericValue { get { return Value; } protected set { RawValue = (string) value; } }

        public string Value
        {
            get { return RawValue; }
            set
            {
                // Does not write RawValue itself. The new value is handed to the edit extension
                // under this field's name.
                VDCFieldEditExtension.Lookup(this, true).AddOrUpdateData(this.Name, value);
            }
        }

        /// <summary>allow to edit this field</summary>
        public bool CanEdit
        {
            get
            {
                // Without an edit extension, the field is not editable.
                var editExtension = VDCFieldEditExtension.Lookup(this, false);
                return editExtension != null && editExtension.CanEdit(Name);
            }
        }

        /// <summary>Comparer for Sorting</summary>
        /// <remarks>can't use AttributeFlags, because of unknown Value types</remarks>
        public AttributeType AttributeType
        {
            get
            {
                var attribute = VDCFields.GetAttribute(Name);
                // Names missing from VDCFields fall back to Other, Unspecified and the plain name
                // respectively.
                return attribute?.AttributeType ?? AttributeType.Other;
            }
        }

        public AttributeFlags Flags
        {
            get
            {
                var attribute = VDCFields.GetAttribute(Name);
                return attribute?.Flags ?? AttributeFlags.Unspecified;
            }
        }

        public string DisplayName
        {
            get
            {
                var attribute = VDCFields.GetAttribute(Name);
                return attribute != null ? attribute.DisplayName : Name;
            }
        }

        [DataMember]
        public string RawValue { get; protected set; }

        /// <summary>
        /// <para>Compare value of this vdc field with value of another vdc field.</para>
        /// <para>Can be overrule by <see cref="IVDCFieldComparer"/></para>
        /// </summary>
        /// <param name="a_other">instance to compare</param>
        /// <returns>true if both values are equal</returns>
        public virtual bool ValueEquals(VDCField a_other)
        {
            // Only this field's comparer is consulted, so a.ValueEquals(b) may differ from
            // b.ValueEquals(a). Without a comparer, raw strings are compared ordinally.
            if (a_other == null)
                return false;
            if (ReferenceEquals(this, a_other))
                return true;

            var comparer = GetComparer();
            if (comparer != null)
                return comparer.ValueEquals(this, a_other.RawValue, a_other.GenericValue);

            return string.Equals(RawValue, a_other.RawValue);
        }

        protected IVDCFieldComparer GetComparer()
        {
            return HasExtensions ? this.Extensions.Find<IVDCFieldComparer>() : null;
        }

        /// <summary>
        /// <para>Compare name of this vdc field with name of another vdc field.</para>
        /// <para>then compare value of this vdc field with value of another vdc field.</para>
        /// <para>Value comparison can be overrule by <see cref="IVDCFieldComparer"/></para>
        /// </summary>
        /// <param name="a_other">instance to compare</param>
        /// <returns>true if both names and values are equal</returns>
        public override bool Equals(object a_other)
        {
            var other = a_other as VDCField;
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // Names are compared ordinally, case sensitive.
            if (!string.Equals(Name, other.Name))
                return false;

            return ValueEquals(other);
        }

        public override int GetHashCode()
        {
            // Hashes the name only, which fits Equals since equal fields share a name. Changing a
            // value never moves a field inside a hash set.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            return $"VDCField({Name}, {this.AttributeType}, {Flags}, '{DisplayName}'): {RawValue ?? "<null>"}";
        }

        #region extensions and cloning support

        /// <summary>
        /// this is not used by this implementation, but this interface does not seem to work without it
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// not thread safe, but serves its purpose for known cases, namely ValueFormatter
        /// </summary>
        internal static VDCField MakeExtensionsReadonly(VDCField a_field)
        {
            // Any later Extensions access throws. HasExtensions reads the field directly and stays
            // false, so comparisons still work.
            a_field.m_extensions = st_readonlyExtension;
            return a_field;
        }

        public IExtensionCollection<VDCField> Extensions
        {
            get
            {
                if (ReferenceEquals(st_readonlyExtension, m_extensions))
                    throw new InvalidOperationException("VDCField: Invalid access to readonly Extensions");
                
                // Created on first access. CompareExchange ensures concurrent first callers all
                // get the same collection; a losing instance is discarded.
                if (m_extensions == null)
                    Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<VDCField>(this), null);
                return m_extensions;
            }
        }

        /// <summary>
        /// returns true if extensions are present; false otherwise
        /// </summary>
        public bool HasExtensions => m_extensions != null && m_extensions.Count > 0;

        public void ClearExtensions()
        {
            if (m_extensions != null)
                m_extensions.Clear();   
        }

        /// <summary>
        /// this creates a new instance of VDCField without extensions
        /// </summary>
        public virtual VDCField Clone()
        {
            // Only name and raw value are copied. Comparer, edit extension and event subscribers
            // stay behind.
            return new VDCField(Name, RawValue);
        }
        Object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region static helper

        /// <summary>
        /// Get value of a vdc field.
        /// </summary>
        /// <param name="a_vdcField">a vdc field; can be null</param>
        /// <returns>Returns <see cref="RawValue"/> of a vdc field; otherwise empty string</returns>
        public static string GetValue(VDCField a_vdcField)
        {
            // A null field gives an empty string, but a field with a null raw value returns null.
            if (a_vdcField == null)
                return string.Empty;

            return a_vdcField.RawValue;
        }

        /// <summary>
        /// Get value of a vdc field.
        /// </summary>
        /// <typeparam name="T">field type of generic field</typeparam>
        /// <param name="a_vdcField">a vdc field; can be null</param>
        /// <returns>Returns a valid value of a vdc field; otherwise default value of <see cref="T"/></returns>
        public static T GetValue<T>(VDCField a_vdcField)
        {
            try
            {
                // A failed cast yields default(T) instead of throwing. Example: GetValue<int> on a
                // plain string field returns 0.
                if (a_vdcField != null && a_vdcField.GenericValue != null)
                    return (T)a_vdcField.GenericValue;
            }
            catch
            {
            }
            return default(T);
        }
        #endregion
    }

    /// <summary>
    /// <para>Generic contact field for vdc contact single value fields.</para>
    /// <para>Do not extent this class for multi-value, please use <see cref="IVDCFieldGeneric{T}"/> for this type of fields!</para>
    /// <para>Implements all operations for compare, parse and store of native vs generic values.</para>
    /// </summary>
    /// <typeparam name="T">generic value type</typeparam>
    [DataContract]
    public class VDCField<T> : VDCField
    {
        /// <summary>
        /// The typed value is kept alongside RawValue and serialized with it.
        /// </summary>
        [DataMember]
        private T m_value;

        /// <summary>
        /// Initializes an instance of the <see cref="VDCField{T}"/> class.
        /// </summary>
        /// <param name="a_name">name of field; case sensitive</param>
        /// <param name="a_rawvalue">native value of field; can be null</param>
        public VDCField(string a_name, string a_rawvalue = null)
            : base(a_name, a_rawvalue)
        {
            // The base constructor stored only the raw string. This parses it into the typed
            // value. A converter that cannot read the string makes the constructor throw.
            DoAssignData(a_rawvalue, default(T), true, null);
        }

        /// <summary>
        /// Initializes an instance of the <see cref="VDCField{T}"/> class.
        /// </summary>
        /// <param name="a_name">name of field; case sensitive</param>
        /// <param name="a_rawvalue">native value of field; can be null; will be set by <see cref="a_value"/> if <see cref="a_value"/> is not <see langword="null"/> and <see cref="a_rawvalue"/> is <see langword="null"/></param>
        /// <param name="a_value">generic value; shall correspond to <see cref="a_rawvalue"/></param>
        /// <param name="a_tryParse"></param>
        public VDCField(string a_name, string a_rawvalue, T a_value, bool a_tryParse = true)
            : base(a_name, a_rawvalue)
        {
            // A non-default a_value with a null a_rawvalue derives the raw string from the value.
            DoAssignData(a_rawvalue, a_value, a_tryParse, null);
        }

        /// <summary>
        /// Create a new instance with native value which will be parsed to their generic value.
        /// </summary>
        /// <param name="a_name">name of field; case sensitive</param>
        /// <param name="a_rawvalue">native value to try parse to their generic value</param>
        /// <param name="a_field">the new instance</param>
        /// <returns>true if the data was assigned; otherwise false</returns>
        public static bool TryParse(string a_name, string a_rawvalue, out VDCField<T> a_field)
        {
            a_field = new VDCField<T>(a_name);
            // Returns false only for a null raw value. A raw value that cannot be converted throws
            // instead.
            return a_field.DoAssignData(a_rawvalue, default(T), true, null);
        }

        /// <summary>
        /// <para>Assign data with conversion of <paramref name="a_rawvalue"/> to <paramref name="a_value"/> if <paramref name="a_value"/> is <see langword="default(T)"/> and <paramref name="a_tryParse"/> is <see langword="true"/>.</para>
        /// <para>Supports conversion of <paramref name="a_value"/> to <paramref name="a_rawvalue"/> if  <paramref name="a_rawvalue"/> is <see langword="null"/> and <paramref name="a_tryParse"/> is <see langword="true"/>.</para>
        /// <para>No assignment if equal to current value of this vdc field (<see cref="IVDCFieldComparer"/> included).</para>
        /// </summary>
        /// <param name="a_rawvalue">native value of of this vdc field</param>
        /// <param name="a_value">generic value of this vdc field; must be TypeConverter.CanConvert to native value</param>
        /// <param name="a_tryParse">conversion required if e.g. generic value is default(T)</param>
        /// <returns>true if data changed otherwise false</returns>
        protected bool DoAssignData(string a_rawvalue, T a_value, bool a_tryParse, IVDCFieldComparer a_comparer)
        {
            if (a_tryParse)
            {
                // Parses only when no typed value was given. A real default such as 0 cannot be
                // told apart from "not given", so ("n", "5", 0) yields 5. The name-based converter
                // is tried before the type's own converter.
                if (EqualityComparer<T>.Default.Equals(a_value, default(T)) && a_rawvalue != null && !VDCFieldTypeConverter.TryRawValueToValue(Name, a_rawvalue, out a_value))
                {
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                    if (converter != null)
                        a_value = (T)converter.ConvertFromInvariantString(a_rawvalue);
                    else
                        a_value = (T)Convert.ChangeType(a_rawvalue, typeof(T));
                }
            }

            if (a_tryParse && a_rawvalue == null)
            {
                // Reverse direction: the raw string is derived only when it is null and the value
                // is non-default. If neither converter succeeds, RawValue stays null.
                if (!EqualityComparer<T>.Default.Equals(a_value, default(T)) && !VDCFieldTypeConverter.TryValueToRawValue(Name, a_value, out a_rawvalue))
                {
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                    if (converter != null)
                        a_rawvalue = converter.ConvertToInvariantString(a_value);
                }
            }

            // A comparer alone decides. Without one, both the raw and the typed value must match
            // for "no change".
            if (a_comparer != null)
            {
                if (a_comparer.ValueEquals(this, a_rawvalue, a_value))
                {
                    return false;
                }
            }
            else if (string.Equals(RawValue, a_rawvalue) && EqualityComparer<T>.Default.Equals(m_value, a_value))
            {
                return false;
            }
            RawValue = a_rawvalue;
            m_value = a_value;
            return true;
        }

        protected virtual bool DoAssignData(string a_rawvalue, T a_value, bool a_tryParse)
        {
            return DoAssignData(a_rawvalue, a_value, a_tryParse, GetComparer());
        }

        internal bool AssignData(string a_rawvalue, T a_value = default(T), bool a_tryParse = true)
        {
            if (DoAssignData(a_rawvalue, a_value, a_tryParse))
            {
                OnChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Take data from another generic vdc field
        /// </summary>
        /// <param name="a_value"></param>
        /// <exception cref="ArgumentException">other vdc field <see cref="VDCField.Name"/> differ from <see cref="VDCField.Name"/> of this instance</exception>
        internal override void Assign(VDCField a_value)
        {
            if (!(a_value is VDCField<T>))
            {
                throw new ArgumentException(@"Invalid type.", "a_value");
            }
            if (a_value.Name != Name)
            {
                throw new ArgumentException(@"Invalid fieldname.", "a_value");
            }
            // The cast is safe because the type was checked above. Both values are copied and
            // parsing is still allowed.
            AssignData(a_value.RawValue, (T)a_value.GenericValue, true);
        }

        internal override void Clear()
        {
            AssignData(null, default(T), true);
        }

        /// <summary>
        /// The setter writes only the typed value and leaves RawValue as it was.
        /// </summary>
        public override Object GenericValue { get { return Value; } protected set { m_value = (T) value; } }

        public new T Value
        {
            get { return m_value; }
            set
            {
                VDCFieldEditExtension.Lookup(this, true).AddOrUpdateData(Name, value);
            }
        }

        /// <summary>
        /// Empty only when both are unset. An int field with raw null but value 5 is not empty.
        /// </summary>
        public override bool IsEmpty => base.IsEmpty && EqualityComparer<T>.Default.Equals(m_value, default(T));

        public override bool ValueEquals(VDCField a_other)
        {
            var other = a_other as VDCField<T>;
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            IVDCFieldComparer comparer = GetComparer();
            if (comparer != null)
                return comparer.ValueEquals(this, a_other.RawValue, a_other.GenericValue);

            // With both typed values null, raw strings decide. Otherwise only typed values count,
            // and the default comparer matches arrays by reference.
            if (m_value == null && other.m_value == null)
                return string.Equals(RawValue, a_other.RawValue);

            return EqualityComparer<T>.Default.Equals(m_value, other.m_value);
        }

        public override string ToString()
        {
            return IsEmpty ? base.ToString() : $"VDCField[{typeof(T)}]({Name}, {this.AttributeType}, {Flags}, '{DisplayName}'): {m_value}";
        }

        /// <summary>
        /// this creates a new instance of VDCField without extensions
        /// </summary>
        public override VDCField Clone()
        {
            // Parsing is off, so both values are copied as they are without conversion.
            return new VDCField<T>(Name, RawValue, m_value, false);
        }
    }

    /// <summary>
    /// Picture field whose bytes are compared by content rather than by array reference.
    /// </summary>
    [DataContract]
    public class VDCFieldPicture : VDCField<byte[]>
    {
        /// <summary>
        /// Initializes an instance of the <see cref="VDCField{T}"/> class.
        /// </summary>
        /// <param name="a_name">name of field; case sensitive</param>
        /// <param name="a_rawvalue">native value of field; can be null</param>
        public VDCFieldPicture(string a_name, string a_rawvalue = null)
            : base(a_name, a_rawvalue)
        {
            DoAssignData(a_rawvalue, null, true, null);
        }

        /// <summary>
        /// Initializes an instance of the <see cref="VDCField{T}"/> class.
        /// </summary>
        /// <param name="a_name">name of field; case sensitive</param>
        /// <param name="a_rawvalue">native value of field; can be null; will be set by <see cref="a_value"/> if <see cref="a_value"/> is not <see langword="null"/> and <see cref="a_rawvalue"/> is <see langword="null"/></param>
        /// <param name="a_value">generic value; shall correspond to <see cref="a_rawvalue"/></param>
        /// <param name="a_tryParse"></param>
        public VDCFieldPicture(string a_name, string a_rawvalue, byte[] a_value, bool a_tryParse = true)
            : base(a_name, a_rawvalue, a_value, false)
        {
            // No conversion in either direction. A picture built from bytes alone keeps a null
            // RawValue, yet IsEmpty is false.
            DoAssignData(a_rawvalue, a_value, false, null);
        }

        /// <summary>
        /// Create a new instance with native value which will be parsed to their generic value.
        /// </summary>
        /// <param name="a_name">name of field; case sensitive</param>
        /// <param name="a_rawvalue">native value to try parse to their generic value</param>
        /// <param name="a_field">the new instance</param>
        /// <returns>true if the data was assigned; otherwise false</returns>
        public static bool TryParse(string a_name, string a_rawvalue, out VDCFieldPicture a_field)
        {
            a_field = new VDCFieldPicture(a_name);
            return a_field.DoAssignData(a_rawvalue, null, true, null);
        }

        public override bool ValueEquals(VDCField a_other)
        {
            var other = a_other as VDCFieldPicture;
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            IVDCFieldComparer comparer = GetComparer();
            if (comparer != null)
                return comparer.ValueEquals(this, a_other.RawValue, a_other.GenericValue);

            // The same array or both null counts as equal. Only one null counts as unequal.
            // Otherwise arrays are compared byte by byte.
            if (Value == other.Value)
                return true;
            if (Value == null || other.Value == null)
                return false;

            return other.Value.SequenceEqual(Value);
        }

        /// <summary>
        /// this creates a new instance of VDCField without extensions
        /// </summary>
        public override VDCField Clone()
        {
            return new VDCFieldPicture(Name, RawValue, Value, false);
        }

        public static VDCFieldPicture Create(byte[] a_pictureData)
        {
            // Always uses the field name "jpegPhoto" and stores the bytes without a raw string.
            return new VDCFieldPicture("jpegPhoto", null, a_pictureData, false);
        }
    }
}
