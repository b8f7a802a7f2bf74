
/*
 * Extension methods on UMType: IsUMType accepts only Sms, Fax and Mail, and GetDomain returns the
 * fax domain for Fax and the SMS domain for every other value, including Mail.
 */
namespace AddInOutlookApp.UM.Extensions
{
   internal static class Extensions4UMType
   {
      public static bool IsUMType(this UMType a_type)
      {
         return a_type == UMType.Sms || a_type == UMType.Fax || a_type == UMType.Mail;
      }

      public static string GetDomain(this UMType a_type)
      {
          if (a_type == UMType.Fax)
          {
              return AddinOutlookApp.AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain;
          }
          return AddinOutlookApp.AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain;
      }
   }
}
