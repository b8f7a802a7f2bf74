using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// Selects the right DataTemplate for ContactList
    /// </summary>
    public sealed class ContactListBoxItemDataTemplate : DataTemplateSelector
    {
        /// <summary>
        /// DataTemplate for contact item
        /// </summary>           
        public DataTemplate ContactItemDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for queue contact item
        /// in case of queue contact in ContactListX-View mode
        /// </summary>
        public DataTemplate QueueContactItemDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for empty group header item
        /// </summary>
        public DataTemplate EmptyGroupItemDataTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// DataTemplate for call queue item
        /// e.g. ContactListDetailsViewMode ==> side panel, calls, agents, supervisor
        /// </summary>
        public DataTemplate CallCenterQueueDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for call queue large item
        /// e.g. ContactListView ==> main view (not side panel)
        /// </summary>
        public DataTemplate CallCenterQueueLargeDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// Selects the right Template for current item
        /// </summary>
        /// <param name="a_item">the current result item</param>
        /// <param name="a_container">the current owning dependecy object</param>
        /// <returns>the selected style</returns>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            //this is a tuple of CLSGroup and contact
            Tuple<CLSGroup, XPContact> tuple = a_item as Tuple<CLSGroup, XPContact>;

            // The first check catches contacts without a group whose queue contains the own user.
            // Such a queue is shown with the detailed queue template.
            if (tuple != null)
            {
                //in case of queue in Groupheader and shown contact is in this queue
                //show the selected queue as detailed queue
                if ((tuple.Item1 == null) && (tuple.Item2?.CallCenterInfo.Queue?.Container?.User?.FirstOrDefault(a_x => a_x.IsSelf) != null))
                {
                    return CallCenterQueueDataTemplate;
                }
            }

            //this is a tuple of CLSGroup and contact
            Tuple<CLSGroup, XPContact> tuple2 = a_item as Tuple<CLSGroup, XPContact>;
            // Both tuple variables hold the same cast. If it fails, or both parts are null, no
            // template is chosen.
            if (tuple2 == null || (tuple2.Item1 == null && tuple2.Item2 == null))
                return null;

            // Queue handling applies only when a group is present. Without one, the tuple goes on
            // to the queue-contact and empty checks below.
            if (tuple2.Item1 != null)
            {
                //is a queue in group or header
                if (tuple2.Item2?.CallCenterInfo?.Queue != null)
                {
                    //in case of queue in group header AND current item contact
                    //is part of this queue
                    //only show queue as calls / supervisor not as agents
                    if (tuple2.Item1.IsSelfQueuesGroup())
                    {
                        // In the self-queues group the queue template is always used, with no
                        // check of the queue name.
                        return CallCenterQueueDataTemplate;
                    }

                    // The queue name is compared with the group name. An empty queue name skips
                    // this branch.
                    string subGroupName = tuple.Item2?.CallCenterInfo?.Queue?.Name;
                    string groupOwner = tuple2.Item1.Name;

                    //standard case, navigator item ContactGroup entry contains another group for this contact
                    if (!string.IsNullOrEmpty(subGroupName) && !subGroupName.Equals(groupOwner))
                    {
                        // When the names differ, the own user's membership in the queue container
                        // decides between the queue template and the plain contact template.
                        if (tuple.Item2?.CallCenterInfo?.Queue?.Container?.User?.FirstOrDefault(a_x => a_x.IsSelf) != null)
                        {
                            return CallCenterQueueDataTemplate;
                        }
                        else
                        {
                            return ContactItemDataTemplate;
                        }
                    }

                    //in case of supervisor see that own groupownder contains queue with list/subentries of agents
                    if (tuple.Item2?.CallCenterInfo?.Queue?.Container?.User?.FirstOrDefault(a_x => a_x.IsSelf) != null)
                    {
                        // This is reached when the queue name equals the group name and the own
                        // user is a member: the large queue template for the main view.
                        return CallCenterQueueLargeDataTemplate;
                    }
                }
            }

            //check if contact is queue contact in queue --> then show QueueContactItemDataTemplate
            if (tuple?.Item2?.CallCenterInfo?.FindContainerUser(tuple.Item1) != null)
                return QueueContactItemDataTemplate;

            //empty result
            if (tuple2.Item2 == null)
                return EmptyGroupItemDataTemplate;

            //contact in main entry list or in group content
            return ContactItemDataTemplate;
        }
    }
}
