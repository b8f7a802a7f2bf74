/*
 * Icon states 1 to 12: odd values are plain, even values hover, such as Mobile 5 and MobileHover
 * 6.
 */
namespace CALBEREL.XPhone.Converters;

public enum ForwardingTargetIconStates : int
{
  DND = 1,
  DNDHover = 2,
  Voicemail = 3,
  VoicemailHover = 4,
  Mobile = 5,
  MobileHover = 6,
  Homeoffice = 7,
  HomeofficeHover = 8,
  Custom = 9,
  CustomHover = 10,
  Office = 11,
  OfficeHover = 12
}
