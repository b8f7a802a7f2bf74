/*
 * Holds a text name and an integer id as one settable pair.
 */
namespace CALBEREL.XPhone.ViewModels
{

    public class VoicemailNotificationComboBoxItem
    {
        public string Name { get; set; }
        public int Id { get; set; }

    }
}
