/*
 * Wraps calls to the Microsoft Graph client for the signed-in mailbox: creating calendar events
 * and draft mails, listing contacts, and replacing the '@'-prefixed Outlook master categories. It
 * also checks and persists the calendar sync user settings as XML under the user's local
 * application data folder. Every Graph method first checks the shared client from
 * GraphClientHelperManager2.GetInstance and then works against its Me endpoint. Failures are
 * caught, logged through a logger normalized by ATLogVerifier.Verify, and turned into null, false
 * or an empty result instead of being thrown. The protected filesystem helpers back the settings
 * read and write, and they create missing directories as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.ClientSync;
using System.Reflection;
using System.IO;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.Office365.CalendarSync;
using Microsoft.Graph;
using CALBEREL.XPhone.ClientSync.Calendar;
using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.ClientSync.Calendar.Output;
using CALBEREL.Office365.ClientSync.Calendar;

using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System.Windows.Forms;
using File = System.IO.File;
using Directory = System.IO.Directory;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    /// <summary>
    /// Holds static helpers plus an optional debug logger stored in a static field, so every
    /// derived instance and every static caller sees the same logger.
    /// </summary>
    public class Office365Functions
    {
        #region internal
        /// <summary>
        /// The protected constructor means instances only come from derived classes; the static
        /// members are called without any instance.
        /// </summary>
        protected Office365Functions()
        {
        }


        /// <summary>
        /// Writes a Debug-level message to the static debug logger, and silently does nothing when
        /// no logger is set or when the logger throws, so callers never fail because of logging.
        /// </summary>
        protected void CallDebugLoggerSafe(string msg)
        {
            if (s_debugLogger == null)
                return;
            try
            {
                // The null-conditional call repeats the guard above, because another thread could
                // clear the static field between the check and this call.
                s_debugLogger?.INFO(msg, null, ATLogLevel.Debug);
            }
            catch { }
        }

        private static IATLog s_debugLogger;

        /// <summary>
        /// Setting this replaces the debug logger for the whole process, since the backing field is
        /// static; assigning null turns CallDebugLoggerSafe into a no-op.
        /// </summary>
        public static IATLog DebugLogger
        {
            get { return s_debugLogger; }
            set { s_debugLogger = value; }
        }
        #endregion

        #region Office365
        /// <summary>
        /// Creates a calendar event in the signed-in user's default calendar from the meeting data
        /// and returns the Id that Graph assigns to it. Any exception, including the two guard
        /// checks below, is logged and the method returns null, so callers must treat null as
        /// failure.
        /// </summary>
        public static async Task<string> CreateEvent(Office365XPhoneMeetingData a_office365XPhoneMeetingData, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                #region Parse stuff
                // The Graph client is checked before the meeting data, so a missing client is
                // reported even when the data is also null.
                if (GraphClientHelperManager2.GetInstance(logger).GraphClient == null)
                {
                    throw new Exception("ServiceClient is null");
                }

                if (a_office365XPhoneMeetingData == null)
                {
                    throw new Exception("MeetingData is null");
                }

                // The local machine zone is used for both Start and End, so the wall-clock times
                // in the meeting data are read as local times on this machine.
                TimeZoneInfo timeZoneInfo = TimeZoneInfo.Local;

                #endregion

                // The location display name is fixed, and the only attendee is the inviter taken
                // from the meeting data.
                Event eventToAdd = new Event
                {
                    Subject = a_office365XPhoneMeetingData.Subject,
                    Location = new Location
                    {
                        DisplayName = "XPhone Meeting"
                    },
                    Start = new DateTimeTimeZone
                    {
                        TimeZone = timeZoneInfo.Id,
                        DateTime = a_office365XPhoneMeetingData.StartDateTime.ToString("yyyy\'-\'MM\'-\'dd\'T\'HH\':\'mm\':\'ss")
                    },
                    End = new DateTimeTimeZone
                    {
                        TimeZone = timeZoneInfo.Id,
                        DateTime = a_office365XPhoneMeetingData.EndDateTime.ToString("yyyy\'-\'MM\'-\'dd\'T\'HH\':\'mm\':\'ss")
                    },
                    Attendees = new List<Attendee>
                    {
                        new Attendee
                        {
                            EmailAddress = new EmailAddress
                            {
                                Address = a_office365XPhoneMeetingData.InviterEmail,
                                Name = a_office365XPhoneMeetingData.InviterName
                            }
                        }
                    },
                    Body = new ItemBody()
                    {
                        ContentType = BodyType.Html,
                        
                    },
                    
                };
                // The body is set after the initializer from Body.ToString(); a null Body throws
                // here, and the catch then logs it and returns null.
                eventToAdd.Body.Content = a_office365XPhoneMeetingData.Body.ToString();
                #region Extended Properties
                // All four legacy extended properties share one property-set GUID and differ only
                // in their name, so they are string named properties on the event.
                SingleValueLegacyExtendedProperty singleValueLegacyExtendedProperty1 = new SingleValueLegacyExtendedProperty
                {
                    Id = "String {00020329-0000-0000-C000-000000000046} Name x-c4bconferenceguid",
                    Value = a_office365XPhoneMeetingData.ConferenceGuid.ToString()
                };
                SingleValueLegacyExtendedProperty singleValueLegacyExtendedProperty2 = new SingleValueLegacyExtendedProperty
                {
                    Id = "String {00020329-0000-0000-C000-000000000046} Name x-c4bisconference",
                    Value = "true"
                };

                SingleValueLegacyExtendedProperty singleValueLegacyExtendedProperty3 = new SingleValueLegacyExtendedProperty
                {
                    Id = "String {00020329-0000-0000-C000-000000000046} Name x-c4bconferenceownerguid",
                    Value = a_office365XPhoneMeetingData.OwnerGuid.ToString()
                };

                // TwoLetterISOLanguageName gives the neutral language code, so for example every
                // German culture is stored as de.
                SingleValueLegacyExtendedProperty singleValueLegacyExtendedProperty4 = new SingleValueLegacyExtendedProperty
                {
                    Id = "String {00020329-0000-0000-C000-000000000046} Name x-c4bconferencetextlanguage",
                    Value = a_office365XPhoneMeetingData.Culture.TwoLetterISOLanguageName
                };


                EventSingleValueExtendedPropertiesCollectionPage eventSingleValueExtendedPropertiesCollectionPage = new EventSingleValueExtendedPropertiesCollectionPage();
                eventSingleValueExtendedPropertiesCollectionPage.Add(singleValueLegacyExtendedProperty1);
                eventSingleValueExtendedPropertiesCollectionPage.Add(singleValueLegacyExtendedProperty2);
                eventSingleValueExtendedPropertiesCollectionPage.Add(singleValueLegacyExtendedProperty3);
                eventSingleValueExtendedPropertiesCollectionPage.Add(singleValueLegacyExtendedProperty4);

                #endregion
                eventToAdd.SingleValueExtendedProperties = eventSingleValueExtendedPropertiesCollectionPage;

                // The event is posted to Me.Calendar.Events, so it lands in the signed-in user's
                // default calendar and not in a calendar chosen by the data.
                return (await GraphClientHelperManager2.GetInstance(logger).GraphClient.Me.Calendar.Events.Request().AddAsync(eventToAdd)).Id;
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);
            }

            return null;
        }

        /// <summary>
        /// Builds an HTML mail for a call notification and adds it to the signed-in user's
        /// messages, returning the new message Id. Any failure is logged and yields null.
        /// </summary>
        public static async Task<string> CreateCallNotificationMail(Office365CallNotificationData a_office365CallNotificationData, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                #region Parse stuff
                if (GraphClientHelperManager2.GetInstance(logger).GraphClient == null)
                {
                    throw new Exception("ServiceClient is null");
                }

                if (a_office365CallNotificationData == null)
                {
                    throw new Exception("CallNotification Data is null");
                }
                #endregion

                Microsoft.Graph.Message m = new Microsoft.Graph.Message();

                // Only the To address is set on the single recipient; no display name is attached.
                Recipient emailReceiver = new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = a_office365CallNotificationData.To
                    }
                };

                List<Recipient> tos = new List<Recipient>();
                tos.Add(emailReceiver);

                m.ToRecipients = tos;
                m.Subject = a_office365CallNotificationData.Subject;
                m.Body = new ItemBody()
                {
                    ContentType = BodyType.Html,
                    Content = a_office365CallNotificationData.Body
                };
                // Adding the message through Me.Messages with IsDraft set stores it as a draft;
                // nothing here sends it.
                m.IsDraft = true;

                return (await GraphClientHelperManager2.GetInstance(logger).GraphClient.Me.Messages
                    .Request()
                    .AddAsync(m)).Id;
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);
            }

            return null;
        }

        /// <summary>
        /// Fetches one page of the signed-in user's contacts and writes each contact's properties
        /// into a text buffer, then follows the next page by calling itself. Every path ends with
        /// an empty string.
        /// </summary>
        public static async Task<string> GetContacts(IUserContactsCollectionRequest a_nextPageRequest, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                // The first page is always requested, even when a next-page request is supplied;
                // that request then replaces the result below.
                var contacts = (await GraphClientHelperManager2.GetInstance(logger).GraphClient.Me.Contacts.Request().GetAsync());
                
               if (a_nextPageRequest != null)
                {
                    contacts = await a_nextPageRequest.GetAsync();
                }

                StringBuilder msgBuilder = new StringBuilder();
                // A contact whose BusinessAddress, HomeAddress or OtherAddress is null makes the
                // property access throw; the outer catch logs it and the rest of the page is
                // skipped.
                foreach (var contact in contacts.CurrentPage)
                {
                    // Access properties & methods of contact
                    int innerCount = 1;
                    msgBuilder.AppendLine("Assistantname: " + contact.AssistantName);
                    msgBuilder.AppendLine("Birthday: " + contact.Birthday);
                    msgBuilder.AppendLine("BusinessAddress.AdditionalData: " + contact.BusinessAddress.AdditionalData?.ToString());
                    msgBuilder.AppendLine("BusinessAddress.City: " + contact.BusinessAddress.City);
                    msgBuilder.AppendLine("BusinessAddress.CountryOrRegion: " + contact.BusinessAddress.CountryOrRegion);
                    msgBuilder.AppendLine("BusinessAddress.PostalCode: " + contact.BusinessAddress.PostalCode);
                    msgBuilder.AppendLine("BusinessAddress.State: " + contact.BusinessAddress.State);
                    msgBuilder.AppendLine("BusinessAddress.Street: " + contact.BusinessAddress.Street);
                    msgBuilder.AppendLine("BusinessHomePage: " + contact.BusinessHomePage);
                    innerCount = 1;
                    // Multi-valued fields are numbered from 1 within each contact, so two business
                    // phones print as businessphone1 and businessphone2.
                    foreach (var item in contact.BusinessPhones)
                    {
                        msgBuilder.AppendLine("businessphone" + innerCount.ToString() + " : " + item);
                        innerCount++;
                    }
                    msgBuilder.AppendLine("CompanyName: " + contact.CompanyName);
                    msgBuilder.AppendLine("Department: " + contact.Department);
                    msgBuilder.AppendLine("DisplayName: " + contact.DisplayName);
                    innerCount = 1;
                    foreach (var item in contact.EmailAddresses)
                    {
                        msgBuilder.AppendLine("emailaddress" + innerCount.ToString() + " : " + item);
                        innerCount++;
                    }
                    msgBuilder.AppendLine("Generation: " + contact.Generation);
                    msgBuilder.AppendLine("GivenName: " + contact.GivenName);
                    msgBuilder.AppendLine("HomeAddress.AdditionalData: " + contact.HomeAddress.AdditionalData?.ToString());
                    msgBuilder.AppendLine("HomeAddress.City: " + contact.HomeAddress.City);
                    msgBuilder.AppendLine("HomeAddress.CountryOrRegion: " + contact.HomeAddress.CountryOrRegion);
                    msgBuilder.AppendLine("HomeAddress.PostalCode: " + contact.HomeAddress.PostalCode);
                    msgBuilder.AppendLine("HomeAddress.State: " + contact.HomeAddress.State);
                    msgBuilder.AppendLine("HomeAddress.Street: " + contact.HomeAddress.Street);
                    innerCount = 1;
                    foreach (var item in contact.HomePhones)
                    {
                        msgBuilder.AppendLine("homephone" + innerCount.ToString() + " : " + item);
                        innerCount++;
                    }
                    msgBuilder.AppendLine("Id: " + contact.Id);
                    innerCount = 1;
                    foreach (var item in contact.ImAddresses)
                    {
                        msgBuilder.AppendLine("imaddress" + innerCount.ToString() + " : " + item);
                        innerCount++;
                    }
                    msgBuilder.AppendLine("Initials: " + contact.Initials);
                    msgBuilder.AppendLine("JobTitle: " + contact.JobTitle);
                    msgBuilder.AppendLine("LastModifiedDateTime: " + contact.LastModifiedDateTime);
                    msgBuilder.AppendLine("Manager: " + contact.Manager);
                    msgBuilder.AppendLine("MiddleName: " + contact.MiddleName);
                    msgBuilder.AppendLine("MobilePhone: " + contact.MobilePhone);
                    msgBuilder.AppendLine("NickName: " + contact.NickName);
                    msgBuilder.AppendLine("OfficeLocation: " + contact.OfficeLocation);
                    msgBuilder.AppendLine("OtherAddress.AdditionalData: " + contact.OtherAddress.AdditionalData?.ToString());
                    msgBuilder.AppendLine("OtherAddress.City: " + contact.OtherAddress.City);
                    msgBuilder.AppendLine("OtherAddress.CountryOrRegion: " + contact.OtherAddress.CountryOrRegion);
                    msgBuilder.AppendLine("OtherAddress.PostalCode: " + contact.OtherAddress.PostalCode);
                    msgBuilder.AppendLine("OtherAddress.State: " + contact.OtherAddress.State);
                    msgBuilder.AppendLine("OtherAddress.Street: " + contact.OtherAddress.Street);
                    msgBuilder.AppendLine("ParentFolderId: " + contact.ParentFolderId);
                    msgBuilder.AppendLine("PersonalNotes: " + contact.PersonalNotes);
                    msgBuilder.AppendLine("Profession: " + contact.Profession);
                    msgBuilder.AppendLine("SpouseName: " + contact.SpouseName);
                    msgBuilder.AppendLine("Surname: " + contact.Surname);
                    msgBuilder.AppendLine("Title: " + contact.Title);
                    msgBuilder.AppendLine("YomiCompanyName: " + contact.YomiCompanyName);
                    msgBuilder.AppendLine("YomiGivenName: " + contact.YomiGivenName);
                    msgBuilder.AppendLine("YomiSurname: " + contact.YomiSurname);
                }

                // The call for the next page is not awaited, so this method can return before the
                // following pages have been processed.
                if (contacts.NextPageRequest != null)
                {
                    GetContacts(contacts.NextPageRequest, logger);
                }
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);
            }

            return "";
        }

        /// <summary>
        /// Replaces the '@'-prefixed Outlook master categories with one category per given name. A
        /// null color factory ends the method at once, without checking the client or deleting
        /// anything.
        /// </summary>
        public static async Task SyncCategories(List<string> a_xphoneCategories, System.Func<Nullable< CategoryColor >> a_fnColorCreator, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                var fnColorCreator = a_fnColorCreator;
                if (fnColorCreator == null)
                    return;

                #region Parse stuff

                if (GraphClientHelperManager2.GetInstance(logger).GraphClient == null)
                {
                    throw new Exception("ServiceClient is null");
                }

                // An empty or null list throws and is logged, which means the existing '@'
                // categories are only removed when at least one new name is given.
                if (a_xphoneCategories == null || a_xphoneCategories.Count == 0)
                {
                    throw new Exception("Office365CategoryData Data is null");
                }

                var graphClientHelperManager = GraphClientHelperManager2.GetInstance(logger);
                #endregion

                // Removing first keeps the set of '@' categories equal to the given list, instead
                // of piling up categories left over from earlier runs.
                await RemoveXPhoneCategories(logger);

                foreach (string s_category in a_xphoneCategories)
                {
                    // The '@' prefix added here is the marker RemoveXPhoneCategories looks for, so
                    // the two methods must use the same character. The color factory is called
                    // once per category; for a list of three names, three colors are requested.
                    var newOL_category = new OutlookCategory()
                    {
                        DisplayName = '@' + s_category,
                        Color = fnColorCreator()
                    };

                    // The catch sits outside the loop, so if one add throws, the names after it
                    // are not created.
                    await graphClientHelperManager.GraphClient.Me.Outlook.MasterCategories.Request().AddAsync(newOL_category);
                }
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);
            }
        }

        /// <summary>
        /// Deletes every Outlook master category whose display name starts with '@'. Each delete is
        /// guarded on its own, so one failure is logged and the loop goes on with the next
        /// category.
        /// </summary>
        public static async Task RemoveXPhoneCategories(IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {

                if (GraphClientHelperManager2.GetInstance(logger).GraphClient == null)
                {
                    throw new Exception("ServiceClient is null");
                }
                var graphClientHelperManager = GraphClientHelperManager2.GetInstance(logger);
                var existingCategories = await graphClientHelperManager.GraphClient.Me.Outlook.MasterCategories.Request().GetAsync();

                foreach (var outlookCategory in existingCategories)
                {
                    try
                    {
                        // A null or empty display name throws when its first character is read;
                        // the inner catch logs it and the loop continues.
                        if (outlookCategory.DisplayName[0] == '@')
                        {
                            await graphClientHelperManager.GraphClient.Me.Outlook.MasterCategories[outlookCategory.Id].Request().DeleteAsync();
                        }
                    }
                    catch (Exception p_ex)
                    {
                        logger.ERROR(p_ex, null, ATLogLevel.Error);
                    }
                }
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);

            }
        }
        #endregion


        #region Mailbox User Helper and Checks
        /// <summary>
        /// Returns true when Office365MailboxSettings.ShowMailboxUser succeeds; otherwise it shows
        /// a blocking message box and returns false, so it needs a UI thread that can show a
        /// dialog.
        /// </summary>
        public static bool ShowMailboxUser(Microsoft.Graph.GraphServiceClient a_serviceClient,  CALBEREL.Atlas.Log.IATLog a_log)
        {
            if (Office365MailboxSettings.ShowMailboxUser(a_serviceClient, a_log))
                return true;

            MessageBox.Show("Unable to retrieve current mailbox user...");

            return false;
        }

        /// <summary>
        /// Returns true only when both addresses are non-blank and equal ignoring case, for example
        /// User and USER. A blank address returns false without logging anything.
        /// </summary>
        public static bool CheckConfiguredVsLoggedInUser(string a_mailConfigured, string a_mailLoggedIn, IATLog a_log)
        {
            if (string.IsNullOrWhiteSpace(a_mailConfigured))
                return false;

            if (string.IsNullOrWhiteSpace(a_mailLoggedIn))
                return false;

            IATLog logger = ATLogVerifier.Verify(a_log);
            // The third argument asks string.Compare for a case-insensitive, culture-sensitive
            // comparison.
            if (0 != string.Compare(a_mailConfigured, a_mailLoggedIn, true))
            {
                // A mismatch is logged only at Debug level; going on with the logged-in address is
                // left to the caller.
                logger.INFO("Mail configured " + a_mailConfigured + " does not match mail of logged in user " + a_mailLoggedIn + ". Will proceed with mail of logged in user...", null, ATLogLevel.Debug);
                return false;
            }

            return true;
        }

        #endregion

        #region User Settings
        /// <summary>
        /// Checks a settings object in a fixed order (not null, a non-empty user GUID, a non-blank
        /// email) and stops at the first failure with a warning, so only one reason is logged per
        /// call.
        /// </summary>
        public static bool AreUserSettingsValid(ClientSyncCalendarUserData clientSyncUser, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (null == clientSyncUser)
            {
                logger.WARNING(()=>
                {
                    return "Invalid argument(ClientSyncCalendarUserData == null).";
                }
                , ATLogLevel.Warning);
                return false;
            }

            var guid = clientSyncUser.UserGuid;
            if (ATGuid.EmptyGuid() == guid)
            {
                logger.WARNING(() =>
                {
                    return "Invalid userGuid == EmptyGuid.";
                }
                , ATLogLevel.Warning);
                return false;

            }

            if (string.IsNullOrWhiteSpace(clientSyncUser.Email))
            {
                logger.WARNING(() =>
                {
                    return "Invalid Email == null or empty.";
                }
                , ATLogLevel.Warning);
                return false;
            }

            return true;

        }

        public const string DefaultAccount = "Me";
        /// <summary>
        /// A relative path with backslash separators, joined onto LocalApplicationData by
        /// GetUserLocalDirectory.
        /// </summary>
        public const string CalendarUserDataDir = "calberel\\o365\\settings";
        /// <summary>
        /// WriteDefaultCalendarUserData always writes under this name, while
        /// ReadDefaultCalendarUserData reads whatever file name its caller passes.
        /// </summary>
        public const string DefaultCalendarUserDataFile = "DefaultCalendarUserData.xml";
        public const string DefaultCalendarUserDataFile2 = "XpClientSyncOffice365Calendar.user.xml";


        /// <summary>
        /// Loads the settings XML named by a_fileName from the per-user settings folder and parses
        /// it. Each failure (empty name, missing folder or file, unreadable or empty file, invalid
        /// XML, exception) returns null, and every case except the first two is logged as a
        /// warning.
        /// </summary>
        public static ClientSyncCalendarUserData ReadDefaultCalendarUserData(string a_fileName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (string.IsNullOrEmpty(a_fileName))
                return null;

            try
            {
                // Passing true makes the folder get created when it is missing; null means the
                // folder could not be found or created.
                string userDir = GetUserLocalDirectory(CalendarUserDataDir, true, logger);
                if (string.IsNullOrWhiteSpace(userDir))
                {
                    //Fallback
                    userDir = GetLocalDirectory(CalendarUserDataDir, logger);
                    // The method returns null here whatever GetLocalDirectory found.
                    return null;
                }

                string fileFullPath = Path.Combine(userDir, a_fileName);
                if (!File.Exists(fileFullPath))
                {
                    logger.WARNING("Settings file " + fileFullPath + " not found. Cannot read user data.", null, ATLogLevel.Warning);
                    return null;
                }

                string xmlData;
                //Datei lesen
                if (!ReadFile(fileFullPath, out xmlData))
                {
                    logger.WARNING("Read settings file " + fileFullPath + " failed. Cannot read user data.", null, ATLogLevel.Warning);
                    return null;
                }

                ClientSyncCalendarUserData c_clientSyncUser = ClientSyncCalendarUserData.FromXml(xmlData);
                if (null == c_clientSyncUser)
                {
                    logger.WARNING("Convert settings file " + fileFullPath + " failed. Xml data is invalid.", null, ATLogLevel.Warning);
                    return null;
                }

                return c_clientSyncUser;
            }
            catch (Exception p_ex)
            {
                logger.WARNING(p_ex, null, ATLogLevel.Warning);
            }
            return null;

        }

        /// <summary>
        /// Serializes the settings and writes them to DefaultCalendarUserDataFile in the per-user
        /// settings folder, creating the folder when needed. Returns false for null data, empty
        /// XML, a folder that cannot be made, or a write error.
        /// </summary>
        public static bool WriteDefaultCalendarUserData(ClientSyncCalendarUserData userData, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                if (null == userData)
                    return false;

                string xmlData = userData.ToXml();
                if (string.IsNullOrWhiteSpace(xmlData))
                    return false;

                string userDir = GetUserLocalDirectory(CalendarUserDataDir, true, logger);
                if (string.IsNullOrWhiteSpace(userDir))
                    return false;

                var fileFullPath = Path.Combine(userDir, DefaultCalendarUserDataFile);
                // WriteText overwrites any existing file, so the previous settings are replaced as
                // a whole.
                if (!WriteText(fileFullPath, xmlData))
                {

                    logger.WARNING("Write settings file " + fileFullPath + " failed.", null, ATLogLevel.Warning);
                    return false;
                }
                return true;
            }
            catch (Exception p_ex)
            {
                logger.WARNING(p_ex, null, ATLogLevel.Warning);
            }
            return false;
        }
        #endregion

        #region Appointments

        /// <summary>
        /// Passes a non-null appointment list to the output and returns that output's result,
        /// logging the count and elapsed time at Debug level. A null list returns false without
        /// calling the output.
        /// </summary>
        protected static bool SendAppointments(IAppointmentDataOutput sender, CalendarAppointmentListData calendarAppointmentListData, Stopwatch sw, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {

                if (null != calendarAppointmentListData)
                {
                    bool bRet = sender.SendAppointments(calendarAppointmentListData);
                    // The stopwatch is optional; without one the log shows 0ms. Its value is read
                    // after the send, so the elapsed time includes sending.
                    long ms = null == sw ? 0 : sw.ElapsedMilliseconds;
                    logger.INFO(string.Format("Loaded {0} appointments in {1}ms", calendarAppointmentListData.GetCountSafe(), ms), null, ATLogLevel.Debug);
                    return bRet;
                }
                return false;
            }
            catch (Exception p_ex)
            {
                logger.WARNING(p_ex, null, ATLogLevel.Warning);
            }
            return false;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Maps settings to a GraphUser carrying the user GUID and email; null input gives null.
        /// </summary>
        public static GraphUser Convert(ClientSyncCalendarUserData userData)
        {
            if (null == userData)
                return null;

            return new GraphUser(userData.UserGuid, true)
            {
                Mail = userData.Email,
            };
        }

        #region Calendar input/output types

        /// <summary>
        /// Maps the output option to output-type flags: Both yields UserPresence combined with
        /// XMLFile, and any value not listed maps to Disabled.
        /// </summary>
        public static CalendarSyncOutputType Convert(O365OutputOptions outputOptions)
        {
            switch(outputOptions)
            {
                case O365OutputOptions.WriteFile:
                    return CalendarSyncOutputType.XMLFile;
                case O365OutputOptions.ServerSend:
                    return CalendarSyncOutputType.UserPresence;
                case O365OutputOptions.Both:
                    return CalendarSyncOutputType.UserPresence | CalendarSyncOutputType.XMLFile;
                default:
                    return CalendarSyncOutputType.Disabled;
            }
        }

        #endregion

        #region filesystem
        /// <summary>
        /// Builds a path under the user's LocalApplicationData. A blank subdirectory returns that
        /// root as is. Otherwise, with a_createIfNecessary true, the path is returned only if it
        /// exists or can be created, and null otherwise; with false it is returned without any
        /// check.
        /// </summary>
        protected static string GetUserLocalDirectory(string a_localSubdir, bool a_createIfNecessary, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                if (string.IsNullOrWhiteSpace(a_localSubdir))
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }

                // For example, CalendarUserDataDir gives the LocalApplicationData path followed by
                // calberel\o365\settings.
                var subDirFullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), a_localSubdir);

                if (a_createIfNecessary)
                {
                    if (ExistsDirectory(subDirFullPath))
                        return subDirFullPath;

                    return null;
                }

                return subDirFullPath;
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);
            }


            return null;
        }

        /// <summary>
        /// Resolves a directory next to the executing assembly. With a subdirectory, that folder is
        /// created when missing, and null is returned if that fails.
        /// </summary>
        protected static string GetLocalDirectory(string a_subdir, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                // CodeBase is a file URI; treating it as a path leaves a file:\ prefix on the
                // folder, which the Replace below strips so a plain drive path remains.
                String baseDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                if (string.IsNullOrEmpty(baseDir))
                {
                    return null;
                }
                baseDir = baseDir.Replace("file:\\", "");

                if (string.IsNullOrEmpty(a_subdir))
                {
                    return baseDir;
                }

                var subDirFullPath = Path.Combine(baseDir, a_subdir);
                if (ExistsDirectory(subDirFullPath))
                    return subDirFullPath;
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);
            }

            return null;
        }

        /// <summary>
        /// Despite its name, this creates the directory when it is missing and then returns true;
        /// false comes only from an empty path or a failed check or create, which is logged.
        /// </summary>
        protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
        {
            if (string.IsNullOrEmpty(a_dir))
                return false;

            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                var dataDirFullPath = a_dir;
                if (Directory.Exists(dataDirFullPath))
                    return true;

                Directory.CreateDirectory(dataDirFullPath);
                return true;
            }
            catch (Exception p_ex)
            {
                logger.ERROR(p_ex, null, ATLogLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Writes the text to a new or truncated file and returns whether it worked; exceptions are
        /// swallowed without logging, so callers log the failure.
        /// </summary>
        protected static bool WriteText(string a_fullPath, string a_data)
        {
            try
            {
                using (StreamWriter outputFile = File.CreateText(a_fullPath))
                {
                    outputFile.Write(a_data);
                    outputFile.Close();
                }

                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        /// <summary>
        /// Reads the whole file into a_data, which stays null on every failure. It returns true
        /// only for non-empty content, so an empty file and an I/O error both return false.
        /// </summary>
        protected static bool ReadFile(string a_fullPath, out string a_data)
        {
            a_data = null;

            try
            {
                using (StreamReader sr = File.OpenText(a_fullPath))
                {
                    string content = sr.ReadToEnd();
                    sr.Close();

                    if (!string.IsNullOrEmpty(content))
                    {
                        a_data = content;
                        return true;
                    }

                }
            }
            catch { }

            return false;

        }
        #endregion
        #endregion

    }
}
