/*
 * Queues WCFContact objects between threads: producers append with Push or Add, each append sets
 * DataEvent, and a consumer takes one item with Pop or the whole queue with PopContacts. Every
 * change to the queue happens under m_lock. DataEvent must be assigned first, since pushes and Pop
 * give up while it is null. Close, and Clear which only calls it, disposes the list: later pushes
 * return false and pops return null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using XpDotNet.Diagnostics;
using XpDotNet.Util;

namespace XpMessenger
{
  internal class WCFContactList
  {
    private Object m_lock;
    private bool m_disposed;
    private List<WCFContact> m_contacts;
    private EventWaitHandle m_DataEvent;

    /// <summary>
    /// Runs only from Close under the lock; m_disposed lets the unlocked checks in the public
    /// methods fail fast.
    /// </summary>
    private void clear()
    {
      m_disposed = true;
      m_contacts = null;
      m_DataEvent = null;
    }

    /// <summary>
    /// An exception from Set is logged and returned as false instead of propagating.
    /// </summary>
    private static bool signalDataEvent(EventWaitHandle signal)
    {
      bool bSuccess;

      try
      {
        bSuccess = signal.Set();
      }
      catch (Exception e)
      {
        LogHelper.AddEntry(e.ToString(), LogLevel.Error);
        bSuccess = false;
      }

      return bSuccess;
    }

    /// <summary>
    /// Signals the data event.
    /// </summary>
    private bool signalDataEvent()
    {
      bool bSuccess = signalDataEvent(m_DataEvent);
      GC.KeepAlive(this);
      return bSuccess;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WCFContactList"/> class.
    /// </summary>
    public WCFContactList()
    {
      m_lock = new Object();
      m_disposed = false;
      m_contacts = null;
    }

    public void Close()
    {
      if (m_disposed == false)
      {
        lock (m_lock)
        {
          // Re-checked in case another thread closed the list before the lock was taken.
          if (m_disposed == false)
          {
            clear();
          }
        }
      }
    }

    public void Clear()
    {
      Close();
    }

    public EventWaitHandle DataEvent
    {
      get { return m_DataEvent; }
      set { m_DataEvent = value; }
    }

    public bool Add(List<WCFContact> contacts)
    {
      return Push(contacts);
    }

    public bool Add(WCFContact contact)
    {
      return Push(contact);
    }

    public bool Push(List<WCFContact> contacts)
    {
      if (m_disposed == true)
      {
        return false;
      }

      if (contacts == null)
      {
        return false;
      }

      EventWaitHandle signal;
      bool bSuccess;

      lock (m_lock)
      {
        signal = m_DataEvent;


        if (signal == null)
        {
          return false;
        }

        List<WCFContact> contactList = m_contacts;


        if (contactList == null)
        {
          // An empty queue adopts the caller's list object itself instead of copying it.
          m_contacts = contacts;
        }
        else
        {

          contactList.AddRange(contacts);
        }

        // A false result here means only that signaling failed; the contacts are already queued.
        bSuccess = signalDataEvent(signal);

      }

      GC.KeepAlive(this);

      return bSuccess;
    }

    public bool Push(WCFContact constact)
    {
      if (m_disposed == true)
      {
        return false;
      }

      if (constact == null)
      {
        return false;
      }

      EventWaitHandle signal;
      bool bSuccess;

      lock (m_lock)
      {
        signal = m_DataEvent;

        if (signal == null)
        {
          return false;
        }

        if (m_contacts == null)
        {
          m_contacts = new List<WCFContact>();
        }

        m_contacts.Add(constact);

        bSuccess = signalDataEvent(signal);

      }

      GC.KeepAlive(this);

      return bSuccess;
    }

    public WCFContact Pop()
    {
      if (m_disposed == true)
      {
        return null;
      }


      int iNumEntries;
      List<WCFContact> contactList;
      EventWaitHandle signal = null;
      WCFContact contact = null;



      lock (m_lock)
      {
        signal = m_DataEvent;

        if (signal == null)
        {
          return null;
        }

        contactList = m_contacts;

        if (contactList == null)
        {
          return null;
        }

        iNumEntries = contactList.Count;

        if (iNumEntries <= 0)
        {
          GC.KeepAlive(this);
          return null;
        }


        contact = m_contacts[0];
        m_contacts.RemoveAt(0);
      }

      // With 3 queued, Pop removes one, counts 3 and signals again so the consumer wakes for the
      // other 2; popping the last item does not signal.
      if (iNumEntries > 1)
      {
        signalDataEvent(signal);
      }

      GC.KeepAlive(this);

      return contact;

    }

    public List<WCFContact> PopContacts()
    {
      if (m_disposed == true)
      {
        return null;
      }

      List<WCFContact> contacts;



      lock (m_lock)
      {

        if (m_disposed == true)
        {
          return null;
        }

        contacts = m_contacts;

        // Takes the whole queue and resets the field, so the next single Push starts a new list;
        // null means nothing was queued.
        m_contacts = null;
      }

      return contacts;
    }

  }
}
