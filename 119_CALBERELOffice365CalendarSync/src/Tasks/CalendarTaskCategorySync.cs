/*
 * Keeps a user's Outlook master categories in line with their profiles, where profile P belongs to
 * the category named "@P". Execute stores the service client factory and runs SyncCategories.
 * SyncCategories loads the user's categories once into GraphCategoryCache, works out which
 * profiles lack a category and creates those, then deletes the categories named in
 * CategoriesToRemove. Each success is applied to the cache and crossed off CategoriesToAdd or
 * CategoriesToRemove, so a later run retries only what failed. SyncRequired decides whether a run
 * does anything at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Graph;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    /// <summary>
    /// synchronizes 
    /// a) the profile to categroup mapping
    /// if profiles changed
    /// (for each profile that does not exist as master category)
    /// b) adds categories that are missing
    /// (for each category that is no longer needed)
    /// c) removes categories that are no mor needed
    /// </summary>
    public class CalendarTaskCategorySync : CalendarTaskBaseSynchronize
    {
        /// <summary>
        /// Filled on the first SyncCategories and reused afterwards. Added and removed categories
        /// are applied to it, so it is not reloaded.
        /// </summary>
        public IOutlookUserMasterCategoriesCollectionPage GraphCategoryCache { get; private set; }
        /// <summary>
        /// Copied from the user data at construction; the add step reads UserData.Profiles directly
        /// instead.
        /// </summary>
        public string[] Profiles { get; private set; }

        public bool SyncRequired { get; set; }

        /// <summary>
        /// Profile names without the "@" prefix. When it is null or empty at sync time it is
        /// recomputed from the profiles, and names are taken off it once their category is added.
        /// </summary>
        public List<string> CategoriesToAdd { get; set; }
        /// <summary>
        /// Profile names, also without "@", whose categories are to be deleted. It is never
        /// computed here; names are taken off it as their categories are deleted.
        /// </summary>
        public List<string> CategoriesToRemove { get; set; }

        public CalendarTaskCategorySync(IGraphServiceClientFactory a_serviceClientFactory,
            GraphUser a_userData,
            bool a_syncRequired = true,
            List<string> a_categoriesToAdd = null,
            List<string> a_categoriesToRemove = null,
            IATLog a_log= null)
            : base(a_serviceClientFactory, a_userData, a_log)
        {
            Profiles = a_userData.Profiles;
            SyncRequired = a_syncRequired;
            CategoriesToAdd = a_categoriesToAdd;
            CategoriesToRemove = a_categoriesToRemove;
        }

        public override GraphTaskType TaskType => GraphTaskType.CategorySync;

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory,
            CalendarSubscriptionCollection a_calendarService,
            ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);
            SyncCategories();
            // SyncCategories catches and logs its own exceptions, so this result does not tell
            // whether the sync worked.
            return true;
        }

        public override void FinishWork(ICalendarSynchronizerCallback a_synchronizerCallback)
        {
            // nothing to finalize
        }

        public void SyncCategories()
        {
            // SyncRequired is cleared only after every add and remove below succeeded. After a
            // failure it stays true, so a later call repeats the work that failed.
            if (!SyncRequired)
            {
                return;
            }

            var mail = UserData.Account;
            try
            {
                // Loaded once per task object; a retry reuses the cache as updated by earlier adds
                // and removes.
                if (GraphCategoryCache == null)
                {
                    GraphCategoryCache = GetMasterCategories(CancelToken, mail);
                }

                // A list supplied by the caller, or left over from an earlier run, takes
                // precedence; only a null or empty list is recomputed. After a fully successful
                // add the list is empty again, so the next recompute runs against the updated
                // cache.
                if ((CategoriesToAdd == null)
                    ||(CategoriesToAdd.Count == 0))
                {
                    CategoriesToAdd = getMasterCategoriesToAdd(UserData.Profiles);
                }

                var added = true;
                if (hasCategoriesToAdd())
                {
                    added = AddMasterCategories(CancelToken, mail, CategoriesToAdd);
                }

                var removed = true;
                if (hasCategoriesToRemove())
                {
                    removed = RemoveMasterCategories(CancelToken, mail);
                }

                if (added && removed)
                {
                    SyncRequired = false;
                }
            }
            catch (Exception e)
            {
                // An exception from loading the categories ends the run here with SyncRequired
                // still true.
                Logger.ERROR(e);
            }
        }

        public override string ToDisplayString()
        {
            return $"{TaskType} {getUsername()}";
        }

        List<string> getMasterCategoriesToAdd(string[] profiles)
        {
            if (profiles == null)
            {
                return null;
            }

            if (GraphCategoryCache == null)
            {
                return null;
            }

            var ret= new List<string>();
            foreach (var profile in profiles)
            {
                var found = false;
                foreach(var category in GraphCategoryCache)
                {
                    if (category.DisplayName == "@" + profile)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    ret.Add(profile);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns false without a cache or when a category was not added. An exception ends the
        /// loop, is logged as a warning and gives false. Categories added before it stay in the cache.
        /// </summary>
        bool AddMasterCategories(CancellationToken a_cancelToken, string a_mail, List<string> a_masterCategoriesToAdd)
        {
            if (GraphCategoryCache == null)
            {
                return false;
            }

            if (a_masterCategoriesToAdd == null)
            {
                return true;
            }

            try
            {
                var added = true;
                // Iterates a copy because successful names are removed from CategoriesToAdd, which
                // is the same list SyncCategories passes in.
                foreach (var categoryName in a_masterCategoriesToAdd.ToList())
                {
                    // A null result counts as a failure. The loop goes on with the next name, and
                    // the failed one stays in CategoriesToAdd for a retry.
                    var cat = AddMasterCategory(a_cancelToken, a_mail, categoryName);
                    if (cat != null)
                    {
                        GraphCategoryCache.Add(cat);
                        CategoriesToAdd.Remove(categoryName);
                    }
                    else
                    {
                        added = false;
                    }
                }
                return added;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return false;
        }

        /// <summary>
        /// Returns true when every found category was deleted. It returns false if any deletion
        /// failed, the cache is missing or an exception ended the loop. Names in CategoriesToRemove
        /// with no matching category stay in the list and do not count as failures.
        /// </summary>
        bool RemoveMasterCategories(CancellationToken a_cancelToken, string a_mail)
        {
            try
            {
                var categoriesToRemove = GetMasterCategoriesToRemove();
                if (categoriesToRemove == null)
                {
                    return false;
                }

                var removed = true;
                // For each found category: delete it on the server, then drop it from the cache,
                // then take its name off CategoriesToRemove. The name is the display name without
                // its first character, the "@" it was matched on, so "@Sales" removes every
                // "Sales" entry, ignoring case.
                foreach (var category in categoriesToRemove)
                {
                    // remove at exchange; a failed one stays in the cache and the task variable
                    if (!RemoveMasterCategory(a_cancelToken, a_mail, category))
                    {
                        removed = false;
                        continue;
                    }
                    // and cache
                    removeFromCategoryCacheSafe(category);
                    // and task variable
                    removeAllSafe(CategoriesToRemove, category.DisplayName.Substring(1));
                }
                return removed;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            return false;
        }

        /// <summary>
        /// Builds a new page holding, for each name in CategoriesToRemove, the first cached
        /// category named "@" plus that name; names with no match are skipped. It is only called
        /// after hasCategoriesToRemove, so the list is not null here.
        /// </summary>
        IOutlookUserMasterCategoriesCollectionPage GetMasterCategoriesToRemove()
        {
            if (GraphCategoryCache == null)
            {
                return null;
            }

            IOutlookUserMasterCategoriesCollectionPage lret= new OutlookUserMasterCategoriesCollectionPage();
            foreach (var profileToRemove in CategoriesToRemove)
            {
                OutlookCategory foundCategory = null;
                foreach (var category in GraphCategoryCache)
                {
                    if (category.DisplayName == $"@{profileToRemove}")
                    {
                        foundCategory = category;
                        break;
                    }
                }

                if (foundCategory != null)
                {
                    lret.Add(foundCategory);
                }
            }

            return lret;
        }

        bool hasCategoriesToAdd()
        {
            if (CategoriesToAdd == null)
            {
                return false;
            }

            if (CategoriesToAdd.Count < 1)
            {
                return false;
            }

            return true;
        }

        bool hasCategoriesToRemove()
        {
            if (CategoriesToRemove == null)
            {
                return false;
            }

            if (CategoriesToRemove.Count < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the page's Remove result. A null category gives false, and an exception is
        /// logged and gives false.
        /// </summary>
        bool removeFromCategoryCacheSafe(OutlookCategory a_category)
        {
            if (a_category == null)
            {
                return false;
            }

            try
            {
                return GraphCategoryCache.Remove(a_category);
            }
            catch(Exception e)
            {
                Logger.ERROR(e);
            }

            return false;
        }

        /// <summary>
        /// default strings are not case sensitive
        /// </summary>
        /// <param name="a_container"></param>
        /// <param name="a_string"></param>
        /// <returns></returns>
        bool removeAllSafe(List<string> a_container, string a_string)
        {
            if (a_container == null)
            {
                return false;
            }

            if (a_string == null)
            {
                return false;
            }

            var sLower = a_string.ToLower();
            try
            {
                // RemoveAll takes out every matching entry, so duplicates go in one call; null
                // entries are kept. True means the call ran, not that anything matched.
                a_container.RemoveAll((a_elem) =>
                {
                    if (a_elem == null)
                    {
                        return false;
                    }

                    if(0 == string.Compare(a_elem, sLower, true))
                    {
                        return true;
                    }

                    return false;
                });

                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            return false;
        }

        #region API-Access
        /// <summary>
        /// Each API method fetches a client through GetServiceClient on every call and passes the
        /// task's logger on to GraphCalendarLoaderFunctions.
        /// </summary>
        IOutlookUserMasterCategoriesCollectionPage GetMasterCategories(CancellationToken a_cancelToken, string a_mail)
        {
            return GraphCalendarLoaderFunctions.GetMasterCategories(GetServiceClient(), a_cancelToken, a_mail, Logger);
        }

        OutlookCategory AddMasterCategory(CancellationToken a_cancelToken, string a_mail, string a_category)
        {
            return GraphCalendarLoaderFunctions.AddMasterCategory(GetServiceClient(), a_cancelToken, a_mail, a_category, Logger);
        }

        bool RemoveMasterCategory(CancellationToken a_cancelToken, string a_mail, OutlookCategory a_category)
        {
            return GraphCalendarLoaderFunctions.RemoveMasterCategory(GetServiceClient(), a_cancelToken, a_mail, a_category, Logger);
        }
        #endregion
    }
}
