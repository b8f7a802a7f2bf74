/*
 * Holds the base file names, without extension, of the HTML and text call notification templates.
 */
namespace CALBEREL.Atlas.MessageStore.MailTemplates
{
  public static class CallNotificationDefines
  {
    public const string TemplateFilenameHTML = @"CallNotificationMailConfig";
    public const string TemplateFilenameText = @"CallNotificationTextMailConfig";
  }
}
