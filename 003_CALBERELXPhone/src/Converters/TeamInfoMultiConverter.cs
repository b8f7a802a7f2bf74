using System;
using System.Globalization;
using System.Windows.Data;

using GalaSoft.MvvmLight.Messaging;

using CALBEREL.Atlas.ClientConfig;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Takes a contact converts team information into a readable single string.
  /// </summary>
  public class TeamInfoMultiConverter : IMultiValueConverter
  {

    #region + Public Methods +

    /// <summary>
    /// Takes a contact converts team information into a readable single string.
    /// It uses contact presence info for additional information on activity and combines it with the team's phone state information.
    /// </summary>
    /// <param name="a_values">The values in binding order. Expexted is only a <see cref="XPContact"/> at index <c>0</c>. Any other types will be ignored.</param>
    /// <param name="a_targetType">Ignored. This has no effect here.</param>
    /// <param name="a_parameter">Ignored. This has no effect here.</param>
    /// <param name="a_culture">Ignored. This has no effect here.</param>
    /// <returns>A human readable string containing all team information <see cref="XPTeamInfo"/> provides or <c>null</c> if none is available.</returns>
    public Object Convert(Object[] a_values, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Null or another type at index 0 gives null; the array itself must hold at least one
      // element.
      if (a_values[0] is not XPContact contact)
      {
        return null;
      }

      bool isOnlineStateVisible = false;
      XPhoneClient model = null;
      // The model is fetched synchronously through the messenger; if no recipient answers, model
      // stays null and online state is not shown.
      Messenger.Default.Send(GetModelCallbackMessage.GetModel(a_res => { model = a_res; }));

      if (model != null)
      {
        // The setting is shown only when it equals "1" exactly; a missing setting defaults to "0".
        isOnlineStateVisible = ((CCSectionBase)model.GetComponent<XPComponentConfiguration>().ClientTemplate).Get<string>("ShowContactOnlineState", "0").Equals("1");
      }

      return isOnlineStateVisible ? GetTeamInfoWithOnlineState(contact) : GetTeamInfo(contact);
    }

    /// <summary>
    /// Order of preference: phone-call info, then presence info with emoticons turned into text,
    /// then the raw presence info.
    /// </summary>
    private string GetTeamInfo(XPContact a_contact)
    {
      string telephoneInfo = GetTelephoneInfo(a_contact);
      if (!string.IsNullOrEmpty(telephoneInfo))
      {
        return telephoneInfo;
      }

      var emojiToTextConverter = new EmoticonsToTextConverter();
      telephoneInfo = emojiToTextConverter.Convert(a_contact.TeamInfo.PresenceInfo, null, EmoticonsToTextConverter.TranslateMask.PhoneAndTeam, null) as string;
      if (!string.IsNullOrEmpty(telephoneInfo))
      {
        return telephoneInfo;
      }

      return a_contact.TeamInfo.PresenceInfo;
    }

    /// <summary>
    /// Same order as GetTeamInfo, but each step is prefixed with "Online - " when any conversation
    /// channel is registered.
    /// </summary>
    private string GetTeamInfoWithOnlineState(XPContact a_contact)
    {
      string telephoneInfo = GetTelephoneInfo(a_contact);
      string textForToolTip = "";

      if (a_contact.TeamInfo.AnyConversationChannelRegistered)
      {
        // With no call info this yields "Online - " with nothing after it, but that text is
        // returned only when the call info is non-empty.
        textForToolTip = string.Format("Online - {0}", telephoneInfo);
      }
      else
      {
        textForToolTip = telephoneInfo;
      }

      if (!string.IsNullOrEmpty(telephoneInfo))
      {
        return textForToolTip;
      }

      var emojiToTextConverter = new EmoticonsToTextConverter();
      telephoneInfo = emojiToTextConverter.Convert(a_contact.TeamInfo.PresenceInfo, null, EmoticonsToTextConverter.TranslateMask.PhoneAndTeam, null) as string;
      
      if (a_contact.TeamInfo.AnyConversationChannelRegistered)
      {
        textForToolTip = string.Format("Online - {0}", telephoneInfo);
      }
      else
      {
        textForToolTip = telephoneInfo;
      }
      if (!string.IsNullOrEmpty(telephoneInfo))
      {
        return textForToolTip;
      }

      // The final fallback may return null or an empty string when there is no presence info and
      // no channel.
      if (a_contact.TeamInfo.AnyConversationChannelRegistered)
      {
        textForToolTip = string.Format("Online - {0}", a_contact.TeamInfo.PresenceInfo);
      }
      else
      {
        textForToolTip = a_contact.TeamInfo.PresenceInfo;
      }
      return textForToolTip;
    }

    private string GetTelephoneInfo(XPContact a_contact)
    {
      // Call info exists only while the contact is calling or connected; null signals the callers
      // to move on to presence info.
      if (a_contact.TeamInfo.PhoneStateIcon.Item1 == XPContactTeamState.Calling
        || a_contact.TeamInfo.PhoneStateIcon.Item1 == XPContactTeamState.Connected)
      {
        string stateTime = a_contact.TeamInfo.ShortInfoText;
        // A presence period with a real start time adds the presence text, e.g. "05:12 - In a
        // meeting".
        if (a_contact.PresencePeriod != null && a_contact.PresencePeriod.StartTime != DateTime.MinValue)
        {
          return stateTime + " - " + a_contact.TeamInfo.PresenceInfo;
        }
        return stateTime ?? "";
      }

      return null;
    }

    /// <summary>
    /// Do not use as this function has no functionality.
    /// </summary>
    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
    {
      return new Object[] { System.Windows.DependencyProperty.UnsetValue };
    }
    #endregion
  } // class TeamInfoMultiConverter
} // namespace CALBEREL.XPhone.Converters
