using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
  /// <summary>
  /// Transient object (runtime only, not to be persisted) that provides additional Call Center info
  /// about a group contact that is mapped to a CallCenter user/queue.
  /// It is provided by a component property.
  /// </summary>
  public sealed class XPContactCallCenterInfo : ATPropertyChangedBase
  {
    #region ========== static ==========

    public static readonly ATPropertyInfo QueueProperty = ATPropertyInfo.Create<XPContactCallCenterInfo>(c => c.Queue);

    public static readonly ATPropertyInfo UserProperty = ATPropertyInfo.Create<XPContactCallCenterInfo>(c => c.User);

    private static readonly IReadOnlyList<ATCallCenterUser> m_emptyUser = new List<ATCallCenterUser>().AsReadOnly();

    #endregion
    #region ========== Member ==========

    ATPropertyObserver m_observer;


    private readonly ATThreadSafeList<XPContactListObserver> m_data = new ATThreadSafeList<XPContactListObserver>();
 
 
    #endregion
    #region ========== ctor ==========

    internal XPContactCallCenterInfo(XPContact a_contact)
    {
      if (a_contact == null)
        throw new ArgumentNullException(nameof(a_contact));

      Contact = a_contact;
    }

    #endregion
    #region ========== Properties ==========

    public XPContact Contact { get; private set; }

    /// <summary>
    /// The ATCallCenterQueue of a contact with a <see cref="CLSGroup"/> and a <see cref="CLSGroup.ProviderInfo"/> that conforms to the conventions for CallCenter providers. 
    /// </summary>
    [ATSupportPropertyChangedAttribute(true)]
    public ATCallCenterQueue Queue { get => AutoGet<ATCallCenterQueue>(); private set => AutoSet(value); }

    [ATSupportPropertyChangedAttribute(true)]
    public IReadOnlyList<ATCallCenterUser> User { get => AutoGet(m_emptyUser); private set
      {
        // Null and empty both map to one shared read-only instance, so readers never need a null
        // check.
        if (value == null || value.Count == 0)
          value = m_emptyUser;

        AutoSet(value);
      } 
    }


    /// <summary>
    /// Find a ATCallCenterUser in the list that corresponds to a provider info reference in <see cref="CLSGroup"/>
    /// </summary>
    public ATCallCenterUser FindContainerUser(CLSGroup a_group)
    {
      var providerInfo = a_group?.ProviderInfo;
      if (providerInfo?.Item1 != "CallCenter")
        return null;

      // Matches on the container ID stored as the second provider-info item; null entries in the
      // list are skipped.
      return User.FirstOrDefault(user => user?.Container.ID == providerInfo.Item2);
    }

    #endregion
    #region ========== Methods ==========


    internal void RefreshAll(XPContactListObserver a_dataAdd = null, XPContactListObserver a_dataRemove = null)
    {
      try
      {
        var userGuid = Contact.GetUserGuid(null, true, true);
        var uri = Contact.BaseContact.XmppAddress.Value;

        if (userGuid != null)
        {
          // A contact with a user GUID takes its queue from the observers, so any watcher on a
          // queue found by URI is detached first.
          m_observer?.ClearSource();

          // A disposed observer is removed instead of added, so a late refresh cannot bring back
          // stale data.
          if (a_dataAdd != null)
          {
            // data changed already disposed or already removed?
            if(a_dataAdd.IsDisposed)
              m_data.Remove(a_dataAdd);
            else
              m_data.TryAdd(a_dataAdd);
          }

          if (a_dataRemove != null)
            m_data.Remove(a_dataRemove);

          if(a_dataAdd != null || a_dataRemove != null)
          {
            // Only live entries count: the first observer with a queue wins, so the order of
            // additions decides which queue is shown when several observers carry one.
            Queue = m_data.FirstOrDefault(x => !x.IsDisposed && x.CallCenterQueue != null)?.CallCenterQueue;
           
            // Entries without a user are dropped; an empty result is turned into the shared empty
            // list by the setter, so User is never null.
            User = m_data.Where(x => !x.IsDisposed).Select(x => x.CallCenterUser).Where(x => x != null).ToList().AsReadOnly();
          }

          // If no queue found: it could be a shadow contact that was not synchronized (e.g., Resource Type = Shadow)
          if (Queue == null && Contact.IsCallCenterQueue() && ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.XMPP))
          {

            // Create temporary
            Queue = Contact.Root.GetComponent<XPComponentTelephony>()?.CallCenter?.FindQueue(uri);
            if (Queue == null)
              Queue = ATCallCenterQueue.CreateTemporary(uri, userGuid.Value.Guid, Contact.DisplayName);
          }

        }
        else
        {
          if(Contact.IsCallCenterQueue() &&
            ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.XMPP))
          {
            var newQueue = Contact.Root.GetComponent<XPComponentTelephony>()?.CallCenter?.FindQueue(uri);

            // Create temporary queue as long as not received by center
            if (newQueue == null)
            {
              m_observer?.ClearSource();

              // Returning here keeps the existing temporary queue instance rather than replacing
              // it on every refresh.
              if (Queue?.ObjectState == ATCallCenterObjectState.Unknown)
                return; // Temporary queue already exists

              Queue = ATCallCenterQueue.CreateTemporary(uri, 
                ATUserCltServices.TryParseXPhoneUserConstXmpp(uri)?.Item1.Guid ?? Guid.NewGuid(), 
                Contact.DisplayName);
            }
            else
            {
              // Same instance already set and observed: nothing to do, and no duplicate source is
              // registered.
              if (newQueue == Queue)
                return;

              if (m_observer == null)
              {
                // Created once and reused; the handler clears Queue only while the removed queue
                // is still the current one.
                m_observer = ATPropertyObserver.CreateWeak();
                m_observer.RegisterHandler<ATCallCenterQueue>(ATCallCenterQueue.ObjectStateProperty,
                    (s, c) =>
                    {
                      if(s.ObjectState == ATCallCenterObjectState.Idle)
                      {
                        // re-add on next instantiation on CallCenter component
                        m_observer.RemoveSource(s);

                        if (s == Queue)
                          Queue = null;
                      }
                    });
              }

              Queue = newQueue;

              // The source is added before the state check below, so a removal that happens right
              // after Queue is set still raises the handler.
              m_observer.AddOrReplaceSource(newQueue);

              // Edge case: Queue was removed before was fetched - don't if it has already been removed
              if (newQueue.ObjectState == ATCallCenterObjectState.Idle)
              {
                // A queue already closed (removed) raises no state change, so it is detached and
                // cleared here directly.
                m_observer.RemoveSource(newQueue);

                // re-add on next instantiation on CallCenter component
                if(newQueue == Queue)
                  Queue = null;
              }
            }
          }
          else
          {
            // Neither a user GUID nor a valid queue URI: the contact no longer stands for
            // call-center data, so both are reset.
            Queue = null;
            User = null;
          }
        }

      }
      catch (Exception e)
      {
        // Failures are only logged; Queue and User keep whatever they were set to before the
        // exception.
        XPLog.Contacts.ERROR(e);
      }
    }

    #endregion
  }
}
