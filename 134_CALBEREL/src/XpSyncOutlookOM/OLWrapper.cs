/*
 * Opens Outlook's default calendar through late-bound COM calls and returns its items sorted by
 * start time, along with an email read from the application object. OpenCalendarItems starts
 * Outlook through StartOutlook. It then walks from the application to the MAPI namespace, to the
 * calendar folder, to its Items. IsOutlookRunning checks the process list on its own. Failures are
 * logged and become null or false results instead of exceptions.
 */
using CALBEREL.XpSyncOutlookOM.CalendarListing;
using System;
using System.Linq;
using System.Reflection;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace CALBEREL.XpSyncOutlookOM
{
    public class OLWrapper : OutlookFunctions
    {
        public const string _moduleName = "OLWrapper";
        /// <summary>
        /// Protected, so only derived classes can construct it; the members shown are all static.
        /// </summary>
        protected OLWrapper() { }

        /// <summary>
        /// Returns (null, null) when Outlook cannot be created or any COM call throws; otherwise
        /// the tuple holds the live Items collection and the email.
        /// </summary>
        protected static (object calendarItems, string createdByEmail) OpenCalendarItems()
        {
            object outlookApplication = null;
            object nameSpace = null;
            object folder = null;
            object items = null;

            try
            {
                Logger.INFO("Create new object Outlook.Application");
                outlookApplication = StartOutlook();

                if (outlookApplication == null)
                {
                    Logger.ERROR("Failed to create instance of Outlook.Application");
                    return (null, null);
                }

                string createdByEmail = outlookApplication.GetEmailSafe();

                nameSpace = outlookApplication.GetType()
                                              .InvokeMember("GetNamespace",
                                                            BindingFlags.InvokeMethod,
                                                            null,
                                                            outlookApplication,
                                                            new object[] { "MAPI" });

                Logger.INFO("CalendarItems(): nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar)");
                // The enum is cast to int because the late-bound InvokeMember call passes plain
                // objects.
                folder = nameSpace.GetType()
                                  .InvokeMember("GetDefaultFolder",
                                                BindingFlags.InvokeMethod,
                                                null,
                                                nameSpace,
                                                new object[] { (int)Outlook.OlDefaultFolders.olFolderCalendar });

                Logger.INFO("CalendarItems(): nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar)");
                items = folder.GetType()
                              .InvokeMember("Items",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            folder,
                                            new object[] { });

                Logger.INFO("CalendarItems(): nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar)");
                // Sort reorders the same Items object in place, so later iteration yields
                // appointments in ascending Start order.
                items.GetType()
                    .InvokeMember("Sort",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    items,
                                    new object[] { "Start" });

                Logger.INFO("CalendarItems(): nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar)");

                return (items, createdByEmail);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            finally
            {
                // Runs on success as well as failure, after the return value has been built; items
                // is left out so the returned collection is not released here.
                ReleaseComObjectSafe(outlookApplication, nameSpace, folder);
            }

            // Reached only when an exception was caught above.
            return (null, null);
        }

        public static object StartOutlook()
        {
            try
            {
                // A null type means the ProgID is not registered, which the else branch logs.
                Type outlookType = Type.GetTypeFromProgID("Outlook.Application");

                if (outlookType != null)
                {
                    object outlookInstance = Activator.CreateInstance(outlookType);
                    return outlookInstance;
                }
                else
                {
                    Logger.ERROR($"{_moduleName}.{MethodBase.GetCurrentMethod().Name} {"Failed to get type from prog id 'Outlook.Application'"}");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return null;
        }

        public static bool IsOutlookRunning()
        {
            bool isRunning = false;

            try
            {
                var outlookWindows = System.Diagnostics.Process.GetProcessesByName("outlook");
                // Count() > 0 guards the [0] access, and only the first matching process is
                // checked. Reading MainModule can throw, and the catch then leaves the result
                // false.
                isRunning = outlookWindows.Count() > 0 && outlookWindows[0].MainModule.ModuleName.ToLower() == "outlook.exe";
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return isRunning;
        }
    }
}
