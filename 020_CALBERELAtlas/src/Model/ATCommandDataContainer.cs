using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// Named values of a command or toolbar. A container may have a parent (the toolbar above it),
    /// which lookups can search too; once made read-only it rejects changes.
    /// </summary>
    public class ATCommandDataContainer
    {
        private readonly Dictionary<string, object> m_values;
        private readonly ATCommandDataContainer m_parent;
        private readonly object m_sync = new object();

        public ATCommandDataContainer(IDictionary<string, object> a_values, ATCommandDataContainer a_parent)
        {
            m_values = a_values == null ? new Dictionary<string, object>() : new Dictionary<string, object>(a_values);
            m_parent = a_parent;
        }

        public ATCommandDataContainer Parent => m_parent;

        public bool IsReadOnly { get; private set; }

        public static void ReadOnly(ATCommandDataContainer a_container)
        {
            if (a_container != null)
                a_container.IsReadOnly = true;
        }

        public void SetValue<TValue>(string a_key, TValue a_value)
        {
            CheckWritable();
            lock (m_sync)
                m_values[a_key] = a_value;
        }

        public void RemoveValue(string a_key)
        {
            CheckWritable();
            lock (m_sync)
                m_values.Remove(a_key);
        }

        /// <summary>
        /// Removes all values; with a_parents the values of the parents too.
        /// </summary>
        public void Clear(bool a_parents = false)
        {
            CheckWritable();
            lock (m_sync)
                m_values.Clear();
            if (a_parents && m_parent != null)
                m_parent.Clear(true);
        }

        public bool ContainsKey(string a_key, bool a_searchParents = false)
        {
            lock (m_sync)
            {
                if (m_values.ContainsKey(a_key))
                    return true;
            }
            return a_searchParents && m_parent != null && m_parent.ContainsKey(a_key, true);
        }

        /// <summary>
        /// False when the key is missing or its value is no TValue; with a_verifyKey a missing key throws.
        /// </summary>
        public bool GetValue<TValue>(string a_key, out TValue a_value, bool a_searchParents = false, bool a_verifyKey = false)
        {
            object value;
            bool found;
            lock (m_sync)
                found = m_values.TryGetValue(a_key, out value);
            if (!found && a_searchParents && m_parent != null && m_parent.ContainsKey(a_key, true))
                return m_parent.GetValue(a_key, out a_value, true, false);
            if (!found && a_verifyKey)
                throw new KeyNotFoundException(a_key);
            if (found && (value is TValue || value == null && default(TValue) == null))
            {
                a_value = (TValue)value;
                return true;
            }
            a_value = default(TValue);
            return false;
        }

        public TValue GetValue<TValue>(string a_key, TValue a_defaultValue = default(TValue), bool a_verifyKey = false, bool a_searchParents = false)
        {
            TValue value;
            return GetValue(a_key, out value, a_searchParents, a_verifyKey) ? value : a_defaultValue;
        }

        public TValue GetValue<TValue>(string a_key, Func<TValue> a_defaultValue, bool a_verifyKey = false, bool a_searchParents = false)
        {
            TValue value;
            return GetValue(a_key, out value, a_searchParents, a_verifyKey) ? value : a_defaultValue();
        }

        /// <summary>
        /// Takes over all values of a_other (its parents not included).
        /// </summary>
        public void CopyFrom(ATCommandDataContainer a_other)
        {
            if (a_other == null)
                return;
            CheckWritable();
            Dictionary<string, object> values;
            lock (a_other.m_sync)
                values = new Dictionary<string, object>(a_other.m_values);
            lock (m_sync)
            {
                foreach (var pair in values)
                    m_values[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// A writable copy of the values with the same parent.
        /// </summary>
        public ATCommandDataContainer Snapshot()
        {
            lock (m_sync)
                return new ATCommandDataContainer(m_values, m_parent);
        }

        private void CheckWritable()
        {
            if (IsReadOnly)
                throw new InvalidOperationException("The command data is read-only.");
        }
    }
}
