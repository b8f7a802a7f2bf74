/*
 * Provides three independent Outlook helpers. One reads a per-user registry flag that tells
 * whether form registration is running, one writes a modification date string under another
 * per-user key, and one collects name/colour pairs of the categories in the current Outlook
 * session that Is_XPhone_Category accepts. The methods share no state except the two log events,
 * which callers subscribe to for errors and debug detail. Each method catches its own exceptions,
 * reports them through Out_Log_Error, and closes or releases the registry key or COM objects it
 * opened in a finally block.
 */
using AddinOutlookApp.Sync.Extensions;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using Exception = System.Exception;

namespace AddInOutlookApp.Sync.UpdateMasterCategories
{
   class UpdateMasterCategoriesHelper
    {
        const string LogPrefix = "AddinOutlookApp.Sync.UpdateMasterCategoriesHelper";

      /// <summary>
      /// Triggered, when error occured during the process.
      /// </summary>
      public event Action<string> Out_Log_Error;

      /// <summary>
      /// Triggered, when there is detailed info.
      /// </summary>
      public event Action<string> Out_Log_Debug;

      /// <summary>
      /// Checks, whether an assignment registration is in progress
      /// </summary>
      /// <returns>true, if assignment registration is in progress, od.w. false</returns>
      public bool IsOLFormsRegistrationRunning()
      {
         // This prefix is used instead of the class LogPrefix, so this method's log lines carry
         // their own tag.
         const string MethodLogPrefix = "AddinOutlookApp.Sync.IsOLFormsRegistrationRunning";

         RegistryKey regKeyXPhoneOlAssignment = null;

         bool res = false;

         try
         {
            // OpenSubKey opens read-only and returns null for a missing key, which counts as "not
            // running" rather than as an error.
            regKeyXPhoneOlAssignment = Registry.CurrentUser.OpenSubKey("Software\\CALBEREL\\XPhone50\\Outlook");
            if (regKeyXPhoneOlAssignment == null)
            {
               Out_Log_Debug?.Invoke(MethodLogPrefix +
                                    " 'HKCU\\Software\\CALBEREL\\XPhone50\\Outlook' does not exists or operation to open RegKey failed. No registration is running.");
               return false;
            }

            var val = regKeyXPhoneOlAssignment.GetValue("RegisterForms");
            if (val == null)
            {
               Out_Log_Debug?.Invoke(MethodLogPrefix +
                                    " value 'RegisterForms' from 'HKCU\\Software\\CALBEREL\\XPhone50\\Outlook' does not exists. No registration is running.");
               return false;
            }

            var value = val.ToString();
            // Only the text "1" means running: a DWORD 1 also becomes "1" through ToString, while
            // "true" or "01" give false.
            res = value == "1";
            Out_Log_Debug?.Invoke(MethodLogPrefix + " RegisterForms value: " + value);
         }
         catch (Exception ex)
         {
            // res keeps the value it had when the exception occurred, which is true only if a
            // debug subscriber threw after the assignment.
            Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", MethodLogPrefix, ex));
         }
         finally
         {
            regKeyXPhoneOlAssignment?.Close();
         }

         return res;
      }

      /// <summary>
      /// Writes the new modification date into the Registry.
      /// </summary>
      public void UpdatePatternLastModificationDateInRegistry(string a_lastModificationDate)
      {
         RegistryKey regKeyXPhoneOlAssignment = null;
         try
         {
            // CreateSubKey opens the key writable and creates it if missing, so the first write
            // succeeds. This path differs from the key read by IsOLFormsRegistrationRunning.
            regKeyXPhoneOlAssignment = Registry.CurrentUser.CreateSubKey("Software\\CALBEREL\\XPhone50\\UserPresence\\Outlook");
            // The date is stored unchanged as a string value; its format is not checked here.
            regKeyXPhoneOlAssignment?.SetValue("AppointmentPatternsModificationDateUTC", a_lastModificationDate);

         }
         catch (Exception ex)
         {
            Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, ex));
         }
         finally
         {
            regKeyXPhoneOlAssignment?.Close();
         }
      }

      /// <summary>
      /// Gets the collection of the categories and their colors .
      /// </summary>
      /// <returns>A list of pairs of category - color</returns>
      public List<KeyValuePair<string, OlCategoryColor>> GetOlCatgeforyColors()
        {
           Microsoft.Office.Interop.Outlook.NameSpace olNameSpace = null;
           Categories olCategories = null;

            // Created before the try so callers get an empty or partly filled list, never null,
            // when reading categories fails.
            List<KeyValuePair<string, OlCategoryColor>> cateories_2_Colors = new List<KeyValuePair<string, OlCategoryColor>>();

         try
         {
            Out_Log_Debug?.Invoke(LogPrefix + " ### START ###");
            olNameSpace = AddinOutlookApp.AddinModule.CurrentInstance.OutlookApp.Session;
            olCategories = olNameSpace.Categories;

            // Iterate calls the callback for each category with its index. Matching categories are
            // added in iteration order, and duplicate names are kept as separate pairs.
            olCategories.Iterate((olCategory, index) =>
            {
               if (olCategory.Is_XPhone_Category())
               {
                  cateories_2_Colors.Add(new KeyValuePair<string, OlCategoryColor>(olCategory.Name, olCategory.Color));
               }
            });

            var output = new StringBuilder();

            // Each pair becomes one line, for example 'Name' - 'olCategoryColorRed', since the
            // enum prints its member name.
            cateories_2_Colors.ForEach(x => output.AppendLine(string.Format("'{0}' - '{1}'", x.Key, x.Value)));
            Out_Log_Debug?.Invoke(string.Format("{0} used colors: {1}", LogPrefix, output));
                Out_Log_Debug?.Invoke(LogPrefix + " ### FINISHED ###");
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, ex));
            }
            finally
            {
            // release interop objects
                ReleaseComObjectSafe.Execute(olNameSpace, olCategories);
            }

            return cateories_2_Colors;
        }
    }
}
