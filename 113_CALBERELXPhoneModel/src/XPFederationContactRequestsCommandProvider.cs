/*
 * Builds two delete commands for federation contact requests, one for a single request and one for
 * a list, and hands them to a toolbar when asked. A caller asks GetSupportedCommands for a context
 * type, then calls the AddCommand overload for that type with a returned id. Each overload adds a
 * command only when the id matches its own context type. Running a command sets each request's
 * state to Deleted and completes at once with true. Each command also gets a delegate that
 * compares the server component's connection state, reached through the parent passed to the
 * constructor, with Connected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Implements the provider interface twice, so one instance serves both a single request and a
    /// list of requests as context.
    /// </summary>
    public class XPFederationContactRequestsCommandProvider : IXPCommandProvider<XPFederationContactRequest>, IXPCommandProvider<List<XPFederationContactRequest>>
    {
        private readonly ATCommand<XPFederationContactRequest> m_cmdDeleteContactRequest;

        private readonly ATCommand<List<XPFederationContactRequest>> m_cmdDeleteContactRequestMulti;

        /// <summary>
        /// Lookup uses the exact type as the key, so a type derived from either key type finds no
        /// entry.
        /// </summary>
        private static readonly Dictionary<Type, ATCommandId[]> m_allCommandIds = new Dictionary<Type, ATCommandId[]>
        {
            { typeof(XPFederationContactRequest), new ATCommandId[1] { ATCommandId.FederationContactRequestDelete } },
            { typeof(List<XPFederationContactRequest>), new ATCommandId[1] { ATCommandId.FederationContactRequestDeleteMulti } }
        };

        internal XPFederationContactRequestsCommandProvider(XPComponentFederation a_parent)
        {
            // The delegate after the handler returns false when the parent, its root or the server
            // component is null, because the null-conditional chain yields null, which never
            // equals Connected.
            m_cmdDeleteContactRequest = new ATCommand<XPFederationContactRequest>(ATCommandId.FederationContactRequestDelete, delegate (XPFederationContactRequest a_request, IATCommandData a_data)
            {
                // A null request throws instead of returning a result.
                if (a_request == null)
                {
                    throw new ArgumentNullException("a_request");
                }

                a_request.ChangeState(CALBEREL.Atlas.Federation.FederationContactRequestState.Deleted);
                return Task.FromResult(true);
            }, (XPFederationContactRequest a_request, IATCommandData a_data) => a_parent?.Root?.GetComponent<XPComponentServer>()?.ConnectionState == ATConnectionState.Connected, (XPFederationContactRequest a_request, IATCommandData a_data) => true, null, (XPFederationContactRequest a_request, IATCommandData a_data) => ResX.Ids_FContactRequest_DeleteObj, (XPFederationContactRequest a_request, IATCommandData a_data) => ResX.Ids_FContactRequest_DeleteObj);

            m_cmdDeleteContactRequestMulti = new ATCommand<List<XPFederationContactRequest>>(ATCommandId.FederationContactRequestDeleteMulti, delegate (List<XPFederationContactRequest> a_request, IATCommandData a_data)
            {
                if (a_request == null)
                {
                    throw new ArgumentNullException("a_request");
                }

                // Null entries in the list are skipped by the null-conditional call. An empty list
                // changes nothing and still returns true.
                a_request.ForEach(delegate (XPFederationContactRequest a)
                {
                    a?.ChangeState(CALBEREL.Atlas.Federation.FederationContactRequestState.Deleted);
                });
                return Task.FromResult(true);
            }, (List<XPFederationContactRequest> a_request, IATCommandData a_data) => a_parent?.Root?.GetComponent<XPComponentServer>()?.ConnectionState == ATConnectionState.Connected, (List<XPFederationContactRequest> a_request, IATCommandData a_data) => true, null, (List<XPFederationContactRequest> a_request, IATCommandData a_data) => ResX.Ids_FContactRequests_DeleteObj, (List<XPFederationContactRequest> a_request, IATCommandData a_data) => ResX.Ids_FContactRequests_DeleteObj);
        }

        public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType)
        {
            if (!m_allCommandIds.TryGetValue(a_contextType, out var value))
            {
                // An unknown type gets an empty array rather than null, so callers can loop over
                // the result without a null check.
                return new ATCommandId[0];
            }

            return value;
        }

        public void AddCommand(ATCommandId a_commandId, List<XPFederationContactRequest> a_context, IXPCommandToolbar a_toolbar)
        {
            // Any other id is ignored, so passing the single-request id here adds nothing.
            if (a_commandId == ATCommandId.FederationContactRequestDeleteMulti)
            {
                a_toolbar.AddCommand(m_cmdDeleteContactRequestMulti, a_context, ATCommandMode.Button, null, ATCommandId.FederationContactRequestDeleteMulti, false);
            }
        }

        /// <summary>
        /// Matches the list overload for one request. a_context goes to the toolbar without a
        /// check; the null check is in the command's handler.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPFederationContactRequest a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_commandId == ATCommandId.FederationContactRequestDelete)
            {
                a_toolbar.AddCommand(m_cmdDeleteContactRequest, a_context, ATCommandMode.Button, null, ATCommandId.FederationContactRequestDelete, false);
            }
        }
    }
}
