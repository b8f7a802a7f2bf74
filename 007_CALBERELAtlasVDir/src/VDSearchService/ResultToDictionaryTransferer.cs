/*
 * Builds a name-to-value dictionary from one search result record by walking a mapping entry by
 * entry. Each entry with a string source ID, a schema attribute and a string destination ID is
 * looked up in the record under its destination ID. Its value is kept only when IsProcessValue
 * admits it, and is then stored as a bool, a DateTime, a byte array or the first string value.
 * Image bytes and the jpegPhotoSource flag are gathered during the loop and settled only after it
 * ends, so a photo is emitted only when its source is "contact".
 */
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir.VDSearchService {
    public class ResultToDictionaryTransferer {
        /// <summary>
        /// Returns an empty dictionary when no entry qualifies. Keys are destination IDs, so two
        /// entries with the same destination ID that both pass the filters make Dictionary.Add
        /// throw, and the exception reaches the caller.
        /// </summary>
        public Dictionary<String, Object> Transfer(
        RfcPartialAttributeList a_resultRecord,
        VDMapping a_mapping,
        IReadOnlyList<string> a_originalRequestedAttributes,
        ATUri.UriKind a_uriKind,
        List<string> a_xpsUserAdapterNames) {
            var dictionaryOut = new Dictionary<String, Object>();
            try {
                IVDMappingEnumerator l_enum = a_mapping.GetEnumerator();

                string l_destID = String.Empty;
                // Image bytes and their destination key are held back until the loop ends; a later
                // image entry overwrites an earlier one.
                byte[] l_imageBuffer = null;
                string l_destImage = String.Empty;
                // Set from the jpegPhotoSource value; after the loop it decides whether the held
                // image is added and whether hasPhoto may stay true.
                bool l_g_bPhotoFromContact = false;
                // Read once per record from its adapter attribute, or empty if absent;
                // IsProcessValue compares it with the XPS user adapter names.
                var sourceAdapterName = GetSourceAdapterName(a_resultRecord);

                while (l_enum.MoveNext()) {
                    VDMappingEntry me = l_enum.Current;
                    if (IsEmpty(me)) continue;

                    VDConfigSchemaAttribute sa = GetSourceSchemaAttribute(me);
                    if (IsSchemaAttributeMissing(sa)) continue;
                    if (IsDestinationMissing(me)) continue;

                    l_destID = GetDestinationId(me);

                    // The record is keyed by destination ID, not source ID, so the lookup uses
                    // l_destID; entries whose value is absent or holds no values are skipped.
                    IVDValue sourceValue = GetSourceValue(a_resultRecord, l_destID);
                    if (IsMissingValueInSourceRecord(sourceValue)) { continue; }

                    IVDValue val = GetSourceValue(a_resultRecord, l_destID);
                    // The source IDs, not the destination ID, are what get compared against the
                    // originally requested attributes.
                    var sourceIds = GetSourceIds(me);

                    if (IsProcessValue(l_destID, a_originalRequestedAttributes, a_xpsUserAdapterNames, sourceAdapterName, a_uriKind, sourceIds)) {
                        if (IsImage(sa)) {
                            l_imageBuffer = GetImageValue(val);
                            l_destImage = l_destID;

                        } else if (IsJpegPhotoSource(l_destID)) {
                            // Only the exact text "contact" sets the flag; the jpegPhotoSource
                            // value itself is never written to the output.
                            l_g_bPhotoFromContact = val.GetStringValue(0) == "contact";
                        } else if (IsBool(l_destID)) {
                            dictionaryOut.Add(l_destID, GetBooleanValue(val));
                        } else if (IsDate(l_destID)) {
                            dictionaryOut.Add(l_destID, GetDateValue(val));
                        } else {
                            dictionaryOut.Add(l_destID, val.GetStringValue(0));
                        }
                    }
                }

                // Example: jpegPhotoSource is "contact" and an image entry held 2048 bytes, so the
                // bytes go in under that image's destination ID; a null or zero-length buffer adds
                // nothing.
                if (l_g_bPhotoFromContact && ExistsImage(l_imageBuffer)) {
                    dictionaryOut.Add(l_destImage, l_imageBuffer);
                }

                // When the photo is not from a contact, a hasPhoto already added is forced to
                // false even if the record said true; hasPhoto is never added here, only
                // overwritten.
                if (!l_g_bPhotoFromContact && dictionaryOut.ContainsKey("hasPhoto")) {
                    dictionaryOut["hasPhoto"] = false;
                }
            } catch {
                throw;
            }


            return dictionaryOut;
        }

        private bool IsEmpty(VDMappingEntry me) {
            // An entry counts as empty when it has no sources or its first source's ID is not a
            // string; a null ID therefore counts as empty too.
            if (me.Source == null || me.Source.Length == 0 || !(me.Source[0].ID is string))
                return true;
            return false;
        }

        private string GetSourceAdapterName(IVDRecord a_sourceRecord) {
            if (a_sourceRecord.TryGetValue("adapter", out var value) && value.ValueCount > 0)
                return value.GetStringValue(0);
            return string.Empty;
        }

        private VDConfigSchemaAttribute GetSourceSchemaAttribute(VDMappingEntry a_me) {
            // Only the first source is examined; a source of another type gives null and the entry
            // is skipped.
            return a_me.Source[0] as VDConfigSchemaAttribute;
        }

        private bool IsSchemaAttributeMissing(VDConfigSchemaAttribute a_attribute) {
            return a_attribute == null;
        }

        private bool IsDestinationMissing(VDMappingEntry a_me) {
            // A destination ID of any non-string type counts as missing, so GetDestinationId's
            // ToString only sees strings.
            return a_me.Destination == null || a_me.Destination.ID as string == null;
        }

        private string GetDestinationId(VDMappingEntry a_me) {
            return a_me.Destination.ID.ToString();
        }

        /// <summary>
        /// Collects each source's ID as text, skipping null, blank and repeated IDs; for IDs
        /// "mail", "", "mail", "cn" the list is ["mail", "cn"].
        /// </summary>
        private List<string> GetSourceIds(VDMappingEntry a_me) {
            var sourceIds = new List<string>();
            foreach (var c in a_me.Source) {
                if (c.ID != null) {
                    var sourceId = c.ID.ToString();
                    if (!String.IsNullOrWhiteSpace(sourceId) && !sourceIds.Contains(sourceId))
                        sourceIds.Add(sourceId);
                }
            }

            return sourceIds;
        }

        private bool IsMissingValueInSourceRecord(IVDValue a_sourceValue) {
            if (a_sourceValue == null) return true;
            return a_sourceValue.ValueCount == 0;
        }

        private bool IsProcessValue(string a_destinationId, IEnumerable<string> a_origianlRequestedAttributes,
        IEnumerable<string> a_xpsUserAdapterNames, string a_sourceAdapterName, ATUri.UriKind a_uriKind, List<string> a_sourceIds) {
            // distinguishedName is always kept. intuserguid and xmppAddress are kept when the
            // search was by user GUID or the record's adapter is one of the XPS user adapter
            // names. Any other attribute is kept only if one of its source IDs equals a requested
            // attribute exactly, case included.
            if (a_destinationId == "distinguishedName")
                return true;

            if (WasSearchRequestByXpsUserId(a_uriKind) && IsXpsUserAttributeThatShouldAlwaysBeReturned(a_destinationId))
                return true;

            if (IsXpsUserAttributeThatShouldAlwaysBeReturned(a_destinationId) && IsContactFromXpsUserAdapter(a_xpsUserAdapterNames, a_sourceAdapterName))
                return true;

            return WasAttributeOriginalyRequested(a_sourceIds, a_origianlRequestedAttributes);
        }

        private static bool WasSearchRequestByXpsUserId(ATUri.UriKind a_uriKind) {
            return a_uriKind == ATUri.UriKind.UserGuid;
        }

        private static bool IsXpsUserAttributeThatShouldAlwaysBeReturned(String a_destinationId) {
            return a_destinationId == "intuserguid"
            || a_destinationId == "xmppAddress";
        }

        private static bool IsContactFromXpsUserAdapter(IEnumerable<string> a_xpsUserAdapterNames, string a_sourceAdapterName) {
            return a_xpsUserAdapterNames.Contains(a_sourceAdapterName);
        }

        private static bool WasAttributeOriginalyRequested(List<string> a_sourceIds, IEnumerable<string> a_origianlRequestedAttributes) {
            return a_sourceIds.Any(
            srcId => a_origianlRequestedAttributes.Contains(srcId));
        }

        /// <summary>
        /// Returns null when the record has no attribute with this name, which the caller treats as
        /// a missing value.
        /// </summary>
        private IVDValue GetSourceValue(RfcPartialAttributeList a_resultRecord, string a_destinationId) {
            IVDValue val = null;
            if (!a_resultRecord.TryGetValue(a_destinationId, out val))
                return null;

            return val;
        }

        private bool IsImage(VDConfigSchemaAttribute a_attribute) {
            return a_attribute.AttributeType == AttributeType.Image;
        }

        private byte[] GetImageValue(IVDValue a_val) {
            return a_val.GetByteValue(0);
        }
        /// <summary>
        /// Only hasPhoto is converted to a boolean, and only birthdate to a date; every other
        /// attribute keeps its first string value.
        /// </summary>
        private bool IsBool(string a_destinationID) {
            return a_destinationID == "hasPhoto";
        }

        /// <summary>
        /// Text accepted by Boolean.TryParse (true or false, in any case) yields its value; empty
        /// or other text gives false.
        /// </summary>
        private bool GetBooleanValue(IVDValue a_val) {
            bool result = false;
            String s = a_val.GetStringValue(0);
            if (!String.IsNullOrEmpty(s))
                Boolean.TryParse(s, out result);
            return result;
        }

        private bool IsDate(string a_destinationID) {
            return a_destinationID == "birthdate";
        }

        private bool IsJpegPhotoSource(string a_destinationID) {
            return a_destinationID == "jpegPhotoSource";
        }

        /// <summary>
        /// Returns a boxed DateTime parsed with the current culture, or null when the text is empty
        /// or does not parse, so birthdate can be stored as null.
        /// </summary>
        private object GetDateValue(IVDValue a_val) {
            String s = a_val.GetStringValue(0);
            if (String.IsNullOrEmpty(s))
                return null;
            DateTime result;
            if (DateTime.TryParse(s, out result))
                return result;
            return null;
        }

        private static bool ExistsImage(byte[] imageBuffer) {
            return imageBuffer != null && imageBuffer.Length > 0;
        }
    }
}
