/*
 * Walks an Outlook Categories collection by its 1-based index and passes each Category with its
 * index to a callback. Each COM object is released before the next one is fetched, and the last
 * one is released in finally. A null collection or a null callback does nothing.
 */
using System;
using CALBEREL.AddIn.Common;
using MOOUTLOOK = Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.Sync.Extensions
{
    internal static class Extensions4Categories
    {
        public static void Iterate(this MOOUTLOOK.Categories a_olCategories, Action<MOOUTLOOK.Category, int> out_olCategory_2_Index)
        {
            if (a_olCategories == null || out_olCategory_2_Index == null)
            {
                return;
            }

            MOOUTLOOK.Category CO_olCategory = null; 
            try
            {
                for (int i = 1; i <= a_olCategories.Count; i++)
                {
                    // Releases the category from the previous pass. On the first pass the variable
                    // is still null. The callback must therefore not keep the Category after it
                    // returns.
                    ReleaseComObjectSafe.Execute(CO_olCategory);
                    CO_olCategory = (MOOUTLOOK.Category)a_olCategories[i];

                    out_olCategory_2_Index(CO_olCategory, i);
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(CO_olCategory);
            }
        }
    }
}
