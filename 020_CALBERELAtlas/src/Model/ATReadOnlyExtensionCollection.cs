/*
 * Exposes a fixed snapshot of extensions through the WCF IExtensionCollection<T> interface. The
 * constructor copies the given sequence into a read-only list, or uses an empty one for null, so
 * later changes to the source are not seen. Lookups, Count and enumeration read that list, while
 * Add and Clear do nothing and Remove returns false.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace CALBEREL.Atlas.Model
{
    public class ATReadOnlyExtensionCollection<T> : IExtensionCollection<T>
        where T : IExtensibleObject<T>
    {
        private readonly IReadOnlyList<IExtension<T>> m_extensions;

        public ATReadOnlyExtensionCollection(IEnumerable<IExtension<T>> a_extensions = null)
        {
            if (a_extensions == null)
                this.m_extensions = new List<IExtension<T>>().AsReadOnly();
            else
                this.m_extensions = new List<IExtension<T>>(a_extensions).AsReadOnly();
        }

        /// <summary>
        /// Scans from the last entry back to the first, so the latest-listed match wins. Returns
        /// default(E), which is null for reference types, when nothing matches.
        /// </summary>
        public E Find<E>()
        {
            for (int i = m_extensions.Count - 1; i >= 0; i--)
            {
                if (m_extensions[i] is E ext)
                    return ext;
            }

            return default(E);
        }
        
        /// <summary>
        /// Unlike Find, this keeps list order and returns a new collection on every call, which is
        /// empty when nothing matches.
        /// </summary>
        public System.Collections.ObjectModel.Collection<E> FindAll<E>()
        {
            var result = new System.Collections.ObjectModel.Collection<E>();
            for (int i = 0; i < m_extensions.Count; i++)
            {
                if (m_extensions[i] is E ext)
                    result.Add(ext);
            }
            return result;
        }


        public void Add(IExtension<T> item) { }

        public void Clear() { }

        public bool Contains(IExtension<T> item)
        {
            return m_extensions.Contains(item);
        }

        /// <summary>
        /// Copies Count entries starting at arrayIndex; Array.Copy throws if the target array is
        /// too short.
        /// </summary>
        public void CopyTo(IExtension<T>[] array, int arrayIndex)
        {
            System.Array.Copy(m_extensions.ToArray(), 0, array, arrayIndex, m_extensions.Count);
        }

        public int Count
        {
            get { return m_extensions.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(IExtension<T> item)
        {
            return false;
        }


        public IEnumerator<IExtension<T>> GetEnumerator()
        {
            return m_extensions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_extensions.GetEnumerator();
        }
    }
}
