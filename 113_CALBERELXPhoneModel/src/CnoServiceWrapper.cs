/*
 * Forwards number conversions to a CnoServiceClass chosen on each call, so results follow
 * whichever device is currently active on the telephony component. Each public method resolves the
 * service again through GetCnoService and passes the number on. Only the dialable conversion and
 * prefix stripping adjust what comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model.Extensions;


namespace CALBEREL.XPhone.Model
{
    /// <summary>Wraps the <see cref="CnoServiceClass"/> for the appropriate line association.</summary>
    internal class CnoServiceWrapper
    {
        #region Construction

        public CnoServiceWrapper(XPComponentTelephony a_component)
        {
            if (a_component == null)
                throw new ArgumentNullException(nameof(a_component));

            Component = a_component;
        }

        #endregion Construction


        #region Interface

        /// <summary>Get the Cno service instance of the active device's line or a default one.</summary>
        private CnoServiceClass GetCnoService()
        {
            // Fallback order: the active device's line, then the component's default service, then
            // the service returned for no line.
            var cnoService = (CnoServiceClass)null;

            var devActive = Component.ActiveDevice;
            if (devActive != null)
                cnoService = ATTCltRoot.GetCnoService(devActive.Line, true);

            if (cnoService == null)
                cnoService = Component.GetDefaultCnoService();

            if (cnoService == null)
                cnoService = ATTCltRoot.GetCnoService(null, false);

            return cnoService;
        }

        public string DisplayToHashCode(string a_number) => GetCnoService().DisplayToHashCode(a_number);

        public Tuple<string, string, string> DisplayToDialable(string a_number)
        {
            string disName, isdnNumber;
            // The tuple holds the dialable form, the display name and the ISDN form, in that
            // order.
            var dialableNumber = GetCnoService().DisplayToDialable(a_number, false, out disName, out isdnNumber);

            // Forces the telephone system to interpret the digits like an ISDN number.
            if (a_number?.Length > 0 && s_internalDialPrefix.Contains(a_number[0]))
                dialableNumber = isdnNumber;

            return Tuple.Create(dialableNumber, disName, isdnNumber);
        }

        public string DisplayToDisplay(string a_number, enumCallNumberFormat a_format = enumCallNumberFormat.CNFMT_DISPLAY)
             => GetCnoService().DisplayToDisplayFmt(a_number, a_format);

        public string AutoStripExtDialPrefix(string a_number, bool a_incomingCall = true)
        {
            // The service edits the local parameter by reference, so the stripped text is returned
            // and the caller's own variable is left as it was.
            GetCnoService().AutoStripExtDialPrefix(a_incomingCall, ref a_number);

            return a_number;
        }

        public string GetCountryCode() => GetCnoService().CountryCode;

        #endregion Interface


        #region Fields

        private readonly XPComponentTelephony Component;
        /// <summary>
        /// Only the first character of the number is compared, and listing both cases makes the
        /// check case-insensitive.
        /// </summary>
        private static readonly IReadOnlyList<char> s_internalDialPrefix = new List<char>
        {
            'i', 'I'
        }.AsReadOnly();

        #endregion Fields
    }
}
