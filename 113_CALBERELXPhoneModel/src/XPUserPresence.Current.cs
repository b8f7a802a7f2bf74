using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model
{
  public partial class XPUserPresence
  {
    public static readonly ATPropertyInfo CurrentInfoProperty = ATPropertyInfo.Create<XPUserPresence>(x => x.CurrentInfo);

    /// <summary>
    /// The current presence (status, period, texts) as the presence server describes it; null
    /// until read or while offline.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public AUPAppointmentInfo CurrentInfo
    {
      get { return AutoGet<AUPAppointmentInfo>(); }
      private set { AutoSet(value); }
    }

    public AUPAppointmentStatus Status => this.CurrentInfo?.Status;

    public IAUPPeriod Period => this.CurrentInfo?.Period;

    public String PeriodDisplay => this.CurrentInfo?.PeriodDisplay;

    public String TeamStatusText => this.CurrentInfo?.TeamStatusText;

    public String CompanyStatusText => this.CurrentInfo?.CompanyStatusText;

    /// <summary>
    /// Reads the current presence of the user from the server.
    /// </summary>
    internal void UpdateCurrentInfo()
    {
      try
      {
        this.CurrentInfo = this.PresenceClient.IsConnected
          ? this.PresenceClient.GetCurrentAppointmentInfo(ATResourceServices.CurrentResourceCultureInfo)
          : null;
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
      }
    }
  }
}
