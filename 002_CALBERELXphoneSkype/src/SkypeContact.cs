/*
 * A named contact with its list of phone endpoints, where every read or change of the list happens
 * under a private lock. This lets search callbacks merge endpoints while other code reads them.
 */
using Microsoft.Lync.Model;
using System;
using System.Collections.Generic;

namespace CALBEREL.Xphone.Skype
{
    internal class SkypeContact
    {
        private List<ContactEndpoint> m_endpoints;
        private readonly object m_endpointsSync;

        internal SkypeContact(string a_contactName, List<ContactEndpoint> a_endpoints)
        {
            ContactName = a_contactName;
            // The caller's list is stored as is, so later AddRange calls change that same object.
            m_endpoints = a_endpoints;
            m_endpointsSync = new object();
        }

        internal string ContactName { get; private set; }

        /// <summary>
        /// Returns the list object itself, so reading it afterwards happens outside the lock;
        /// ForEachEndpoint iterates under it.
        /// </summary>
        internal List<ContactEndpoint> GetEndpoints()
        {
            lock (m_endpointsSync)
            {
                return m_endpoints;
            }
        }

        /// <summary>
        /// Appends without sorting or a duplicate check; MergeContactEndpoints filters with
        /// EndpointAlreadyExists first.
        /// </summary>
        internal void AddRange(IEnumerable<ContactEndpoint> a_contacts)
        {
            lock (m_endpointsSync)
            {
                m_endpoints.AddRange(a_contacts);
            }
        }

        /// <summary>
        /// The action runs while the lock is held, so AddRange from another thread waits until the
        /// loop ends.
        /// </summary>
        internal void ForEachEndpoint(Action<ContactEndpoint> a_action)
        {
            lock (m_endpointsSync)
            {
                foreach (ContactEndpoint endpoint in m_endpoints)
                {
                    a_action(endpoint);
                }
            }
        }

        internal int EndpointCount()
        {
            lock (m_endpointsSync)
            {
                return m_endpoints.Count;
            }
        }

        /// <summary>
        /// Endpoints count as equal when their Uri strings are equal.
        /// </summary>
        internal bool EndpointAlreadyExists(ContactEndpoint a_contactEndpoint)
        {
            lock (m_endpointsSync)
            {
                foreach (ContactEndpoint endpoint in m_endpoints)
                {
                    if (endpoint.Uri == a_contactEndpoint.Uri)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
