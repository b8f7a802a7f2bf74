/*
 * Keeps one six-part number format tuple for each display format and uses it to turn an
 * ATTCallNumber into display text. A shared Default instance, built in the static constructor,
 * holds only the static defaults. An instance bound to an XPhoneClient reads overrides from the
 * client template in Init and, when monitoring, reruns Init whenever that template changes. The
 * public constructor does not call Init, so until Init runs, FormatDisplayNumber falls back to the
 * static defaults. Each tuple round-trips through a packed integer, which is the form read from
 * the template.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model.Extensions;


namespace CALBEREL.XPhone.Model
{
    ///<summary>Wraps the call number formats for lazy loading/caching.</summary>
    internal class CallNumberFormatWrapper : IATSmartDisposable
    {
        #region Construction

        /// <remarks>Constructor for Default instance.</remarks>
        private CallNumberFormatWrapper()
        {
            // With no root, Init finds no configuration and fills m_formats with exactly the
            // static defaults.
            Root = null;
            Init();
        }

        static CallNumberFormatWrapper()
        {
            // The fallback tuple has every flag off, no hunt preference and client display format
            // 0. It is used for any display format that has no entry of its own.
            m_defaultFormat = Tuple.Create(default(enumCallNumberFormat),
                                           false,
                                           false,
                                           false,
                                           default(bool?),
                                           0);
            // Device, Team, Forwarding and Journal set only the second item, which
            // FormatDisplayNumber uses as the default for a_internal. ContactCard differs only in
            // its first item.
            m_defaultFormats = new Dictionary<XPCallNumberDisplayFormat, Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int>>
            {
                [XPCallNumberDisplayFormat.Default] = m_defaultFormat,
                [XPCallNumberDisplayFormat.Device] = Tuple.Create(default(enumCallNumberFormat), true, false, false, default(bool?), 0),
                [XPCallNumberDisplayFormat.Team] = Tuple.Create(default(enumCallNumberFormat), true, false, false, default(bool?), 0),
                [XPCallNumberDisplayFormat.Forwarding] = Tuple.Create(default(enumCallNumberFormat), true, false, false, default(bool?), 0),
                [XPCallNumberDisplayFormat.ContactCard] = Tuple.Create((enumCallNumberFormat)72, false, false, false, default(bool?), 0),
                [XPCallNumberDisplayFormat.Journal] = Tuple.Create(default(enumCallNumberFormat), true, false, false, default(bool?), 0),
            };

            // This must come last, because the private constructor calls Init, which reads
            // m_defaultFormats and m_defaultFormat.
            Default = new CallNumberFormatWrapper();
        }

        /// <summary>Gets the root <see cref="CallNumberFormatWrapper"/> or a <see cref="Default"/> instance.</summary>
        public static CallNumberFormatWrapper GetRootOrDefault(params object[] a_objects)
        {
            // Arguments are scanned in order. The first wrapper found, directly or through a
            // telephony component or call number, that is not Default wins.
            var ret = Default;

            if (a_objects != null)
            {
                foreach (var obj in a_objects)
                {
                    var numberFormat = obj as CallNumberFormatWrapper;
                    if (numberFormat == null)
                    {
                        if (obj is XPComponentTelephony telephony)
                            numberFormat = telephony.NumberFormat;
                        else if (obj is XPCallNumber number)
                            numberFormat = number.NumberFormat;
                    }

                    // The object casts force a reference comparison, so a null or Default wrapper
                    // never ends the scan. If no argument qualifies, Default is returned.
                    if (numberFormat != null && (object)numberFormat != (object)Default)
                    {
                        ret = numberFormat;
                        break;
                    }
                }
            }

            return ret;
        }


        #region Properties

        public bool IsRoot => Root != null;

        #endregion Properties


        public CallNumberFormatWrapper(XPhoneClient a_root, bool a_monitor = true)
        {
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));

            Root = a_root;

            // With a_monitor false, m_observer stays null and template changes are not picked up.
            if (a_monitor)
            {
                m_observer = ATPropertyObserver.Create();
                // The handler reruns Init. The configuration component is attached as a source
                // inside Init, not here.
                m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty, OnClientTemplateChanged);
            }
        }

        #endregion Construction


        #region Interface

        ///<summary>Initializes the dictionary.</summary>
        public void Init()
        {
            try
            {
                var componentConfiguration = (XPComponentConfiguration)null;
                if (Root != null)
                {
                    // This throws if the component is missing. The catch below logs it, and
                    // m_formats keeps whatever it held before.
                    componentConfiguration = Root.GetComponentThrow<XPComponentConfiguration>();
                    m_observer?.TryAddSource(componentConfiguration, ATPropertyObserver.SourceReference.Default);
                }

                // Two template settings are merged into one client display format: the low nibble
                // of InternalToDialable goes to bits 4-7 and the low nibble of ClientDisplayFormat
                // to bits 0-3. For example, 2 and 1 give 0x21.
                int iClientDisplayFmt = ((componentConfiguration?.ClientTemplate.GetInt(IntDialableFormatKey, 0) ?? 0) // combination
                                                                                                                       & 0xF) << 4;

                int componentClientDisplayFormat = ((componentConfiguration?.ClientTemplate.GetInt(ClientDisplayFormatKey, 0) ?? 0) // combination
                                                                                                                                    & 0xF) + iClientDisplayFmt;

                foreach (var fmt in Enum.GetValues(typeof(XPCallNumberDisplayFormat)).Cast<XPCallNumberDisplayFormat>())
                {
                    // A display format missing from the static table gets the all-off fallback,
                    // and an assertion is logged.
                    if (!m_defaultFormats.TryGetValue(fmt, out Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int> defaultFormat))
                    {
                        defaultFormat = m_defaultFormat;

                        XPLog.Telephony.ASSERT("Missing default for format={0}", new object[]
                        {
                            fmt
                        });
                    }

                    var componentCategoryName = $"{NumberDisplayFormatKey}.{fmt}";
                    int iDefaultFormatVal = NumberFormatToBinary(defaultFormat);

                    if (componentConfiguration != null)
                    {
                        // The template stores the packed integer. The default's packing is passed
                        // as the fallback, so an absent key yields the default unchanged.
                        int iComponentFormatVal = componentConfiguration.ClientTemplate.GetInt(componentCategoryName, iDefaultFormatVal);

                        // The default tuple is replaced when the stored value differs or the
                        // merged setting is nonzero. The merged setting only applies when the
                        // stored value's top byte is zero.
                        if (iDefaultFormatVal != iComponentFormatVal || componentClientDisplayFormat != 0)
                        {
                            var oldValue = defaultFormat;
                            defaultFormat = NumberFormatFromBinary(iComponentFormatVal, componentClientDisplayFormat);
                            XPLog.Telephony.TRACE(() => $"NumberDisplayFormat.{fmt} changed: {oldValue} => {defaultFormat}");
                        }
                    }

                    // Add and update use the same tuple, so a rerun of Init overwrites earlier
                    // values.
                    m_formats.AddOrUpdate(fmt, defaultFormat, (x, y) => defaultFormat);
                }
            }
            catch (Exception e)
            {
                XPLog.Telephony.ERROR(e);
            }
        }

        /// <summary>
        /// The result comes from the first rule that matches. Null or empty numbers and a set
        /// 0x020000 flag (third item) give empty text. Otherwise the client display format in the
        /// low nibble of the sixth item is used, if that nibble is nonzero and yields a value.
        /// Failing that, an internal or external rendering is produced. Exceptions are logged and
        /// give an empty string.
        /// </summary>
        public string FormatDisplayNumber(ATTCallNumber a_number, XPCallNumberDisplayFormat a_format = XPCallNumberDisplayFormat.Default, bool? a_internal = null)
        {
            if (ATTCallNumber.IsNullOrEmpty(a_number))
                return string.Empty;

            try
            {
                // Lookup order: the value from Init, then the static default for the format, then
                // the shared fallback.
                if (!m_formats.TryGetValue(a_format, out Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int> fmt) &&
                    !m_defaultFormats.TryGetValue(a_format, out fmt))
                {
                    fmt = m_defaultFormat;
                }

                string sNumber;
                var callNumberType = NumberFormatType(a_format);

                if (fmt.Item3)
                {
                    sNumber = string.Empty;
                }
                else if ((fmt.Item6 & 0x0F) == 0 ||
                        (sNumber = a_number.GetClientDisplayFormat(fmt.Item6 & 0x0F)) == null)
                {
                    // The internal path is taken when the fourth item is false and a_internal is
                    // true, or the second item is true when a_internal is null.
                    if (!fmt.Item4 && (a_internal ?? fmt.Item2))
                    {
                        // A set high nibble selects a special rendering for internal and tie-line
                        // numbers. Exactly 0x20 (InternalToDialable 2 with ClientDisplayFormat 0)
                        // gives the search number. Any other value, such as 0x21 after its client
                        // display format returned null, gives the dialable number.
                        if ((fmt.Item6 & ContactCardUsernameCombinationMask) != 0 && // non standard formats or account name
                            (a_number.IsInternal || a_number.IsTieLine))
                        {
                            sNumber = fmt.Item6 == UserNameClientDisplayFormat
                                        ? a_number.GetSearchNumber() // validated internal username
                                        : a_number.GetDialableNumber(); // internal number derived from dial plan
                        }
                        else
                            sNumber = a_number.GetCallNumberInternal(fmt.Item1, fmt.Item5, callNumberType);
                    }
                    else
                        sNumber = a_number.GetCallNumber(fmt.Item1, fmt.Item5, callNumberType);
                }

                return sNumber ?? string.Empty;
            }
            catch (Exception e)
            {
                XPLog.Telephony.ERROR(e);
            }

            return string.Empty;
        }


        /// <summary>Converts the display format to a number type.</summary>
        private static enumCallNumbers? NumberFormatType(XPCallNumberDisplayFormat a_format)
        {
            // Default and any unlisted format map to null, which leaves the number type
            // unspecified in the formatting calls.
            switch (a_format)
            {
                case XPCallNumberDisplayFormat.Journal:
                case XPCallNumberDisplayFormat.Team:
                case XPCallNumberDisplayFormat.ContactCard:
                    return enumCallNumbers.CN_PARTNER;

                case XPCallNumberDisplayFormat.Device:
                    return enumCallNumbers.CN_LINE;

                case XPCallNumberDisplayFormat.Forwarding:
                    return enumCallNumbers.CN_REDIRECTION;
            }

            return null;
        }


        /// <summary>Creates a format tuple from a binary notation.</summary>
        /// <param name="a_value">The numeric format encoding.</param>
        /// <param name="a_clientDisplayFormat">This value is used if the high byte of the <paramref name="a_value"/> is zero.</param>
        private static Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int> NumberFormatFromBinary(int a_value, int a_clientDisplayFormat)
        {
            // Layout: bits 0-15 hold the number format, and 0x010000, 0x020000 and 0x040000 hold
            // items two to four. Bit 0x080000 means hunt true and 0x100000 means hunt false, with
            // true winning if both are set. Bits 24-31 hold the client display format. For
            // example, 0x20090005 gives format 5, item two true, hunt true and client display
            // format 0x20.
            int clientDisplayFormat = 0xff & (a_value >> 24);
            if (clientDisplayFormat == 0)
                clientDisplayFormat = a_clientDisplayFormat;

            int numberFormat = 0xFFFF & a_value;
            bool localize = 0x010000 == (0x010000 & a_value);
            bool serviceCodes = 0x020000 == (0x020000 & a_value);
            bool disabled = 0x040000 == (0x040000 & a_value);
            bool? huntForEnterprise = 0x080000 == (0x080000 & a_value) ? true : 0x100000 == (0x100000 & a_value) ? false : default(bool?);

            return Tuple.Create((enumCallNumberFormat)numberFormat, localize, serviceCodes, disabled, huntForEnterprise, clientDisplayFormat);
        }

        /// <summary>Converts a format tuple to a binary notation.</summary>
        private static int NumberFormatToBinary(Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int> a_format)
        {
            if (a_format == null)
                return 0;

            int numberFormat = 0xFFFF & (int)a_format.Item1;
            if (a_format.Item2)
                numberFormat |= 0x010000;

            if (a_format.Item3)
                numberFormat |= 0x020000;

            if (a_format.Item4)
                numberFormat |= 0x040000;

            if (a_format.Item5 != null)
                numberFormat |= a_format.Item5.Value ? 0x080000 : 0x100000;

            // This is the inverse of NumberFormatFromBinary. Only the low byte of the sixth item
            // survives, so 0x121 packs as 0x21.
            numberFormat |= (a_format.Item6 & 0xff) << 24;

            return numberFormat;
        }


        /// <summary>Gets the the number format for <paramref name="a_format"/>.</summary>
        private Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int> GetNumberDisplayFormat(XPCallNumberDisplayFormat a_format)
        {
            try
            {
                // The factory runs only for formats not yet in m_formats. Any failure, such as a
                // missing configuration component or a format absent from m_defaultFormats, is
                // logged below, and the static default is returned instead.
                return m_formats.GetOrAdd(a_format, x =>
                {
                    var comp = Root.GetComponentThrow<XPComponentConfiguration>();
                    var categoryName = $"{NumberDisplayFormatKey}.{a_format}";

                    // Here the raw InternalToDialable value, not the nibble combination built in
                    // Init, is the fallback client display format.
                    int iClientDisplayFmt = comp?.ClientTemplate.GetInt(IntDialableFormatKey, 0) ?? 0;
                    comp?.ClientTemplate.GetInt(ClientDisplayFormatKey, 0);

                    return NumberFormatFromBinary(comp.ClientTemplate.GetInt(categoryName, NumberFormatToBinary(m_defaultFormats[x])), iClientDisplayFmt);
                });
            }
            catch (Exception e)
            {
                XPLog.Telephony.ERROR(e);
            }

            if (!m_defaultFormats.TryGetValue(a_format, out Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int> fmt))
                fmt = m_defaultFormat;

            return fmt;
        }


        /// <summary>
        /// Every entry is rebuilt from the current template whenever its ClientTemplate property
        /// changes.
        /// </summary>
        private void OnClientTemplateChanged(XPComponentConfiguration a_source, System.ComponentModel.PropertyChangedEventArgs a_change) => Init();

        #endregion Interface


        #region Fields

        private const string NumberDisplayFormatKey = "Telephony.NumberDisplayFormat";
        private const string IntDialableFormatKey = "Telephony.NumberDisplayFormat.InternalToDialable";
        private const string ClientDisplayFormatKey = "Telephony.NumberDisplayFormat.ClientDisplayFormat";

        /// <summary>
        /// This mask selects the high nibble of the merged client display format, the part that
        /// comes from InternalToDialable.
        /// </summary>
        private const int ContactCardUsernameCombinationMask = 0xF0;
        private const int UserNameClientDisplayFormat = 0x20;

        /// <summary>
        /// Null only for Default. IsRoot tests this field.
        /// </summary>
        internal readonly XPhoneClient Root;

        /// <summary>
        /// Filled by Init and GetNumberDisplayFormat, and read by FormatDisplayNumber.
        /// </summary>
        private readonly ConcurrentDictionary<XPCallNumberDisplayFormat, Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int>> m_formats
            = new ConcurrentDictionary<XPCallNumberDisplayFormat, Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int>>();

        private readonly ATPropertyObserver m_observer;

        private static readonly Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int> m_defaultFormat;
        private static readonly IReadOnlyDictionary<XPCallNumberDisplayFormat, Tuple<enumCallNumberFormat, bool, bool, bool, bool?, int>> m_defaultFormats;

        public static readonly CallNumberFormatWrapper Default;

        #endregion Fields


        #region IATSmartDisposable

        /// <summary>
        /// Disposes the template observer. Default and unmonitored instances never create one.
        /// </summary>
        public void SmartDispose() => m_observer.SafeDispose();

        #endregion IATSmartDisposable
    }
}
