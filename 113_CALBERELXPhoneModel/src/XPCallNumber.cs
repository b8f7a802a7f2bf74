/*
 * Wraps an ATTCallNumber together with a type, a display format, an optional description and a
 * number format. Its properties are set at construction or in an initializer right after it.
 * ChangeDisplayFormat, ChangeType and the Format methods return this when nothing changes and
 * otherwise build a new instance. Display strings are computed lazily and cached.
 * AttachToActiveDevice returns a copy that owns an ActiveDeviceMonitor, which re-attaches the
 * number to a device whenever the telephony component's active device or its online state changes;
 * a reference change clears the caches and raises property-changed events. DetachFromActiveDevice
 * or SmartDispose ends that monitoring, and equality treats type Any as matching every type.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Common;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace CALBEREL.XPhone.Model
{
    [Serializable]
    public class XPCallNumber : ATPropertyChangedBase, IATSmartDisposable
    {
        #region Construction

        /// <summary>
        /// Yields the shared ATTCallNumber.Empty with type Any and the Default display format.
        /// </summary>
        public XPCallNumber()
            : this((string)null, XPCallNumberType.Any, XPCallNumberDisplayFormat.Default) { }

        public XPCallNumber(string a_number, XPCallNumberType a_type = XPCallNumberType.Any, XPCallNumberDisplayFormat a_format = XPCallNumberDisplayFormat.Default, object a_description = null, ATTCallNumber a_cnoService = null)
        {
            // Falls back to Empty only when the number is null or empty and no service is given; a
            // service alone still builds a new read-only ATTCallNumber.
            if (string.IsNullOrEmpty(a_number) && (a_cnoService == null))
            {
                CallNumber = ATTCallNumber.Empty;
            }
            else
            {
                CallNumber = ATTCallNumber.ReadOnly(new ATTCallNumber(a_number, a_cnoService));
            }
            Type = a_type;
            DisplayFormat = a_format;
            DescriptionOverride = a_description;
        }

        /// <summary>
        /// Same rules as the constructor above, with the enumCallNumbers kind also passed into the
        /// ATTCallNumber.
        /// </summary>
        public XPCallNumber(string a_number, enumCallNumbers a_numberType, XPCallNumberType a_type = XPCallNumberType.Any, XPCallNumberDisplayFormat a_format = XPCallNumberDisplayFormat.Default, object a_description = null, ATTCallNumber a_cnoService = null)
        {
            if (string.IsNullOrEmpty(a_number) && (a_cnoService == null))
            {
                CallNumber = ATTCallNumber.Empty;
            }
            else
            {
                CallNumber = ATTCallNumber.ReadOnly(new ATTCallNumber(a_number, a_cnoService, a_numberType));
            }
            Type = a_type;
            DisplayFormat = a_format;
            DescriptionOverride = a_description;
        }

        public XPCallNumber(ATTCallNumber a_number, XPCallNumberType a_type = XPCallNumberType.Any, XPCallNumberDisplayFormat a_format = XPCallNumberDisplayFormat.Default, object a_description = null, ATTCallNumber a_cnoService = null)
        {
            // A null number becomes Empty; the service is applied through UpdateCnoService before
            // the result is wrapped read-only.
            a_number = a_number ?? ATTCallNumber.Empty;
            a_number = a_number.UpdateCnoService(a_cnoService);

            CallNumber = ATTCallNumber.ReadOnly(a_number);
            Type = a_type;
            DisplayFormat = a_format;
            DescriptionOverride = a_description;
        }

        /// <summary>
        /// Copies CallNumber, Type and the monitor from a_number, but not its display format or
        /// description, which come from the arguments (format defaults to Default).
        /// </summary>
        public XPCallNumber(XPCallNumber a_number, XPCallNumberType? a_type = null, XPCallNumberDisplayFormat a_format = XPCallNumberDisplayFormat.Default, object a_description = null, ATTCallNumber a_cnoService = null)
        {
            if (a_number == null)
            {
                CallNumber = ATTCallNumber.Empty;
                Type = XPCallNumberType.Any;
            }
            else
            {
                CallNumber = a_number.CallNumber;
                Type = a_number.Type;
                // The monitor is shared, not re-created; its m_root still points to a_number, so
                // its change events go to a_number and this copy cannot dispose it.
                m_activeDeviceMonitor = a_number.m_activeDeviceMonitor;
            }

            if (a_cnoService != null)
            {
                // Applying a service to a copy of an attached number throws instead of changing
                // the monitored number.
                if (m_activeDeviceMonitor != null)
                {
                    throw new ArgumentOutOfRangeException(nameof(a_cnoService), "Override of ActiveDeviceMonitor not supported");
                }

                this.CallNumber = this.CallNumber.UpdateCnoService(a_cnoService);
            }

            // A null a_type keeps the source's type, or Any when the source was null.
            if (a_type.HasValue)
            {
                Type = a_type.Value;
            }

            DisplayFormat = a_format;
            DescriptionOverride = a_description;
        }

        #endregion

        #region Static

        public static bool IsNullOrEmpty(XPCallNumber a_number)
        {
            if (a_number == null)
            {
                return true;
            }

            return a_number.IsEmpty;
        }

        /// <summary>
        /// Returns the plain CallNumber, not the device-attached variant, and the shared Empty for
        /// a null or empty input.
        /// </summary>
        public static ATTCallNumber Convert(XPCallNumber a_number)
        {
            if (IsNullOrEmpty(a_number))
            {
                return ATTCallNumber.Empty;
            }

            return a_number.CallNumber;
        }

        #endregion

        #region Operations

        /// <summary>
        /// Treats the listed formats as ones to keep, passing true to the overload below.
        /// </summary>
        public XPCallNumber ChangeDisplayFormat(XPCallNumberDisplayFormat a_format, params XPCallNumberDisplayFormat[] a_allowedFormats)
        {
            return ChangeDisplayFormat(a_format, true, a_allowedFormats);
        }

        /// <summary>
        /// Returns this when the format already matches. With a non-empty list and
        /// a_formatsFilterAllowed true, it also keeps this when the current format is listed; with
        /// false, it keeps this when the current format is not listed. An empty list always
        /// converts. Example: current Team, a_format Default, list [Team], filter true returns this
        /// unchanged.
        /// </summary>
        public XPCallNumber ChangeDisplayFormat(XPCallNumberDisplayFormat a_format, bool a_formatsFilterAllowed, params XPCallNumberDisplayFormat[] a_formats)
        {
            if (DisplayFormat == a_format)
            {
                return this;
            }

            if (a_formats.Length > 0)
            {
                if (a_formatsFilterAllowed)
                {
                    if (a_formats.Contains(DisplayFormat))
                    {
                        return this;
                    }
                }
                else
                {
                    if (!a_formats.Contains(DisplayFormat))
                    {
                        return this;
                    }
                }
            }

            // The copy keeps the type (null argument), the description, the number format and any
            // monitor reference.
            return new XPCallNumber(this, null, a_format, DescriptionOverride)
            {
                NumberFormat = NumberFormat,
            };
        }

        public XPCallNumber ChangeType(XPCallNumberType a_type = XPCallNumberType.Any)
        {
            if (Type == a_type)
            {
                return this;
            }

            return new XPCallNumber(this, a_type, DisplayFormat, DescriptionOverride)
            {
                NumberFormat = NumberFormat,
            };
        }

        public XPCallNumber FormatWithDevice(XPhoneClient a_root, XPDeviceType? a_deviceType = null, bool a_primaryDevice = false, bool a_throw = false)
        {
            XPComponentTelephony telephony = null;
            if (a_root != null)
            {
                // When a_root is null the null component reaches the overload below, which throws
                // ArgumentNullException.
                telephony = a_root.GetComponent<XPComponentTelephony>();
            }
            return FormatWithDevice(telephony, a_deviceType, a_primaryDevice, a_throw);
        }

        public XPCallNumber FormatWithDevice(XPComponentTelephony a_telephony, XPDeviceType? a_deviceType = null, bool a_primaryDevice = false, bool a_throw = false)
        {
            if (a_telephony == null)
            {
                throw new ArgumentNullException(nameof(a_telephony));
            }

            IXPDevice device = null;
            // A device is looked up by type only when a type is given and the primary device is
            // not requested; a_throw matters only in that case.
            if (!a_primaryDevice && a_deviceType.HasValue)
            {
                device = a_telephony.Devices.FirstOrDefault(d => d.Type == a_deviceType.Value);
                if (device == null && a_throw)
                {
                    throw new ArgumentOutOfRangeException(nameof(a_deviceType), "Device not found");
                }
            }

            // The tuple reports whether the number was attached and which number resulted.
            var attached = a_telephony.AttachNumberToDevice(CallNumber, device, true, a_primaryDevice);
            // Returns this when nothing was attached or the same instance came back; otherwise a
            // new unmonitored instance takes the telephony's NumberFormat.
            if (attached.Item1 == false || ReferenceEquals(attached.Item2, CallNumber))
            {
                return this;
            }

            return new XPCallNumber(attached.Item2, Type, DisplayFormat, DescriptionOverride)
            {
                NumberFormat = a_telephony.NumberFormat
            };
        }

        /// <summary>
        /// Attaches the call number to the active device.
        /// </summary>
        public XPCallNumber FormatWithActiveDevice(XPhoneClient a_root)
        {
            // Without a device type or primary flag the device stays null, so the telephony
            // chooses the attachment.
            return FormatWithDevice(a_root);
        }

        public XPCallNumber FormatWithActiveDevice(XPComponentTelephony a_telephony)
        {
            return FormatWithDevice(a_telephony);
        }

        public XPCallNumber FormatWithPrimaryDevice(XPhoneClient a_root)
        {
            // Requests the primary device, so the device lookup by type is skipped.
            return FormatWithDevice(a_root, null, true);
        }

        public XPCallNumber FormatWithPrimaryDevice(XPComponentTelephony a_telephony)
        {
            return FormatWithDevice(a_telephony, null, true);
        }

        /// <summary>
        /// Attaches the call number to the active device. Changes in primary device or active device are reported.
        /// Only internal numbers are attached to a device. If this is empty, the attaching is discarded.
        /// The device monitoring remains in place until you call <see cref="DetachFromActiveDevice"/>, especially
        /// operations like <see cref="ChangeType"/> keep the device link.
        /// </summary>
        public XPCallNumber AttachToActiveDevice(XPhoneClient a_root)
        {
            if (a_root != null)
            {
                var telephony = a_root.GetComponent<XPComponentTelephony>();
                if (telephony != null)
                {
                    return AttachToActiveDevice(telephony);
                }
            }
            return this;
        }

        /// <summary>
        /// Attaches the call number to the active device. Changes in primary device or active device are reported.
        /// Only internal numbers are attached to a device. If this is empty, the attaching is discarded.
        /// The device monitoring remains in place until you call <see cref="DetachFromActiveDevice"/>, especially
        /// operations like <see cref="ChangeType"/> keep the device link.
        /// </summary>
        public XPCallNumber AttachToActiveDevice(XPComponentTelephony a_telephony)
        {
            // An empty number or an already attached one returns this before the telephony
            // argument is checked, so a null telephony only throws for a non-empty, unattached
            // number.
            if (this.IsEmpty)
            {
                return this;
            }
            if (m_activeDeviceMonitor != null)
            {
                // Already active
                return this;
            }
            if (a_telephony == null)
            {
                throw new ArgumentNullException(nameof(a_telephony));
            }

            // This instance stays unattached; the returned copy keeps type, format and description
            // and takes the telephony's NumberFormat.
            var attachedNumber = new XPCallNumber(this.CallNumber, this.Type, this.DisplayFormat, this.DescriptionOverride, null)
            {
                NumberFormat = a_telephony.NumberFormat,
            };
            // The monitor's m_root is the new copy, so only this copy can dispose it later.
            attachedNumber.m_activeDeviceMonitor = new ActiveDeviceMonitor(attachedNumber, a_telephony);
            return attachedNumber;
        }

        /// <summary>
        /// Removes the device attachement previously introduced by <see cref="AttachToActiveDevice"/>.
        /// </summary>
        public void DetachFromActiveDevice()
        {
            var activeDeviceMonitor = m_activeDeviceMonitor;

            // Prevent recursion on SafeDispose via RaiseActiveDeviceChanged
            m_activeDeviceMonitor = null;
            // Raises the change with the monitor's last number as the old value; since the field
            // is already null, the new values fall back to the plain CallNumber.
            ActiveDeviceMonitor.SafeDispose(activeDeviceMonitor, this);
        }

        #endregion

        #region ActiveDevice Monitor

        [NonSerialized]
        private ActiveDeviceMonitor m_activeDeviceMonitor;

        /// <summary>
        /// Also true for a copy that shares a monitor through the copy constructor, even though
        /// that copy is not its root.
        /// </summary>
        public bool IsAttachedToActiveDevice
        {
            get { return m_activeDeviceMonitor != null; }
        }

        /// <summary>
        /// Holds the device-attached variant of the root's number and refreshes it whenever the
        /// telephony's ActiveDevice or ActiveDeviceOnline property changes.
        /// </summary>
        private class ActiveDeviceMonitor : IATSmartDisposable
        {
            /// <summary>
            /// Compared in SafeDispose to decide whether the caller owns this monitor.
            /// </summary>
            internal XPCallNumber m_root;
            private readonly XPComponentTelephony m_telephony;
            private readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, null, true, true);

            public ActiveDeviceMonitor(XPCallNumber a_root, XPComponentTelephony a_telephony)
            {
                if (a_root == null)
                {
                    throw new ArgumentNullException(nameof(a_root));
                }
                if (a_telephony == null)
                {
                    throw new ArgumentNullException(nameof(a_telephony));
                }

                m_root = a_root;
                m_telephony = a_telephony;
                m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceOnlineProperty, (s, c) => { RefreshNumber(); });
                m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceProperty, (s, c) => { RefreshNumber(); });
                m_observer.AddSource(m_telephony);

                // First fill: the old CallNumber is null, so RaiseActiveDeviceChanged returns at
                // once and no events are raised during construction.
                RefreshNumber();
            }

            public ATTCallNumber CallNumber { get; private set; }

            public void SmartDispose()
            {
                m_observer.SafeDispose();
            }

            /// <summary>
            /// If attaching fails, the root's plain number is used. A change is detected by
            /// reference, so an equal-valued new instance still counts as changed.
            /// </summary>
            private void RefreshNumber(bool a_raiseEvent = true)
            {
                var number = m_root.CallNumber;
                var attached = m_telephony.AttachNumberToDevice(number);
                if (attached.Item1)
                {
                    number = attached.Item2;
                }

                var oldNumber = this.CallNumber;
                var changed = !ReferenceEquals(number, oldNumber);

                this.CallNumber = number;

                if (a_raiseEvent && changed)
                {
                    m_root.RaiseActiveDeviceChanged(oldNumber);
                }
            }

            /// <summary>
            /// SmartDispose on the number passes false, so disposal there raises no property
            /// changes.
            /// </summary>
            internal static void SafeDispose(ActiveDeviceMonitor a_monitor, XPCallNumber a_root, bool a_raiseEvent = true)
            {
                if (a_monitor == null)
                {
                    return;
                }

                // Skip call if this monitor is no longer attached, only relevant if it was replaced via a copy ctor
                if (a_monitor.m_root != a_root)
                {
                    return;
                }

                a_monitor.SafeDispose();

                if (a_raiseEvent && a_root != null)
                {
                    // The monitor's last number is reported as the old value; the new values are
                    // read from the root.
                    a_root.RaiseActiveDeviceChanged(a_monitor.CallNumber);
                }
            }
        }

        #endregion

        #region Properties

        public XPCallNumberDisplayFormat DisplayFormat { get; private set; }

        #region CachedDisplayNumber

        /// <summary>
        /// Cleared only by RaiseActiveDeviceChanged; not serialized, so it is recomputed after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private string m_cacheDisplayNumber = null;

        public static readonly ATPropertyInfo IsInternalProperty = ATPropertyInfo.Create<XPCallNumber>(c => c.IsInternal);
        public static readonly ATPropertyInfo DisplayNumberProperty = ATPropertyInfo.Create<XPCallNumber>(c => c.DisplayNumber);
        public static readonly ATPropertyInfo DisplayNumberInternalProperty = ATPropertyInfo.Create<XPCallNumber>(c => c.DisplayNumberInternal);
        public static readonly ATPropertyInfo CallNumberAttachedToActiveDeviceProperty = ATPropertyInfo.Create<XPCallNumber>(c => c.CallNumberAttachedToActiveDevice);

        /// <summary>Number prepared for display.</summary>
        [CALBEREL.Atlas.Model.ATSupportPropertyChanged(true)]
        [DataType(DataType.PhoneNumber)]
        public string DisplayNumber
        {
            get
            {
                // Formats the device-attached number with the current DisplayFormat on first read
                // and reuses that string afterwards.
                return m_cacheDisplayNumber ?? (m_cacheDisplayNumber = NumberFormat.FormatDisplayNumber(this.CallNumberAttachedToActiveDevice, this.DisplayFormat));
            }
        }

        #endregion

        #region CachedDisplayNumberInternal

        [NonSerialized]
        private string m_cacheDisplayNumberInternal = null;

        [CALBEREL.Atlas.Model.ATSupportPropertyChanged(true)]
        public string DisplayNumberInternal
        {
            get
            {
                // Same caching as DisplayNumber, with the extra true argument passed to the
                // formatter.
                return m_cacheDisplayNumberInternal ?? (m_cacheDisplayNumberInternal = NumberFormat.FormatDisplayNumber(this.CallNumberAttachedToActiveDevice, this.DisplayFormat, true));
            }
        }
        #endregion

        public XPCallNumberType Type { get; private set; }

        public ATTCallNumber CallNumber
        {
            get; private set;
        }

        [CALBEREL.Atlas.Model.ATSupportPropertyChanged(true)]
        public ATTCallNumber CallNumberAttachedToActiveDevice
        {
            get
            {
                // When attached, the monitor's refreshed number replaces the plain CallNumber.
                var monitor = m_activeDeviceMonitor;
                if (monitor != null)
                    return monitor.CallNumber;
                return this.CallNumber;
            }
        }

        /// <summary>Description object used for serialization</summary>
        private object DescriptionOverride
        {
            get
            {
                return m_descriptionOverride;
            }
            set
            {
                // A value whose type is not serializable is ignored and the previous value kept;
                // in the constructors that leaves null, so Description falls back to the type's
                // description.
                if (value != null && !value.GetType().IsSerializable) return;
                m_descriptionOverride = value;
            }
        }

        public string Description
        {
            get
            {
                // The override's ToString takes precedence over the type's description.
                if (DescriptionOverride != null)
                {
                    return DescriptionOverride.ToString();
                }
                else
                {
                    return Type.Description();
                }
            }
        }

        public ATTDeviceSymbol Symbol
        {
            get { return Type.DeviceSymbol(); }
        }

        public bool IsEmpty
        {
            get { return CallNumber.IsEmpty; }
        }

        public bool IsCTI
        {
            // Relies on enum order: every type below Fax counts as CTI, and IsFax covers Fax
            // through Fax2 inclusive.
            get { return Type < XPCallNumberType.Fax; }
        }

        public bool IsFax
        {
            get { return Type >= XPCallNumberType.Fax && Type <= XPCallNumberType.Fax2; }
        }

        public bool IsVoicemail
        {
            get { return Type == XPCallNumberType.Voicemail; }
        }

        // Doc see ATTCallNumber.IsInternal
        [ATSupportPropertyChanged(true)]
        public bool IsInternal
        {
            get
            {
                return this.CallNumberAttachedToActiveDevice.IsInternal;
            }
        }
        #endregion

        #region IEqualityComparable

        public override bool Equals(object a_other)
        {
            // Delegates with no line, so type and number are both compared.
            return Equals(a_other, null);
        }

        /// <summary>
        /// Unlike Equals, ignores Type entirely; a non-XPCallNumber argument is compared directly
        /// against CallNumber.
        /// </summary>
        public bool NumberEquals(object a_other, IATTLineBase a_line = null)
        {
            if (a_other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, a_other))
            {
                return true;
            }

            var other = a_other as XPCallNumber;
            if (other == null)
            {
                return this.CallNumber.Equals(a_other, a_line);
            }

            return this.CallNumber.Equals(other.CallNumber, a_line);
        }

        public bool Equals(object a_other, IATTLineBase a_line)
        {
            if (a_other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, a_other))
            {
                return true;
            }

            var other = a_other as XPCallNumber;
            if (other == null)
            {
                return this.CallNumber.Equals(a_other, a_line);
            }

            // Types only matter when both are set: Any against Fax with the same number is equal,
            // Fax against Voicemail is not.
            if (Type != other.Type && Type != XPCallNumberType.Any && other.Type != XPCallNumberType.Any)
            {
                return false;
            }
            return this.CallNumber.Equals(other.CallNumber, a_line);
        }

        public override int GetHashCode()
        {
            return ATCSServices.CombineHashCodes(Type.GetHashCode(), CallNumber.GetHashCode());
        }

        /// <summary>
        /// Keys on the string "Type-DisplayNumber", so comparing fills each instance's display
        /// cache.
        /// </summary>
        public static readonly IEqualityComparer<XPCallNumber> CompareByTypeAndDisplay = new LambdaEqualityComparer1<XPCallNumber, string>(x => string.Format("{0}-{1}", x.Type, x.DisplayNumber));
        public static readonly IEqualityComparer<XPCallNumber> CompareByReference = new LambdaEqualityComparer2<XPCallNumber>((x, y) => ReferenceEquals(x, y), null);

        #endregion

        #region IObjectProvider

        public override string ToString()
        {
            return string.Format("XPCallNumber({0}, {1})", Type, CallNumber);
        }

        /// <summary>
        /// Shared instance with an empty number, type Any and Default format.
        /// </summary>
        public static readonly XPCallNumber Empty = new XPCallNumber();

        #endregion

        #region Internals

        private object m_descriptionOverride;

        private void RaiseActiveDeviceChanged(ATTCallNumber a_oldNumber)
        {
            try
            {
                // A null old number, as on the monitor's first refresh, raises nothing.
                if (a_oldNumber == null)
                {
                    return;
                }

                // Old display strings are captured from the cache, or formatted from the old
                // number, before the caches are cleared so the getters recompute the new values.
                var oldDisplayNumber = m_cacheDisplayNumber ?? NumberFormat.FormatDisplayNumber(a_oldNumber, this.DisplayFormat);
                var oldDisplayNumberInternal = m_cacheDisplayNumberInternal ?? NumberFormat.FormatDisplayNumber(a_oldNumber, this.DisplayFormat, true);
                m_cacheDisplayNumber = null;
                m_cacheDisplayNumberInternal = null;

                // All four notifications are raised inside a SuspendPropertyChanged scope; an
                // exception is logged and not rethrown.
                using (this.SuspendPropertyChanged())
                {
                    RaisePropertyChanged(CallNumberAttachedToActiveDeviceProperty, a_oldNumber, this.CallNumberAttachedToActiveDevice);

                    RaisePropertyChanged(IsInternalProperty, a_oldNumber.IsInternal, IsInternal);

                    RaisePropertyChanged(DisplayNumberProperty, oldDisplayNumber, DisplayNumber);

                    RaisePropertyChanged(DisplayNumberInternalProperty, oldDisplayNumberInternal, DisplayNumberInternal);
                }
            }
            catch (Exception ex)
            {
                XPLog.Telephony.ERROR(ex);
            }
        }

        internal CallNumberFormatWrapper NumberFormat
        {
            get
            {
                var numberFormat = m_numberFormat;
                return numberFormat ?? CallNumberFormatWrapper.Default;
            }
            set
            {
                // Default is stored as null, and the getter maps null back to Default; after
                // deserialization the unserialized field is null, so Default applies.
                if (value == CallNumberFormatWrapper.Default)
                {
                    value = null;
                }
                m_numberFormat = value;
            }
        }

        [NonSerialized]
        private CallNumberFormatWrapper m_numberFormat;

        #endregion

        #region IATSmartDisposable

        public void SmartDispose()
        {
            // Disposes the monitor without raising events and without clearing the field, and only
            // when this instance is the monitor's root.
            ActiveDeviceMonitor.SafeDispose(m_activeDeviceMonitor, this, false);
        }

        #endregion
    }
}
