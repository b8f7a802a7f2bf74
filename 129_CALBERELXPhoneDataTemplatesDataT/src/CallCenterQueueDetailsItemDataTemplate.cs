using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// DataTemplateSelector implementation for
    /// CallCenterQueueDetails.xaml listbox content
    /// </summary>
    public sealed class CallCenterQueueDetailsItemDataTemplate : DataTemplateSelector
    {
        /// <summary>
        /// DataTemplate for CallCenter calls (used in most cases in CallCenterQueueDetails.xaml)
        /// </summary>
        public DataTemplate CallCenterQueueCallsDataTemplate { get; set; }


        /// <summary>
        /// DataTemplate for CallCenter agents (Only max 2 special cases in CallCenterQueueDetails.xaml)
        /// </summary>
        public DataTemplate CallCenterQueueAgentsDataTemplate { get; set; }


        /// <summary>
        /// DataTemplate for CallCenter supervisors (Only max 2 special cases in CallCenterQueueDetails.xaml)
        /// </summary>
        public DataTemplate CallCenterQueueSupervisorDataTemplate { get; set; }


        /// <summary>
        /// selects the right DataTemplate for current shown list item
        /// </summary>
        /// <param name="a_item">the ListBox item (can be an ATCallCenterCall or ATCallCenterAgent element)</param>
        /// <param name="a_container">current dependency object</param>
        /// <returns>the selected DataTemplate</returns>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            // Calls are plain ATCallCenterCall items. Agents and supervisors arrive as tuples
            // pairing the agent with its XPContactListObserver.
            if (a_item is ATCallCenterCall)
            {
                return CallCenterQueueCallsDataTemplate;
            }
            //check if Agent
            else if (a_item is Tuple<ATCallCenterAgent, XPContactListObserver> agentTuple && agentTuple.Item1.User.IsAgent)
            {
                // The agent test runs first, so a user flagged as both agent and supervisor is
                // shown with the agent template.
                return CallCenterQueueAgentsDataTemplate;
            }
            //check if supervisor
            else if (a_item is Tuple<ATCallCenterAgent, XPContactListObserver> tuple && tuple.Item1.User.IsSuperVisor)
            {
                // This is reached only for tuples whose user is not an agent.
                return CallCenterQueueSupervisorDataTemplate;
            }

            // Returned for tuples whose user is neither agent nor supervisor, and for any other
            // item type.
            return null;
        }
    }
}
