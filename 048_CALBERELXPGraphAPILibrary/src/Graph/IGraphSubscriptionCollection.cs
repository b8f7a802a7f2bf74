/*
 * Collection of Graph subscriptions and mailboxes. It sets delta query state per user GUID, adds
 * or releases Subscription objects, and runs GraphMailbox callbacks per subscription, per mailbox
 * or for one user.
 */
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Delta;
using Microsoft.Graph;
using System;

namespace CALBEREL.XPGraphAPILibrary.Graph
{
    public interface IGraphSubscriptionCollection
    {
        void SetDeltaQueryState(ATGuid a_userGuid, GraphDeltaQueryState a_state);

        void SetDeltaState(ATGuid a_userGuid, Func<GraphDeltaState, GraphDeltaState> a_handlerFunc);

        bool ContainsSubscription(string a_subscriptionId);

        bool SetSubscription(ATGuid a_userGuid, Subscription subs);

        Subscription ReleaseSubscription(string a_subscriptionId);

        bool ForEachSubscription(Func<GraphMailbox, bool> a_handlerFunc);

        bool ForEachMailbox(Func<GraphMailbox, bool> a_handlerFunc);

        bool MakeMailboxCall(ATGuid a_userGuid, Func<GraphMailbox, bool> a_handlerFunc);
    }
}
