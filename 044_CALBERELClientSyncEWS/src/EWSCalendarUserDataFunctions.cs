/*
 * Validates calendar user data and stores or loads it as an XML file in a per-user directory below
 * a given settings subdirectory. Reads and writes check their arguments, resolve the directory
 * through GetUserLocalDirectory from EWSFile, then pair ReadFile or WriteText with
 * EWSCalendarUserData.FromXml or ToXml. Failures end as null or false rather than propagating,
 * many with a logged warning. The short overloads fix the subdirectory to one of the two settings
 * folders declared in EWSClientSyncDefines.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.Log;
using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace CALBEREL.ClientSync.EWS
{
    public class EWSCalendarUserDataFunctions : EWSFile
    {
        /// <summary>
        /// Nested so that callers reach the EWSClientSyncDefines constants as Defines.&lt;name&gt;
        /// through this class.
        /// </summary>
        public class Defines : EWSClientSyncDefines
        {
        }

        /// <summary>
        /// Requires a non-null object, a UserGuid different from ATGuid.EmptyGuid(), and an Email
        /// with non-whitespace text; TenantId and UserName are not checked. Each failed check logs
        /// one warning and returns false.
        /// </summary>
        public static bool AreUserSettingsValid(EWSCalendarUserData clientSyncUser, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            if (clientSyncUser == null)
            {
                logger.WARNING(() =>
                {
                    return "Invalid argument(ClientSyncCalendarUserData == null).";
                });
                return false;
            }

            ATGuid userGuid = clientSyncUser.UserGuid;
            if (ATGuid.EmptyGuid() == userGuid)
            {
                logger.WARNING(() =>
                {
                    return "Invalid userGuid == EmptyGuid.";
                });
                return false;
            }

            if (String.IsNullOrWhiteSpace(clientSyncUser.Email))
            {
                logger.WARNING(() =>
                {
                    return "Invalid Email == null or empty.";
                });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null, never an exception, on every failure: bad arguments, no user directory, a
        /// missing or unreadable file, or XML that FromXml can't parse.
        /// </summary>
        public static EWSCalendarUserData ReadCalendarUserData(string userDataSubdir, string a_fileName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (String.IsNullOrEmpty(a_fileName))
            {
                logger.WARNING("InvalidParameter: fileName == null.");
                return null;
            }
            if (String.IsNullOrWhiteSpace(userDataSubdir))
            {
                logger.WARNING("InvalidParameter: userDataSubdir == null.");
                return null;
            }
            try
            {
                // Every read and write here passes true to GetUserLocalDirectory; an empty result
                // ends the call without a warning.
                string userDir = GetUserLocalDirectory(userDataSubdir, true, logger);
                if (String.IsNullOrWhiteSpace(userDir))
                {
                    string dir = GetLocalDirectory(userDataSubdir, logger);
                    return null;
                }
                string fp = Path.Combine(userDir, a_fileName);
                if (!File.Exists(fp))
                {
                    logger.WARNING("Settings file " + fp + " not found. Cannot read user data.");
                    return null;
                }
                string xml;
                if (!ReadFile(fp, out xml))
                {
                    logger.WARNING("Read settings file " + fp + " failed. Cannot read user data.");
                    return null;
                }
                // FromXml returns null only for unparsable text, so a well-formed file missing
                // some elements still counts as success here; AreUserSettingsValid is the separate
                // check for required fields.
                EWSCalendarUserData oUserData = EWSCalendarUserData.FromXml(xml);
                if (oUserData == null)
                {
                    logger.WARNING("Convert settings file " + fp + " failed. Xml data is invalid.");
                    return null;
                }
                return oUserData;
            }
            catch (System.Exception ex)
            {
                logger.WARNING(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns true only after WriteText reports success; a null userData, empty XML or missing
        /// user directory returns false without logging.
        /// </summary>
        public static bool WriteCalendarUserData(string userDataSubdir, string a_fileName, EWSCalendarUserData userData, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (String.IsNullOrEmpty(a_fileName))
            {
                logger.WARNING("InvalidParameter: fileName == null.");
                return false;
            }
            if (String.IsNullOrWhiteSpace(userDataSubdir))
            {
                logger.WARNING("InvalidParameter: userDataSubdir == null.");
                return false;
            }

            try
            {
                if (userData == null)
                {
                    return false;
                }
                string xml = userData.ToXml();
                if (String.IsNullOrWhiteSpace(xml))
                {
                    return false;
                }
                string userDir = GetUserLocalDirectory(userDataSubdir, true, logger);
                if (String.IsNullOrWhiteSpace(userDir))
                {
                    return false;
                }
                string fp = Path.Combine(userDir, a_fileName);
                if (!WriteText(fp, xml))
                {
                    logger.WARNING("Write settings file " + fp + " failed.");
                    return false;
                }

                return true;
            }

            catch (System.Exception ex)
            {
                logger.WARNING(ex);
            }

            return false;
        }

        /// <summary>
        /// The overloads without a suffix use CalendarUserDataDir and those ending in 2 use
        /// CalendarUserDataDir2, so data written through one pair is read back only through the
        /// same pair.
        /// </summary>
        public static bool WriteCalendarUserData(string a_fileName, EWSCalendarUserData userData, IATLog a_logger)
        {
            return WriteCalendarUserData(Defines.CalendarUserDataDir, a_fileName, userData, a_logger);
        }

        public static bool WriteCalendarUserData2(string a_fileName, EWSCalendarUserData userData, IATLog a_logger)
        {
            return WriteCalendarUserData(Defines.CalendarUserDataDir2, a_fileName, userData, a_logger);
        }

        public static EWSCalendarUserData ReadCalendarUserData(string a_fileName, IATLog a_logger)
        {
            return ReadCalendarUserData(Defines.CalendarUserDataDir, a_fileName, a_logger);
        }

        public static EWSCalendarUserData ReadCalendarUserData2(string a_fileName, IATLog a_logger)
        {
            return ReadCalendarUserData(Defines.CalendarUserDataDir2, a_fileName, a_logger);
        }
    }
}
