using AddinOutlookApp;
using CALBEREL.Atlas;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AddInOutlookApp.Conference
{
    static class ConferenceHelper
    {
        public const string LogPrefix = "AddinOutlookApp.Conference.ConferenceHelper";
        /// <summary>
        /// Custom key for Web Add-in custom properties, enhanced mode
        /// </summary>
        const string WebAddinCustomPropsKey = "cecp-a1b2c3d4-e5f6-7890-abcd-ef1234567890";
        #region -> Public Methods <-
        /// <summary>
        /// Retrieving conference guid if property exists on current appointment item. Only valid if the appointment item is a conference item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static string GetConferenceId(AppointmentItem a_olAppointment)
        {
            return GetUserPropertyValue(a_olAppointment, "x-c4bconferenceguid");
        }

        /// <summary>
        /// Retrieving original entry id if property exists on current appointment item. Only valid if the appointment item is a copied conference item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static string GetOriginalEntryId(AppointmentItem a_olAppointment)
        {
            return GetUserPropertyValue(a_olAppointment, "x-c4boriginalentryid");
        }

        /// <summary>
        /// Retrieving owner guid if property exists on current appointment item. Only valid if the appointment item is a conference item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static string GetOwnerGuid(AppointmentItem a_olAppointment)
        {
            return GetUserPropertyValue(a_olAppointment, "x-c4bconferenceownerguid");
        }

        /// <summary>
        /// Retrieving language if property exists on current appointment item. If not exists fallback to language of user.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static CultureInfo GetLanguage(AppointmentItem a_olAppointment)
        {
            var language = GetUserPropertyValue(a_olAppointment, "x-c4bconferencetextlanguage");
            if(!string.IsNullOrEmpty(language))
                return new CultureInfo(language);

            // Without a stored language the culture comes from the user's personal settings; an
            // unknown culture name in either source makes the CultureInfo constructor throw to the
            // caller.
            return new CultureInfo(AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.Language);
        }

        /// <summary>
        /// Checks if current appointment item is a copied/moved conference item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static bool IsConferenceCopied(AppointmentItem a_olAppointment)
        {
            if (a_olAppointment == null)
                return false;

            // Connects the previous entry id with current one
            var originalEntryId = GetOriginalEntryId(a_olAppointment);
            var entryId = a_olAppointment.EntryID;
            // Counts as copied only when both ids are present and differ exactly (ordinal,
            // case-sensitive); an item that never had its original id stored is never reported as
            // copied.
            if (!string.IsNullOrEmpty(originalEntryId) && !string.IsNullOrEmpty(entryId) && !string.Equals(originalEntryId, entryId, StringComparison.Ordinal))
                return true;

            return false;
        }

        /// <summary>
        /// Retrieving active/valid state if property exists on current appointment item. Only valid if the appointment item is a conference item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static bool IsConferenceValidAndActive(AppointmentItem a_olAppointment)
        {
            if (a_olAppointment == null)
                return false;

            try
            {
                var value = GetUserPropertyValue(a_olAppointment, "x-c4bisconferencevalidandactive");

                if (string.IsNullOrEmpty(value))
                    return false;

                // The ordinal "True" check is already covered by the case-insensitive one; any
                // other text, including "1" or "yes", counts as not active.
                if (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("True", StringComparison.Ordinal))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Avoid throwing exception if type mismatch
                return false;
            }
        }

        /// <summary>
        /// Set active/valid to true if property exists on current appointment item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static void SetConferenceValidAndActive(AppointmentItem a_olAppointment)
        {
            if (a_olAppointment == null)
                return;

            var userProperties = a_olAppointment.UserProperties;
            // Add is used without checking for an existing property, so calling this on an item
            // that already has the marker relies on Outlook's handling of a duplicate name.
            var userProperty = userProperties.Add("x-c4bisconferencevalidandactive", OlUserPropertyType.olYesNo, Type.Missing, Type.Missing);
            userProperty.Value = true;

            ATMarshalHelper.ReleaseComObjectSafe(userProperty, userProperties);
        }

        /// <summary>
        /// Try to set original entry id
        /// </summary>
        /// <returns></returns>
        internal static void TrySetOriginalEntryId(AppointmentItem a_olAppointment)
        {
            if (a_olAppointment == null)
                return;

            // Writes the original id only once: an existing value is kept, so a later copy still
            // carries the first item's id and IsConferenceCopied can detect the move. Items not
            // yet saved have no EntryID and are skipped.
            if (string.IsNullOrEmpty(GetOriginalEntryId(a_olAppointment)) && !string.IsNullOrEmpty(a_olAppointment.EntryID))
            {
                var userProperties = a_olAppointment.UserProperties;
                var userProperty = userProperties.Add("x-c4boriginalentryid", OlUserPropertyType.olText, Type.Missing, Type.Missing);
                userProperty.Value = a_olAppointment.EntryID;

                ATMarshalHelper.ReleaseComObjectSafe(userProperty, userProperties);
            }
        }

        /// <summary>
        /// Retriving value of named property from current appointment item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <param name="a_namedProperty"></param>
        /// <returns></returns>
        internal static string GetUserPropertyValue(AppointmentItem a_olAppointment, string a_namedProperty)
        {
            UserProperties userProperties = null;
            UserProperty userProperty = null;
            object comValue = null;

            try
            {
                userProperties = a_olAppointment.UserProperties;
                userProperty = userProperties.Find(a_namedProperty);
                comValue = userProperty?.Value;

                // Save string value to avoid exceptions when JContext runspace releases original object context that this object is associated with.
                var value = comValue?.ToString() ?? string.Empty;

                // Fallback to PropertyAccessor for Web Add-in (enhanced mode)
                if (string.IsNullOrEmpty(value))
                {
                    try
                    {
                        value = TryGetFromWebAddinCustomProperties(a_olAppointment, a_namedProperty);
                    }
                    catch (Exception)
                    { }
                }

                return value;
            }
            finally
            {
                // The COM value, property and collection are released in the finally block so each
                // Outlook object is freed even when Find or Value throws.
                ATMarshalHelper.ReleaseComObjectSafe(comValue, userProperty, userProperties);
            }
        }

        /// <summary>
        /// Reads from Web Add-in custom properties stored by PropertyAccessor.
        /// In enhanced mode (App.manifest), only the PropertyAccessor API is used to store custom props.
        /// Fallback for compatibility with Web Add-in of GetConferenceId, GetOriginalEntryId, GetOwnerGuid, GetLanguage and IsConferenceValidAndActive.
        /// </summary>
        private static string TryGetFromWebAddinCustomProperties(AppointmentItem a_olAppointment, string a_namedProperty)
        {
            PropertyAccessor propertyAccessor = null;
            try
            {
                propertyAccessor = a_olAppointment.PropertyAccessor;

                // The named property lives in the PS_PUBLIC_STRINGS property set under the web
                // add-in key; the stored value is a JSON object of name to string pairs.
                var schemaUrl = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/" + WebAddinCustomPropsKey;

                var jsonRaw = propertyAccessor.GetProperty(schemaUrl)?.ToString();
                if (string.IsNullOrEmpty(jsonRaw))
                    return string.Empty;

                // Skip any prefix before the JSON payload
                var jsonStart = jsonRaw.IndexOf('{');
                if (jsonStart < 0)
                    return string.Empty;

                // A payload whose values are not all strings fails to deserialize and falls into
                // the catch, giving empty for every name.
                var customProps = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonRaw.Substring(jsonStart));
                if (customProps != null && customProps.TryGetValue(a_namedProperty, out var val))
                    return val ?? string.Empty;

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(propertyAccessor);
            }
        }

        /// <summary>
        /// Try remove named property from current appointment item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <param name="a_namedProperty"></param>
        internal static void TryRemoveUserPropertyFromAppointment(AppointmentItem a_olAppointment, string a_namedProperty)
        {
            // Precondition: the appointment must not be null, unlike the other helpers that return
            // early.
            var userProperties = a_olAppointment.UserProperties;
            UserProperty userProperty = null;

            try
            {
                // The indexer is used here rather than Find; the finally block still releases
                // whatever was obtained if it throws.
                userProperty = userProperties[a_namedProperty];

                // If is not null, we remove it.
                if (userProperty != null)
                {
                    userProperty.Delete();
                }
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(userProperty, userProperties);
            }
        }

        /// <summary>
        /// Defines if current appointment item is owner, means current xphone user belongs to inviting organizer. Only valid if the appointment item is a conference item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <param name="a_authenticatedUserGuid"></param>
        /// <returns></returns>
        internal static bool IsOwner(AppointmentItem a_olAppointment, string a_authenticatedUserGuid)
        {
            if (a_olAppointment == null)
                return false;

            if (string.IsNullOrEmpty(a_authenticatedUserGuid))
                return false;

            try
            {
                // The stored owner value is parsed and re-formatted before comparing, so
                // differences in case or guid formatting do not matter; a missing or malformed
                // owner guid throws and yields false.
                var ownerGuid = ATGuid.Parse(GetOwnerGuid(a_olAppointment));
                var isOwner = string.Equals(ownerGuid.ToString(), a_authenticatedUserGuid, StringComparison.OrdinalIgnoreCase);
                return isOwner;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates if current appointment item is a conference item.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static bool IsConference(AppointmentItem a_olAppointment)
        {
            // When reply/forward email items are opened, GetConference() method is
            // called even for normal emails and it shouldn't because it would slow things down.
            if (a_olAppointment == null)
                return false;

            try
            {
                // Goes through GetUserPropertyValue, so a conference created by the web add-in is
                // recognised too.
                var value = GetUserPropertyValue(a_olAppointment, "x-c4bisconference");

                if (string.IsNullOrEmpty(value))
                    return false;

                if (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("True", StringComparison.Ordinal))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Avoid throwing exception if type mismatch
                return false;
            }
        }

        /// <summary>
        /// Determines if an AppointmentItem is a recurring appointment exception
        /// </summary>
        internal static bool HasExceptionOriginalDate(AppointmentItem a_olAppointment)
        {
            try
            {
                if (a_olAppointment == null)
                    return false;

                // Only exception occurrences of a recurring series match; master, occurrence and
                // single items return false.
                return a_olAppointment.RecurrenceState == OlRecurrenceState.olApptIsExceptionAppointment;
            }
            catch (Exception e)
            {
                // The log text names GetOriginalDateAsLongFromException although this is
                // HasExceptionOriginalDate.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.GetOriginalDateAsLongFromException {e}");
            }

            return false;
        }

        /// <summary>
        /// Gets the start of the appointment item as unix time in milliseconds.
        /// </summary>
        /// <param name="a_olAppointment"></param>
        /// <returns></returns>
        internal static long GetOriginalDateAsLongFromException(AppointmentItem a_olAppointment)
        {
            try
            {
                if (a_olAppointment == null)
                    return 0L;

                // Start is local time; the DateTimeOffset uses the local offset, so the result is
                // UTC milliseconds, e.g. 1970-01-01 00:00:01 UTC gives 1000. Null or failure
                // returns 0.
                return new DateTimeOffset(a_olAppointment.Start).ToUnixTimeMilliseconds();
            }
            catch(Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.GetOriginalDateAsLongFromException {e}");
            }

            return 0L;
        }

        /// <summary>
        /// Adds a new Outlook UserProperty to a collection
        /// </summary>
        /// <param name="a_collection"></param>
        /// <param name="a_name"></param>
        /// <param name="a_value"></param>
        public static void AddUserProperty(UserProperties a_collection, string a_name, string a_value)
        {
            if (a_collection == null)
                throw new ArgumentNullException("a_collection");

            // The caller owns the collection; only the new property is released here.
            var userProperty = a_collection.Add(a_name, OlUserPropertyType.olText, Type.Missing, Type.Missing);
            userProperty.Value = a_value;

            ATMarshalHelper.ReleaseComObjectSafe(userProperty);
        }

        /// <summary>
        /// Adds a new Outlook UserProperty to a collection
        /// </summary>
        /// <param name="a_collection"></param>
        /// <param name="a_name"></param>
        /// <param name="a_value"></param>
        public static void AddUserProperty(UserProperties a_collection, string a_name, bool a_value)
        {
            if (a_collection == null)
                throw new ArgumentNullException("a_collection");

            var userProperty = a_collection.Add(a_name, OlUserPropertyType.olYesNo, Type.Missing, Type.Missing);
            userProperty.Value = a_value;

            ATMarshalHelper.ReleaseComObjectSafe(userProperty);
        }

        /// <summary>
        /// Find failures are treated as not defined rather than thrown.
        /// </summary>
        public static bool IsUserPropertyDefined(UserProperties a_collection, string a_name)
        {
            if (a_collection == null)
                throw new ArgumentNullException("a_collection");

            UserProperty userProperty = null;

            try
            {
                userProperty = a_collection.Find(a_name);
                return userProperty != null;
            }
            catch(Exception)
            {
                return false;
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(userProperty);
            }
        }

        public static string GetUserPropertyValue(UserProperties a_collection, string a_name)
        {
            if (a_collection == null)
                throw new ArgumentNullException("a_collection");

            UserProperty userProperty = null;
            object comValue = null;

            try
            {
                userProperty = a_collection.Find(a_name);
                comValue = userProperty?.Value;

                // Save string value to avoid exceptions when JContext runspace releases original object context that this object is associated with.
                var value = comValue?.ToString() ?? string.Empty;
                return value;
            }
            finally
            {
                // The collection is the caller's and is not released here.
                ATMarshalHelper.ReleaseComObjectSafe(comValue, userProperty);
            }
        }
        #endregion
    }
}
