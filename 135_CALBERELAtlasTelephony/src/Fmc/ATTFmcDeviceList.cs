/*
 * Represents a set of up to seven device entries, one per device type, with a flag mask saying
 * which types are present and three optional settings, and carries that set as DataContract XML.
 * Lists are built through Create or the constructors, which insist that every flagged office,
 * mobile, home office and softphone type has an entry. Deserialize reads them back without running
 * those constructors and fills unset settings from caller defaults. GetUpdatedList merges a newer
 * list into a clone of the current one and reports which type bits changed, while the lookup
 * methods map between types, entries and call numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using PhoneNumbers;


namespace CALBEREL.Atlas.Telephony.Fmc {
    [DataContract]
    public class ATTFmcDeviceList : ICloneable, IExtensibleDataObject, IEquatable<ATTFmcDeviceList> {
        /// <summary>
        /// UTC time stamp set at construction and refreshed by GetUpdatedList when entries or flags
        /// change; GetUpdatedList ignores any incoming list whose stamp is older than this one.
        /// </summary>
        [DataMember]
        public DateTime LastChange { internal set; get; }

        /// <summary>
        /// Bit mask of the device types the list offers; a type counts as present only when all its
        /// bits are set, and the entry properties below are checked against it.
        /// </summary>
        [DataMember]
        public ATTFmcDeviceTypes FmcDeviceTypes { private set; get; }

        [DataMember]
        public ATTFmcOneNumberService FmcOneNumberService { private set; get; }

        /// <summary>
        /// Kept only when both SOFTPHONE and SOFTPHONE_MOBILE are in the mask: the constructor
        /// clears it otherwise, and Deserialize fills a default only under the same condition.
        /// </summary>
        [DataMember]
        public bool? SoftphoneParallelRinging { private set; get; }

        /// <summary>
        /// Follows the same rule as SoftphoneParallelRinging: it is kept only when both softphone
        /// flags are set.
        /// </summary>
        [DataMember]
        public ATTFmcAutoDeviceSelection? SoftphoneAutoDeviceSelection { private set; get; }

        [DataMember]
        public ATTFmcDeviceEntry Office { private set; get; }

        [DataMember]
        public ATTFmcDeviceEntry Mobile { private set; get; }

        [DataMember]
        public ATTFmcDeviceEntry HomeOffice { private set; get; }

        [DataMember]
        public ATTFmcDeviceEntry SoftPhone { private set; get; }

        [DataMember]
        public ATTFmcDeviceEntry SoftPhoneMobile { private set; get; }

        /// <summary>
        /// Unlike the office, mobile, home office and softphone entries, a flagged but missing
        /// custom entry is not an error; the constructor fills in a placeholder with an empty
        /// display name and call number.
        /// </summary>
        [DataMember]
        public ATTFmcDeviceEntry Custom_1 { private set; get; }

        [DataMember]
        public ATTFmcDeviceEntry Custom_2 { private set; get; }

        /// <summary>
        /// Not a DataMember, so it is never serialized; GetUpdatedList sets it on the list it
        /// returns to tell whether anything was taken from the newer list.
        /// </summary>
        public bool Changed { private set; get; }

        /// <summary>
        /// True only when every bit of a_type is set in the mask, so a combined value such as
        /// OFFICE | MOBILE needs both flags.
        /// </summary>
        public bool IsTypeAvailable(ATTFmcDeviceTypes a_type) {
            return a_type == (FmcDeviceTypes & a_type);
        }

        /// <summary>
        /// Returns the present entries in a fixed order: the two softphone entries first, and only
        /// when a_enableSoftphone is true, then office, mobile, home office and the two custom
        /// entries. A type is listed only when its flag is set and its entry is non-null, so the
        /// result can be empty but never holds a null entry.
        /// </summary>
        public List<Tuple<ATTFmcDeviceTypes, ATTFmcDeviceEntry>> GetList(bool a_enableSoftphone) {
            List<Tuple<ATTFmcDeviceTypes, ATTFmcDeviceEntry>> list = new List<Tuple<ATTFmcDeviceTypes, ATTFmcDeviceEntry>>();
            if (a_enableSoftphone) {
                if (IsTypeAvailable(ATTFmcDeviceTypes.SOFTPHONE) && SoftPhone != null) {
                    list.Add(Tuple.Create(ATTFmcDeviceTypes.SOFTPHONE, SoftPhone));
                }

                if (IsTypeAvailable(ATTFmcDeviceTypes.SOFTPHONE_MOBILE) && SoftPhoneMobile != null) {
                    list.Add(Tuple.Create(ATTFmcDeviceTypes.SOFTPHONE_MOBILE, SoftPhoneMobile));
                }
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.OFFICE) && Office != null) {
                list.Add(Tuple.Create(ATTFmcDeviceTypes.OFFICE, Office));
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.MOBILE) && Mobile != null) {
                list.Add(Tuple.Create(ATTFmcDeviceTypes.MOBILE, Mobile));
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.HOMEOFFICE) && HomeOffice != null) {
                list.Add(Tuple.Create(ATTFmcDeviceTypes.HOMEOFFICE, HomeOffice));
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.CUSTOM_1) && Custom_1 != null) {
                list.Add(Tuple.Create(ATTFmcDeviceTypes.CUSTOM_1, Custom_1));
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.CUSTOM_2) && Custom_2 != null) {
                list.Add(Tuple.Create(ATTFmcDeviceTypes.CUSTOM_2, Custom_2));
            }

            return list;
        }

        /// <summary>
        /// Returns null when the type is not in the mask, when its entry is null, or when a_type
        /// matches none of the single-type cases below.
        /// </summary>
        public ATTFmcDeviceEntry GetEntry(ATTFmcDeviceTypes a_type) {
            if (!IsTypeAvailable(a_type)) {
                return null;
            }

            switch (a_type) {
            case ATTFmcDeviceTypes.SOFTPHONE:
                return SoftPhone;

            case ATTFmcDeviceTypes.SOFTPHONE_MOBILE:
                return SoftPhoneMobile;

            case ATTFmcDeviceTypes.OFFICE:
                return Office;

            case ATTFmcDeviceTypes.MOBILE:
                return Mobile;

            case ATTFmcDeviceTypes.HOMEOFFICE:
                return HomeOffice;

            case ATTFmcDeviceTypes.CUSTOM_1:
                return Custom_1;

            case ATTFmcDeviceTypes.CUSTOM_2:
                return Custom_2;
            }

            return null;
        }

        /// <summary>
        /// Builds a list from (type, entry) pairs. The mask is the OR of every pair's type, and
        /// each entry is the first one given for its type; later duplicates are dropped. Example:
        /// [(OFFICE, a), (MOBILE, b), (OFFICE, c)] yields mask OFFICE | MOBILE with Office a and
        /// Mobile b. A pair with a null entry still sets its flag, so the constructor throws for it
        /// unless the type is a custom one.
        /// </summary>
        public static ATTFmcDeviceList Create(IEnumerable<Tuple<ATTFmcDeviceTypes, ATTFmcDeviceEntry>> a_list = null,
                                              ATTFmcOneNumberService a_oneNumberService = ATTFmcOneNumberService.Unknown,
                                              bool? a_softphoneParallelRinging = null,
                                              ATTFmcAutoDeviceSelection? a_softphoneAutoDeviceSelection = null) {
            // A null list gives the EMPTY seed as the mask and leaves all entries null.
            if (a_list == null) {
                a_list = new List<Tuple<ATTFmcDeviceTypes, ATTFmcDeviceEntry>>();
            }

            // ToLookup keeps input order inside each group, which lets FirstOrDefault pick the
            // first entry given for a type; a missing key yields an empty group and therefore
            // null.
            var dict = a_list.ToLookup(it => it.Item1, it => it.Item2);

            return new ATTFmcDeviceList(
                                        a_list.Aggregate(ATTFmcDeviceTypes.EMPTY, (x, it) => (x = x | it.Item1)),
                                        dict[ATTFmcDeviceTypes.OFFICE].FirstOrDefault(),
                                        dict[ATTFmcDeviceTypes.MOBILE].FirstOrDefault(),
                                        dict[ATTFmcDeviceTypes.HOMEOFFICE].FirstOrDefault(),
                                        dict[ATTFmcDeviceTypes.SOFTPHONE].FirstOrDefault(),
                                        dict[ATTFmcDeviceTypes.CUSTOM_1].FirstOrDefault(),
                                        dict[ATTFmcDeviceTypes.CUSTOM_2].FirstOrDefault(),
                                        dict[ATTFmcDeviceTypes.SOFTPHONE_MOBILE].FirstOrDefault(),
                                        a_oneNumberService,
                                        a_softphoneParallelRinging,
                                        a_softphoneAutoDeviceSelection);
        }

        /// <summary>
        /// Builds a list without a softphone mobile entry. SOFTPHONE_MOBILE is removed from the
        /// mask before chaining, so the full constructor neither demands that entry nor keeps the
        /// two softphone settings, which are passed as null anyway.
        /// </summary>
        public ATTFmcDeviceList(ATTFmcDeviceTypes a_types,
                                ATTFmcDeviceEntry a_office = null,
                                ATTFmcDeviceEntry a_mobile = null,
                                ATTFmcDeviceEntry a_homeOffice = null,
                                ATTFmcDeviceEntry a_softPhone = null,
                                ATTFmcDeviceEntry a_custom_1 = null,
                                ATTFmcDeviceEntry a_custom_2 = null,
                                ATTFmcOneNumberService a_oneNumberService = ATTFmcOneNumberService.Unknown)
            : this(a_types & ~ATTFmcDeviceTypes.SOFTPHONE_MOBILE, a_office, a_mobile, a_homeOffice, a_softPhone,
                   a_custom_1, a_custom_2, null, a_oneNumberService, null, null) {}

        public ATTFmcDeviceList(ATTFmcDeviceTypes a_types,
                                ATTFmcDeviceEntry a_office,
                                ATTFmcDeviceEntry a_mobile,
                                ATTFmcDeviceEntry a_homeOffice,
                                ATTFmcDeviceEntry a_softphoneDesktop,
                                ATTFmcDeviceEntry a_custom_1,
                                ATTFmcDeviceEntry a_custom_2,
                                ATTFmcDeviceEntry a_softphoneMobile,
                                ATTFmcOneNumberService a_oneNumberService = ATTFmcOneNumberService.Unknown,
                                bool? a_softphoneParallelRinging = null,
                                ATTFmcAutoDeviceSelection? a_softphoneAutoDeviceSelection = null) {
            FmcDeviceTypes = a_types;
            // Each new list is stamped with the current UTC time, so a freshly built list counts
            // as newer than earlier ones in GetUpdatedList.
            LastChange = DateTime.UtcNow;
            Office = a_office;
            Mobile = a_mobile;
            HomeOffice = a_homeOffice;
            SoftPhone = a_softphoneDesktop;
            Custom_1 = a_custom_1;
            Custom_2 = a_custom_2;
            SoftPhoneMobile = a_softphoneMobile;
            FmcOneNumberService = a_oneNumberService;
            SoftphoneParallelRinging = a_softphoneParallelRinging;
            SoftphoneAutoDeviceSelection = a_softphoneAutoDeviceSelection;

            // The two softphone settings are dropped whenever either softphone flag is missing,
            // whatever the caller passed.
            if ((FmcDeviceTypes & (ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE)) !=
                (ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE)) {
                SoftphoneParallelRinging = null;
                SoftphoneAutoDeviceSelection = null;
            }

            // Each flagged office, home office, mobile or softphone type must have an entry; the
            // exception names the constructor parameter that was null.
            if (IsTypeAvailable(ATTFmcDeviceTypes.OFFICE) && Office == null) {
                throw new ArgumentNullException("a_office");
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.HOMEOFFICE) && HomeOffice == null) {
                throw new ArgumentNullException("a_homeOffice");
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.MOBILE) && Mobile == null) {
                throw new ArgumentNullException("a_mobile");
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.SOFTPHONE) && SoftPhone == null) {
                throw new ArgumentNullException("a_softphoneDesktop");
            }

            if (IsTypeAvailable(ATTFmcDeviceTypes.SOFTPHONE_MOBILE) && SoftPhoneMobile == null) {
                throw new ArgumentNullException("a_softphoneMobile");
            }

            // A flagged custom type without an entry gets a placeholder with the Custom symbol and
            // empty strings instead of an exception. GetTypeForCallNumber never matches that
            // placeholder because its call number is empty.
            if (Custom_1 == null && IsTypeAvailable(ATTFmcDeviceTypes.CUSTOM_1)) {
                Custom_1 = new ATTFmcDeviceEntry(ATTDeviceSymbol.Custom, "", "", false, false);
            }

            if (Custom_2 == null && IsTypeAvailable(ATTFmcDeviceTypes.CUSTOM_2)) {
                Custom_2 = new ATTFmcDeviceEntry(ATTDeviceSymbol.Custom, "", "", false, false);
            }
        }

        /// <summary>
        /// Writes this list as DataContract XML and returns the bytes decoded as UTF-8. Changed is
        /// not written, and ExtensionData lets unknown elements from an earlier read be written
        /// back.
        /// </summary>
        public string Serialize() {
            using (MemoryStream stream = new MemoryStream()) {
                var serializer = new DataContractSerializer(typeof(ATTFmcDeviceList));
                serializer.WriteObject(stream, this);

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Reads a list written by Serialize. DataContractSerializer does not run this class's
        /// constructors, so their checks, the custom placeholders and the fresh LastChange do not
        /// apply: values come from the XML and Changed is false. Defaults fill only settings that
        /// the XML left unset.
        /// </summary>
        public static ATTFmcDeviceList Deserialize(string a_str,
                                                   ATTFmcOneNumberService? a_defaultOneNumberService = null,
                                                   bool? a_defaultSoftphoneParallelRinging = null,
                                                   ATTFmcAutoDeviceSelection? a_defaultAutoDeviceSelection = null) {
            // A null or empty string is rejected before any parsing.
            if (string.IsNullOrEmpty(a_str)) {
                throw new ArgumentNullException("a_str");
            }

            MemoryStream st = null;
            StreamWriter s = null;

            try {
                st = new MemoryStream();
                // StreamWriter writes UTF-8 by default, matching the encoding Serialize decodes
                // with, and the text reader then parses those bytes.
                s = new StreamWriter(st);

                s.Write(a_str);
                s.Flush();
                // Rewinding is needed because writing left the position at the end, where the
                // reader would find no XML.
                st.Position = 0;

                var xDoc = XmlDictionaryReader.CreateTextReader(st, new XmlDictionaryReaderQuotas());
                var serializer = new DataContractSerializer(typeof(ATTFmcDeviceList));
                // Passing true makes ReadObject check that the root element's name and namespace
                // match this contract.
                var dev = (ATTFmcDeviceList)serializer.ReadObject(xDoc, true);

                // A stored Unknown is replaced only by a default that is itself known; a stored
                // known value is never overridden.
                if (dev.FmcOneNumberService == ATTFmcOneNumberService.Unknown && a_defaultOneNumberService.HasValue &&
                    a_defaultOneNumberService != ATTFmcOneNumberService.Unknown) {
                    dev.FmcOneNumberService = a_defaultOneNumberService.Value;
                }

                // As in the constructor, defaults for the softphone settings apply only when both
                // softphone flags are set, so a list without both keeps null.
                if (dev.SoftphoneParallelRinging == null && a_defaultSoftphoneParallelRinging != null &&
                    (dev.FmcDeviceTypes & (ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE)) ==
                    (ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE)) {
                    dev.SoftphoneParallelRinging = a_defaultSoftphoneParallelRinging;
                }

                if (dev.SoftphoneAutoDeviceSelection == null && a_defaultAutoDeviceSelection != null &&
                    (dev.FmcDeviceTypes & (ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE)) ==
                    (ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE)) {
                    dev.SoftphoneAutoDeviceSelection = a_defaultAutoDeviceSelection;
                }

                return dev;
            }
            finally {
                // Disposes the writer before the underlying stream.
                if (s != null) {
                    s.Dispose();
                }

                if (st != null) {
                    st.Dispose();
                }
            }
        }

        /// <summary>
        /// Merges a_newList into a clone of this list and returns the clone with a mask of changed
        /// types; this list itself is not modified. With a_clientCalled false, the mask and
        /// softphone settings come from the new list. With it true, the mask is kept and some
        /// fields of the office, mobile, home office and softphone entries keep their current
        /// values.
        /// </summary>
        public Tuple<ATTFmcDeviceList, ATTFmcDeviceTypes> GetUpdatedList(ATTFmcDeviceList a_newList, bool a_clientCalled = false) {
            if (a_newList == null) {
                throw new ArgumentNullException("a_newList");
            }

            var updated = Clone();
            var changes = ATTFmcDeviceTypes.EMPTY;
            // A new list stamped earlier than this one is ignored: the unchanged clone and an
            // EMPTY mask are returned, and the clone's Changed is copied from this list.
            if (a_newList.LastChange < LastChange) {
                return Tuple.Create(updated, changes);
            }

            updated.Changed = false;

            // Only non-client updates may change which types are present.
            if (!a_clientCalled) {
                if (a_newList.FmcDeviceTypes != updated.FmcDeviceTypes) {
                    // XOR marks every type that was added or removed. Example: old OFFICE | MOBILE
                    // and new OFFICE | HOMEOFFICE give MOBILE | HOMEOFFICE.
                    changes = a_newList.FmcDeviceTypes ^ updated.FmcDeviceTypes;
                    updated.Changed = true;
                }

                updated.FmcDeviceTypes = a_newList.FmcDeviceTypes;

                if (a_newList.SoftphoneParallelRinging != updated.SoftphoneParallelRinging) {
                    updated.SoftphoneParallelRinging = a_newList.SoftphoneParallelRinging;
                    updated.Changed = true;
                }

                if (a_newList.SoftphoneAutoDeviceSelection != updated.SoftphoneAutoDeviceSelection) {
                    updated.SoftphoneAutoDeviceSelection = a_newList.SoftphoneAutoDeviceSelection;
                    updated.Changed = true;
                }
            }

            // An entry is replaced only when its type is in the updated mask, the new entry is
            // non-null and it differs from the current one, so a null entry in the new list never
            // erases an existing one. For client calls, the office, mobile and home office entries
            // keep their current call number and take everything else from the new list. The fifth
            // argument is true for these three types and false for the others.
            if ((updated.FmcDeviceTypes & ATTFmcDeviceTypes.OFFICE) != 0 && Office != a_newList.Office && a_newList.Office != null) {
                updated.Office = new ATTFmcDeviceEntry(a_newList.Office.Symbol, a_newList.Office.DisplayName,
                                                       a_clientCalled ? updated.Office.CallNumber : a_newList.Office.CallNumber,
                                                       a_newList.Office.FollowMe, true);
                updated.Changed = true;
                changes |= ATTFmcDeviceTypes.OFFICE;
            }

            if ((updated.FmcDeviceTypes & ATTFmcDeviceTypes.MOBILE) != 0 && Mobile != a_newList.Mobile && a_newList.Mobile != null) {
                updated.Mobile = new ATTFmcDeviceEntry(a_newList.Mobile.Symbol, a_newList.Mobile.DisplayName,
                                                       a_clientCalled ? updated.Mobile.CallNumber : a_newList.Mobile.CallNumber,
                                                       a_newList.Mobile.FollowMe, true);
                updated.Changed = true;
                changes |= ATTFmcDeviceTypes.MOBILE;
            }

            if ((updated.FmcDeviceTypes & ATTFmcDeviceTypes.HOMEOFFICE) != 0 && HomeOffice != a_newList.HomeOffice && a_newList.HomeOffice != null) {
                updated.HomeOffice = new ATTFmcDeviceEntry(a_newList.HomeOffice.Symbol, a_newList.HomeOffice.DisplayName,
                                                           a_clientCalled ? updated.HomeOffice.CallNumber : a_newList.HomeOffice.CallNumber,
                                                           a_newList.HomeOffice.FollowMe, true);
                updated.Changed = true;
                changes |= ATTFmcDeviceTypes.HOMEOFFICE;
            }

            // For the two softphone entries the roles flip: a client call keeps the current
            // display name but takes the new call number.
            if ((updated.FmcDeviceTypes & ATTFmcDeviceTypes.SOFTPHONE) != 0 && SoftPhone != a_newList.SoftPhone &&
                a_newList.SoftPhone != null) {
                updated.SoftPhone = new ATTFmcDeviceEntry(a_newList.SoftPhone.Symbol,
                                                          a_clientCalled ? updated.SoftPhone.DisplayName : a_newList.SoftPhone.DisplayName,
                                                          a_newList.SoftPhone.CallNumber, a_newList.SoftPhone.FollowMe, false);
                updated.Changed = true;
                changes |= ATTFmcDeviceTypes.SOFTPHONE;
            }

            if ((updated.FmcDeviceTypes & ATTFmcDeviceTypes.SOFTPHONE_MOBILE) != 0 && SoftPhoneMobile != a_newList.SoftPhoneMobile &&
                a_newList.SoftPhoneMobile != null) {
                updated.SoftPhoneMobile = new ATTFmcDeviceEntry(a_newList.SoftPhoneMobile.Symbol,
                                                                a_clientCalled
                                                                    ? updated.SoftPhoneMobile.DisplayName
                                                                    : a_newList.SoftPhoneMobile.DisplayName,
                                                                a_newList.SoftPhoneMobile.CallNumber, a_newList.SoftPhoneMobile.FollowMe,
                                                                false);
                updated.Changed = true;
                changes |= ATTFmcDeviceTypes.SOFTPHONE_MOBILE;
            }

            // Custom entries are taken from the new list as they are, whichever caller is
            // updating.
            if ((updated.FmcDeviceTypes & ATTFmcDeviceTypes.CUSTOM_1) != 0 && Custom_1 != a_newList.Custom_1 && a_newList.Custom_1 != null) {
                updated.Custom_1 = new ATTFmcDeviceEntry(a_newList.Custom_1.Symbol, a_newList.Custom_1.DisplayName, a_newList.Custom_1.CallNumber,
                                                         a_newList.Custom_1.FollowMe, false);
                updated.Changed = true;
                changes |= ATTFmcDeviceTypes.CUSTOM_1;
            }

            if ((updated.FmcDeviceTypes & ATTFmcDeviceTypes.CUSTOM_2) != 0 && Custom_2 != a_newList.Custom_2 && a_newList.Custom_2 != null) {
                updated.Custom_2 = new ATTFmcDeviceEntry(a_newList.Custom_2.Symbol, a_newList.Custom_2.DisplayName, a_newList.Custom_2.CallNumber,
                                                         a_newList.Custom_2.FollowMe, false);
                updated.Changed = true;
                changes |= ATTFmcDeviceTypes.CUSTOM_2;
            }

            // The stamp is refreshed here, before the one-number and softphone-setting steps
            // below, so a change made only by those steps sets Changed without moving LastChange.
            if (updated.Changed) {
                updated.LastChange = DateTime.UtcNow;
            }

            // The new one-number service is taken unless it is Unknown while the current one is
            // known, so an Unknown never overwrites a known value. This step and the two below set
            // Changed but add no bit to the returned mask.
            if (updated.FmcOneNumberService == ATTFmcOneNumberService.Unknown || a_newList.FmcOneNumberService != ATTFmcOneNumberService.Unknown) {
                if (updated.FmcOneNumberService != a_newList.FmcOneNumberService) {
                    updated.Changed = true;
                    updated.FmcOneNumberService = a_newList.FmcOneNumberService;
                }
            }

            // The softphone settings follow the same rule, and it applies to client calls too: a
            // null from the new list never clears a current value, but any differing non-null
            // value replaces it.
            if ((updated.SoftphoneParallelRinging == null || a_newList.SoftphoneParallelRinging != null) &&
                updated.SoftphoneParallelRinging != a_newList.SoftphoneParallelRinging) {
                updated.Changed = true;
                updated.SoftphoneParallelRinging = a_newList.SoftphoneParallelRinging;
            }

            if ((updated.SoftphoneAutoDeviceSelection == null || a_newList.SoftphoneAutoDeviceSelection != null) &&
                updated.SoftphoneAutoDeviceSelection != a_newList.SoftphoneAutoDeviceSelection) {
                updated.Changed = true;
                updated.SoftphoneAutoDeviceSelection = a_newList.SoftphoneAutoDeviceSelection;
            }

            return Tuple.Create(updated, changes);
        }

        /// <summary>
        /// Unlike GetEntry, this ignores the type mask and returns the call number of whatever
        /// entry is stored. It returns null for a missing entry or for a type that matches no case.
        /// </summary>
        public string GetCallNumberForType(ATTFmcDeviceTypes a_type) {
            switch (a_type) {
            case ATTFmcDeviceTypes.OFFICE:
                return Office != null ? Office.CallNumber : null;

            case ATTFmcDeviceTypes.MOBILE:
                return Mobile != null ? Mobile.CallNumber : null;

            case ATTFmcDeviceTypes.HOMEOFFICE:
                return HomeOffice != null ? HomeOffice.CallNumber : null;

            case ATTFmcDeviceTypes.SOFTPHONE:
                return SoftPhone != null ? SoftPhone.CallNumber : null;

            case ATTFmcDeviceTypes.SOFTPHONE_MOBILE:
                return SoftPhoneMobile != null ? SoftPhoneMobile.CallNumber : null;

            case ATTFmcDeviceTypes.CUSTOM_1:
                return Custom_1 != null ? Custom_1.CallNumber : null;

            case ATTFmcDeviceTypes.CUSTOM_2:
                return Custom_2 != null ? Custom_2.CallNumber : null;
            }

            return null;
        }

        /// <summary>
        /// Finds which entry holds a given number by wrapping each stored call number in an
        /// ATTCallNumber with the probe's CnoService and comparing with ==. Entries are tried in
        /// the order office, mobile, home office, softphone, softphone mobile, custom 1, custom 2,
        /// and the first match wins, so a number stored twice reports the earlier type. The mask is
        /// not consulted, entries with null or empty numbers are skipped, and no match gives EMPTY.
        /// </summary>
        public ATTFmcDeviceTypes GetTypeForCallNumber(ATTCallNumber a_number) {
            if (Office != null && !string.IsNullOrEmpty(Office.CallNumber)) {
                var n = new ATTCallNumber(Office.CallNumber, a_number.CnoService);

                if (n == a_number) {
                    return ATTFmcDeviceTypes.OFFICE;
                }
            }
            if (Mobile != null && !string.IsNullOrEmpty(Mobile.CallNumber)) {
                var n = new ATTCallNumber(Mobile.CallNumber, a_number.CnoService);

                if (n == a_number) {
                    return ATTFmcDeviceTypes.MOBILE;
                }
            }
            if (HomeOffice != null && !string.IsNullOrEmpty(HomeOffice.CallNumber)) {
                var n = new ATTCallNumber(HomeOffice.CallNumber, a_number.CnoService);

                if (n == a_number) {
                    return ATTFmcDeviceTypes.HOMEOFFICE;
                }
            }
            if (SoftPhone != null && !string.IsNullOrEmpty(SoftPhone.CallNumber)) {
                var n = new ATTCallNumber(SoftPhone.CallNumber, a_number.CnoService);

                if (n == a_number) {
                    return ATTFmcDeviceTypes.SOFTPHONE;
                }
            }
            if (SoftPhoneMobile != null && !string.IsNullOrEmpty(SoftPhoneMobile.CallNumber)) {
                var n = new ATTCallNumber(SoftPhoneMobile.CallNumber, a_number.CnoService);

                if (n == a_number) {
                    return ATTFmcDeviceTypes.SOFTPHONE_MOBILE;
                }
            }
            if (Custom_1 != null && !string.IsNullOrEmpty(Custom_1.CallNumber)) {
                var n = new ATTCallNumber(Custom_1.CallNumber, a_number.CnoService);

                if (n == a_number) {
                    return ATTFmcDeviceTypes.CUSTOM_1;
                }
            }
            if (Custom_2 != null && !string.IsNullOrEmpty(Custom_2.CallNumber)) {
                var n = new ATTCallNumber(Custom_2.CallNumber, a_number.CnoService);

                if (n == a_number) {
                    return ATTFmcDeviceTypes.CUSTOM_2;
                }
            }

            return ATTFmcDeviceTypes.EMPTY;
        }

        public override bool Equals(Object obj) {
            return this.Equals(obj as ATTFmcDeviceList);
        }

        /// <summary>
        /// Hashes the mask, six of the entries and the one-number service; every value used here is
        /// also compared by Equals.
        /// </summary>
        public override int GetHashCode() {
            return ATCSServices.CombineHashCodes((int)FmcDeviceTypes,
                                                 ATCSServices.CombineHashCodes(Mobile, HomeOffice, SoftPhone, Custom_1,
                                                                               Custom_2, SoftPhoneMobile), (int)FmcOneNumberService);
        }

        /// <summary>
        /// Two lists are equal when their mask, one-number service, both softphone settings and all
        /// seven entries match, with entries compared by their == operator. LastChange and Changed
        /// are not compared. For ExtensionData only its presence counts, not its content, so a list
        /// holding extension data differs from its own clone.
        /// </summary>
        public bool Equals(ATTFmcDeviceList a_other) {
            Boolean res = false;

            // If parameter is null, return false.
            if (Object.ReferenceEquals(a_other, null)) {
                res = false;
            }

            // Optimization for a common success case.
            else if (Object.ReferenceEquals(this, a_other)) {
                res = true;
            }

            else {
                if (FmcDeviceTypes == a_other.FmcDeviceTypes && FmcOneNumberService == a_other.FmcOneNumberService &&
                    SoftphoneParallelRinging == a_other.SoftphoneParallelRinging &&
                    SoftphoneAutoDeviceSelection == a_other.SoftphoneAutoDeviceSelection && Office == a_other.Office && Mobile == a_other.Mobile &&
                    HomeOffice == a_other.HomeOffice && SoftPhone == a_other.SoftPhone && SoftPhoneMobile == a_other.SoftPhoneMobile &&
                    Custom_1 == a_other.Custom_1 && Custom_2 == a_other.Custom_2 && (ExtensionData == null) == (a_other.ExtensionData == null)) {
                    res = true;
                }
                else {
                    res = false;
                }
            }

            return res;
        }

        public static bool operator ==(ATTFmcDeviceList a, ATTFmcDeviceList b) {
            // If both are null, or both are same instance, return true.
            if (Object.ReferenceEquals(a, b)) {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null)) {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(ATTFmcDeviceList a, ATTFmcDeviceList b) {
            // If both are null, or both are same instance, return false.
            if (Object.ReferenceEquals(a, b)) {
                return false;
            }

            // If one is null, but not both, return true.
            if (((object)a == null) || ((object)b == null)) {
                return true;
            }

            return !a.Equals(b);
        }

        /// <summary>
        /// MemberwiseClone carries over the mask, settings, LastChange and Changed; each non-null
        /// entry is then replaced with the result of that entry's own Clone.
        /// </summary>
        public ATTFmcDeviceList Clone() {
            var clone = (ATTFmcDeviceList)MemberwiseClone();
            // Unknown XML members are not carried into the clone, so serializing a clone drops
            // them.
            clone.ExtensionData = null;
            clone.Office = Office != null ? (ATTFmcDeviceEntry)Office.Clone() : null;
            clone.Mobile = Mobile != null ? (ATTFmcDeviceEntry)Mobile.Clone() : null;
            clone.HomeOffice = HomeOffice != null ? (ATTFmcDeviceEntry)HomeOffice.Clone() : null;
            clone.SoftPhone = SoftPhone != null ? (ATTFmcDeviceEntry)SoftPhone.Clone() : null;
            clone.SoftPhoneMobile = SoftPhoneMobile != null ? (ATTFmcDeviceEntry)SoftPhoneMobile.Clone() : null;
            clone.Custom_1 = Custom_1 != null ? (ATTFmcDeviceEntry)Custom_1.Clone() : null;
            clone.Custom_2 = Custom_2 != null ? (ATTFmcDeviceEntry)Custom_2.Clone() : null;

            return clone;
        }

        #region ICloneable

        Object ICloneable.Clone() {
            return Clone();
        }

        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// DataContractSerializer fills this with elements the contract does not know, so they
        /// survive a read-write round trip; Clone clears it.
        /// </summary>
        public ExtensionDataObject ExtensionData { set; get; }

        #endregion
    }
}
