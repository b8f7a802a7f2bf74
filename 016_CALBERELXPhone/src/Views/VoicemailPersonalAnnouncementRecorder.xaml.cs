using System.Windows;

namespace CALBEREL.XPhone.Views
{
  internal partial class VoicemailPersonalAnnouncementRecorder : Window
  {
    public VoicemailPersonalAnnouncementRecorder()
    {
      // The view model is declared in the markup and gets its references through Tag.
      InitializeComponent();
    }
  }
}
