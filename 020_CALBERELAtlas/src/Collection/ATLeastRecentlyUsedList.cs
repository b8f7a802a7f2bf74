using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CALBEREL.Atlas.Collection
{
    /// <summary>
    /// Wrapper Objekt für eine geordnete Liste mit zuletzt benutzen Eintragungen.
    /// </summary>
    /// <typeparam name="T">Der LRU-Eintrag</typeparam>
    public class ATLeastRecentlyUsedList<T> : IList<T>
    {
        readonly IList<T> m_list;

        /// <summary>
        /// Maximum der gespeicherten Einträge.
        /// </summary>
        public int MaxCount { get; private set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="a_maxCount">Maximum der gespeicherten Einträge</param>
        public ATLeastRecentlyUsedList(int a_maxCount)
        {
            // Capacity is one more than the limit, since Insert adds first and trims after. A
            // negative a_maxCount throws here.
            m_list = new List<T>(a_maxCount + 1);
            MaxCount = a_maxCount;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="a_maxCount">Maximum der gespeicherten Einträge</param>
        /// <param name="a_list">Liste an gespeicherten Einträgen</param>
        public ATLeastRecentlyUsedList(int a_maxCount, List<T> a_list)
        {
            // The given list is copied, then cut to the limit. Excess items are removed from the
            // end.
            m_list = new List<T>(a_list);
            MaxCount = a_maxCount;
            CheckMaxCount();
        }

        #region IEnumerable Members
        public IEnumerator<T> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
        #endregion

        #region ICollection Members
        public void Add(T a_item)
        {
            // Add puts the item at the front, so index 0 is the most recent and trimming drops the
            // oldest.
            Insert(0, a_item);
        }

        #region IList<T> Members
        // **************************
        /// <summary>
        /// Der Item wird aus der Liste entfernt und an der gewünschten Position eingefügt
        /// </summary>
        /// <param name="a_index"></param>
        /// <param name="a_item"></param>
        public void Insert(int a_index, T a_item)
        {
            // An equal item already present is removed first, so the list holds no duplicates of
            // it. The index refers to the list after that removal.
            m_list.Remove(a_item);
            m_list.Insert(a_index, a_item);
            CheckMaxCount();
        }

        #endregion

        public void Clear()
        {
            m_list.Clear();
        }

        public bool Contains(T a_item)
        {
            return m_list.Contains(a_item);
        }

        public void CopyTo(T[] a_array, int a_arrayIndex)
        {
            m_list.CopyTo(a_array, a_arrayIndex);
        }

        public bool Remove(T a_item)
        {
            return m_list.Remove(a_item);
        }
        #endregion

        #region ICollection<T> Members
        public int Count
        {
            get { return m_list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }
        #endregion

        #region IList<T> Members
        public int IndexOf(T a_item)
        {
            return m_list.IndexOf(a_item);
        }

        public void RemoveAt(int a_index)
        {
            m_list.RemoveAt(a_index);
        }

        public T this[int a_index]
        {
            get
            {
                return m_list[a_index];
            }
            set
            {
                // The indexer writes directly, with no duplicate removal and no trimming, so it
                // can bring duplicates into the list.
                m_list[a_index] = value;
            }
        }

        #endregion

        /// <summary>
        /// Wandelt die interne Liste in einen ReadOnlyCollection
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<T> AsReadOnlyList()
        {
            return new ReadOnlyCollection<T>(this);
        }

        void CheckMaxCount()
        {
            // Trims from the tail. For example, with MaxCount 3 and four items, the last item is
            // removed.
            while (m_list.Count > MaxCount)
            {
                m_list.RemoveAt(m_list.Count - 1);
            }
        }

        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
