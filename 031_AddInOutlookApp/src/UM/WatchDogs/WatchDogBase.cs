/*
 * Holds one mail item, taken from a WatchDogData, between Register and RemoveConnection, and
 * passes log text to whoever subscribes to the two log events. Register must run first: it sets
 * the context, the item and its EntryID, then calls the overridable Connected_To_MailItem hook.
 * CloseAllowed reads the item's Saved and Sent flags. RemoveConnection releases the COM object,
 * and Close only empties the strategy list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.WatchDogs
{
    /// <summary>
    /// Observes one opened mail item (explorer or inspector) until it is unregistered; the item may be
    /// closed once it is saved or sent.
    /// </summary>
    internal abstract class WatchDogBase
    {
        private readonly List<ProcessOlItemEventsStrategyBase> m_strategies;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        protected void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        protected void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }

        protected WatchDogBase(IEnumerable<ProcessOlItemEventsStrategyBase> a_strategies)
        {
            // ToList copies the given sequence, so later changes to the caller's collection are
            // not seen here.
            m_strategies = a_strategies.ToList();
        }

        public OlContext OlContext { get; private set; }
        public string EntryId { get; private set; }
        protected object ItemObj { get; private set; }

        public void Register(WatchDogData a_data)
        {
            OlContext = a_data.Context;
            ItemObj = a_data.OlMailItem;
            EntryId = a_data.OlMailItem.EntryID;
            Connected_To_MailItem();
        }

        protected virtual void Connected_To_MailItem()
        {
            Fire_Out_Log_Debug(GetType().Name + " connected to " + EntryId);
        }

        /// <summary>
        /// A saved or sent item needs no more observation.
        /// </summary>
        public bool CloseAllowed()
        {
            var olMailItem = ItemObj as MailItem;
            // This is also true when ItemObj is null or not a MailItem, for example after
            // RemoveConnection.
            return olMailItem == null || olMailItem.Saved || olMailItem.Sent;
        }

        public virtual void RemoveConnection()
        {
            ReleaseComObjectSafe.Execute(ItemObj);
            // With the reference cleared, CloseAllowed returns true and does not touch the
            // released object.
            ItemObj = null;
        }

        public void Close()
        {
            m_strategies.Clear();
        }
    }
}
