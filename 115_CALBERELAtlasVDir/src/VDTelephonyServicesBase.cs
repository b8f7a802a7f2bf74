/*
 * Converts phone numbers into the VDPhoneNumberFormat formats with a call number service built
 * from the dial parameter that a subclass looks up. Every public conversion goes through Convert,
 * ToHashcode or ToDialable. These fetch the service from a dictionary guarded by Sync and return
 * the number unchanged when there is no service. Subclasses supply the dial parameter lookups and
 * drop cache entries with RemoveDialParamEntry. They get OnDispose once, after Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Phone number conversion with the call number service of a dial parameter; the service of each
    /// dial parameter is made once and kept until the dial parameter changes.
    /// </summary>
    internal abstract class VDTelephonyServicesBase : IVDTelephonyServices, IDisposable
    {
        /// <summary>
        /// Holds one entry per queried dial parameter, including null for a dial parameter that
        /// GetDialParam did not find. Entries stay until RemoveDialParamEntry or Dispose clears
        /// them.
        /// </summary>
        private readonly Dictionary<ATGuid, CnoServiceClass> m_cnoServices = new Dictionary<ATGuid, CnoServiceClass>();
        /// <summary>
        /// Set by Dispose. After that, GetCnoService throws ObjectDisposedException through
        /// CheckDispose, so every conversion throws too.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Guards m_cnoServices and m_disposed. Dictionary is not thread-safe, so every access to
        /// it must hold this lock.
        /// </summary>
        protected object Sync { get; } = new object();

        protected abstract ArrayList QueryATTDialParamObjectSerial(ATGuid a_dialParamGuid);
        public abstract ATGuid GetDialParamGuidByUser(ATGuid a_userGuid);
        public abstract ATGuid GetDefaultDialParamGuid();
        protected abstract void OnDispose(bool a_inDispose);

        public ATTDialParamObjectSerial GetDialParam(ATGuid a_dialParamGuid)
        {
            ArrayList dialParams = QueryATTDialParamObjectSerial(a_dialParamGuid);
            // Takes the first entry of the query. A null or empty list, or a first entry of
            // another type, gives null.
            return dialParams != null && dialParams.Count > 0 ? dialParams[0] as ATTDialParamObjectSerial : null;
        }

        /// <summary>
        /// The number in the format; unchanged without a call number service for the dial parameter.
        /// </summary>
        protected virtual string Convert(ATGuid a_dialParamGuid, string a_number, enumCallNumberFormat a_format)
        {
            CnoServiceClass cno = GetCnoService(a_dialParamGuid);
            // Without a service the input comes back as it is, so an unknown dial parameter still
            // yields a usable string.
            return cno == null ? a_number : cno.DisplayToDisplayFmt(a_number, a_format);
        }

        protected virtual string ToHashcode(ATGuid a_dialParamGuid, string a_number)
        {
            CnoServiceClass cno = GetCnoService(a_dialParamGuid);
            return cno == null ? a_number : cno.DisplayToHashCode(a_number);
        }

        protected virtual string ToDialable(ATGuid a_dialParamGuid, string a_number)
        {
            CnoServiceClass cno = GetCnoService(a_dialParamGuid);
            string extDialPrefix, natCno;
            // The prefix and national number that DisplayToDialable reports are dropped; only the
            // dialable string is returned.
            return cno == null ? a_number : cno.DisplayToDialable(a_number, false, out extDialPrefix, out natCno);
        }

        public string Cno2Any(VDPhoneNumberFormat a_format, ATGuid a_dialParamGuid, string a_number)
        {
            // Flat and non-flat national formats share CNFMT_NATIONAL, and both shortest formats
            // map to CNFMT_DISPLAY. Formats not listed return the number unchanged.
            switch (a_format)
            {
                case VDPhoneNumberFormat.InternationalFlat:
                    return Cno2InternationalFlat(a_dialParamGuid, a_number);
                case VDPhoneNumberFormat.International:
                    return Cno2International(a_dialParamGuid, a_number);
                case VDPhoneNumberFormat.National:
                case VDPhoneNumberFormat.NationalFlat:
                    return Cno2National(a_dialParamGuid, a_number, false);
                case VDPhoneNumberFormat.Shortest:
                case VDPhoneNumberFormat.ShortestFlat:
                    return Cno2Shortest(a_dialParamGuid, a_number, false);
                case VDPhoneNumberFormat.Hashcode:
                    return Cno2Hashcode(a_dialParamGuid, a_number);
                case VDPhoneNumberFormat.Dialable:
                    return Cno2Dialable(a_dialParamGuid, a_number);
                default:
                    return a_number;
            }
        }

        /// <summary>
        /// Numbers to search for get the same hash code conversion as Cno2Hashcode.
        /// </summary>
        public string FormatForPhonenumberSearch(ATGuid a_dialParamGuid, string a_number)
        {
            return ToHashcode(a_dialParamGuid, a_number);
        }

        public string Cno2InternationalFlat(ATGuid a_dialParamGuid, string a_number)
        {
            return Convert(a_dialParamGuid, a_number, enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT);
        }

        public string Cno2International(ATGuid a_dialParamGuid, string a_number)
        {
            return Convert(a_dialParamGuid, a_number, enumCallNumberFormat.CNFMT_INTERNATIONAL);
        }

        public string Cno2National(ATGuid a_dialParamGuid, string a_number, bool a_internationalNumbersAsInternationalFlat)
        {
            return Convert(a_dialParamGuid, a_number, enumCallNumberFormat.CNFMT_NATIONAL);
        }

        public string Cno2Shortest(ATGuid a_dialParamGuid, string a_number, bool a_internationalNumbersAsInternationalFlat)
        {
            // The shortest form is the service's display format.
            return Convert(a_dialParamGuid, a_number, enumCallNumberFormat.CNFMT_DISPLAY);
        }

        public string Cno2Hashcode(ATGuid a_dialParamGuid, string a_number)
        {
            return ToHashcode(a_dialParamGuid, a_number);
        }

        public string Cno2HashcodeReverted(ATGuid a_dialParamGuid, string a_number)
        {
            return ToHashcode(a_dialParamGuid, a_number);
        }

        public string Cno2Dialable(ATGuid a_dialParamGuid, string a_number)
        {
            return ToDialable(a_dialParamGuid, a_number);
        }

        private CnoServiceClass GetCnoService(ATGuid a_dialParamGuid)
        {
            lock (Sync)
            {
                CheckDispose();
                CnoServiceClass cno;
                // On a miss, the dial parameter is queried while Sync is held. The result is
                // stored even when it is null, so a missing dial parameter is not queried again
                // until its entry is removed.
                if (!m_cnoServices.TryGetValue(a_dialParamGuid, out cno))
                {
                    ATTDialParamObjectSerial dialParam = GetDialParam(a_dialParamGuid);
                    cno = dialParam?.CreateCnoService(true, true, false);
                    m_cnoServices[a_dialParamGuid] = cno;
                }
                return cno;
            }
        }

        /// <summary>
        /// Called under Sync when a dial parameter changed.
        /// </summary>
        protected void RemoveDialParamEntry(ATGuid a_dialParamGuid)
        {
            // The next GetCnoService for this guid queries the dial parameter again and builds a
            // new service. Removing an absent key does nothing.
            m_cnoServices.Remove(a_dialParamGuid);
        }

        protected void CheckDispose()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Runs once; later calls see m_disposed and return at once.
        /// </summary>
        public void Dispose()
        {
            lock (Sync)
            {
                if (m_disposed)
                {
                    return;
                }
                m_disposed = true;
                m_cnoServices.Clear();
            }
            // OnDispose is called outside the lock, once, with false.
            OnDispose(false);
        }
    }

    /// <summary>
    /// The dial parameter of a user, found through the user's virtual line and its PBX line.
    /// </summary>
    internal class UserDialParamEntry
    {
        public UserDialParamEntry(ATGuid a_userGuid)
        {
            // The line and dial parameter guids start empty until they are filled in. Creation
            // records the local time of construction.
            UserGuid = a_userGuid;
            VirtualLine = ATGuid.EmptyGuid();
            PBXLine = ATGuid.EmptyGuid();
            DialParam = ATGuid.EmptyGuid();
            Creation = DateTime.Now;
        }

        public ATGuid UserGuid { get; private set; }
        public ATGuid VirtualLine { get; set; }
        public ATGuid PBXLine { get; set; }
        public ATGuid DialParam { get; set; }
        public DateTime Creation { get; private set; }
    }

    public class DialParamChangedEventArgs : EventArgs
    {
        public ATGuid DialParamGuid { get; set; }
    }
}
