/*
 * Event sink the COM mailbox calls back through its connection point. Each callback turns the byte
 * buffer into a MAPIMessageSearchResultSet, hands it to the IMAPIMailboxClientEvents handler
 * attached by MAPIMailboxClient.SetClientEvents, and writes the handler's code back into the ref
 * result. With no handler attached, a callback returns and leaves the result unchanged.
 */
using System;

using VDirClientAdapterMAPIProcessLib;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    public class MAPIMailboxClientEvents : _IMAPIMailboxEvents
    {
        private IMAPIMailboxClientEvents m_clientEvents = null;

        public MAPIMailboxClientEvents()
        {
        }

        /// <summary>
        /// MAPIMailboxClient refuses to start asynchronous searches while this is false.
        /// </summary>
        public bool IsValid()
        {
            if (m_clientEvents == null) return false;
            return true;
        }

        public IMAPIMailboxClientEvents ClientEvents
        {
            get { return m_clientEvents; }
            set { m_clientEvents = value; }
        }

        /// <summary>
        /// OnSearchEntries
        /// </summary>
        /// <param name="pMsgSearchResult"></param>
        /// <param name="nResult"></param>
        public void OnSearchEntries(byte[] pMsgSearchResult, ref int nResult)
        {
            if (m_clientEvents == null) return;

            // deserialize search result set
            MAPIMessageSearchResultSet msgSearchResultSet = MAPIMessageSearchResultSet.Deserialize(pMsgSearchResult);

            // call virtual method OnSearchEntries
            uint result;
            // Deserialization runs before this try, so only exceptions thrown by the handler are
            // turned into ErrorUnknown. Cast to int, that code reaches the COM caller as a
            // negative value.
            try
            {
                result = m_clientEvents.OnSearchEntries(msgSearchResultSet, nResult);
            }
            catch (System.Exception)
            {
                result = MAPIMailboxClient.ErrorUnknown;
            }

            nResult = (int)result;
        }

        /// <summary>
        /// 
        /// OnSearchIndex
        /// </summary>
        /// <param name="pMsgSearchResultSet"></param>
        /// <param name="nResult"></param>
        public void OnSearchIndex(byte[] pMsgSearchResultSet, ref int nResult)
        {
            // Same flow as OnSearchEntries, for index search results.
            if (m_clientEvents == null) return;

            // deserialize search result set
            MAPIMessageSearchResultSet msgSearchResultSet = MAPIMessageSearchResultSet.Deserialize(pMsgSearchResultSet);

            // call virtual method OnSearchIndex
            uint result;
            try
            {
                result = m_clientEvents.OnSearchIndex(msgSearchResultSet, nResult);
            }
            catch (System.Exception)
            {
                result = MAPIMailboxClient.ErrorUnknown;
            }

            nResult = (int)result;
        }
    }
}
