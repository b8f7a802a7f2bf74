using System;
using System.Text;
using System.Collections;
using System.Security.AccessControl;

namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Class for managing ACEs for VDir access security
    /// </summary>
    [Serializable]
    public class VDAccessControlList : ArrayList
    {

        #region Static Methods

        /// <summary>
        /// Build default VDAccessControlList: Everyone read only.
        /// </summary>        
        /// <returns>Return a VDAccessControlList.</returns>
        public static VDAccessControlList EveryoneReadOnly
        {
            get
            {
                // A new list is built on every read, so callers can change the result without
                // affecting other callers.
                return new VDAccessControlList { VDAccessControlEntry.CreateEveryone(VDAccessRight.ReadOnly) };
            }
        }

        #endregion


        #region serialisation


        public static VDAccessControlList Parse(string a_from)
        {
            VDAccessControlList list = new VDAccessControlList();
            // Empty segments are skipped, so the trailing '|' written by ToString produces no
            // extra entry.
            string[] strings = a_from.Split( new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in strings)
            {
                list.Add(VDAccessControlEntry.Parse(str));
            }
            return list;
        }

        public string ToGuiString()
        {
            // Only a list with exactly one entry shows that entry's text; an empty list also shows
            // the special-rights text.
            if (this.Count == 1)
            {                
                return this[0].ToGuiString();
            }
            else
            {
                return VDirCltResX.Ids_VDAccessControlListSpecialRights;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (VDAccessControlEntry entry in this)
            {
                sb.Append(entry.ToString());
                // Every entry, including the last, is followed by '|'. An empty list gives an
                // empty string.
                sb.Append('|');
            }
            return sb.ToString();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Flag if the VirDir has Everyone read access
        /// </summary>
        //! Needed to set/remove "folder" field when creating/updating a VirDir
        public bool AllowsEveryoneRead
        {
            // These flags are only correct while all changes go through the overrides in this
            // class. Base class methods such as Sort or SetRange do not recompute them.
            get;
            private set;
        }

        /// <summary>
        ///Flag if the VirDir has Everyone write access
        /// </summary>
        public bool AllowsEveryoneWrite
        {
            get;
            private set;
        }

        #endregion


        #region public operations

        /// <summary>
        /// Add override to add a VDAccessControlEntry projection
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int Add(object value)
        {
            // Hides the base Add(object) inside this class. Calls through an ArrayList or IList
            // reference still reach the base method and skip the recalculation.
            return this.Add((VDAccessControlEntry)value);
        }

        /// <summary>
        /// Adds an Object to the end of the list.
        /// </summary>
        /// <param name="a_entry">Type VDAccessControlEntry</param>        
        /// <returns>Returns the list index at which the entry has been added.</returns>
        public new int Add(VDAccessControlEntry a_entry)
        {
            int res = base.Add(a_entry);
            this.CalculateProperties();
            return res;
        }

        /// <summary>
        /// Adds the elements of an ICollection to the end of the list.
        /// </summary>
        /// <param name="a_enum">Type ICollection</param>
        private void AddRange(ICollection a_enum)
        {
            // The cast throws InvalidCastException for any collection that is not a
            // VDAccessControlList.
            AddRange((VDAccessControlList)a_enum);
        }

        /// <summary>
        /// Adds the elements of an VDAccessControlList to the end of the list.
        /// </summary>
        /// <param name="a_list">Type VDAccessControlList</param>
        public new void AddRange(VDAccessControlList a_list)
        {
            base.AddRange(a_list);
            this.CalculateProperties();
        }

        /// <summary>
        /// Override the base class Remove method
        /// </summary>
        /// <param name="a_entry"></param>
        private void Remove(object a_entry)
        {
            this.Remove((VDAccessControlEntry)a_entry);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the list.
        /// </summary>
        /// <param name="a_entry">Type VDAccessControlEntry</param>
        public new void Remove(VDAccessControlEntry a_entry)
        {
            base.Remove(a_entry);
            this.CalculateProperties();
        }

        /// <summary>
        /// Removes the element at the specified index of the list.
        /// </summary>
        /// <param name="a_idx">index</param>
        public new void RemoveAt(int a_idx)
        {
            base.RemoveAt(a_idx);
            this.CalculateProperties();
        }

        /// <summary>
        /// Remove a range of elements.
        /// </summary>
        /// <param name="a_index">The index where to start remove elements.</param>
        /// <param name="a_count">The elements count to be removed.</param>
        public new void RemoveRange(int a_index, int a_count)
        {
            base.RemoveRange(a_index, a_count);
            this.CalculateProperties();
        }

        /// <summary>
        /// Inserts an object into the list at the specified index.
        /// </summary>
        /// <param name="a_index">The zero-based index at which a_value should be inserted.</param>
        /// <param name="a_entry">Type VDAccessControlEntry</param>
        private void Insert(int a_index, object a_entry)
        {
            this.Insert(a_index, (VDAccessControlEntry)a_entry);
        }

        /// <summary>
        /// Inserts an object into the list at the specified index.
        /// </summary>
        /// <param name="a_index">The zero-based index at which a_value should be inserted.</param>
        /// <param name="a_entry">Type VDAccessControlEntry</param>
        public new void Insert(int a_index, VDAccessControlEntry a_entry)
        {
            base.Insert(a_index, a_entry);
            this.CalculateProperties();
        }

        /// <summary>
        /// Inserts the elements of an collection to the list at the specified index.
        /// </summary>
        /// <param name="a_index">The zero-based index at which the new elements should be inserted.</param>
        /// <param name="a_collection">The collection whose elements should be inserted into the list.</param>
        private void InsertRange(int a_index, ICollection a_collection)
        {
            this.InsertRange(a_index, (VDAccessControlList)a_collection);
        }

        /// <summary>
        /// Inserts the elements of an collection to the list at the specified index.
        /// </summary>
        /// <param name="a_index">The zero-based index at which the new elements should be inserted.</param>
        /// <param name="a_collection">The VDAccessControlList whose elements should be inserted into the list.</param>
        public new void InsertRange(int a_index, VDAccessControlList a_collection)
        {
            base.InsertRange(a_index, a_collection);
            this.CalculateProperties();
        }

        /// <summary>
        /// Clear.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            this.CalculateProperties();
        }

        /// <summary>
        /// Override the base class to ensure we access our VDAccessControlEntry collection
        /// </summary>
        /// <param name="index">The index to be accessed</param>
        /// <returns></returns>
        public new VDAccessControlEntry this[int index]
        {
            get { return (VDAccessControlEntry)(base[index]); }
            set
            {
                base[index] = value;
                // Replacing an entry by index can turn the Everyone flags on or off, so they are
                // recomputed.
                this.CalculateProperties();
            }
        }

        #endregion


        #region Private Methods


        /// <summary>
        /// Recalculate the 'allows everyone read' and 'allows everyone write' flags after each operation
        /// </summary>
        void CalculateProperties()
        {
            // Both flags are recomputed from scratch over the whole list after each change. With
            // duplicate Everyone entries, any FullAccess entry sets the write flag.
            AllowsEveryoneRead = false;
            AllowsEveryoneWrite = false;
            foreach (VDAccessControlEntry ace in this)
            {                
                // Any Everyone entry sets the read flag, whatever its right; only FullAccess also
                // sets the write flag.
                if (ace.ACEType == VDACEType.WellKnown && ace.IdentityId == "wn_ever")
                {
                    AllowsEveryoneRead = true;
                    if (ace.Right == VDAccessRight.FullAccess)
                    {
                        AllowsEveryoneWrite = true;
                    }
                }
            }
        }
        #endregion
    }
}
