/*
 * Combines a contact, a call-center user or agent, and a queue contact into one
 * ConsolidatedTeamDeskState for a team desk entry. a_values[0] must be an XPContact and
 * a_values[3] the queue's XPContact. a_values[1] is read either as an ATCallCenterUser or as an
 * ATCallCenterAgent, and a_values[2] appears only in the error log. Queue problems are decided
 * first, then the agent's own state, and ProcessState turns a non-reachable agent state into its
 * reason. Inputs that fit none of these shapes are logged and yield the string "-1" instead of an
 * enum value, so bound consumers can receive either type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.Atlas.CallCenter.API;

using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ConsolidatedTeamDeskStateConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameterSeparator, CultureInfo a_culture)
        {
            XPContact contact = a_values[0] as XPContact;
            if (contact != null)
            {
                XPContact queue = a_values[3] as XPContact;

                if (queue != null)
                {
                    ATCallCenterQueueState? callcenterQueueState = queue?.CallCenterInfo?.Queue?.State;
                    // True only when the queue object is online and its state is Available; a
                    // missing CallCenterInfo or Queue makes both comparisons false, so this is
                    // false too.
                    bool queStatein = queue?.CallCenterInfo?.Queue?.ObjectState == ATCallCenterObjectState.Online && callcenterQueueState == ATCallCenterQueueState.Available;
                    // Queue checks win over any agent state: for example, an offline queue gives
                    // NotReachableHotlineOffline even when the agent is available and online.
                    if (queue?.CallCenterInfo?.Queue?.ObjectState == ATCallCenterObjectState.Offline)
                    {
                        return ConsolidatedTeamDeskState.NotReachableHotlineOffline;
                    }
                    else if (callcenterQueueState == ATCallCenterQueueState.Unavailable)
                    {
                        return ConsolidatedTeamDeskState.NotReachableHotlineUnavailable;
                    }
                    else if (callcenterQueueState == ATCallCenterQueueState.NoNumberConfigured)
                    {
                        // Only an ATCallCenterUser carries the supervisor flag; when a_values[1]
                        // is an ATCallCenterAgent or anything else, the plain NotConfigured result
                        // is used.
                        ATCallCenterUser teamuser = a_values[1] as ATCallCenterUser;
                        if(teamuser != null && teamuser.IsSuperVisor)
                            return ConsolidatedTeamDeskState.NotReachableHotlineNumberNotConfiguredSupervisor;
                        else
                            return ConsolidatedTeamDeskState.NotReachableHotlineNumberNotConfigured;
                    }

                    ATCallCenterUser queueUser = a_values[1] as ATCallCenterUser;
                    if (queueUser != null)
                    {
                        // A user counts as an agent only with IsAgent set and an Agent object
                        // present; otherwise the supervisor and unassigned-member results are told
                        // apart.
                        if (queueUser.IsAgent && queueUser?.Agent != null)
                        {
                            ATCallCenterAgentSimpleState? agentState = queueUser?.Agent.State;
                            // Reachable needs all three: agent state Available, agent object
                            // Online and queStatein. If any part fails, the agent state goes to
                            // ProcessState for its reason.
                            if ((agentState == ATCallCenterAgentSimpleState.Available 
                                && queueUser?.Agent?.ObjectState == ATCallCenterObjectState.Online)
                                && queStatein)
                            {
                                return ConsolidatedTeamDeskState.Reachable;
                            }
                            else
                            {
                                return ProcessState(agentState.Value);
                            }
                        }
                        else if (queueUser.IsSuperVisor)
                        {
                            return ConsolidatedTeamDeskState.NotReachableSupervisorOnly;
                        }
                        else
                        {
                            return ConsolidatedTeamDeskState.NotReachableTeamMemberNotAssigned;
                        }
                    }

                    // Second accepted shape of a_values[1] is a bare ATCallCenterAgent, judged by
                    // the same three conditions as the user's agent above.
                    ATCallCenterAgent agent = a_values[1] as ATCallCenterAgent;
                    if (agent != null)
                    {
                        ATCallCenterAgentSimpleState? agentState = agent?.State;
                        if ((agentState == ATCallCenterAgentSimpleState.Available
                            && agent?.ObjectState == ATCallCenterObjectState.Online)
                           && queStatein)
                        {
                            return ConsolidatedTeamDeskState.Reachable;
                        }
                        else
                        {
                            return ProcessState(agentState.Value);
                        }
                    }

                    //this situation should not occur
                    Log.Common.ERROR($"ConsolidatedTeamDeskStateConverter returns -1: queue = {queue.DisplayName},  callcenterQueueState = {callcenterQueueState},  contact = {contact}}}");
                    // Reached when a_values[1] is neither an ATCallCenterUser nor an
                    // ATCallCenterAgent.
                    return "-1";
                }
            }
            // Reached when a_values[0] or a_values[3] is not an XPContact; all four inputs are
            // written to the log.
            Log.Common.ERROR(
                $"ConsolidatedTeamDeskStateConverter returns -1: Converter values are invalid - a_values[0] = {a_values[0]}, a_values[1] = {a_values[1]}, a_values[2] = {a_values[2]}, a_values[3] = {a_values[3]}");
            //this situation should not occur either
            return "-1";
        }

        /// <summary>
        /// Maps agent states to the reason the agent is not reachable. An available agent reaches
        /// this only when the queue or an object state is not, and reads as Present.
        /// </summary>
        private object ProcessState(ATCallCenterAgentSimpleState a_state)
        {
            switch (a_state)
            {
                case ATCallCenterAgentSimpleState.InAQueueCall:
                    return ConsolidatedTeamDeskState.NotReachableAgentInAQueueCall;
                case ATCallCenterAgentSimpleState.LoggedOut:
                    return ConsolidatedTeamDeskState.NotReachableAgentLoggedOut;
                case ATCallCenterAgentSimpleState.OnBreak:
                    return ConsolidatedTeamDeskState.NotReachableAgentOnBreak;
                case ATCallCenterAgentSimpleState.Receiving:
                    return ConsolidatedTeamDeskState.NotReachableAgentReceiving;
                case ATCallCenterAgentSimpleState.WrapUp:
                    return ConsolidatedTeamDeskState.NotReachableAgentOnWrapUp;
                case ATCallCenterAgentSimpleState.Available:
                    return ConsolidatedTeamDeskState.Present;
                // States with no case here are logged and give the string "-1", like the
                // invalid-input paths of Convert.
                default:
                    Log.Common.ERROR($"ConsolidatedTeamDeskStateConverter returns -1:  ProcessState = {a_state}");
                    return "-1";
            }
        }

        /// <summary>
        /// The conversion is one-way; converting back yields a single UnsetValue, so no source is
        /// written.
        /// </summary>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new object[] { System.Windows.DependencyProperty.UnsetValue };
        }
    }
}
