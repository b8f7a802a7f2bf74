using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// DataTemplateSelector implementation for
    /// ListBoxItem for ContactList
    /// </summary>
    public sealed class ContactListBoxItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Style for simple and standard contact (1st element in grouped list == Header)
        /// </summary>
        public Style ContactItemStyle { get; set; }


        /// <summary>
        /// Style for call queue element (2nd element in grouped list, 
        /// in case of queue in last group AND current contact is in this queue)
        /// </summary>
        public Style QueueItemStyle { get; set; }


        /// <summary>
        /// Style for call queue element (2nd element in grouped list, 
        /// in case of queue in last group AND current contact is NOT in this queue)
        /// </summary>
        public Style DetailedQueueItemStyle { get; set; }


        /// <summary>
        /// Selects the style for current ContactList item
        /// </summary>
        /// <param name="a_item">the result item for this ListBoxItem</param>
        /// <param name="a_container">navigator item (comes from tag property of owner list)</param>
        /// <returns>the selected style</returns>
        public override Style SelectStyle(object a_item, DependencyObject a_container)
        {
            //navigator is "self queue ==> selected only good styles for calls only (queue not allowed to drop on a queue)
            //==> groupitem = group name, Item = contact
            Tuple<CLSGroup, XPContact> tuple = a_item as Tuple<CLSGroup, XPContact>;
            // Items that are not a group/contact tuple, or whose two parts are both null, get no
            // style.
            if (tuple == null || (tuple.Item1 == null && tuple.Item2 == null))
                return null;

            // Without a group, a tuple is always shown as a plain contact.
            if (tuple.Item1 != null)
            {
                //it is a queue ==> show queue style and not as contact style
                //is called in case of queue in groued list for current contact
                if (tuple.Item2?.CallCenterInfo?.Queue != null)
                {
                    // In the self-queues group, a queue always gets the queue style, whatever its
                    // name is.
                    if (tuple.Item1.IsSelfQueuesGroup())
                    {
                        //queue in last grouping header
                        return QueueItemStyle;
                    }

                    //standard case 
                    string subGroupName = tuple.Item2?.CallCenterInfo?.Queue?.Name;
                    // A queue whose name differs from the group name is a sub-entry of another
                    // group and gets the queue style. An empty queue name skips this test.
                    string groupOwner = tuple.Item1.Name;
                    if (!string.IsNullOrEmpty(subGroupName) && !subGroupName.Equals(groupOwner))
                    {
                        return QueueItemStyle;
                    }

                    //check if is detailed queue
                    //current user is p.e. a supervisor
                    if (tuple.Item2?.CallCenterInfo?.Queue?.Container?.User?.FirstOrDefault(a_x => a_x.IsSelf) != null)
                    {
                        // This is reached when the queue name equals the group name and the own
                        // user is among the queue container's users.
                        return DetailedQueueItemStyle;
                    }
                }
            }

            // This is the default for contacts without a queue, for tuples without a group, and
            // for queues where the own user is not found.
            return ContactItemStyle;
        }
    }
}
