/*
 * Password dialog that enables Reset only when two non-empty entries match.
 */
using System.Windows;

namespace CALBEREL.XPhone.Views
{
  public partial class PostOfficeManagement : Window
  {
    public PostOfficeManagement()
    {
      InitializeComponent();
    }

    private void PasswordChanged(object sender, RoutedEventArgs e)
    {
      BtnReset.IsEnabled = Password.Password == PasswordConfirmation.Password && Password.Password.Length > 0;
    }

  }
}
