/*
 * Reports whether a pane is shown in Outlook's active explorer, and gives its negation.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using AddInOutlookApp.Common;
using CALBEREL.AddIn.Common;
using AddinOutlookApp;
using Exception = System.Exception;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4OlApplication
    {
        /// <summary>
        /// Queries the add-in's OutlookApp rather than the a_olApp receiver. With no active
        /// explorer or on error it returns false, so Is_PaneHidden then returns true.
        /// </summary>
        public static bool Is_PaneVisible(this _Application a_olApp, OlPane a_olPane)
        {
            bool retVal = false;
            Microsoft.Office.Interop.Outlook.Explorer olExplorer = null;
            try
            {
                olExplorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                if (olExplorer != null)
                    retVal = olExplorer.IsPaneVisible(a_olPane);
                return retVal;
            }
            catch (Exception) { return retVal; }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { olExplorer });
            }
        }

        public static bool Is_PaneHidden(this _Application a_olApp, OlPane a_olPane)
        {
            return !a_olApp.Is_PaneVisible(a_olPane);
        }
    }
}
