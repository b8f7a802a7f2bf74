/*
 * Turns changes to the contact list's known server groups into toast notifications and keeps each
 * one briefly in an observable collection. The event handler asks GetNewItems, under a lock, which
 * added and removed group ids have not been reported yet. It then builds at most one "added" toast
 * and one "removed" toast per event. Each toast is added unless one with the same title and
 * message is already listed, and a background task removes it again after ShowTimeSpan. The shared
 * state is the two id sets guarded by m_sync and the toast collection, which is exposed through
 * Toasts.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    ///     Maintains Toast messages for the "groups" User has been added to
    ///     or removed from. Holds a timeframe of 20 seconds in which no
    ///     identical toast will be shown again.
    /// </summary>
    internal class XPContactToastManager
    {
        /// <summary>
        /// Delay after which AddEntry removes a toast. It is the manager's static value, separate
        /// from each toast's own ShowTimeSpan property.
        /// </summary>
        public static readonly TimeSpan ShowTimeSpan = TimeSpan.FromSeconds(20d);
        private readonly XPhoneClient m_root;
        private readonly ATObservableCollection<XPContactToast> m_toasts;
        /// <summary>
        ///     Constructor for ContactToastCollection
        /// </summary>
        /// <param name="a_root"></param>
        public XPContactToastManager(XPhoneClient a_root)
        {
            this.m_root    = a_root;
            this.m_toasts  = new ATObservableCollection<XPContactToast>(true);
            this.Toasts    = new ATReadOnlyObservableCollection<XPContactToast>(this.m_toasts, true);
        }

        /// <summary>
        ///     Gets the toasts.
        /// </summary>
        /// <value>the toasts send by the Server</value>
        public ATReadOnlyObservableCollection<XPContactToast> Toasts { get; private set; }
        
        private readonly object m_sync = new object();
        /// <summary>
        /// Ids already reported as added or removed. A toast is built only for ids missing from
        /// these sets, so repeated events for the same group raise no second toast. An id leaves a
        /// set only when the opposite change for that group arrives.
        /// </summary>
        private readonly HashSet<Guid> m_addedGuids = new HashSet<Guid>();
        private readonly HashSet<Guid> m_removedGuids = new HashSet<Guid>();
        
        internal void Start()
        {
        }

        /// <summary>
        /// Detaches the group-change handler from the contacts component. Any exception is logged
        /// at information level rather than thrown, so stopping the manager goes on.
        /// </summary>
        internal void Stop()
        {
            try
            {
                XPComponentContacts componentContacts = m_root.GetComponent<XPComponentContacts>();
                if (componentContacts != null)
                {
                    componentContacts.ContactList.ContactList.KnownServerGroupsChanged -= ContactListOnKnownServerGroupsChanged;
                }
            }
            catch (Exception ex)
            {
                XPLog.ContactList.WARNING(ex, null, ATLogLevel.Information);
            }
        }

        private void ContactListOnKnownServerGroupsChanged(object a_sender, CLSKnownServerGroupsChangedEventArgs a_args)
        {
            try
            {
                // With null arguments the event is ignored; any exception below is logged and
                // swallowed, so a failing toast never reaches the event source.
                if (a_args != null)
                {
                    XPLog.ContactList.TRACE("ContactListOnKnownServerGroupsChanged: a_args: {0}", a_args);
                    GetNewItems(a_args, out HashSet<CLSGroup> addedGroups, out HashSet<Guid> removedGroups);
                    string msg;
                    List<Guid> addedGuids = addedGroups.Select(a_group => a_group.Id).ToList();

                    msg = string.Empty;
                    // One new group is named in the message; several are only counted. For
                    // example, three new groups give the count message with 3.
                    if (addedGroups.Count == 1)
                    {
                        if(addedGroups.First() != null)
                            msg = ResX.Ids_ContactList_Toast_OneNewGroup(addedGroups.First().Name);
                    }
                    else if (addedGroups.Count > 1)
                    {
                        msg = ResX.Ids_ContactList_Toast_NewGroups(addedGuids.Count);
                    }

                    if (string.IsNullOrEmpty(msg) == false)
                    {
                        CheckAndAddEntry(new XPContactToast(msg, ResX.Ids_ContactList_Toast_Title, addedGuids, new List<Guid>()));
                    }

                    msg = string.Empty;
                    // Removal messages carry no group name because only the removed ids are known
                    // here.
                    if (removedGroups.Count == 1)
                    {
                        msg = ResX.Ids_ContactList_Toast_OneGroupRemoved;
                    }
                    else if (removedGroups.Count > 1)
                    {
                        msg = ResX.Ids_ContactList_Toast_GroupsRemoved;
                    }

                    if (string.IsNullOrEmpty(msg) == false)
                    {
                        CheckAndAddEntry(new XPContactToast(msg, ResX.Ids_ContactList_Toast_Title, new List<Guid>(), removedGroups.ToList()));
                    }
                }
            }
            catch (Exception ex)
            {
                XPLog.Contacts.WARNING(ex, null, ATLogLevel.Information);
            }
        }

        /// <summary>
        /// Order matters here: ids are first cleared from the opposite set, then filtered against
        /// their own set. Example: group G added puts G in m_addedGuids. G removed later takes it
        /// out of that set and puts it in m_removedGuids. G added again clears it from
        /// m_removedGuids and, being absent from m_addedGuids, is reported again.
        /// </summary>
        private void GetNewItems(CLSKnownServerGroupsChangedEventArgs a_args, out HashSet<CLSGroup> a_addedGroups, out HashSet<Guid> a_removedGroups)
        {
            lock (this.m_sync)
            {
                // A group added again may be reported as removed later, and vice versa.
                if (a_args.AddedGroups != null)
                {
                    foreach (CLSGroup clsGroup in a_args.AddedGroups)
                    {
                        if (clsGroup != null)
                            this.m_removedGuids.Remove(clsGroup.Id);
                    }
                }
                if (a_args.RemovedGroups != null)
                {
                    foreach (Guid key in a_args.RemovedGroups)
                    {
                        this.m_addedGuids.Remove(key);
                    }
                }

                if (a_args.AddedGroups != null)
                {
                    // Null entries are skipped; a null list from the event yields an empty set.
                    a_addedGroups = new HashSet<CLSGroup>(from a_group in a_args.AddedGroups
                                                          where a_group != null && !this.m_addedGuids.Contains(a_group.Id)
                                                          select a_group);
                    foreach (CLSGroup clsGroup2 in a_addedGroups)
                    {
                        this.m_addedGuids.Add(clsGroup2.Id);
                    }
                }
                else
                {
                    a_addedGroups = new HashSet<CLSGroup>();
                }

                if (a_args.RemovedGroups != null)
                {
                    a_removedGroups = new HashSet<Guid>((from a_guid in a_args.RemovedGroups
                                                         where !this.m_removedGuids.Contains(a_guid)
                                                         select a_guid));
                    foreach (Guid item in a_removedGroups)
                    {
                        this.m_removedGuids.Add(item);
                    }
                }
                else
                {
                    a_removedGroups = new HashSet<Guid>();
                }
            }
        }

        private void CheckAndAddEntry(XPContactToast a_toast)
        {
            if (!this.AlreadyExists(a_toast))
            {
                this.AddEntry(a_toast);
            }
        }

        /// <summary>
        /// Duplicates are judged only by message and title, not by group ids. So a second
        /// multi-group removal inside the show time, which has identical text, is dropped.
        /// </summary>
        private bool AlreadyExists(XPContactToast a_other)
        {
            return Enumerable.Any(this.m_toasts,
                                  (XPContactToast a_toast) => 
                                        a_other.Message == a_toast.Message && 
                                        a_other.Title == a_toast.Title);
        }
        
        /// <summary>
        /// The toast is visible at once. Removal runs on the thread pool after ShowTimeSpan.
        /// </summary>
        private void AddEntry(XPContactToast   a_toast)
        {
            //Wait for the ShowTimeSpan and then remove the called toast
            //from the ToastList.
            this.m_toasts.Add(a_toast);
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(ShowTimeSpan).ContinueWithThreadPool();
                }
                catch (Exception ex)
                {
                    XPLog.Journal.WARNING(ex, null, ATLogLevel.Information);
                }

                // The removal runs even if the delay failed, so a toast is never left in the list
                // by a delay error.
                try
                {
                    m_toasts.Remove(a_toast);
                }
                catch (Exception ex)
                {
                    XPLog.Journal.WARNING(ex, null, ATLogLevel.Information);
                }
            });
        }
    }
}
