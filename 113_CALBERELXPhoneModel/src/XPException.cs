/*
 * Application exception for the XPhone model that can carry optional UI hints: a set of
 * UXFeatureFlags and a details text. The constructors combine a message, an inner exception, flags
 * and details; when only an inner exception is given, its message is reused. Both extra fields
 * survive serialization under the keys "mdetail" and "uxft", with -1 standing for no flags.
 * ToString puts diagnostic data from the inner exception in front when there is any.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALBEREL.XPhone.Model
{
  [Serializable]
  public class XPException : ApplicationException
  {
    #region UXFeatureFlags

    [Flags]
    public enum UXFeatureFlags
    {
      Unknown = 0,
      // message types
      IsError = 0x0001,   // describes an error
      IsWarning = 0x0002,  // describes a warning
      IsUserFail = 0x0004,  // describes an user error (e.g. missing or wrong configuration)
      IsSystemFail = 0x0008,  // describes failures from the system (e.g. wrong data from server)
      // message configuration
      HasDetails = 0x0010,  // message text consists of a title (message) and a detailed description
      /// <summary>
      /// LinkedToHelp includes the HasDetails bit, so setting it sets both bits, giving the value
      /// 0x0030.
      /// </summary>
      LinkedToHelp = HasDetails | 0x0020,  // message detail text is linked to an application help topic
      // other features
      ProvidesActionOrHint = 0x0040,  // application should provide some action or hint for user 
    }
    #endregion

    #region Construction

    public XPException(string a_message)
      : base(a_message)
    {
    }

    public XPException(string a_message, Exception a_innerException)
      : base(a_message, a_innerException)
    {
    }

    public XPException(string a_message, UXFeatureFlags a_featureFlags, string a_details = null)
      : base(a_message)
    {
      UXFeatures = a_featureFlags;
      MessageDetails = a_details;
    }

    public XPException(string a_message, Exception a_innerException, UXFeatureFlags a_featureFlags, string a_details = null)
      : base(a_message, a_innerException)
    {
      UXFeatures = a_featureFlags;
      MessageDetails = a_details;
    }

    /// <summary>
    /// a_innerException must be non-null, because its Message is read before the base constructor
    /// runs.
    /// </summary>
    public XPException(Exception a_innerException)
      : base(a_innerException.Message, a_innerException)
    {
    }

    public XPException(Exception a_innerException, UXFeatureFlags a_featureFlags, string a_details = null)
      : base(a_innerException.Message, a_innerException)
    {
      UXFeatures = a_featureFlags;
      MessageDetails = a_details;
    }

    protected XPException(SerializationInfo a_info, StreamingContext a_context)
      : base(a_info, a_context)
    {
      // If a key is missing, the exception is swallowed and the remaining fields stay null. A
      // stored -1 also leaves UXFeatures null.
      try
      {
        MessageDetails = a_info.GetString("mdetail");
        int featureFlags = a_info.GetInt32("uxft");
        if (featureFlags >= 0)
          UXFeatures = (UXFeatureFlags)featureFlags;
      }
      catch
      {
      }
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
      {
        throw new ArgumentNullException("info");
      }

      info.AddValue("mdetail", MessageDetails);
      // The nullable flags are stored as an int. Real flag values are never negative, so -1 marks
      // the absence of flags.
      info.AddValue("uxft", UXFeatures.HasValue ? (int)UXFeatures.Value : -1);
      base.GetObjectData(info, context);
    }

    #endregion Construction

    #region ToString

    public override String ToString()
    {
      // With no diagnostic text the base output is returned unchanged. Otherwise the message, the
      // diagnostic text and the base output each appear on their own line.
      string diagnostic = CALBEREL.Atlas.Telephony.ATTException.GetDiagnosticData(InnerException);
      if (string.IsNullOrWhiteSpace(diagnostic))
        return base.ToString();
      return Message + Environment.NewLine + diagnostic + Environment.NewLine + base.ToString();
    }

    #endregion

    #region Properties

    public String MessageDetails { get; private set; }

    public UXFeatureFlags? UXFeatures { get; private set; }

    #endregion

    #region Statics

    /// <summary>
    /// Returns null both for a null or non-XPException argument and for an XPException built
    /// without flags.
    /// </summary>
    public static UXFeatureFlags? GetUXFeatures(Exception a_exception)
    {
      var xpException = a_exception as XPException;
      return xpException != null ? xpException.UXFeatures : null;
    }

    #endregion
  }
}
