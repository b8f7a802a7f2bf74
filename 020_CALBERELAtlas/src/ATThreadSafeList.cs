/*
 * Keeps a List<T> behind one recursion-enabled ReaderWriterLockSlim, so readers share access while
 * each change runs alone. Public members funnel into protected methods such as InsertItem,
 * InsertItems, RemoveItem, ReplaceItem, MoveItem, SwapItems and ClearItems, which take the write
 * lock and make the change. The check-then-add variants test for existing elements under an
 * upgradeable read lock. That lock blocks other writers but still lets the same thread enter the
 * write lock inside those methods, so nothing slips in between check and insert. An index of -1
 * means append, or look the item up by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CALBEREL.Atlas
{
    public class ATThreadSafeList<T> : IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable, IList, ICollection, IReadOnlyList<T>, IReadOnlyCollection<T>
    {
        private List<T> _list;
        /// <summary>
        /// Recursion support lets a thread holding the write lock read Count, and a thread holding
        /// the upgradeable lock call methods that take the write lock; entering the write lock
        /// while holding only a read lock still throws.
        /// </summary>
        protected readonly ReaderWriterLockSlim SyncRoot = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public ATThreadSafeList()
        {
            _list = new List<T>();
        }

        public ATThreadSafeList(IEnumerable<T> collection)
        {
            _list = new List<T>(collection);
        }

        public ATThreadSafeList(int capacity)
        {
            _list = new List<T>(capacity);
        }

        /// <summary>
        /// Returns a new list copied under the read lock, so callers can iterate or change it
        /// without holding the lock, and changing the copy leaves this collection unchanged, though
        /// reference elements are shared.
        /// </summary>
        public List<T> Values
        {
            get
            {
                this.SyncRoot.EnterReadLock();
                try
                {
                    return new List<T>(this._list);
                }
                finally
                {
                    this.SyncRoot.ExitReadLock();
                }
            }
        }

        public List<T> ToList()
        {
            return Values;
        }

        /// <summary>
        /// Appends every item, duplicates included, and returns false only for a null or empty
        /// sequence; the out overload reports where the first item landed, which is the old Count.
        /// </summary>
        public bool AddRange(IEnumerable<T> items)
        {
            int a_insertIndex = -1;
            return this.InsertItems(ref a_insertIndex, items, false);
        }

        public bool AddRange(IEnumerable<T> items, out int a_insertIndex)
        {            
            a_insertIndex = -1;
            return this.InsertItems(ref a_insertIndex, items, false);
        }

        public bool TryAddRange(IEnumerable<T> items, IEqualityComparer<T> a_comparer = null)
        {
            int a_insertIndex;
            return TryAddRange(items, out a_insertIndex, a_comparer);
        }

        public int TryAddRangeEx(IEnumerable<T> items, IEqualityComparer<T> a_comparer = null)
        {
            int a_insertIndex;
            return TryAddRangeEx(items, out a_insertIndex, a_comparer);
        }

        /// <summary>
        /// Without a comparer, items already present by default equality are filtered out inside
        /// InsertItems; with one, the filtering happens here under the upgradeable lock. Except
        /// also drops repeats within items, so [a, b, a] against a list holding b adds only a.
        /// Returns false when nothing is left to add. The sequence is enumerated more than once, so
        /// it must yield the same elements each time.
        /// </summary>
        public bool TryAddRange(IEnumerable<T> items, out int a_insertIndex, IEqualityComparer<T> a_comparer = null)
        {
            a_insertIndex = -1;
            if(items == null || items.Any() == false)
            {
                return false;
            }

            if (a_comparer == null)
            {
                return this.InsertItems(ref a_insertIndex, items, true);
            }
            else
            {
                SyncRoot.EnterUpgradeableReadLock();
                try
                {
                    var list = items.Except(this._list, a_comparer).ToList();
                    if (list.Count == 0)
                    {
                        return false;
                    }
                    return InsertItems(ref a_insertIndex, list, false);
                }
                finally
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Materializes items once and returns how many were added rather than a flag: 0 for null,
        /// empty or fully duplicate input.
        /// </summary>
        public int TryAddRangeEx(IEnumerable<T> items, out int a_insertIndex, IEqualityComparer<T> a_comparer = null)
        {
            a_insertIndex = -1;
            if (items == null)
            {
                return 0;
            }

            var checklist = items.ToList();
            var itemsCount = checklist.Count;
            if(itemsCount == 0)
            {
                return itemsCount;
            }

            if (a_comparer == null)
            {
                return this.InsertItemsEx(ref a_insertIndex, checklist, true);
            }
            else
            {
                this.SyncRoot.EnterUpgradeableReadLock();
                try
                {                    
                    checklist = checklist.Except(this._list, a_comparer).ToList();
                    itemsCount = checklist.Count;
                    if (itemsCount == 0)
                    {                        
                        return itemsCount;
                    }
                    return this.InsertItemsEx(ref a_insertIndex, checklist, false);
                }
                finally
                {
                    this.SyncRoot.ExitUpgradeableReadLock();
                }
            }
        }

        public bool TryAddSorted(T item, IComparer<T> a_sort = null, Func<T, bool> a_predicate = null)
        {
            return TryInsertSorted(-1, item, a_sort, a_predicate);
        }

        /// <summary>
        /// Bounds are checked under the same read lock as the fetch, so the index cannot go stale
        /// in between; an index out of range gives false and default(T).
        /// </summary>
        public bool TryGet(int index, out T item)
        {
            item = default(T);
            SyncRoot.EnterReadLock();
            try
            {
                if (0 <= index && index < this._list.Count)
                {
                    item = this._list[index];
                    return true;
                }
                return false;
            }
            finally
            {
                SyncRoot.ExitReadLock();
            }
        }

        /// <summary>
        /// Inserts at index without duplicate checks; -1 appends, and any other out-of-range index
        /// makes List.InsertRange throw.
        /// </summary>
        public bool InsertRange(int index, IEnumerable<T> items)
        {
            return this.InsertItems(ref index, items, false);
        }

        /// <summary>
        /// Works like TryAddRangeEx but at a given position; a_tryindex turns an out-of-range index
        /// into a result of 0 instead of an exception.
        /// </summary>
        public int TryInsertRangeEx(int index, IEnumerable<T> items, IEqualityComparer<T> a_comparer = null, bool a_tryindex = false)
        {
            if (items == null)
            {
                return 0;
            }

            var checklist = items.ToList();
            var itemsCount = checklist.Count;
            if (itemsCount == 0)
            {
                return itemsCount;
            }

            if (a_comparer == null)
            {
                return this.InsertItemsEx(ref index, checklist, true, a_tryindex);
            }
            else
            {
                this.SyncRoot.EnterUpgradeableReadLock();
                try
                {
                    checklist = checklist.Except(this._list, a_comparer).ToList();
                    itemsCount = checklist.Count;
                    if (itemsCount == 0)
                    {
                        return itemsCount;
                    }
                    return this.InsertItemsEx(ref index, checklist, false, a_tryindex);
                }
                finally
                {
                    this.SyncRoot.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Flag form of TryInsertRangeEx, which enumerates items directly instead of copying them
        /// first.
        /// </summary>
        public bool TryInsertRange(int index, IEnumerable<T> items, IEqualityComparer<T> a_comparer = null, bool a_tryindex = false)
        {
            if (items == null || items.Any() == false)
            {
                return false;
            }

            if (a_comparer == null)
            {
                return this.InsertItems(ref index, items, true, a_tryindex);
            }
            else
            {
                SyncRoot.EnterUpgradeableReadLock();
                try
                {
                    var list = items.Except(this._list, a_comparer).ToList();
                    if (list.Count == 0)
                    {
                        return false;
                    }
                    return InsertItems(ref index, list, false, a_tryindex);
                }
                finally
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Adds item only if the list lacks it: by Contains, or, when a_predicate is given, only if
        /// no element matches it. It then keeps the list in a_sort order. The work is done on a
        /// copy: the item is added, the copy sorted, and the item's sorted position found and
        /// removed again. Without a_sort this is a plain TryInsert at index.
        /// </summary>
        public bool TryInsertSorted(int index, T item, IComparer<T> a_sort = null, Func<T, bool> a_predicate = null)
        {
            bool doinsert = false;
            if (a_sort != null)
            {
                SyncRoot.EnterUpgradeableReadLock();
            }
            try
            {                
                if (a_sort != null)
                {
                    var sortedlist = _list.ToList();
                    if (a_predicate == null && sortedlist.Contains(item) == false ||
                        a_predicate != null && sortedlist.Any(a_predicate) == false)
                    {
                        if (index == -1)
                        {
                            sortedlist.Add(item);
                        }
                        else
                        {
                            sortedlist.Insert(index, item);
                        }
                        doinsert = true;
                    }
                    sortedlist.Sort(a_sort);
                    if (doinsert)
                    {
                        // The item is found by reference after the sort, so an equal copy is not
                        // taken for it; a value type has no reference and is found by its value.
                        index = sortedlist.FindIndex(x => typeof(T).IsValueType ? EqualityComparer<T>.Default.Equals(x, item) : ReferenceEquals(x, item));
                        sortedlist.RemoveAt(index);
                    }
                    // If the copy without the item matches the current list, the list was already
                    // sorted and one insert at the found position is enough: [1, 3, 5] with 4
                    // sorts to [1, 3, 4, 5], giving index 2, where 4 goes in. Otherwise the item
                    // is put back into the sorted copy, as for [5, 1] with 3 becoming [1, 3, 5],
                    // and that copy replaces the whole list.
                    bool issorted = sortedlist.SequenceEqual(_list);
                    if (issorted)
                    {
                        return doinsert == true && InsertItem(ref index, item, false);
                    }
                    else
                    {
                        if (doinsert == true)
                        {
                            sortedlist.Insert(index, item);
                        }
                        // The swap happens even when the item was not added, so an out-of-order
                        // list is re-sorted while false is returned.
                        Swap(sortedlist);
                        return doinsert;
                    }
                }
                else
                {
                    return TryInsert(index, item, a_predicate);
                }
            }
            finally
            {
                if (a_sort != null)
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Replaces the first element equal to oldItem, returning false when none is found.
        /// </summary>
        public bool Replace(T oldItem, T newItem)
        {
            int a_index = -1;
            return ReplaceItem(ref a_index, newItem, ref oldItem);
        }

        /// <summary>
        /// The index form moves the element at oldIndex to newIndex; the value form moves the first
        /// element equal to item.
        /// </summary>
        public bool Move(int oldIndex, int newIndex)
        {
            T a_oldItem = default(T);
            return MoveItem(ref oldIndex, newIndex, ref a_oldItem);
        }

        public bool Move(T item, int newIndex)
        {
            int a_index = -1;
            return MoveItem(ref a_index, newIndex, ref item);
        }

        /// <summary>
        /// Replaces the backing list with a copy of items, or with an empty list for null, and
        /// hands back the previous list, which the caller now owns.
        /// </summary>
        public List<T> Swap(IEnumerable<T> items = null)
        {
            return SwapItems(items);
        }
        
        /// <summary>
        /// Replaces the first element matching a_predicate and returns it. When none matches, item
        /// is appended unless a_replaceOnly is set, and default(T) is returned. The replace is
        /// skipped when item is that very element; for a value type ReferenceEquals compares two
        /// separate boxes, so the replace always runs.
        /// </summary>
        public T AddOrReplace(T item, Func<T, bool> a_predicate, bool a_replaceOnly = false)
        {
            if (a_predicate == null)
            {
                throw new ArgumentNullException("a_predicate");
            }

            SyncRoot.EnterUpgradeableReadLock();
            try
            {
                var oldItem = this._list.FirstOrDefault(a_predicate);
                var oldIndex = this._list.FindIndex(x => a_predicate(x));
                if (oldIndex >= 0)
                {
                    if (!ReferenceEquals(item, oldItem))
                    {
                        ReplaceItem(ref oldIndex, item, ref oldItem);
                    }
                }
                else if (!a_replaceOnly)
                {
                    this.Add(item);
                }
                return oldItem;
            }
            finally
            {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// With a comparer, the item is added only when no element matches it.
        /// </summary>
        public bool TryAdd(T item, IEqualityComparer<T> a_comparer = null)
        {
            // Without a comparer, InsertItem checks by default equality under the write lock
            // alone.
            if (a_comparer == null)
            {
                int a_insertIndex = -1;
                return this.InsertItem(ref a_insertIndex, item, true);
            }
                SyncRoot.EnterUpgradeableReadLock();
                try
                {
                    var found = this._list.Any(x => a_comparer.Equals(x, item));
                    if (found)
                    {
                        return false;
                    }
                    else
                    {
                        int a_insertIndex = -1;
                        return InsertItem(ref a_insertIndex, item, false);
                    }
                }
                finally
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
        }

        /// <summary>
        /// Adds item only when no element satisfies a_predicate; a null predicate falls back to the
        /// default-equality check.
        /// </summary>
        public bool TryAdd(T item, Func<T, bool> a_predicate)
        {
            if (a_predicate == null)
            {
                int a_insertIndex = -1;
                return this.InsertItem(ref a_insertIndex, item, true);
            }
                SyncRoot.EnterUpgradeableReadLock();
                try
                {
                    var found = this._list.Any(a_predicate);
                    if (found)
                    {
                        return false;
                    }
                    else
                    {
                        int a_insertIndex = -1;
                        return this.InsertItem(ref a_insertIndex, item, false);
                    }
                }
                finally
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
        }

        /// <summary>
        /// Inserts at index, refused when an equal element exists; a_tryindex makes an out-of-range
        /// index return false rather than throw.
        /// </summary>
        public bool TryInsert(int index, T item, IEqualityComparer<T> a_comparer = null, bool a_tryindex=false)
        {
            if (a_comparer == null)
            {
                return this.InsertItem(ref index, item, true, a_tryindex);
            }
                SyncRoot.EnterUpgradeableReadLock();
                try
                {
                    var found = this._list.Any(x => a_comparer.Equals(x, item));
                    if (found)
                    {
                        return false;
                    }
                    else
                    {
                        return this.InsertItem(ref index, item, false, a_tryindex);
                    }
                }
                finally
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
        }

        public bool TryInsert(int index, T item, Func<T, bool> a_predicate, bool a_tryindex = false)
        {
            if (a_predicate == null)
            {
                return this.InsertItem(ref index, item, true, a_tryindex);
            }
            SyncRoot.EnterUpgradeableReadLock();
                try
                {
                    var found = this._list.Any(a_predicate);
                    if (found)
                    {
                        return false;
                    }
                    else
                    {
                        return this.InsertItem(ref index, item, false, a_tryindex);
                    }
                }
                finally
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
        }

        /// <summary>
        /// Removes the first element matching a_predicate and returns it, or returns default(T)
        /// when nothing matches, so a stored default(T) looks the same as no match.
        /// </summary>
        public T TryRemove(Func<T, bool> a_predicate)
        {
            if (a_predicate == null)
            {
                throw new ArgumentNullException("a_predicate");
            }
            SyncRoot.EnterUpgradeableReadLock();
            try
            {
                T a_item = this._list.FirstOrDefault(a_predicate);
                int a_index = this._list.FindIndex(x => a_predicate(x));
                if (a_index >= 0)
                {
                    // The index is already known, so RemoveItem removes that slot instead of
                    // searching by equality.
                    RemoveItem(ref a_index, ref a_item);
                }
                return a_item;
            }
            finally
            {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Matches are collected first, so the list is not changed while Where is reading it. Each
        /// is then removed through Remove, which deletes the first element equal to it, and the
        /// number of matches is returned.
        /// </summary>
        public int RemoveAll(Func<T, bool> a_predicate)
        {
            if (a_predicate == null)
            {
                throw new ArgumentNullException("a_predicate");
            }

            SyncRoot.EnterUpgradeableReadLock();
            try
            {
                var oldItems = _list.Where(a_predicate).ToList();
                oldItems.ForEach(x => Remove(x));
                return oldItems.Count;
            }
            finally
            {
                SyncRoot.ExitUpgradeableReadLock();
            }            
        }

        /// <summary>
        /// Returns false for a null comparer or when sorting changes nothing; otherwise the sorted
        /// copy replaces the list and true is returned.
        /// </summary>
        public bool Sort(IComparer<T> sort)
        {
            if (sort == null)
            {
                return false;
            }    

            SyncRoot.EnterUpgradeableReadLock();
            try
            {
                var sortedlist = this._list.ToList();
                sortedlist.Sort(sort);
                bool issorted = sortedlist.SequenceEqual(_list);
                if (issorted)
                {
                    return false;
                }
                else
                {
                    Swap(sortedlist);
                    return true;
                }
            }
            finally
            {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }
        #region IList<T> / IList
        /// <summary>
        /// The getter throws from List&lt;T&gt; for an invalid index, while still releasing the
        /// read lock through finally.
        /// </summary>
        public T this[int index]
        {
            get
            {
                SyncRoot.EnterReadLock();
                try
                {
                    return this._list[index];
                }
                finally
                {
                    SyncRoot.ExitReadLock();
                }
            }
            set
            {
                T a_oldItem = default(T);
                ReplaceItem(ref index, value, ref a_oldItem);
            }
        }

        public int IndexOf(T item)
        {
            SyncRoot.EnterReadLock();
            try
            {
                return _list.IndexOf(item);
            }
            finally
            {
                SyncRoot.ExitReadLock();
            }
        }

        /// <summary>
        /// Inserts with no duplicate check; -1 appends.
        /// </summary>
        public void Insert(int index, T item)
        {
            this.InsertItem(ref index, item, false);
        }

        public void RemoveAt(int index)
        {
            T a_removed = default(T);
            RemoveItem(ref index, ref a_removed);
        }
        #endregion

        #region ICollection<T> / ICollection

        public int Count
        {
            get
            {
                SyncRoot.EnterReadLock();
                try
                {
                    return _list.Count;
                }
                finally
                {
                    SyncRoot.ExitReadLock();
                }
            }
        }

        public void Add(T item)
        {
            int index = -1;
            this.InsertItem(ref index, item, false);
        }

        public bool IsReadOnly { get { return false; } }

        public void Clear()
        {
            this.ClearItems();
        }

        public bool Contains(T item)
        {
            this.SyncRoot.EnterReadLock();
            try
            {
                return this._list.Contains(item);
            }
            finally
            {
                this.SyncRoot.ExitReadLock();
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.SyncRoot.EnterReadLock();
            try
            {
                this._list.CopyTo(array, arrayIndex);
            }
            finally
            {
                this.SyncRoot.ExitReadLock();
            }
        }

        public bool Remove(T item)
        {
            int index = -1;
            return this.RemoveItem(ref index, ref item);
        }
        #endregion
        /// <summary>
        /// Swaps the reference under the write lock, so the swap waits for running readers and
        /// enumerations to finish.
        /// </summary>
        protected virtual List<T> SwapItems(IEnumerable<T> items)
        {
            this.SyncRoot.EnterWriteLock();
            try
            {
                var oldItems = _list;
                if (items == null)
                {
                    _list = new List<T>();
                }
                else
                {
                    _list = items.ToList();                    
                }                
                return oldItems;
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
        }
        /// <summary>
        /// Returns whether anything was removed; Clear ignores this result.
        /// </summary>
        protected virtual bool ClearItems()
        {
            this.SyncRoot.EnterWriteLock();
            try
            {
                var oldCount = this._list.Count;
                _list.Clear();
                return oldCount > 0;
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
        }
        /// <summary>
        /// The core single insert. tryinsert refuses an item already present by default equality.
        /// Index -1 appends and sets index to the new position, for example 3 for a list that held
        /// 3 elements. With tryindex, an index above Count returns false; without it, List.Insert
        /// throws for that index.
        /// </summary>
        protected virtual bool InsertItem(ref int index, T item, bool tryinsert, bool tryindex = false)
        {

            this.SyncRoot.EnterWriteLock();
            try
            {
                if(tryinsert == true && _list.Contains(item))
                {
                    return false;
                }

                if (index == -1)
                {
                    index = _list.Count;
                    _list.Add(item);
                }
                else
                {
                    if (tryindex && (index > _list.Count || index < -1))
                    {
                        return false;
                    }
                    _list.Insert(index, item);
                }
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
            return true;
        }

        /// <summary>
        /// Counts added elements as the change in Count, which is read through the recursive read
        /// lock while the write lock is held, so no other writer can change it in between: 5 before
        /// and 8 after gives 3.
        /// </summary>
        protected int InsertItemsEx(ref int index, ICollection<T> items, bool tryinsert, bool tryindex = false)
        {
            if (items == null || items.Count == 0)
            {
                return 0;
            }

            this.SyncRoot.EnterWriteLock();
            try
            {
                var oldCount = Count;
                if (InsertItems(ref index, items, tryinsert, tryindex) == false)
                {
                    return 0;
                }
                var count = Count - oldCount;
                if(count < 0)
                {
                    return 0;
                }
                return count;
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
        }

        /// <summary>
        /// With tryinsert, Except removes items already in the list and repeats within items by
        /// default equality, so false means nothing new was left. On success, an index that started
        /// as -1 holds the first inserted position.
        /// </summary>
        protected virtual bool InsertItems(ref int index,  IEnumerable<T> items, bool tryinsert, bool tryindex = false)
        {
            if (items == null || items.Any() == false)
            {
                return false;
            }

            this.SyncRoot.EnterWriteLock();
            try
            {
                if (tryinsert)
                {
                    var list = items.Except(this._list).ToList();
                    if (list.Count == 0)
                    {
                        return false;
                    }
                    items = list;
                }
                if (index == -1)
                {
                    index = _list.Count;
                    _list.InsertRange(index, items);
                }
                else
                {
                    if (tryindex && (index > _list.Count || index < -1))
                    {
                        return false;
                    }
                    _list.InsertRange(index, items);
                }   
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
            return true;
        }

        /// <summary>
        /// With index -1, the first element equal to item is removed; otherwise the element at
        /// index is handed back through item before removal, and an invalid index throws from
        /// ElementAt.
        /// </summary>
        protected virtual bool RemoveItem(ref int index, ref T item)
        {
            this.SyncRoot.EnterWriteLock();
            try
            {
                if (index == -1)
                {
                    index = _list.IndexOf(item);
                    if (index < 0)
                    {
                        return false;
                    }
                    _list.RemoveAt(index);
                    return true;
                }
                else
                {
                    item = _list.ElementAt(index);
                    _list.RemoveAt(index);
                    return true;
                }
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
        }

        /// <summary>
        /// With -1, oldItem is looked up by equality; otherwise the element at index is handed back
        /// through oldItem before being overwritten.
        /// </summary>
        protected virtual bool ReplaceItem(ref int index, T newItem, ref T oldItem)
        {
            this.SyncRoot.EnterWriteLock();
            try
            {
                if (index == -1)
                {
                    index = _list.IndexOf(oldItem);
                    if (index == -1)
                    {
                        return false;                        
                    }
                }
                else
                {
                    oldItem = _list[index];                    
                }
                _list[index] = newItem;
                return true;
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
        }

        /// <summary>
        /// A negative newIndex throws, while one at or past Count, or equal to oldIndex, returns
        /// false. The item is removed and then reinserted, so for [a, b, c] moving 0 to 2 gives [b,
        /// c] and then [b, c, a].
        /// </summary>
        protected virtual bool MoveItem(ref int oldIndex, int newIndex, ref T item)
        {
            this.SyncRoot.EnterWriteLock();
            try
            {
                if (newIndex < 0)
                {
                    throw new ArgumentOutOfRangeException("newIndex");
                }

                if (oldIndex == newIndex || newIndex >= _list.Count)
                {
                    return false;
                }

                if (oldIndex == -1)
                {
                    oldIndex = _list.IndexOf(item);
                    if (oldIndex == -1)
                    {
                        return false;
                    }
                }

                item = _list[oldIndex];

                _list.RemoveAt(oldIndex);
                _list.Insert(newIndex, item);
                return true;
            }
            finally
            {
                this.SyncRoot.ExitWriteLock();
            }
        }    

        #region IEnumerable<T> / IEnumerable
        /// <summary>
        /// The read lock is taken at the first MoveNext and released when the loop finishes or the
        /// enumerator is disposed. Writers on other threads wait for the whole loop, and a write
        /// from inside the loop on the same thread throws LockRecursionException.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            this.SyncRoot.EnterReadLock();
            try
            {
                foreach (T item in this._list)
                {
                    yield return item;
                }
            }
            finally
            {
                this.SyncRoot.ExitReadLock();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion

        #region IList
        /// <summary>
        /// Returns the position the item was appended at, which InsertItem reports back through the
        /// ref index.
        /// </summary>
        int IList.Add(object value)
        {
            T a_value = (T)value;
            int a_index = -1;
            this.InsertItem(ref a_index, a_value, false);
            return a_index;
        }

        bool IList.Contains(object value)
        {
            return Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((T)value);
        }

        /// <summary>
        /// Negative indexes are rejected here because InsertItem would treat -1 as append.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            if(index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            T a_value = (T)value;
            this.InsertItem(ref index, a_value, false);
        }

        public bool IsFixedSize { get { return false; } }

        void IList.Remove(object value)
        {
            Remove((T)value);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }

            set 
            {  
                this[index] = (T)value;
            }
        }
        #endregion

        #region ICollection
        void ICollection.CopyTo(Array array, int index)
        {
            this.SyncRoot.EnterReadLock();
            try
            {
                ((ICollection)_list).CopyTo(array, index);
            }
            finally
            {
                this.SyncRoot.ExitReadLock();
            }
        }

        public bool IsSynchronized { get { return true; } }

        object ICollection.SyncRoot { get { return SyncRoot; } }
        #endregion
    }
}
