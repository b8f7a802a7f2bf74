/*
 * Builds Exchange Web Services extended-property definitions for conference identifiers and for
 * appointment recurrence, time zone and start/end fields, and reads extended property values back
 * from items. Factory methods pair a property-set GUID with a string name or an integer id and a
 * MAPI type, and two of the results are cached in static fields when the type initializes. Readers
 * walk an item's ExtendedProperties collection and stop at the first entry whose definition
 * matches, either by name, by integer id or by a caller-supplied predicate. Missing data or caught
 * failures come back as null, default values or an empty GUID, and exceptions caught inside the
 * loops are logged as warnings.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.Log;
namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSExtendedPropertyConverter
    {
        /// <summary>
        /// Returns the definition cached in s_conferenceId, so every caller shares one instance
        /// instead of building a new one.
        /// </summary>
        static public Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition PropertyNameConferenceId
        {
            get
            {
                return s_conferenceId;
            }
        }
        /// <summary>
        /// Returns the cached s_conferenceOwnerId definition, which pairs the conference
        /// property-set GUID with the owner name constant.
        /// </summary>
        static public Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition PropertyNameConferenceOwnerGuid
        {
            get
            {
                return s_conferenceOwnerId;
            }
        }

        /// <summary>
        /// Builds a fresh string definition on each call; the cached copy behind
        /// PropertyNameConferenceId comes from this method.
        /// </summary>
        static public ExtendedPropertyDefinition CreateExtendedPropertyConferenceId()
        {
            return CreateStringPropertyDefinition(NamedTagsCALBERELConferenceGuid, CALBERELConferenceGuid);
        }
        /// <summary>
        /// Uses the same property-set GUID as the conference id and differs only in the string
        /// name, so the two are told apart by name alone.
        /// </summary>
        static public ExtendedPropertyDefinition CreateExtendedPropertyConferenceOwnerId()
        {
            return CreateStringPropertyDefinition(NamedTagsCALBERELConferenceGuid, CALBERELConferenceOwnerGuid);
        }

        /// <summary>
        /// Id-based definitions in the standard set use the Binary type, so readers of these should
        /// expect a byte[] value, as GetExtendedBinaryProperty does.
        /// </summary>
        static public ExtendedPropertyDefinition CreatePidLidRecurDefinition()
        {
            return CreateBinaryPropertyDefinition(NamedTagsStandardGuid,PidLidAppointmentRecur);
        }

        static public ExtendedPropertyDefinition CreatePidLidTimeZoneRecurDefinition()
        {
            return CreateBinaryPropertyDefinition(NamedTagsStandardGuid,PidLidAppointmentTimeZoneRecur);
        }

        static public ExtendedPropertyDefinition CreatePidLidTimeZoneDefinitionStartDisplayDefinition()
        {
            return CreateBinaryPropertyDefinition(NamedTagsStandardGuid,PidLidAppointmentTimeZoneDefinitionStartDisplay);
        }

        /// <summary>
        /// Start and end use SystemTime, which matches reading them back through the DateTime
        /// readers below.
        /// </summary>
        static public ExtendedPropertyDefinition CreatePidLidStartWholeDefinition()
        {
            return CreateSystemTimePropertyDefinition(NamedTagsStandardGuid,PidLidAppointmentStartWhole);
        }

        static public ExtendedPropertyDefinition CreatePidLidEndWholeDefinition()
        {
            return CreateSystemTimePropertyDefinition(NamedTagsStandardGuid,PidLidAppointmentEndWhole);
        }

        /// <summary>
        /// The three generic builders differ only in the MAPI type they attach, and the string
        /// overload keys the property by name while the others key it by integer id.
        /// </summary>
        static public ExtendedPropertyDefinition CreateStringPropertyDefinition(Guid propertySetId, string propertyName)
        {
            return new ExtendedPropertyDefinition(propertySetId, propertyName, MapiPropertyType.String);
        }
        static public ExtendedPropertyDefinition CreateBinaryPropertyDefinition(Guid propertySetId, int propertyName)
        {
            return new ExtendedPropertyDefinition(propertySetId, propertyName, MapiPropertyType.Binary);
        }

        static public ExtendedPropertyDefinition CreateSystemTimePropertyDefinition(Guid propertySetId, int propertyName)
        {
            return new ExtendedPropertyDefinition(propertySetId, propertyName, MapiPropertyType.SystemTime);
        }
        /// <summary>
        /// Must stay above s_conferenceId and s_conferenceOwnerId: static initializers run in
        /// textual order, and if this field came after them the definitions would be built while it
        /// still held Guid.Empty.
        /// </summary>
        public static readonly Guid NamedTagsCALBERELConferenceGuid = new Guid("{00020329-0000-0000-C000-000000000046}");
        protected static readonly ExtendedPropertyDefinition s_conferenceId = CreateExtendedPropertyConferenceId();
        protected static readonly ExtendedPropertyDefinition s_conferenceOwnerId = CreateExtendedPropertyConferenceOwnerId();


        /// <summary>
        /// Reads a named string property and parses it as an ATGuid, so a missing property, a
        /// non-string value, an unparsable string or any thrown exception all yield
        /// ATGuid.EmptyGuid().
        /// </summary>
        static public ATGuid GetExtendedGuidProperty(Appointment a_msAppointment, string a_id, IATLog a_logger = null)
        {
            // param check
            if (a_msAppointment == null)
                return ATGuid.EmptyGuid();

            if (String.IsNullOrEmpty(a_id))
                return ATGuid.EmptyGuid();

            try
            {
                // Lookup is by name through the string-template reader, so a_id must be the exact
                // name used when the property was defined, such as the CALBERELConferenceGuid
                // constant.
                string guidStr = GetExtendedStringPropertyTemplate(
                    a_msAppointment,
                    a_id,
                    a_logger
                    );

                ATGuid atGuid = new ATGuid();
                if (ATGuid.TryParse(guidStr, out atGuid))
                    return atGuid;
            }
            catch
            { }

            return ATGuid.EmptyGuid();
        }

        /// <summary>
        /// Returns the value of the first property whose definition Name equals a_id, compared with
        /// ordinal ==, so names differing only in case do not match.
        /// </summary>
        static public string GetExtendedStringPropertyTemplate(Item a_appointment, string a_id, IATLog a_logger = null)
        {
            // param check
            if (a_appointment == null)
                return null;

            if (a_appointment.ExtendedProperties == null)
                return null;

            if (a_appointment.ExtendedProperties.Count < 1)
                return null;

            // The logger is resolved before the loop so the catch block below has one to write to
            // even when the caller passed none.
            IATLog vlogger = ATLogVerifier.Verify(a_logger);
            try
            {
                foreach (var extendedProperty in a_appointment.ExtendedProperties)
                {
                    if (extendedProperty == null)
                        continue;

                    ExtendedPropertyDefinition propDef = extendedProperty.PropertyDefinition;
                    if (propDef == null)
                        continue;

                    // Id-based definitions are matched here only if their Name equals a_id, so
                    // these lookups should use name-keyed properties.
                    if (propDef.Name == a_id)
                        return extendedProperty.Value as string;
                }

                return null;
            }
            catch (Exception ex)
            {
                vlogger.WARNING(ex);
            }

            return null;
        }

        /// <summary>
        /// Finds the property whose definition compares equal to a_extPropDef with the == operator
        /// on ExtendedPropertyDefinition, and returns the whole ExtendedProperty so the caller can
        /// read both definition and value.
        /// </summary>
        static public ExtendedProperty GetExtendedPropertyTemplate(Item a_appointment, ExtendedPropertyDefinition a_extPropDef, IATLog a_logger = null)
        {
            // param check
            if (a_appointment == null)
                return null;

            if (a_appointment.ExtendedProperties == null)
                return null;

            if (a_appointment.ExtendedProperties.Count < 1)
                return null;

            IATLog vlogger = ATLogVerifier.Verify(a_logger);
            try
            {
                // Repeats the count and null checks on a local copy taken inside the try, so those
                // accesses are also covered by the warning log.
                ExtendedPropertyCollection epColl = a_appointment.ExtendedProperties;
                if (epColl == null)
                    return null;
                if (epColl.Count < 1)
                    return null;

                foreach (var extendedProperty in epColl)
                {
                    if (extendedProperty == null)
                        continue;

                    if (extendedProperty.PropertyDefinition == a_extPropDef)
                        return extendedProperty;
                }
                return null;
            }
            catch (Exception ex)
            {
                vlogger.WARNING(ex);
            }

            return null;
        }


        #region legacy property finder

        /// <summary>
        /// Generic scan shared by the name-based wrapper: the predicate alone decides the match,
        /// and entries with a null definition are skipped before it is called.
        /// </summary>
        static public ExtendedProperty GetExtendedProperty<T>(Item a_appointment, T a_extPropDef, Func<ExtendedPropertyDefinition, bool> a_fnCompare,IATLog a_logger=null) 
        {
            // param check
            if (a_appointment == null)
                return null;

            if (a_appointment.ExtendedProperties == null)
                return null;

            if (a_appointment.ExtendedProperties.Count < 1)
                return null;

            IATLog vlogger = ATLogVerifier.Verify(a_logger);
            Func<ExtendedPropertyDefinition, bool> fnCompare = a_fnCompare;
            // Without a predicate nothing could match, so the method gives up before touching the
            // collection.
            if (fnCompare == null)
                return null;
            try
            {
                ExtendedPropertyCollection epColl = a_appointment.ExtendedProperties;

                if (epColl == null)
                    return null;
                if (epColl.Count < 1)
                    return null;

                foreach (var ep in epColl)
                {
                    if (ep == null)
                        continue;
                    if (ep.PropertyDefinition == null)
                        continue;

                    if (fnCompare(ep.PropertyDefinition))
                        return ep;
                }
                return null;
            }
            catch (Exception ex)
            {
                vlogger.WARNING(ex);
            }

            return null;
        }




        /// <summary>
        /// Case-sensitive name lookup: String.Compare without options is culture-aware but still
        /// tells case apart, and a null Name compares as not equal instead of throwing.
        /// </summary>
        static public ExtendedProperty GetExtendedProperty(Item a_appointment, string a_extPropKey,IATLog a_logger=null)
        {
            if (String.IsNullOrEmpty(a_extPropKey))
                return null;

            return GetExtendedProperty<string>(a_appointment, a_extPropKey, (propDef) => {
                // Any exception inside the predicate counts as no match, so one odd definition
                // does not stop the scan.
                try
                {
                        if (String.Compare(propDef.Name, a_extPropKey) == 0)
                            return true;
                }
                catch
                { }
                return false;
            },a_logger);
        }

        /// <summary>
        /// Value reader behind the typed readers: the first entry accepted by the predicate decides
        /// the result, and its Value is returned only if it is a TV.
        /// </summary>
        static public TV GetExtendedPropertyValue<TV,TK>(Item a_appointment, TK a_extPropDef, Func<ExtendedPropertyDefinition, bool> a_fnCompare,IATLog a_logger=null)
        {
            // param check
            if (a_appointment == null)
                return default(TV);

            if (a_appointment.ExtendedProperties == null)
                return default(TV);

            if (a_appointment.ExtendedProperties.Count < 1)
                return default(TV);

            IATLog vlogger = ATLogVerifier.Verify(a_logger);
            Func<ExtendedPropertyDefinition, bool> fnCompare = a_fnCompare;
            if (fnCompare == null)
                return default(TV);
            try
            {
                ExtendedPropertyCollection epColl = a_appointment.ExtendedProperties;

                if (epColl == null)
                    return default(TV);
                if (epColl.Count < 1)
                    return default(TV);

                foreach (var ep in epColl)
                {
                    if (ep == null)
                        continue;
                    if (ep.PropertyDefinition == null)
                        continue;

                    if (fnCompare(ep.PropertyDefinition))
                    {
                        // For example, reading PidLidAppointmentStartWhole as DateTime returns the
                        // stored DateTime, but if the first matching entry held a string the
                        // result is default(DateTime), DateTime.MinValue, even if a later entry
                        // would fit.
                        if (ep.Value is TV tvValue)
                            return tvValue;
                        return default(TV);
                    }
                }
                return default(TV);
            }
            catch (Exception ex)
            {
                vlogger.WARNING(ex);
            }

            return default(TV);
        }


        /// <summary>
        /// Nullable variant for value types, so callers can tell a missing property (null) from a
        /// stored default value.
        /// </summary>
        static public Nullable<TV> GetExtendedPropertyStructValueRef<TV,TK>(Item a_appointment, TK a_extPropDef, Func<ExtendedPropertyDefinition, bool> a_fnCompare, IATLog a_logger = null) where TV : struct
        {
            // param check
            if (a_appointment == null)
                return new Nullable<TV>(default(TV));

            if (a_appointment.ExtendedProperties == null)
                return null;

            if (a_appointment.ExtendedProperties.Count < 1)
                return null;

            IATLog vlogger = ATLogVerifier.Verify(a_logger);
            Func<ExtendedPropertyDefinition, bool> fnCompare = a_fnCompare;
            if (fnCompare == null)
                return new Nullable<TV>(default(TV));
            try
            {
                ExtendedPropertyCollection epColl = a_appointment.ExtendedProperties;

                if (epColl == null)
                    return null;
                if (epColl.Count < 1)
                    return null;

                foreach (var ep in epColl)
                {
                    if (ep == null)
                        continue;
                    if (ep.PropertyDefinition == null)
                        continue;

                    if (fnCompare(ep.PropertyDefinition))
                    {
                        // A matching entry whose value is not a TV yields null, and the scan ends
                        // there.
                        if (ep.Value is TV tvValue)
                            return new Nullable<TV>(tvValue);
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                vlogger.WARNING(ex);
            }

            return default(Nullable<TV>);
        }
        #endregion

        



        #region Access Properties by ID

        /// <summary>
        /// Property-set GUID for the id-keyed appointment constants below; it is only used at call
        /// time, so its place after the static definitions above does not affect initialization.
        /// </summary>
        public static readonly Guid NamedTagsStandardGuid                  = new Guid("{00062002-0000-0000-C000-000000000046}");
        /// <summary>
        /// Both names are written in lower case, and the name comparisons above are case-sensitive,
        /// so readers must pass them exactly as defined.
        /// </summary>
        public const string CALBERELConferenceGuid = "x-c4bconferenceguid";
        public const string CALBERELConferenceOwnerGuid = "x-c4bconferenceownerguid";
        public const int PidLidAppointmentRecur = 0x8216;
        public const int PidLidAppointmentTimeZoneRecur = 0x8260;
        public const int PidLidAppointmentTimeZoneDefinitionStartDisplay = 0x825E;
        public const int PidLidAppointmentTimeZoneDefinitionEndDisplay = 0x825F;
        public const int PidLidAppointmentStartWhole = 0x820D;
        public const int PidLidAppointmentEndWhole = 0x820E;

        public const int PropertyRecipientFlags = 0x5FFD; // PidTagRecipientFlags;
        public const int PropertyMessageFlags = 0x0E07; // PidTagMessageFlags;

        #endregion

        #region legacy property readers
        /// <summary>
        /// Id 0 is rejected early, so it can never be looked up through this or the other int-keyed
        /// readers.
        /// </summary>
        static public byte[] GetExtendedBinaryProperty(Item a_appointment, int a_extPropKey, IATLog a_logger = null)
        {
            if (a_extPropKey == 0)
                return null;

            return GetExtendedPropertyValue<byte[], int>(a_appointment, a_extPropKey, (propDef) => {
                try
                {
                    // Name-keyed definitions carry no Id, so they are skipped rather than
                    // compared.
                    if (!(propDef.Id.HasValue))
                        return false;
                    if (propDef.Id.Value == a_extPropKey)
                        return true;
                }
                catch
                { }
                return false;
            }, a_logger);
        }

        /// <summary>
        /// Same matching as the name-based GetExtendedProperty, but returns the value itself, or
        /// null when the first match is not a string.
        /// </summary>
        static public string GetExtendedStringProperty(Item a_appointment, string a_extPropKey, IATLog a_logger = null)
        {
            if (String.IsNullOrEmpty(a_extPropKey))
                return null;

            return GetExtendedPropertyValue<string,string>(a_appointment, a_extPropKey, (propDef) => {
                try
                {
                    if (String.Compare(propDef.Name,a_extPropKey) == 0)
                        return true;
                }
                catch
                { }
                return false;
            }, a_logger);
        }

        /// <summary>
        /// Int-keyed string reader; with the definitions above, ids such as PidLidAppointmentRecur
        /// are created as Binary, so the values read back for them would be byte[] and this reader
        /// would return null.
        /// </summary>
        static public string GetExtendedStringProperty(Item a_appointment, int a_extPropKey, IATLog a_logger = null)
        {
            if (a_extPropKey == 0)
                return null;

            return GetExtendedPropertyValue<string, int>(a_appointment, a_extPropKey, (propDef) => {
                try
                {
                    if (!(propDef.Id.HasValue))
                        return false;
                    if (propDef.Id.Value == a_extPropKey)
                        return true;
                }
                catch
                { }
                return false;
            }, a_logger);
        }

        /// <summary>
        /// Returns DateTime.MinValue both when the property is missing and when its value is not a
        /// DateTime, so callers cannot tell those cases from a stored minimum;
        /// GetExtendedDateTimeRefProperty separates them.
        /// </summary>
        static public DateTime GetExtendedDateTimeProperty(Item a_appointment, int a_extPropKey, IATLog a_logger = null)
        {
            if (a_extPropKey == 0)
                return default(DateTime);

            return GetExtendedPropertyValue<DateTime, int>(a_appointment, a_extPropKey, (propDef) => {
                try
                {
                    if (!(propDef.Id.HasValue))
                        return false;
                    if (propDef.Id.Value == a_extPropKey)
                        return true;
                }
                catch
                { }
                return false;
            }, a_logger);
        }


        /// <summary>
        /// Id 0 gives a Nullable holding default(DateTime) rather than null, the same
        /// present-but-default result the generic reader uses for a null item.
        /// </summary>
        static public Nullable<DateTime> GetExtendedDateTimeRefProperty(Item a_appointment, int a_extPropKey, IATLog a_logger = null)
        {
            if (a_extPropKey == 0)
                return new Nullable<DateTime>(default(DateTime));

            // For example, with PidLidAppointmentEndWhole and an item carrying that id with a
            // DateTime value, the result has HasValue true, while an item without it gives null.
            return GetExtendedPropertyStructValueRef<DateTime, int>(a_appointment, a_extPropKey, (propDef) => {
                try
                {
                    if (!(propDef.Id.HasValue))
                        return false;
                    if (propDef.Id.Value == a_extPropKey)
                        return true;
                }
                catch
                { }
                return false;
            }, a_logger);
        }

        #endregion
    }

}
