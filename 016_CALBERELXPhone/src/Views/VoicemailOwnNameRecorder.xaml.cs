using System.Windows;

namespace CALBEREL.XPhone.Views
{
  internal partial class VoicemailOwnNameRecorder : Window
  {
    public VoicemailOwnNameRecorder()
    {
      // The view model is declared in the markup and gets its references through Tag.
      InitializeComponent();
    }
  }
}
