using System;
using CALBEREL.Atlas.VDir.Contacts;
using XpMessenger;
using XpDotNet.Util;

namespace XpMessenger
{
  internal class WCFContact
  {
    /// <summary>
    /// ContactFlag values and Flag values share numbers but not meaning. StatusChanged uses only
    /// the Flag bits, with ContactFlagEmpty meaning no change.
    /// </summary>
    public const int ContactFlagEmpty = 0;
    public const int ContactFlagSelf = 1;
    public const int ContactFlagPrimary = 2;

    /// <summary>
    /// Bit 0 marks an icon change and bit 1 a telephone state change. For example, StatusChanged 3
    /// means both changed.
    /// </summary>
    public const int FlagIconIdChanged = 1;
    public const int FlagTelephoneStateChanged = 2;

    private WCFContactType m_eContactType;
    private String m_generatedKey;
    private VDCContact m_contact;
    private int m_iStatusChanged;
    private int m_iIconId;
    private int m_iTelephoneState;

    /// <summary>
    /// Initializes a new instance of the <see cref="WCFContact"/> class.
    /// </summary>
    public WCFContact()
    {
      Clear();
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      m_eContactType = WCFContactType.Unknown;
      m_generatedKey = null;
      m_contact = null;
      m_iStatusChanged = ContactFlagEmpty;
      // -1 marks the icon id and telephone state as not yet known.
      m_iIconId = -1;
      m_iTelephoneState = -1;
    }

    /// <summary>
    /// Determines whether this instance is preliminary.
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if this instance is preliminary; otherwise, <c>false</c>.
    /// </returns>
    public bool IsPreliminary()
    {
      // Free contacts count as preliminary as well.
      return (m_eContactType == WCFContactType.Preliminary ||
        m_eContactType == WCFContactType.Free);
    }

    /// <summary>
    /// Gets the icon id changed.
    /// </summary>
    public bool GetIconIdChanged()
    {
      return 0 != (m_iStatusChanged & FlagIconIdChanged);
    }

    /// <summary>
    /// Sets the icon id changed.
    /// </summary>
    /// <param name="bChanged">if set to <c>true</c> [changed].</param>
    public void SetIconIdChanged(bool bChanged)
    {
      if (bChanged == true)
      {
        m_iStatusChanged = m_iStatusChanged | FlagIconIdChanged;
      }
      else
      {
        // Clearing one bit leaves the other untouched, so 3 becomes 2.
        m_iStatusChanged = m_iStatusChanged & ~(FlagIconIdChanged);
      }
    }

    /// <summary>
    /// Gets the telephone state changed.
    /// </summary>
    public bool GetTelephoneStateChanged()
    {
      // Shifting by one tests the same bit as FlagTelephoneStateChanged (2), so change both
      // together.
      return 0 != ((m_iStatusChanged >> 1) & 1);
    }

    /// <summary>
    /// Sets the telephone state changed.
    /// </summary>
    /// <param name="bChanged">if set to <c>true</c> [changed].</param>
    public void SetTelephoneStateChanged(bool bChanged)
    {
      if (bChanged == true)
      {
        m_iStatusChanged = m_iStatusChanged | FlagTelephoneStateChanged;
      }
      else
      {
        m_iStatusChanged = m_iStatusChanged & ~(FlagTelephoneStateChanged);
      }
    }

    public WCFContactType ContactType
    {
      get { return m_eContactType; }
      set { m_eContactType = value; }
    }

    public String GeneratedKey
    {
      get { return m_generatedKey; }
      set { m_generatedKey = value; }
    }

    public VDCContact Contact
    {
      get { return m_contact; }
      set { m_contact = value; }
    }

    /// <summary>
    /// Gets or sets the event mask.
    /// </summary>
    /// <value>The event mask.</value>
    public int StatusChanged 
    {
      get { return m_iStatusChanged; }
      // The setter replaces both change bits at once.
      set { m_iStatusChanged = value; }
    }

    /// <summary>
    /// Gets or sets the icon id.
    /// </summary>
    /// <value>The icon id.</value>
    public int IconId
    {
      get { return m_iIconId; }
      set { m_iIconId = value; }
    }
    /// <summary>
    /// Gets or sets the telephone state.
    /// </summary>
    /// <value>The telephone state.</value>
    public int TelephoneState
    {
      get { return m_iTelephoneState; }
      set { m_iTelephoneState = value; }
    }
  }
}
