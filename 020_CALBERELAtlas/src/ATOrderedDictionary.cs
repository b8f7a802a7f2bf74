/*
 * Keeps each entry twice: m_dictionary maps keys to values for lookup, and m_keys holds the same
 * keys in their order. Every method that adds or removes a key changes both, adding to the
 * dictionary first so a duplicate key throws before the order list is touched. Positional members
 * go through m_keys and key lookups through m_dictionary. Removal by key and IndexOf scan the
 * list, so their cost grows with Count. The non-generic IDictionary and IOrderedDictionary members
 * cast their arguments to TKey and TValue and call the typed members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Dictionary that keeps its entries in insertion order and gives positional access by index.
    /// </summary>
    [Serializable]
    public class ATOrderedDictionary<TKey, TValue> : IOrderedDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> m_dictionary;
        private readonly List<TKey> m_keys = new List<TKey>();

        public ATOrderedDictionary()
            : this((IEqualityComparer<TKey>)null)
        {
        }

        public ATOrderedDictionary(IEqualityComparer<TKey> a_comparer)
        {
            // A null comparer falls back to the default one. IndexOf reuses it so list searches
            // match dictionary lookups; with a case-insensitive comparer, "ABC" finds the key
            // stored as "abc".
            m_dictionary = new Dictionary<TKey, TValue>(a_comparer ?? EqualityComparer<TKey>.Default);
        }

        public TValue this[int index]
        {
            // An index outside 0..Count-1 throws from the list; setting replaces the value and
            // keeps the entry at its position.
            get => m_dictionary[m_keys[index]];
            set => m_dictionary[m_keys[index]] = value;
        }

        public TValue this[TKey key]
        {
            get => m_dictionary[key];
            set => SetValue(key, value);
        }

        public int Count => m_keys.Count;

        /// <summary>
        /// Read-only wrapper over the live key list, so it shows later changes.
        /// </summary>
        public ICollection<TKey> Keys => m_keys.AsReadOnly();

        /// <summary>
        /// Copy built at call time, in key order; later changes do not show in it.
        /// </summary>
        public ICollection<TValue> Values => m_keys.Select(k => m_dictionary[k]).ToList().AsReadOnly();

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            m_dictionary.Add(key, value);
            m_keys.Add(key);
        }

        public void Clear()
        {
            m_dictionary.Clear();
            m_keys.Clear();
        }

        public void Insert(int index, TKey key, TValue value)
        {
            // An index equal to Count appends; with 3 entries, Insert(3, ...) puts the new key
            // last.
            if (index < 0 || index > m_keys.Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            m_dictionary.Add(key, value);
            m_keys.Insert(index, key);
        }

        public int IndexOf(TKey key)
        {
            // Keys not in the dictionary return -1 without scanning the list.
            if (!m_dictionary.ContainsKey(key))
                return -1;
            var comparer = m_dictionary.Comparer;
            return m_keys.FindIndex(k => comparer.Equals(k, key));
        }

        public bool ContainsValue(TValue value)
        {
            return m_dictionary.ContainsValue(value);
        }

        public bool ContainsValue(TValue value, IEqualityComparer<TValue> comparer)
        {
            return m_dictionary.Values.Contains(value, comparer);
        }

        public bool ContainsKey(TKey key)
        {
            return m_dictionary.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Yields in insertion order; adding or removing a key while enumerating changes
            // m_keys, whose enumerator then throws.
            foreach (TKey key in m_keys)
                yield return new KeyValuePair<TKey, TValue>(key, m_dictionary[key]);
        }

        public bool Remove(TKey key)
        {
            int index = IndexOf(key);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            // The key is read before the list entry goes, so the same key can then be removed from
            // the dictionary.
            TKey key = m_keys[index];
            m_keys.RemoveAt(index);
            m_dictionary.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_dictionary.TryGetValue(key, out value);
        }

        public TValue GetValue(TKey key)
        {
            return m_dictionary[key];
        }

        /// <summary>
        /// Replaces the value of an existing key in place; a new key is appended.
        /// </summary>
        public void SetValue(TKey key, TValue value)
        {
            if (m_dictionary.ContainsKey(key))
                m_dictionary[key] = value;
            else
                Add(key, value);
        }

        public KeyValuePair<TKey, TValue> GetItem(int index)
        {
            TKey key = m_keys[index];
            return new KeyValuePair<TKey, TValue>(key, m_dictionary[key]);
        }

        public void SetItem(int index, TValue value)
        {
            m_dictionary[m_keys[index]] = value;
        }

        #region explicit interfaces

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => Keys;
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => Values;

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            // The pair counts only when the key exists and its value equals item.Value under the
            // default comparer for TValue.
            return TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (var item in this)
                array[arrayIndex++] = item;
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes nothing unless both key and value match.
            return ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        object IOrderedDictionary.this[int index]
        {
            get => this[index];
            set => this[index] = (TValue)value;
        }

        /// <summary>
        /// Enumerates a copy, so later changes to this dictionary do not affect it.
        /// </summary>
        IDictionaryEnumerator IOrderedDictionary.GetEnumerator() => ToHashtableOrdered().GetEnumerator();

        void IOrderedDictionary.Insert(int index, object key, object value) => Insert(index, (TKey)key, (TValue)value);

        object IDictionary.this[object key]
        {
            // A missing key, or one of another type, yields null instead of throwing.
            get => key is TKey && ContainsKey((TKey)key) ? (object)this[(TKey)key] : null;
            set => this[(TKey)key] = (TValue)value;
        }

        ICollection IDictionary.Keys => m_keys.ToList();
        ICollection IDictionary.Values => Values.ToList();
        bool IDictionary.IsFixedSize => false;
        void IDictionary.Add(object key, object value) => Add((TKey)key, (TValue)value);
        bool IDictionary.Contains(object key) => key is TKey && ContainsKey((TKey)key);
        IDictionaryEnumerator IDictionary.GetEnumerator() => ((IOrderedDictionary)this).GetEnumerator();

        void IDictionary.Remove(object key)
        {
            if (key is TKey)
                Remove((TKey)key);
        }

        bool ICollection.IsSynchronized => false;
        /// <summary>
        /// Callers locking SyncRoot lock on m_keys.
        /// </summary>
        object ICollection.SyncRoot => m_keys;

        void ICollection.CopyTo(Array array, int index)
        {
            // Each entry is written as a DictionaryEntry starting at index, in key order.
            foreach (var item in this)
                array.SetValue(new DictionaryEntry(item.Key, item.Value), index++);
        }

        private OrderedDictionary ToHashtableOrdered()
        {
            var result = new OrderedDictionary();
            foreach (var item in this)
                result.Add(item.Key, item.Value);
            return result;
        }

        #endregion
    }
}
