/*
 * Carries one item for WCFMessageList: a WCFMessageType tag plus whichever payload the tag needs,
 * a single contact, a contact list or a client property type. The list's helpers fill Contact for
 * Contact messages, ContactList for ContactList, ClientPropertyType for PropertiesChanged, and
 * nothing for Shutdown.
 */
using System.Collections.Generic;
using XpMessenger;
using XpDotNet.Util;

namespace XpMessenger
{
  internal class WCFMessage
  {
    private WCFMessageType m_messageType;
    private WCFClientPropertyType m_clientPropertyType;
    private WCFContact m_contact;
    private List<WCFContact> m_contactList;

    /// <summary>
    /// Initializes a new instance of the <see cref="WCFMessage"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    public WCFMessage(WCFMessageType type)
    {
      // Payload fields start null; only the property type is reset explicitly.
      m_clientPropertyType = WCFClientPropertyType.Unknown;
      m_messageType = type;
    }

    public WCFMessage()
    {
      m_messageType = WCFMessageType.Unknown;
      m_clientPropertyType = WCFClientPropertyType.Unknown;
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      // Resets the tag and property type to Unknown and drops both payload references.
      m_messageType = WCFMessageType.Unknown;
      m_clientPropertyType = WCFClientPropertyType.Unknown;
      m_contact = null;
      m_contactList = null;
    }

    public WCFMessageType MessageType
    {
      get { return m_messageType; }
      set { m_messageType = value; }
    }

    public WCFClientPropertyType ClientPropertyType
    {
      get { return m_clientPropertyType; }
      set { m_clientPropertyType = value; }
    }

    public WCFContact Contact
    {
      get { return m_contact; }
      set { m_contact = value; }
    }

    public List<WCFContact> ContactList
    {
      get { return m_contactList; }
      set { m_contactList = value; }
    }
  }
}
