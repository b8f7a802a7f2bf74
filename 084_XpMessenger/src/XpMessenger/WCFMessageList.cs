/*
 * Queues WCFMessage items between threads under m_lock, setting MessageEvent after each successful
 * insert so a waiting consumer can drain them with Pop or PopMessages. Contacts and contact lists
 * are wrapped into Contact or ContactList messages, property changes into PropertiesChanged
 * messages, and PushShutdown inserts a Shutdown message at the head so it overtakes pending work.
 * MessageEvent must be assigned before anything can be queued. Close or Clear disposes the list,
 * after which pushes return false and pops return null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using XpDotNet.Diagnostics;
using XpDotNet.Util;

namespace XpMessenger
{
  internal class WCFMessageList
  {
    private Object m_lock;
    private bool m_disposed;
    private List<WCFMessage> m_messages;
    private EventWaitHandle m_MessageEvent;

    /// <summary>
    /// Runs only from Close under the lock; m_disposed is set so the unlocked checks in the public
    /// methods fail fast.
    /// </summary>
    private void clear()
    {
      m_disposed = true;
      m_messages = null;
      m_MessageEvent = null;
    }

    /// <summary>
    /// An exception from Set is logged and becomes a false result instead of propagating to the
    /// pushing or popping code.
    /// </summary>
    private static bool signalMessageEvent(EventWaitHandle signal)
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
    /// Signals the message event.
    /// </summary>
    private bool signalMessageEvent()
    {
      bool bSuccess = signalMessageEvent(m_MessageEvent);
      GC.KeepAlive(this);
      return bSuccess;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WCFMessageList"/> class.
    /// </summary>
    public WCFMessageList()
    {
      m_lock = new Object();
      m_disposed = false;
      m_messages = null;
    }

    public void Close()
    {
      if (m_disposed == false)
      {
        lock (m_lock)
        {
          // Re-checked inside the lock in case another thread closed the list after the outer
          // check.
          if (m_disposed == false)
          {
            clear();
          }
        }
      }
    }

    public void Clear()
    {
      // Clear does not empty and reuse the list: it disposes it like Close.
      Close();
    }

    public EventWaitHandle MessageEvent
    {
      get { return m_MessageEvent; }
      set { m_MessageEvent = value; }
    }

    public bool Add(List<WCFContact> contacts)
    {
      return Push(contacts);
    }

    public bool Add(WCFContact contact)
    {
      return Push(contact);
    }

    public bool Add(List<WCFMessage> messages)
    {
      return Push(messages);
    }

    public bool Add(WCFMessage message)
    {
      return Push(message);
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

      // Empty contact lists are refused here, so no ContactList message built by this method
      // carries zero contacts; Push of a message list has no such check.
      if (contacts.Count < 1)
      {
        GC.KeepAlive(this);
        return false;
      }

      WCFMessage message = new WCFMessage(WCFMessageType.ContactList);
      message.ContactList = contacts;

      return Push(message);
    }

    public bool Push(WCFContact contact)
    {
      if (m_disposed == true)
      {
        return false;
      }

      if (contact == null)
      {
        return false;
      }

      WCFMessage message = new WCFMessage(WCFMessageType.Contact);
      message.Contact = contact;

      return Push(message);
    }


    public bool Push(List<WCFMessage> messages)
    {
      if (m_disposed == true)
      {
        return false;
      }

      if (messages == null)
      {
        return false;
      }

      EventWaitHandle signal;
      bool bSuccess;

      lock (m_lock)
      {
        signal = m_MessageEvent;


        if (signal == null)
        {
          return false;
        }

        List<WCFMessage> msgList = m_messages;


        if (msgList == null)
        {
          // An empty queue adopts the caller's list object as its storage rather than copying it.
          m_messages = messages;
        }
        else
        {

          msgList.AddRange(messages);
        }

        // Signals even when the added list was empty; a false result means only that signaling
        // failed, the messages are already queued.
        bSuccess = signalMessageEvent(signal);
      }

      GC.KeepAlive(this);

      return bSuccess;

    }

    public bool Push(WCFMessage message)
    {
      if (m_disposed == true)
      {
        return false;
      }

      if (message == null)
      {
        return false;
      }


      EventWaitHandle signal;
      bool bSuccess;


      lock (m_lock)
      {
        signal = m_MessageEvent;

        if (null == signal)
        {
          return false;
        }

        if (m_messages == null)
        {
          m_messages = new List<WCFMessage>();
        }

        m_messages.Add(message);


        bSuccess = signalMessageEvent(signal);
      }

      GC.KeepAlive(this);

      return bSuccess;

    }

    public bool AddFront(WCFMessage message)
    {
      return PushFront(message);
    }

    public bool PushFront(WCFMessage message)
    {
      if (m_disposed == true)
      {
        return false;
      }

      if (message == null)
      {
        return false;
      }


      EventWaitHandle signal;
      bool bSuccess;


      lock (m_lock)
      {
        signal = m_MessageEvent;

        if (null == signal)
        {
          return false;
        }

        if (m_messages == null)
        {
          m_messages = new List<WCFMessage>();
        }

        // Index 0 puts the message ahead of all pending ones: with [A, B] queued, PushFront(S)
        // gives [S, A, B] and the next Pop returns S.
        m_messages.Insert(0, message);


        bSuccess = signalMessageEvent(signal);
      }

      GC.KeepAlive(this);

      return bSuccess;
    }


    public WCFMessage Pop()
    {
      if (m_disposed == true)
      {
        return null;
      }

      int iNumEntries;
      List<WCFMessage> messageList;
      EventWaitHandle signal = null;
      WCFMessage message = null;

      lock (m_lock)
      {
        signal = m_MessageEvent;

        if (null == signal)
        {
          return null;
        }

        messageList = m_messages;

        if (null == messageList)
        {
          return null;
        }

        iNumEntries = messageList.Count;

        if (iNumEntries <= 0)
        {
          GC.KeepAlive(this);
          return null;
        }

        message = m_messages[0];
        m_messages.RemoveAt(0);
      }

      // If others remain after the removal, the event is set again: popping from [S, A, B] counts
      // 3 and re-signals so the consumer is woken for A and B; popping the last item does not.
      if (iNumEntries > 1)
      {
        signalMessageEvent(signal);
      }

      GC.KeepAlive(this);

      return message;
    }

    public List<WCFMessage> PopMessages()
    {
      if (m_disposed == true)
      {
        return null;
      }

      List<WCFMessage> messageList;

      lock (m_lock)
      {
        if (m_disposed)
        {
          return null;
        }

        messageList = m_messages;

        // Hands over the whole queue and resets the field; null means nothing was queued, and no
        // signal is involved.
        m_messages = null;
      }

      return messageList;
    }

    public bool PushShutdown()
    {
      if (m_disposed == true)
      {
        return false;
      }

      WCFMessage message = new WCFMessage(WCFMessageType.Shutdown);

      // Goes through PushFront, so shutdown is handled before messages already queued.
      return PushFront(message);
    }

    /// <summary>
    /// Adds the shutdown.
    /// </summary>
    public bool AddShutdown()
    {
      return PushShutdown();
    }

    public bool PushPropertiesChanged(WCFClientPropertyType cpt)
    {
      if (m_disposed == true)
      {
        return false;
      }

      WCFMessage message = new WCFMessage(WCFMessageType.PropertiesChanged);

      // The property type is the only payload of a PropertiesChanged message.
      message.ClientPropertyType = cpt;

      return Push(message);
    }

    public bool AddPropertiesChanged(WCFClientPropertyType cpt)
    {
      return PushPropertiesChanged(cpt);
    }
  }
}
