/*
 * Decides whether Outlook's master categories need updating by checking that every valid
 * appointment pattern name already exists as a marked category in the current Outlook session.
 * In_Execute loads the names through GetValidCategories and reads the marked categories with the
 * marker stripped and duplicates removed. It raises Out_MustUpdate only when both steps yield
 * names. Logging from the loader is forwarded through this object's own log events.
 */
using AddinOutlookApp.Sync.Extensions;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AddinOutlookApp.Sync.UpdateMasterCategories
{
    //Is used to Compare XPhone categories from Outlook with AppointmentPatterns from XPhone.
    //Whether categories within Outlook must be updated is raised as an event.
    internal class MustUpdateMasterCategoriesByCompareCategoryToPatternInfo
    {
        const string LogPrefix = "AddinOutlookApp.Sync.MustUpdateMasterCategoriesByCompareCategoryToPatternInfo - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        /// <summary>
        /// Raised with whether Outlook categories must be updated.
        /// </summary>
        public event Action<bool> Out_MustUpdate;

        private GetValidCategories m_getValidCategories;

        internal MustUpdateMasterCategoriesByCompareCategoryToPatternInfo()
        {
            m_getValidCategories = new GetValidCategories();
            m_getValidCategories.Out_Log_Debug += (x) => Out_Log_Debug?.Invoke(x);
            m_getValidCategories.Out_Log_Error += (x) => Out_Log_Error?.Invoke(x);
        }

        public void In_Execute()
        {
            var appointmentPatternNames = m_getValidCategories.LoadPatterns();
            // Null (not connected or no patterns) and an empty list both end here, so
            // Out_MustUpdate is not raised at all.
            if (appointmentPatternNames == null || appointmentPatternNames.Count == 0)
            {
                Out_Log_Debug?.Invoke($"{LogPrefix}no AppointmentPatterns => cancel");
                return;
            }

            // Also false when Outlook holds no marked category, which likewise skips the event
            // instead of reporting true.
            if (!Try_GetXPhoneCategoryNamesFromOutlook(out var categoryNames))
            {
                Out_Log_Debug?.Invoke($"{LogPrefix}failed to get XPhone categories from Outlook => cancel");
                return;
            }

            bool mustUpdate = Are_AppointmentPatterns_Different_To_CategoryNames(appointmentPatternNames, categoryNames);
            Out_Log_Debug?.Invoke($"{LogPrefix}AppointmentPatterns differ from Outlook CategoryNames: mustUpdate = '{mustUpdate}'");
            Out_MustUpdate?.Invoke(mustUpdate);
        }

        private bool Try_GetXPhoneCategoryNamesFromOutlook(out List<string> a_categoryNames)
        {
            a_categoryNames = null;
            var retVal = false;

            NameSpace outlookNameSpace = null;
            Categories olCategories = null;
            var categoryNames = new List<string>();

            try
            {
                //### Get Outlook categories
                outlookNameSpace = AddinModule.CurrentInstance.OutlookApp.Session;
                olCategories = outlookNameSpace.Categories;
                // Iterate and the marker helpers are extension methods; a stripped name that
                // repeats is kept only once.
                olCategories.Iterate((Category olCategory, int index) =>
                {
                    if (olCategory.Is_XPhone_Category())
                    {
                        var catNameWithoutMarker = olCategory.GetNameWithoutXPhoneCategoryMarker();
                        if (!categoryNames.Contains(catNameWithoutMarker))
                        {
                            categoryNames.Add(catNameWithoutMarker);
                        }
                    }
                });

                //### At least one XPhone category needed, otherwise it makes no sense to go on anyway
                if (0 == categoryNames.Count)
                {
                    return retVal;
                }
                else
                {
                    a_categoryNames = categoryNames;
                    retVal = true;
                }
                // Reached only when at least one name was found, since the empty case returns
                // above.
                Out_Log_Debug?.Invoke($"{LogPrefix}{GetNames4Log("Read XPhone Categories from Outlook without '@' marker:", categoryNames, name => name)}");
            }
            catch (System.Exception exception)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}Try_GetXPhoneCategoryNamesFromOutlook Exception: {exception}");
            }
            finally
            {
                // Releases the session and category collection references on every path, including
                // the early return.
                ReleaseComObjectSafe.Execute(outlookNameSpace, olCategories);
            }
            return retVal;
        }

        /// <summary>
        /// True when any pattern name is missing from Outlook; extra categories do not count. For
        /// example, patterns {Busy, Away} with categories {Busy} give true, and with {Busy, Away,
        /// Old} give false. The List&lt;string&gt; passed in compares names case-sensitively.
        /// </summary>
        private bool Are_AppointmentPatterns_Different_To_CategoryNames(IEnumerable<string> a_appointmentPatternInfoNames, ICollection<string> a_categoryNames)
        {
            return a_appointmentPatternInfoNames
                .Where((patternName) => !a_categoryNames.Contains(patternName)).Any();
        }

        /// <summary>
        /// Produces the header line followed by one '-&gt; name' line per item, using get_Name to
        /// turn each item into text.
        /// </summary>
        private string GetNames4Log<T>(string a_logText, List<T> a_categoryNames, Func<T, string> get_Name)
        {
            StringBuilder log = new StringBuilder();
            log.AppendLine(a_logText);
            a_categoryNames.ForEach((c) =>
            {
                log.AppendFormat("-> {0}", get_Name(c));
                log.AppendLine();
            });
            return log.ToString();
        }
    }
}
