/*
 * Holds the base file name, without extension, of the missed call template.
 */
namespace CALBEREL.Atlas.MessageStore.MailTemplates
{
  public static class MissedCallDefines
  {
    public const string TemplateFilename = @"MissedCallMailConfig";
  }
}
