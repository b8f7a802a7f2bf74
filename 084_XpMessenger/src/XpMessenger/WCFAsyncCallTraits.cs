using System;
using XpMessenger;
using XpDotNet.Util;
using CALBEREL.Atlas.VDir.Contacts;

namespace XpMessenger
{
  /// <summary>
  /// Pairs a contact type with a generated key. Unknown with a null key is the unset state.
  /// </summary>
  internal class WCFAsyncCallTraits
  {
    private WCFContactType m_eContactType;
    private String m_generatedKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="WCFAsyncCallTraits"/> class.
    /// </summary>
    public WCFAsyncCallTraits()
    {
      m_eContactType = WCFContactType.Unknown;
      m_generatedKey = null;
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      // Clear must reset the same fields to the same values as the constructor.
      m_eContactType = WCFContactType.Unknown;
      m_generatedKey = null;
    }

    /// <summary>
    /// Gets or sets the type of the contact.
    /// </summary>
    /// <value>The type of the contact.</value>
    public WCFContactType ContactType
    {
      set { m_eContactType = value; }
      get { return m_eContactType; }
    }

    /// <summary>
    /// Gets or sets the generated key.
    /// </summary>
    /// <value>The generated key.</value>
    public String GeneratedKey
    {
      set { m_generatedKey = value; }
      get { return m_generatedKey; }
    }
  }
}
