namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Dialog to create or edit a reminder; its logic is in ReminderDialogBehavior and ReminderDialogViewModel.
    /// </summary>
    public partial class ReminderDialog
    {
        public ReminderDialog()
        {
            InitializeComponent();
        }
    }
}
