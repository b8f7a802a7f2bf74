/*
 * Fills the access cache of the random PIN service from storage when Init is called. It replaces
 * any cached entries with every meeting access the storage returns. Read failures are logged and
 * do not stop startup.
 */
using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    public abstract class ATCCachingMeetingAccessServiceBase : ATCRandomMeetingAccessServiceBase
    {
        private readonly IATCMeetingStorage _meetingStorage;

        protected ATCCachingMeetingAccessServiceBase(IATCMeetingStorage meetingStorage,
            IATCMeetingWebMeetingUrlProvider webMeetingUrlProvider,
            bool allowEmptyWebMeetingAccessUrl, IATLog logger = null)
            : base(webMeetingUrlProvider, DefaultAccessDigits, DefaultAccessDigits,  allowEmptyWebMeetingAccessUrl, logger)
        {
            _meetingStorage = meetingStorage;
        }

        protected ATCCachingMeetingAccessServiceBase(IATCMeetingStorage meetingStorage,
            IATCMeetingWebMeetingUrlProvider webMeetingUrlProvider,
            int meetingAccessDigits, int memberAccessDigits, 
            bool allowEmptyWebMeetingAccessUrl, IATLog logger = null)
            : base(webMeetingUrlProvider, meetingAccessDigits, memberAccessDigits, allowEmptyWebMeetingAccessUrl, logger)
        {
            _meetingStorage = meetingStorage;
        }


        /// <summary>
        /// Any exception from loading is logged and swallowed, so Init never throws and the cache
        /// may simply stay as it was.
        /// </summary>
        public virtual void Init()
        {
            try
            {
                SynchronizeAccessCache();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }

        public virtual void DeInit()
        {

        }

        private void SynchronizeAccessCache()
        {
            // Blocks the calling thread until the storage read completes. If the read throws, the
            // Clear below never runs and existing entries survive.
            var meetingAccessList = _meetingStorage.GetAllMeetingAccessAsync().GetAwaiter().GetResult();
            var added = 0;
            var containerDuplicate = 0;
            Access.Clear();
            if (meetingAccessList != null && meetingAccessList.Length > 0)
            {
                foreach (var access in meetingAccessList)
                {
                    // Duplicates keep the first entry for a container and count the rest, so the
                    // logged totals split added containers from repeated ones.
                    if (!Access.TryAdd(access.containerId, (access.access, access.members)))
                    {
                        Log.ERROR($"Container (id: '{access.containerId}'). Was returned more than once. Did not add meetingAccess again to cache.");
                        containerDuplicate++;
                        continue;
                    }
                    added++;
                }
            }

            Log.INFO($"Synchronized meeting access cache for {added} containers (duplicates access entries for '{containerDuplicate}' containers)");

        }
    }
}
