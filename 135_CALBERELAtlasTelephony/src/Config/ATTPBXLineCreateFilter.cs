/*
 * Decides whether a line address belongs to a dialing parameter's number range and, if it does,
 * gives back a harmonized form and a DID form of it. The constructor checks that the create info,
 * the PBX and the dialing parameter agree, builds one conversion service and normalizes the range
 * bounds with it. The instance IsValidAddress converts an address with that same service, applies
 * the empty and unknown rules, checks the inclusive bounds through CompareDID and fills the
 * outputs. The static overload runs that check for each filter in a list and resolves multiple
 * matches.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Telephony.Config
{
    public class ATTPBXLineCreateFilter
    {
        /// <summary>
        /// Created once in the constructor from the dialing parameter and reused by IsValidAddress,
        /// so range bounds and tested addresses are converted with the same rules.
        /// </summary>
        CnoServiceClass m_cnoSrv = null;
        public ATTPBXLineCreateFilter(ATTPBXObjectSerial a_pbx, ATTPBXLineCreateInfo a_info, ATTDialParamObjectSerial a_dp, bool a_allowEmpty, bool a_allowUnknown)
        {
            // A non-empty DialParamGuid in the create info must name the given dialing parameter.
            if (!a_info.DialParamGuid.IsEmptyGuid  && a_info.DialParamGuid != a_dp.Guid)
                throw new ArgumentOutOfRangeException("DialParamGuid");
            if (a_pbx != null)
            {
                // When the info carries no guid, the PBX's own dialing parameter must be the given
                // one; with no PBX, any dialing parameter is accepted.
                if (a_info.DialParamGuid.IsEmptyGuid  && a_pbx.DialParamGuid != a_dp.Guid)
                    throw new ArgumentOutOfRangeException("DialParamGuid");
            }

            this.PBX = a_pbx;
            this.Info = a_info;
            this.DialParam = a_dp;
            this.AllowEmpty = a_allowEmpty;
            this.AllowUnknown = a_allowUnknown;

            m_cnoSrv = this.DialParam.CreateCnoService(true, false, true,null);

            // Bounds start as the raw info values; "*" on either side means that side is open and
            // is never converted.
            this.FirstNumber = this.Info.FirstNumber;
            this.LastNumber = this.Info.LastNumber;

            // Bounds are converted to dialable form only when there is no LineAddressTrk prefix;
            // with a prefix they stay as given.
            if (this.DialParam.LineAddressTrk.Length == 0)
            {
                if (this.FirstNumber != "*")
                {
                    ATTCallNumber firstNumber = new ATTCallNumber(this.FirstNumber, m_cnoSrv);
                    this.FirstNumber = firstNumber.GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE);
                }
                if (this.LastNumber != "*")
                {
                    ATTCallNumber lastNumber = new ATTCallNumber(this.LastNumber, m_cnoSrv);
                    this.LastNumber = lastNumber.GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE);
                }
            }
        }

        /// <summary>
        /// AllowUnknown and AllowEmpty stay settable and are read again on every IsValidAddress
        /// call, so changing them affects later checks.
        /// </summary>
        public bool AllowUnknown { get;  set; }
        public bool AllowEmpty { get;  set; }
        public string FirstNumber { get; private set; }
        public string LastNumber { get; private set; }
        public ATTPBXObjectSerial PBX { get; private set; }
        public ATTPBXLineCreateInfo Info { get; private set; }
        public ATTDialParamObjectSerial DialParam { get; private set; }

        /// <summary>
        /// Compares numerically when both strings parse as Int64, so "999" sorts before "1000" and
        /// "0049" equals "49", which a plain string comparison would not give.
        /// </summary>
        public static int CompareDID(string a_DID1, string a_DID2)
        {
            try
            {
                long l1 = Convert.ToInt64(a_DID1);
                long l2 = Convert.ToInt64(a_DID2);
                if(l1 < l2)
                    return -1;
                else if (l1 > l2)
                    return 1;
                else
                    return 0;
            }
            catch
            {
            }
            // Reached when either value does not parse or does not fit in Int64; the
            // culture-sensitive string comparison then decides.
            return String.Compare(a_DID1, a_DID2);
        }
        /// <summary>
        /// Returns true only after every check passes; on every false return both out values are
        /// null.
        /// </summary>
        public bool IsValidAddress(string a_address, out string a_addressHarmonized, out string a_addressDID, string a_addressInfo, CALBEREL.Atlas.Log.IATLoggingEx a_log)
        {
            a_addressHarmonized = null;
            a_addressDID = null;
            if (a_address == null)
                return false;
            if (a_addressInfo == null)
                a_addressInfo = "";
            // Used only in log messages: PBX name, dialing parameter name, raw info bounds, the
            // address and its extra info.
            string sAddress = string.Format("{4}/{5}/{0} - {1}: '{2}' ({3})", this.Info.FirstNumber, this.Info.LastNumber, a_address, a_addressInfo, this.PBX != null ? this.PBX.Name : "", DialParam.Name);

            // An empty input keeps this "*" and is handled as a wildcard further down.
            string address = "*";
            if (a_address.Length > 0)
            {
                ATTCallNumber callAddress = new ATTCallNumber(a_address, m_cnoSrv);
                if(this.DialParam.LineAddressTrk.Length == 0)
                {
                    // Without a prefix the address is compared in dialable form, like the bounds
                    // converted in the constructor.
                    address = callAddress.GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE);
                    if (address.Length == 0)
                    { //invalid Number
                        if (a_log != null)
                            a_log.LOG_DEBUG(CALBEREL.Atlas.Log.ATLogEventType.Information, "ATTPBXLineCreateFilter.IsValidAddress", sAddress + " not verified: invlid address (empty after convert with dialing parameter)");
                        return false;
                    }
                } else
                {
                    // With a prefix the address is compared in international form, and it must
                    // also count as internal for this dialing parameter.
                    address = callAddress.GetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL);
                    if (address.Length == 0)
                    { //invalid Number
                        if (a_log != null)
                            a_log.LOG_DEBUG(CALBEREL.Atlas.Log.ATLogEventType.Information, "ATTPBXLineCreateFilter.IsValidAddress", sAddress + " not verified: invlid address (empty after convert with dialing parameter)");
                        return false;
                    }
                    if (!callAddress.IsInternal)
                    { //invalid Number
                        if (a_log != null)
                            a_log.LOG_DEBUG(CALBEREL.Atlas.Log.ATLogEventType.Information, "ATTPBXLineCreateFilter.IsValidAddress", sAddress + " not verified: invlid address (not internal related to dialing parameter");
                        return false;
                    }
                }
            } 
            else
            {
                // An empty address that is allowed goes on as "*" and must still pass the wildcard
                // check.
                if (!this.AllowEmpty)
                {
                    if (a_log != null)
                        a_log.LOG_DEBUG(CALBEREL.Atlas.Log.ATLogEventType.Information, "ATTPBXLineCreateFilter.IsValidAddress", sAddress + " not verified: empty address");
                    return false;
                }
            }

            if (address == "*")
            {//wildcard address
                // A wildcard passes only when AllowUnknown is set and both bounds are "*"; for
                // example, an empty address with AllowEmpty set and a range of 100 to 199 is still
                // rejected here.
                if (!this.AllowUnknown || this.FirstNumber != "*" || this.LastNumber != "*")
                {//but a range is provided and unknown numbers are not allowed
                    if (a_log != null)
                        a_log.LOG_DEBUG(CALBEREL.Atlas.Log.ATLogEventType.Information, "ATTPBXLineCreateFilter.IsValidAddress", sAddress + " not verified: unknown address");
                    return false;
                }
            } else
            {
                // Both bounds are inclusive. With bounds "100" and "199", "150" passes, "99" fails
                // here because 99 < 100, and "200" fails the upper check.
                if (this.FirstNumber != "*")
                {
                    if (CompareDID(address, this.FirstNumber) < 0)
                    {
                        if (a_log != null)
                            a_log.LOG_DEBUG("ATTPBXLineCreateFilter.IsValidAddress", sAddress + string.Format(" not in range (>={0})", this.FirstNumber));
                        return false;
                    }
                }
                if (this.LastNumber != "*")
                {
                    if (CompareDID(address, this.LastNumber) > 0)
                    {
                        if (a_log != null)
                            a_log.LOG_DEBUG("ATTPBXLineCreateFilter.IsValidAddress", sAddress + string.Format(" not in range (<={0})", this.LastNumber));
                        return false;
                    }
                }
            }
            // Without a prefix, both outputs are the converted address. With prefix "T" and
            // address "4930", the harmonized form is "T-4930" and the DID is "4930".
            if (this.DialParam.LineAddressTrk.Length == 0)
            {
                a_addressHarmonized = address;
                a_addressDID = address;
            }
            else
            {
                a_addressHarmonized = string.Format("{0}-{1}", this.DialParam.LineAddressTrk, address);
                a_addressDID = address;
            }
            if(a_log != null)
                a_log.LOG_DEBUG("ATTPBXLineCreateFilter.IsValidAddress", sAddress + " valid: "+ a_addressHarmonized);
            return true;
        }

        /// <summary>
        /// Every filter is tested and logs on its own, even after a match. a_forceUnique turns any
        /// second match into a failure.
        /// </summary>
        public static bool IsValidAddress(List<ATTPBXLineCreateFilter> a_filter, string a_address, bool a_forceUnique, out string a_addressHarmonized, out string a_addressDID, out List<ATTPBXLineCreateFilter> a_filterFound, string a_addressInfo, CALBEREL.Atlas.Log.IATLoggingEx a_log)
        {
            a_addressHarmonized = null;
            a_addressDID = null;
            a_filterFound = null;
            // Holds the most recently accepted filter; its DialParam Guid is the one that later
            // matches are compared against.
            ATTPBXLineCreateFilter f = null;
            foreach (var filter in a_filter)
            {
                string hrm, address;
                if (filter.IsValidAddress(a_address, out hrm, out address, a_addressInfo, a_log))
                {
                    if (f != null)
                    {
                        if (a_forceUnique)
                        {
                            if (a_log != null)
                            {
                                if (a_addressInfo == null)
                                    a_addressInfo = "";
                                string sAddress = string.Format("'{0}' ({1})", a_address, a_addressInfo);
                                a_log.LOG_DEBUG("ATTPBXLineCreateFilter.IsValidAddress", sAddress + string.Format(" ambigous with dialing parameters '{0}' and '{1}'", filter.DialParam.Name, f.DialParam.Name));
                            }
                            // Returns false, yet the out values still hold the first match's
                            // results.
                            return false;
                        }
                        else if (filter.DialParam.Guid != f.DialParam.Guid)
                        {
                            if (a_addressInfo == null)
                                a_addressInfo = "";
                            string sAddress = string.Format("'{0}' ({1})", a_address, a_addressInfo);
                            if (a_log != null)
                                a_log.LOG_DEBUG("ATTPBXLineCreateFilter.IsValidAddress", sAddress + string.Format(" skipping different dialing parameter '{0}' <> '{1}'", filter.DialParam.Name, f.DialParam.Name));
                            continue;
                        }
                    }
                    // A new list is made for each accepted match, so it ends up holding only the
                    // last accepted filter.
                    a_filterFound = new List<ATTPBXLineCreateFilter>();
                    a_addressHarmonized = hrm;
                    a_addressDID = address;
                    f = filter;
                    a_filterFound.Add(filter);
                }
            }
            // True when at least one filter was accepted and no unique-match failure occurred.
            return f != null;
        }

    }
}
