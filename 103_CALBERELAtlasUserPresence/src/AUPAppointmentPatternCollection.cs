/*
 * Provides a typed, non-generic list of appointment patterns built on CollectionBase. OnValidate
 * rejects values that are not patterns, and Add also rejects null and duplicate pattern GUIDs.
 * Lookups scan the list linearly by index, GUID, name or admin reference GUID, and return null or
 * an empty ATGuid when nothing matches. Admin and user patterns share one list and are told apart
 * by IsAdmin, while a user pattern points to its admin pattern through AdminPatternGuid. Cloning
 * copies each pattern through its own Clone.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// CollectionDataContract serializes the contents as a list of patterns. ExtensionData keeps
    /// unknown members across round trips.
    /// </summary>
    [Serializable()]
    [CollectionDataContract()]
    public class AUPAppointmentPatternCollection
        : CollectionBase
        , ICloneable
        , IExtensibleDataObject
    {
        #region construction

        public AUPAppointmentPatternCollection()
        {
        }

        /// <summary>
        /// Entries that are not patterns are skipped. Entries go through Add, so a duplicate GUID
        /// in a_other throws ArgumentException. With a_clone false, both collections share the same
        /// pattern instances.
        /// </summary>
        public AUPAppointmentPatternCollection(ICollection a_other, bool a_clone)
        {
            IEnumerator enumFld = a_other.GetEnumerator();
            while (enumFld.MoveNext())
            {
                var entry = enumFld.Current as AUPAppointmentPattern;
                if (entry != null)
                {
                    if (a_clone)
                    {
                        Add(entry.Clone());
                    }
                    else
                    {
                        Add(entry);
                    }
                }
            }
        }

        #endregion

        #region accessors

        public AUPAppointmentPattern this[int a_index]
        {
            // OnValidate keeps non-patterns out of the list, so the cast yields the stored
            // pattern.
            get { return List[a_index] as AUPAppointmentPattern; }
            set
            {
                // Only null and wrong types are rejected here. The GUID uniqueness check exists
                // only in Add.
                if (value == null)
                    throw new ArgumentNullException();

                List[a_index] = value;
            }
        }

        /// <summary>
        /// Returns the first pattern with the given GUID, or null when none matches.
        /// </summary>
        public AUPAppointmentPattern this[ATGuid a_guid]
        {
            get
            {
                for (int i = 0; i < List.Count; i++)
                {
                    AUPAppointmentPattern value = List[i] as AUPAppointmentPattern;
                    if (value != null)
                    {
                        if (value.AppointmentPatternGuid == a_guid)
                            return value;
                    }
                }
                return null;
            }
        }
        
        /// <summary>
        /// Search for default pattern where AppointmentStatusGuid is equal to a_appointmentStatusGuid
        /// </summary>
        /// <param name="a_appointmentStatusGuid"></param>
        /// <returns></returns>
        public ATGuid FindDefaultPatternGuid(ATGuid a_appointmentStatusGuid)
        {
            // Returns the GUID of the first pattern that is both Default and bound to the given
            // status. ATGuid.EmptyGuid() means none was found.
            for (int i = 0; i < List.Count; i++)
            {
                AUPAppointmentPattern appointmentPattern = List[i] as AUPAppointmentPattern;
                if(appointmentPattern.Default && appointmentPattern.StatusGuid==a_appointmentStatusGuid)
                    return appointmentPattern.AppointmentPatternGuid;
            }

            //default return value if nothing has been found
            return ATGuid.EmptyGuid();
        }

        #endregion
        #region admin management

        /// <summary>
        ///  Get the set of admin pattern Guids. Non-admin patterns are ignored.
        /// </summary>
        public ATGuidCollection AdminPatternGuids
        {
            get
            {
                // A new collection is built on every read, in list order, so changing it does not
                // affect this list.
                ATGuidCollection adminGuids = new ATGuidCollection();
                foreach (AUPAppointmentPattern entry in this)
                {
                    if (entry.IsAdmin)
                    {
                        adminGuids.Add(entry.AppointmentPatternGuid);
                    }
                }
                return adminGuids;
            }
        }
        
        /// <summary>
        /// Search for user pattern depending on AdminPatternGuid
        /// </summary>
        /// <param name="a_adminPatternGuid"></param>
        /// <returns></returns>
        public AUPAppointmentPattern FindPatternByAdminGuid(ATGuid a_adminPatternGuid)
        {
            // Does not filter on IsAdmin and returns the first match. AdminPatternGuid defaults to
            // ATGuid.EmptyGuid(), so searching for that value returns the first pattern with no
            // admin reference.
            foreach (AUPAppointmentPattern entry in this)
            {
                if (entry.AdminPatternGuid == a_adminPatternGuid)
                    return entry;
            }

            return null;
        }

        /// <summary>
        /// Search for user pattern guid depending on AdminPatternGuid
        /// </summary>
        /// <param name="a_adminPatternGuid"></param>
        /// <returns></returns>
        /// <remark>This is a static method instnace of the global should not be modified here.</remark >
        public static ATGuid FindPatternGuidByAdminGuid(ICollection a_patterns, ATGuid a_adminPatternGuid)
        {
            // Works on any ICollection, ignores entries that are not patterns and only reads. The
            // result is ATGuid.EmptyGuid() when nothing matches.
            IEnumerator enumFld = a_patterns.GetEnumerator();
            while(enumFld.MoveNext())
            {
                var entry = enumFld.Current as AUPAppointmentPattern;
                if (entry != null)
                {
                    if (entry.AdminPatternGuid == a_adminPatternGuid)
                        return entry.AppointmentPatternGuid;
                }
            }
            return ATGuid.EmptyGuid();
        }

        /// <summary>
        ///  Access admin patterns only.
        /// </summary>
        /// <param name="a_clone"></param>
        /// <returns></returns>
        public AUPAppointmentPatternCollection AdminPatterns(bool a_clone)
        {
            // With a_clone false the result shares instances with this collection, so edits show
            // up in both.
            AUPAppointmentPatternCollection admins = new AUPAppointmentPatternCollection();
            foreach (AUPAppointmentPattern entry in this)
            {
                if (entry.IsAdmin)
                {
                    if (a_clone)
                    {
                        admins.Add(entry.Clone());
                    }
                    else
                    {
                        admins.Add(entry);
                    }
                }
            }
            return admins;
        }
        
        /// <summary>
        /// Remove one user pattern based on corresponding admin pattern guid
        /// </summary>
        /// <remarks> A user must have only one pattern related to admin pattern</remarks>
        /// <param name="a_adminPatternGuid"></param>
        public void RemoveAdminPattern(ATGuid a_adminPatternGuid)
        {
            AUPAppointmentPattern patternToRemove = null;
            // Only user patterns, meaning non-admin ones, are considered, and only the first match
            // is removed.
            foreach (AUPAppointmentPattern entry in this)
            {
                if (!entry.IsAdmin)
                    if (entry.AdminPatternGuid == a_adminPatternGuid)
                    {
                        patternToRemove = entry;
                        break;
                    }
            }
            // Removal happens after the loop because changing a CollectionBase while enumerating
            // it makes the enumerator throw.
            if(patternToRemove != null)
                this.Remove(patternToRemove);
        }

        #endregion
        #region user management

        /// <summary>
        ///  Get the set of user pattern Guids. Admin patterns are ignored.
        /// </summary>
        public ATGuidCollection UserPatternGuids
        {
            get
            {
                // Counterpart of AdminPatternGuids and built the same way, keeping only entries
                // where IsAdmin is false.
                ATGuidCollection userGuids = new ATGuidCollection();
                foreach (AUPAppointmentPattern entry in this)
                {
                    if (!entry.IsAdmin)
                    {
                        userGuids.Add(entry.AppointmentPatternGuid);
                    }
                }
                return userGuids;
            }
        }

        /// <summary>
        ///  Get the set of pattern Guids.
        /// </summary>
        public ATGuidCollection PatternGuids
        {
            get
            {
                // Includes admin and user patterns alike, in list order.
                ATGuidCollection guids = new ATGuidCollection();
                foreach (AUPAppointmentPattern entry in this)
                {
                    guids.Add(entry.AppointmentPatternGuid);
                }
                return guids;
            }
        }

        #endregion
        #region ICollection Members

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>
        /// The uniqueness check is a linear scan. For example, adding a Clone of a pattern already
        /// in the list throws, because Clone keeps the GUID.
        /// </summary>
        public int Add(AUPAppointmentPattern value)
        {
            if (value == null)
                throw new ArgumentNullException();

            // validate unique appointment pattern guid
            for (int i = 0; i < List.Count; i++)
            {
                AUPAppointmentPattern entry = List[i] as AUPAppointmentPattern;
                if (entry != null)
                {
                    if (entry.AppointmentPatternGuid == value.AppointmentPatternGuid)
                        throw new ArgumentException(ResX.Ids_ObjectGuidIsNotUnique(value.AppointmentPatternGuid), "value");
                }
            }
            
            // List.Add also runs OnValidate and returns the index of the new entry.
            return List.Add(value);
        }

        public void Clear()
        {
            List.Clear();
        }

        public int IndexOf(AUPAppointmentPattern value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Unlike Add, Insert does not check GUID uniqueness.
        /// </summary>
        public void Insert(int index, AUPAppointmentPattern value)
        {
            if (value == null)
                throw new ArgumentNullException();

            List.Insert(index, value);
        }

        public void Remove(AUPAppointmentPattern value)
        {
            // CollectionBase's Remove throws ArgumentException when the value is not in the list.
            List.Remove(value);
        }

        public bool Contains(AUPAppointmentPattern value)
        {
            return List.Contains(value);
        }
        
        public bool ContainGuid(ATGuid value)
        {
            // Matches on the pattern GUID rather than on object identity, unlike Contains.
            foreach (AUPAppointmentPattern entry in this)
            {
                if (entry.AppointmentPatternGuid == value)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Verify is user appointment pattern contains adminPatternGuid
        /// </summary>
        /// <param name="a_adminPatternGuid"></param>
        /// <returns></returns>
        public bool ContainAdminPattern (ATGuid a_adminPatternGuid)
        {
            // Admin patterns are checked as well, and any pattern whose AdminPatternGuid matches
            // counts.
            foreach (AUPAppointmentPattern entry in this)
            {
                if (entry.AdminPatternGuid == a_adminPatternGuid)
                    return true;
            }

            return false;
        }

        public Object SyncRoot
        {
            // Exposes the inner list's sync root for callers that lock externally. No method here
            // takes the lock.
            get { return InnerList.SyncRoot; }
        }
        
        protected override void OnValidate(object value)
        {
            // CollectionBase calls this for values passed through List, so the Add, Insert, Remove
            // and indexer paths all reject non-patterns.
            if (!(value is AUPAppointmentPattern))
                throw new ArgumentException(ResX.Ids_ValueTypeIsNotValid("AUPAppointmentPattern"), "value");
        }

        #endregion
        #region ICloneable Members
        
        public AUPAppointmentPatternCollection Clone()
        {
            AUPAppointmentPatternCollection clone = new AUPAppointmentPatternCollection();
            foreach (ICloneable entry in this)
            {
                // Adds directly to List, which skips Add's GUID check. The copies keep their
                // GUIDs, so uniqueness carries over from this collection.
                clone.List.Add(entry.Clone());
            }
            return clone;
        }

        object ICloneable.Clone()
        {
            // The explicit interface member forwards to the typed Clone.
            return Clone();
        }
        
        #endregion
        #region additional methods

        /// <summary>
        /// Search for pattern by name
        /// </summary>
        /// <param name="a_patternName"></param>
        /// <returns></returns>
        public AUPAppointmentPattern GetPatternByName (String a_patternName)
        {
            AUPAppointmentPattern result = null;
            try
            {
                // Returns the first pattern whose name matches exactly, using case-sensitive
                // string equality.
                for (int i = 0; i < List.Count; i++)
                {
                    AUPAppointmentPattern pattern = List[i] as AUPAppointmentPattern;
                    if (pattern != null)
                    {
                        if (pattern.Name == a_patternName)
                        {
                            return pattern;
                        }
                    }
                }
            }
            catch (Exception )
            {
                // Any exception during the scan is swallowed and reported as "not found".
                result = null;
            }
            
            return result;
        }

        /// <summary>
        /// Checks if a pattern with the passed name already exist
        /// </summary>
        /// <param name="a_patternName"></param>
        /// <returns></returns>
        public bool IsValidPattern(String a_patternName)
        {
            // Despite its name, this returns true when the name is already used by a pattern in
            // the list.
            return GetPatternByName(a_patternName) != null;
        }

        #endregion
        #region IExtensibleDataObject Members

        /// <summary>
        /// Holds unknown data contract members for round trips, as in AUPAppointmentPattern.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion
    }
}
