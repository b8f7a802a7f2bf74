/*
 * Keeps calendar users in a Graph subscription store and finds them again by user guid or by
 * subscription id. AddUser checks a GraphUser, converts it to a GraphMailbox and passes it to
 * AddMailbox. AddMailbox rejects null or invalid input before it touches the store. The lookups go
 * through base-class helpers and rebuild a GraphUser from the stored record. The Ex variants also
 * return the record's Graph Subscription.
 */
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using Microsoft.Graph;
using System;

namespace CALBEREL.Office365.CalendarSync
{
    public class CalendarSubscriptionCollection : GraphSubscriptionCollectionMe
    {
        #region - - -     Constructor   - - -
        /// <summary>
        /// When no logger is given, the calendar sync log is passed to the base constructor.
        /// </summary>
        public CalendarSubscriptionCollection(IATLog a_logger=null) : base(a_logger ?? Log.Office365CalendarSync)
        {
        }
        #endregion

        #region - - -     interface   - - -
        public bool AddUser(GraphUser a_userData)
        {
            if (a_userData == null)
            {
                return false;
            }
            // Null and invalid users both give false, so ToMailbox only runs on data that passed
            // IsUserValid.
            if (!a_userData.IsUserValid() )
            {
                return false;
            }

            GraphMailbox gmbox = a_userData.ToMailbox();
            return AddMailbox(gmbox);
        }

        public bool AddMailbox(GraphMailbox a_mbox)
        {
            if (a_mbox == null)
            {
                return false;
            }
            if (!a_mbox.IsUserValid())
            {
                return false;
            }
            // The checks are repeated here because AddMailbox is also public and can be called
            // directly. The result is whatever the subscription store reports for the add.
            return getSubscriptions().AddMailbox(a_mbox, Logger);
        }

        public GraphUser FindCalendarUser(ATGuid a_userGuid)
        {
            // The base lookup works with untyped objects, so this converter turns the stored
            // mailbox object into a GraphUser through convertMailbox.
            Func<object, object> convFunc = (object objMbox) =>
            {
                return convertMailbox(objMbox);
            };
            object objRet = base.FindMailboxObject(a_userGuid, convFunc, Logger);
            // The 'as' cast yields null rather than throwing when the lookup result is not a
            // GraphUser.
            return objRet as GraphUser;
        }
        public GraphUser FindCalendarUser(string a_subscriptionId)
        {
            var tp1 = FindAccountEx(a_subscriptionId);
            if (tp1 == null)
            {
                return null;
            }
            return GraphUser.Create(tp1);
        }
        public (GraphUser, Subscription) FindCalendarUserEx(ATGuid a_userGuid)
        {
            var tp1 = FindAccountEx(a_userGuid);
            if (tp1 == null)
            {
                return (null, null);
            }
            // Item4 of the found record is its Subscription. The whole record goes to
            // GraphUser.Create to build the user, and an unknown id gives (null, null).
            var tp2 = tp1.Value;
            return (GraphUser.Create(tp1), tp2.Item4);
        }
        public (GraphUser, Subscription) FindCalendarUserEx(string a_subscriptionId)
        {
            var tp1 = FindAccountEx(a_subscriptionId);
            if(tp1 == null)
            {
                return (null, null);
            }
            var tp2 = tp1.Value;
            return (GraphUser.Create(tp1), tp2.Item4);
        }

        #endregion

        #region - - -     intern   - - -
        /// <summary>
        /// An object that is not a GraphMailbox reaches GraphUser.Create as null.
        /// </summary>
        protected GraphUser convertMailbox(object a_objmbox)
        {
            GraphUser userData = GraphUser.Create(a_objmbox as GraphMailbox);
            return userData;
        }
        #endregion

    }
}
