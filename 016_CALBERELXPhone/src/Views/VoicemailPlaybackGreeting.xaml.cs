/*
 * Voicemail greeting playback window; its behaviour is defined in the XAML.
 */
using System.Windows;

namespace CALBEREL.XPhone.Views
{
  internal partial class VoicemailPlaybackGreeting : Window
  {
    public VoicemailPlaybackGreeting()
    {
      InitializeComponent();
    }

  }
}
