/*
 * Keeps a category list XML (a categories root with one child per category) in step with a list of
 * wanted names. CheckCategoryName normalizes each name: it trims it, adds the '@' prefix and drops
 * excluded names. SyncCategories then removes '@' entries that are not wanted and adds missing
 * ones through AddCategory. Only if the child count changed does it stamp the root with a new
 * lastSavedTime and an incremented lastSavedSession. New entries get the session number this
 * increment will produce, so both steps must run in that order on the same element. Errors are
 * logged as warnings and reported as false or (false, false).
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using System.Linq;

namespace CALBEREL.Atlas.EWS.CategorySync
{
    /// <summary>
    /// Functions to help with CategoryList and Settings xml manipulations.
    /// </summary>
    public class EWSCategoryXMLFunctions
    {
        public const string ExcludeCategory2 = "@SkypeCall";
        /// <summary>
        /// Matched case-insensitively by IsInExcludedCategories; CheckCategoryName never returns
        /// these names and RemoveOtherCategoriesThan never removes them.
        /// </summary>
        public static readonly string[] ExcludeCategories = new string[] { "@Skype Call", "@MS Teams" };
        /// <summary>
        /// Marks the categories this code manages: only names starting with it can be removed
        /// during a sync, and CheckCategoryName adds it to any name lacking it.
        /// </summary>
        public const string CategoryPrefix = "@";

        protected const string xmlHeader = "<?xml version=\"1.0\"?>";
        protected const string TagCategories = "categories";
        protected const string TagCategory = "category";
        protected const string AttributeName = "name";
        protected const string AttributeRenameOnFirstUse = "renameOnFirstUse";
        protected const string AttributeGuid = "guid";
        protected const string AttributekeyboardShortcut = "keyboardShortcut";
        protected const string AttributeColor = "color";
        protected const string AttributeUsageCount = "usageCount";
        protected const string AttributeLastTimeUsedNotes = "lastTimeUsedNotes";
        protected const string AttributeLastTimeUsedJournal = "lastTimeUsedJournal";
        protected const string AttributeLastTimeUsedCalendar = "lastTimeUsedCalendar";
        protected const string AttributeLastTimeUsedTasks = "lastTimeUsedTasks";
        protected const string AttributeLastTimeUsedContacts = "lastTimeUsedContacts";
        protected const string AttributeLastTimeUsedMail = "lastTimeUsedMail";
        protected const string AttributeLastTimeUsed = "lastTimeUsed";
        protected const string AttributeLastSessionUsed = "lastSessionUsed";

        /// <summary>
        /// Fixed timestamp for the per-type usage fields that AddCategory does not tie to the save
        /// time.
        /// </summary>
        protected const string StandardValueTime = "1601-01-01T00:00:00.000";
        protected const string StandardValueUsageCount = "1";

        protected const string CategoriesAttributeLastSavedSession = "lastSavedSession";
        protected const string CategoriesAttributeLastSavedTime = "lastSavedTime";
        /// <summary>
        /// Written as lastSavedSession when the root attribute is missing or not an integer.
        /// </summary>
        protected const string CategoriesAttributeLastSavedSessionDefault = "5";

        /// <summary>
        /// Root returned by CreateEmptyXML; its default namespace equals Default_Namespace, so
        /// categories added with that namespace share the root's XML namespace.
        /// </summary>
        protected const string Default_CategoryXml = xmlHeader + "<categories lastSavedSession=\"5\" lastSavedTime=\"2015-01-01T12:00:00.000\" xmlns=\"CategoryList.xsd\"></categories>";
        protected const string Default_Namespace = "CategoryList.xsd";
        /// <summary>
        /// The milliseconds are the literal '.000', not a format specifier, so every timestamp
        /// produced has zero milliseconds and, though taken from UtcNow, carries no 'Z' suffix.
        /// </summary>
        protected const string LastSavedFormatString = "yyyy-MM-ddTHH:mm:ss.000";

        /// <summary>
        /// Shared by every call to GetRandomColorNumber.
        /// </summary>
        private static Random m_random = new Random();

        /// <summary>
        /// Protected, so the class is used through its static members or from derived classes.
        /// </summary>
        protected EWSCategoryXMLFunctions()
        {
        }

        /// <summary>
        /// Method for removing a category from a list. The prefix '@' is added to the category name if it is missing.
        /// </summary>
        public static bool RemoveCategory(ref XElement a_xml, string a_categoryName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            // Normalized as in a sync, so 'Foo' removes an element named '@Foo'; a blank or
            // excluded name gives null and the method returns false without touching the XML.
            string categoryName = CheckCategoryName(a_categoryName, logger);

            if (string.IsNullOrEmpty(categoryName))
            {
                return false;
            }

            try
            {
                // Removes every direct child with that exact, case-sensitive name, duplicates
                // included; returns true even when nothing matched, so the result does not say
                // whether the list changed.
                a_xml.Elements().Where(a => a.Attribute(AttributeName) != null && a.Attribute(AttributeName).Value == categoryName).Remove();
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex, null, ATLogLevel.Information);
            }

            return false;
        }

        /// <summary>
        /// Add a category to a list.
        /// </summary>
        /// <param name="a_lastUsedSession">Pass the appropriate Session. The most recent Session or the session followed by the recent Session</param>
        public static bool AddCategory(ref XElement a_xml, string a_categoryName, string a_namespace, int a_lastUsedSession, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            string categoryName = CheckCategoryName(a_categoryName, logger);

            if (string.IsNullOrEmpty(categoryName))
            {
                return false;
            }

            try
            {
                // A null namespace becomes the empty namespace, so callers pass Default_Namespace
                // to match a root from CreateEmptyXML. No check is made for an existing entry with
                // the same name.
                var category = new XElement(XName.Get(TagCategory, a_namespace ?? string.Empty));
                category.Add(new XAttribute(AttributeRenameOnFirstUse, 0));
                category.Add(new XAttribute(AttributeName, categoryName));
                category.Add(new XAttribute(AttributeColor, GetRandomColorNumber().ToString()));
                category.Add(new XAttribute(AttributekeyboardShortcut, 0));

                category.Add(new XAttribute(AttributeLastTimeUsedNotes, StandardValueTime));
                category.Add(new XAttribute(AttributeLastTimeUsedJournal, StandardValueTime));
                category.Add(new XAttribute(AttributeLastTimeUsedContacts, StandardValueTime));
                category.Add(new XAttribute(AttributeLastTimeUsedTasks, StandardValueTime));
                // All other category type attributes must be the same as teh last saved date time value. Otherwise the the master category list will be always
                // be updated by the client on each login!!
                category.Add(new XAttribute(AttributeLastTimeUsedCalendar, GetCurrentLastSavedDateTimeString()));
                category.Add(new XAttribute(AttributeLastTimeUsedMail, StandardValueTime));
                // Like lastTimeUsedCalendar, this takes the current save-time string, not the
                // fixed timestamp.
                category.Add(new XAttribute(AttributeLastTimeUsed, GetCurrentLastSavedDateTimeString()));

                category.Add(new XAttribute(AttributeUsageCount, StandardValueUsageCount));
                // The session the caller expects the list to be saved under;
                // AddCategoriesIfNotExists passes the root's current lastSavedSession plus one.
                category.Add(new XAttribute(AttributeLastSessionUsed, a_lastUsedSession));
                // Stored in lower case and wrapped in braces.
                category.Add(new XAttribute(AttributeGuid, $"{{{Guid.NewGuid().ToString().ToLower()}}}"));
                a_xml.Add(category);
                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex, null, ATLogLevel.Information);
            }

            return false;
        }


        /// <summary>
        /// Returns false on any failure, and the XML may then already be partly changed;
        /// a_isChanged becomes true if either step altered the child count.
        /// </summary>
        public static bool SyncCategories(ref XElement a_xml, List<string> a_xPhoneCategoryNames, out bool a_isChanged, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            a_isChanged = false;

            try
            {
                List<string> categoryList = new List<string>();

                // Blank and excluded names are dropped, so an empty or fully excluded input list
                // removes every non-excluded '@' category from the XML.
                for (int i = 0; i < a_xPhoneCategoryNames.Count; i++)
                {
                    string category = CheckCategoryName(a_xPhoneCategoryNames[i], logger);

                    if(!string.IsNullOrEmpty(category))
                    {
                        categoryList.Add(category);
                    }
                }

                // Remove all other cateogories and don't change the attribut lastSavedSessstion at the categoryList start.
                ( bool retVal_isSuccessful, bool retVal_isChanged ) = RemoveOtherCategoriesThan(ref a_xml, categoryList, logger);

                // A failed removal ends the sync before anything is added or stamped.
                if (!retVal_isSuccessful)
                {
                    return false;
                }

                if(retVal_isChanged)
                {
                    a_isChanged = true;
                }

                // Adding categories if the client has a category generated and the category is not in the list.
                ( retVal_isSuccessful, retVal_isChanged ) = AddCategoriesIfNotExists(ref a_xml, categoryList, logger);

                if (!retVal_isSuccessful)
                {
                    return false;
                }

                if(retVal_isChanged)
                {
                    a_isChanged = retVal_isChanged;
                }

                // Example: with lastSavedSession '5', new categories get lastSessionUsed 6, and
                // the root is then raised to 6 here, so the two stay equal.
                if (a_isChanged)
                {
                    UpdateLastSavedInfos(ref a_xml, logger);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex, null, ATLogLevel.Information);
            }

            return false;
        }

        public static XElement CreateEmptyXML()
        {
            // Parses a new root on each call, so changes to one result do not affect later calls.
            return XElement.Parse(Default_CategoryXml);
        }

        protected static (bool retVal_isSuccessful, bool retVal_isChanged) RemoveOtherCategoriesThan(ref XElement a_xml, List<string> a_xPhoneCategoryNames, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                bool isChanged = false;
                // Change is found by comparing child counts before and after, which is enough
                // because this step only removes.
                int oldItems = a_xml.Elements().Count();

                // Removes only children whose name starts with '@', is not excluded and is absent
                // from the wanted list; names without the prefix stay. The wanted-list lookup is
                // case-sensitive, unlike the exclusion check.
                a_xml.Elements().Where(a => a.Attribute(AttributeName) != null &&
                a.Attribute(AttributeName).Value.StartsWith(CategoryPrefix) &&
                !IsInExcludedCategories(a.Attribute(AttributeName).Value, logger) &&
                !a_xPhoneCategoryNames.Contains(a.Attribute(AttributeName).Value)).Remove();

                if(oldItems != a_xml.Elements().Count())
                {
                    isChanged = true;
                }

                return (true, isChanged);
            }
            catch (Exception ex)
            {
                logger.WARNING(ex, null, ATLogLevel.Information);
            }

            return (false, false);
        }

        protected static (bool retVal_isSuccessful, bool retVal_isChanged) AddCategoriesIfNotExists(ref XElement a_xml, List<string> a_xPhoneCategoryNames, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                // A ref parameter cannot be used inside a lambda, so the query and AddCategory
                // work on this local copy of the reference, which is written back afterwards.
                XElement temp = a_xml;
                bool isChanged = false;
                int oldItems = a_xml.Elements().Count();

                // The session number UpdateLastSavedInfos will write next; a missing or
                // non-numeric attribute yields 0, so new entries then get 1.
                int lastSavedSession = GetLastSavedSession(a_xml, logger) + 1;

                //Add new items
                foreach (string newCategory in a_xPhoneCategoryNames.Where(a => temp.Elements().Where(b => b.Attribute(AttributeName) != null && b.Attribute(AttributeName).Value == a).Count() == 0))
                {
                    AddCategory(ref temp, newCategory, Default_Namespace, lastSavedSession, logger);
                }

                a_xml = temp;

                // Only the count comparison reports whether anything was added; AddCategory's
                // return value is not used.
                if (oldItems != a_xml.Elements().Count())
                {
                    isChanged = true;
                }

                return (true, isChanged);
            }
            catch (Exception ex)
            {
                logger.WARNING(ex, null, ATLogLevel.Information);
            }

            return (false, false);
        }

        protected static int GetRandomColorNumber()
        {
            // The upper bound of Random.Next is exclusive, so colors range from 0 to 24.
            return m_random.Next(0, 25);
        }

        protected static string CheckCategoryName(string a_categoryName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            // Examples: '  Teams ' becomes '@Teams', ' Skype Call' becomes '@Skype Call' and is
            // then excluded, and null or whitespace gives null.
            if (string.IsNullOrWhiteSpace(a_categoryName))
            {
                return null;
            }

            string categoryName = a_categoryName.Trim();

            if(string.IsNullOrWhiteSpace(categoryName))
            {
                return null;
            }

            // A name already starting with '@' is kept as is, so normalizing twice gives the same
            // result.
            if(!categoryName.StartsWith(CategoryPrefix))
            {
                categoryName = CategoryPrefix + categoryName;
            }

            if(IsInExcludedCategories(categoryName, logger))
            {
                logger.TRACE($"Category: {categoryName} will be excluded. returning null...");
                return null;
            }

            return categoryName;
        }

        protected static bool IsInExcludedCategories(string a_categoryName, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                foreach (string excludeCategory in ExcludeCategories)
                {
                    // The null-conditional call makes a null name count as not excluded; the
                    // comparison ignores case, so '@ms teams' is excluded too.
                    if (a_categoryName?.Equals(excludeCategory, StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ERROR(ex, null);
            }

            return false;
        }

        protected static bool UpdateLastSavedInfos(ref XElement a_xml, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                // Snapshot of the root's attributes; matches are then changed in place. Comparing
                // a name with a string only matches attributes without a namespace.
                var attrs = a_xml.Attributes().ToList();

                // Attribute: lastSaveTime = // 2020-03-11T12:07:52.9417660Z
                XAttribute lastSaveTime = attrs.FirstOrDefault(a_attr => a_attr.Name == CategoriesAttributeLastSavedTime);

                if (lastSaveTime != null)
                {
                    lastSaveTime.SetValue(GetCurrentLastSavedDateTimeString());
                }
                else
                {
                    // Attribute lastSavedTime is missing. Add it with the current time.
                    a_xml.SetAttributeValue(CategoriesAttributeLastSavedTime, GetCurrentLastSavedDateTimeString());
                }

                // Attribute: lastSavedSession = // 5
                XAttribute lastSessionUsed = attrs.FirstOrDefault(a_attr => a_attr.Name == CategoriesAttributeLastSavedSession);

                if (lastSessionUsed != null)
                {
                    // A numeric value is incremented, e.g. '5' becomes 6; a non-numeric one is
                    // reset to the default '5'.
                    if (int.TryParse(lastSessionUsed.Value, out int lastSessionUsedNumber))
                    {
                        int lastSessionUsedNumberInc = lastSessionUsedNumber + 1;
                        lastSessionUsed.SetValue(lastSessionUsedNumberInc);
                    }
                    else
                    {
                        lastSessionUsed.SetValue(CategoriesAttributeLastSavedSessionDefault);
                    }
                }
                else
                {
                    // Attribute lastSavedSession is missing. Add it with the default value.
                    a_xml.SetAttributeValue(CategoriesAttributeLastSavedSession, CategoriesAttributeLastSavedSessionDefault);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.WARNING(ex, null, ATLogLevel.Information);
            }

            return false;
        }

        /// <summary>
        /// Reads lastSavedSession from the root, returning 0 when it is missing, not an integer or
        /// reading fails.
        /// </summary>
        protected static int GetLastSavedSession(XElement a_xml, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                var attrs = a_xml.Attributes().ToList();
                XAttribute lastSessionUsed = attrs.FirstOrDefault(a_attr => a_attr.Name == CategoriesAttributeLastSavedSession);

                if (lastSessionUsed != null && int.TryParse(lastSessionUsed.Value, out int lastSessionUsedNumber))
                {
                    return lastSessionUsedNumber;
                }
            }
            catch (Exception ex)
            {
                logger.WARNING(ex, null, ATLogLevel.Information);
            }

            return 0;
        }

        protected static string GetCurrentLastSavedDateTimeString()
        {
            return DateTime.UtcNow.ToString(LastSavedFormatString);
        }
    }
}
