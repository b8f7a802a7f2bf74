using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Base of the nodes an <see cref="LFUDictionary{T}"/> holds; a node may sit in several of them.
    /// </summary>
    internal abstract class LFUDictionaryNode<T> where T : LFUDictionaryNode<T>
    {
    }

    /// <summary>
    /// Counts how often each of its nodes is used; the least used node is the one to evict. Of
    /// nodes used equally often, the one added first goes first.
    /// </summary>
    internal class LFUDictionary<T> where T : LFUDictionaryNode<T>
    {
        private readonly Dictionary<T, int> m_usageCounts = new Dictionary<T, int>();
        private readonly Dictionary<T, long> m_addOrder = new Dictionary<T, long>();
        private long m_nextOrder;

        public int Count
        {
            get { return m_usageCounts.Count; }
        }

        public void AddNewNode(T a_node)
        {
            m_usageCounts[a_node] = 0;
            m_addOrder[a_node] = m_nextOrder++;
        }

        public void IncrementUsageCount(T a_node)
        {
            int count;
            if (m_usageCounts.TryGetValue(a_node, out count))
            {
                m_usageCounts[a_node] = count + 1;
            }
        }

        public void RemoveNode(T a_node)
        {
            m_usageCounts.Remove(a_node);
            m_addOrder.Remove(a_node);
        }

        /// <summary>
        /// The least used node, null when the dictionary is empty.
        /// </summary>
        public T GetLeastUsedNode()
        {
            return m_usageCounts.OrderBy(e => e.Value).ThenBy(e => m_addOrder[e.Key]).Select(e => e.Key).FirstOrDefault();
        }

        public void Clear()
        {
            m_usageCounts.Clear();
            m_addOrder.Clear();
        }
    }
}
