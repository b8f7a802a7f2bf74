/*
 * Adds one Outlook master category per appointment pattern name through the Redemption helper. It
 * opens MAPI utilities, resolves the current profile, logs on a session with it, then adds each
 * name prefixed with '@' together with a color. The color comes from the supplied name-to-color
 * pairs when the prefixed name is found there, otherwise from a fixed rotation of the Outlook
 * category colors. Each setup step that reports failure ends the run early, and the session,
 * utilities and category list are handed to the release helper in finally on every path. Category
 * lists are read before and after the additions only for logging.
 */
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas;
using System;
using System.Collections.Generic;
using System.Linq;
using static Microsoft.Office.Interop.Outlook.OlCategoryColor;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.Sync.UpdateMasterCategories
{
    internal class CreateOLXPhoneCategories
    {
        /// <summary>
        /// The 26 OlCategoryColor values, olCategoryColorNone included, taken in order by
        /// GetRandomColor; the position carries over between calls on the same instance.
        /// </summary>
        readonly List<Outlook.OlCategoryColor> m_randomColors;
        int m_randomColorIndex;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        public CreateOLXPhoneCategories()
        {
            m_randomColors = Create_Random_Colors();
            m_randomColorIndex = 0;
        }

        private static List<Outlook.OlCategoryColor> Create_Random_Colors()
        {
            //http://msdn.microsoft.com/en-us/library/office/ff864990(v=office.15).aspx
            return new List<Outlook.OlCategoryColor>
            {
                olCategoryColorBlack,
                olCategoryColorBlue,
                olCategoryColorDarkBlue,
                olCategoryColorDarkGray,
                olCategoryColorDarkGreen,
                olCategoryColorDarkMaroon,
                olCategoryColorDarkOlive,
                olCategoryColorDarkOrange,
                olCategoryColorDarkPeach,
                olCategoryColorDarkPurple,
                olCategoryColorDarkRed,
                olCategoryColorDarkSteel,
                olCategoryColorDarkTeal,
                olCategoryColorDarkYellow,
                olCategoryColorGray,
                olCategoryColorGreen,
                olCategoryColorMaroon,
                olCategoryColorNone,
                olCategoryColorOlive,
                olCategoryColorOrange,
                olCategoryColorPeach,
                olCategoryColorPurple,
                olCategoryColorRed,
                olCategoryColorSteel,
                olCategoryColorTeal,
                olCategoryColorYellow
            };
        }

        /// <summary>
        /// Errors are logged, not thrown. A null or empty a_patternList does nothing, and a null
        /// a_category2Colors gives every category a rotation color.
        /// </summary>
        public void In_ExecuteRedemption(List<string> a_patternList, IEnumerable<KeyValuePair<string, Outlook.OlCategoryColor>> a_category2Colors)
        {
            string categoryName = string.Empty;
            object rdoSession = null;
            object rdmpMapiUtils = null;
            object categories = null;
            string profile = string.Empty;

            try
            {
                this.Out_Log_Debug?.Invoke($"{LogPrefix} ### START ###");

                if (null == a_patternList ||
                    !a_patternList.Any())
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} a_patternList is null or empty - cancel.");
                    return;
                }

                // Each Try_ helper hands its result to the setter lambda and returns false on
                // failure, with the error callback writing a warning; returning here still runs
                // the finally release.
                if (!Redemption.Try_MAPIUtils_Create(
                    (x) => rdmpMapiUtils = x,
                    (ex) => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return;
                }

                if (!Redemption.Try_MAPIUtils_GetCurrentProfileName(
                    rdmpMapiUtils,
                    x => profile = x,
                    ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return;
                }

                // An empty profile name stops the run before any session is created.
                if (string.IsNullOrEmpty(profile))
                {
                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("No current Outlook profile");
                    return;
                }

                if (!Redemption.Try_RDOSession_Create(
                    (x) => rdoSession = x,
                    (ex) => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return;
                }

                if (!Redemption.Try_RDOSession_Logon(rdoSession, profile, (ex) => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return;
                }

                // The result is not checked: if nothing usable comes back, the as cast yields null
                // and the listing is skipped.
                Redemption.Try_MAPIUtils_GetCategoryNames(rdoSession, (x) => categories = x, (ex) => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex));
                var olCategories = categories as List<string>;
                if (null != olCategories)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} ### Existing olCategories: ###");
                    foreach (var olCategory in olCategories)
                    {
                        this.Out_Log_Debug?.Invoke($"{LogPrefix} '{olCategory}'");
                    }
                }

                this.Out_Log_Debug?.Invoke($"{LogPrefix} ### Create OLCategories: ###");
                foreach (var patternName in a_patternList)
                {
                    // The '@' prefix marks the category; for example pattern 'Busy' becomes
                    // '@Busy', and this prefixed name is what is looked up in a_category2Colors.
                    categoryName = $"@{patternName}";
                    // FirstOrDefault on KeyValuePair returns a pair with a null Key when nothing
                    // matches, so a non-null Key means the name was found; with no match or a null
                    // map, GetRandomColor supplies the color.
                    Outlook.OlCategoryColor color = a_category2Colors?.FirstOrDefault(cat2Col => cat2Col.Key == categoryName).Key != null
                            ? a_category2Colors.FirstOrDefault(cat2Col => cat2Col.Key == categoryName).Value
                            : GetRandomColor();

                    this.Out_Log_Debug?.Invoke($"{LogPrefix} Invoke Categories.Add() Name: '{categoryName}' Color '{color}'");
                    // Wrapped per category so one failing add does not stop the remaining names.
                    try
                    {
                        Redemption.Try_MAPIUtils_AddCategory(rdoSession, categoryName, color, (ex) => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex));
                    }
                    catch (Exception ex)
                    {
                        this.Out_Log_Error?.Invoke($"{LogPrefix} Exception occured attempt to add Category '{categoryName}' - Exception: {ex}");
                    }
                }

                this.Out_Log_Debug?.Invoke($"{LogPrefix} ### Categories after update: ###");
                Redemption.Try_MAPIUtils_GetCategoryNames(rdoSession, (x) => categories = x, (ex) => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex));
                olCategories = categories as List<string>;
                if (null != olCategories)
                {
                    foreach (var olCategory in olCategories)
                    {
                        this.Out_Log_Debug?.Invoke($"{LogPrefix} '{olCategory}'");
                    }
                }

                this.Out_Log_Debug?.Invoke($"{LogPrefix} ### FINISHED ###");
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(rdoSession, rdmpMapiUtils, categories);
            }
        }

        /// <summary>
        /// Returns colors in list order and wraps around: the 26th call returns Yellow and leaves
        /// the index at 26, so the next call resets it to 0 and returns Black.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.OlCategoryColor GetRandomColor()
        {
            if (m_randomColorIndex >= m_randomColors.Count)
            {
                m_randomColorIndex = 0;
            }

            return m_randomColors[m_randomColorIndex++];
        }

        const string LogPrefix = "AddinOutlookApp.Sync.CreateOLXPhoneCategories";
    }
}
