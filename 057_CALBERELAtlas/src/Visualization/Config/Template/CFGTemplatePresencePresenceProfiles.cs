/*
 * Keeps presence profiles in an ArrayList that can be searched by profile Id, next to a
 * synchronized table of localized profile names keyed by profile GUID and language. Names are
 * collected with AddAdminPatternName and must be registered before SetAdminPatternsNames copies
 * those for one language onto the matching profiles. Only the list items are serialized by the
 * collection contract; the name table is not.
 */
using System.Collections;
using System.Runtime.Serialization;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [CollectionDataContractAttribute]
    [KnownTypeAttribute(typeof(CFGTemplatePresencePresenceProfile))]
    public class CFGTemplatePresencePresenceProfiles : ArrayList
    {
        private Hashtable profileNames;

        public CFGTemplatePresencePresenceProfiles()
        {
            profileNames = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// Both accessors scan linearly for the first profile whose Id equals id. When nothing
        /// matches, the getter returns null and the setter changes nothing, so it never adds a
        /// profile.
        /// </summary>
        public CFGTemplatePresencePresenceProfile this[string id]
        {
            get
            {
                foreach (CFGTemplatePresencePresenceProfile profile in this)
                {
                    if (profile.Id.Equals(id))
                    {
                        return profile;
                    }
                }
                return null;
            }
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    CFGTemplatePresencePresenceProfile profile = this[i] as CFGTemplatePresencePresenceProfile;
                    if (profile != null && profile.Id.Equals(id))
                    {
                        this[i] = value;
                        return;
                    }
                }
            }
        }

        public bool Contains(string id)
        {
            foreach (CFGTemplatePresencePresenceProfile profile in this)
            {
                if (profile.Id.Equals(id))
                {
                    return true;
                }
            }
            return false;
        }

        public void AddAdminPatternName(string language, string profileGuid, string profileName)
        {
            lock (profileNames.SyncRoot)
            {
                // For example, GUID "A" and language "de" give the key "A_de". The lock makes the
                // check and the add atomic, so the first name stored for a key wins and later ones
                // are ignored.
                string key = profileGuid + "_" + language;
                if (!profileNames.Contains(key))
                {
                    profileNames.Add(key, profileName);
                }
            }
        }

        public void SetAdminPatternsNames(string language)
        {
            // A null language leaves every profile unchanged. Profiles with no stored name for the
            // language keep their current name.
            if (language != null)
            {
                foreach (CFGTemplatePresencePresenceProfile profile in this)
                {
                    string key = profile.Id + "_" + language;
                    if (profileNames.Contains(key))
                    {
                        profile.Name = (string)profileNames[key];
                    }
                }
            }
        }
    }
}
