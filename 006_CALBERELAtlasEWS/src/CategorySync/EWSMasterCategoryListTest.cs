/*
 * Wraps the Exchange Web Services managed API to read and extend a mailbox's master category list
 * through MasterCategoryList. ListCategories binds the list and logs each non-null entry.
 * AddNewCategory binds it, appends a category with a fixed color and shortcut, and saves with
 * Update; AddNewCategoryVacation passes it a fixed name. MasterCategoriesLoadSample binds the raw
 * CategoryList user configuration of the Calendar folder and opens a reader over its XML bytes.
 * Failures are logged and returned as false.
 */
using System;
using Microsoft.Exchange.WebServices;
using Microsoft.Exchange.WebServices.Data;
using System.IO;
using System.Text;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.EWS.CategorySync
{   
    /// <summary>
    /// Class wrapping exchange series MasterCategoryList API.
    /// </summary>
    public class EWSMasterCategoryListTest
    {
        protected static void MasterCategoriesLoadSample()
        {
            ExchangeService service = new ExchangeService(ExchangeVersion.Exchange2016);
            // Authenticates with the credentials of the current Windows user rather than explicit
            // ones.
            service.UseDefaultCredentials = true;

            UserConfiguration catConfig = UserConfiguration.Bind(service, "CategoryList", WellKnownFolderName.Calendar, UserConfigurationProperties.XmlData);
            
            var stream = new MemoryStream(catConfig.XmlData);
            // The last argument lets a byte order mark override the UTF-8 default.
            var reader = new StreamReader(stream, Encoding.UTF8, true);
        }

        public static bool ListCategories(ExchangeService a_service, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            ExchangeService service = a_service;

            if (service == null)
            {
                logger.WARNING("InvalidParameter: ExchangeService == null.");
                return false;
            }

            try
            {
                int index = 0;
                MasterCategoryList catList = MasterCategoryList.Bind(service, logger);

                //Itterate through list and print out all values
                foreach (Category category in catList.Categories)
                {
                    if (category != null)
                    {
                        // Counted only for non-null entries, so the logged numbers run 1, 2, 3
                        // without gaps.
                        index++;
                        logger.INFO($"{Environment.NewLine}{index}. category = {category.Name}: {Environment.NewLine}{category.ToDisplayString()}");
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }

            return false;
        }

        public static bool AddNewCategory(ExchangeService a_service, string categoryName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            ExchangeService service = a_service;

            if (service == null)
            {
                logger.WARNING("InvalidParameter: ExchangeService == null.");
                return false;
            }

            try
            {
                MasterCategoryList catList = MasterCategoryList.Bind(service, logger);
                // The name is used as given: no '@' prefix is added and no existing entry is
                // checked here.
                catList.Categories.Add(new Category(categoryName, CategoryColor.DarkPurple, CategoryKeyboardShortcut.CtrlF5));

                catList.Update(logger); // same as saving
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }

            return false;
        }

        public static bool AddNewCategoryVacation(ExchangeService a_service, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            // Delegates with the fixed name, so it shares AddNewCategory's null check and
            // false-on-failure result.
            return AddNewCategory(a_service, "Vacation", logger);
        }
    }
}
