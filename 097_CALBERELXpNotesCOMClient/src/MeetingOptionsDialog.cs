/*
 * Code-behind for the WPF meeting options window. The constructor sets all captions from resources
 * and keeps the conference and the notes proxy. The Loaded handler then hands both to the view
 * model in DataContext, which handles loading and saving.
 */
using System.Windows;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.XpNotesCOMClient
{
    /// <summary>
    /// Interaktionslogik für MeetingOptionsDialog.xaml
    /// </summary>
    public partial class MeetingOptionsDialog : Window
    {
        CNotesCOMClient m_notesProxy;
        ATTSetupConference m_conference;

        public MeetingOptionsDialog(ATTSetupConference a_conference, CNotesCOMClient a_notesProxy)
        {
			try
			{
				InitializeComponent();

				Title = ResX.ConferenceXPhoneMeetingOptions;
				TBLSpracheauswählen.Text = ResX.ConferenceSettingsSelectLanguage;
				TBLMeetingID.Text = ResX.MeetingIdLbl;
				TBLTeilnehmerID.Text = ResX.TeilnehmerIdLbl;
				TBLModeratorPin.Text = ResX.ConferenceSettingsModeratorPin;
				TBLModeratorPinDesc.Text = ResX.ModeratorPinDesc;
				TBLTeilnehmer.Text = ResX.Teilnehmer;
				TBLModerator.Text = ResX.Moderator;
				TBLInfoDescModeratorenrechte.Text = ResX.InfoDescModeratorenRechte;
				BTNSave.Content = ResX.Confirm;
				BTNCancel.Content = ResX.Cancel;

				// If any caption step above throws, these assignments are skipped and Initialize
				// later receives nulls.
				m_notesProxy = a_notesProxy;
				m_conference = a_conference;
			}
			catch (System.Exception ex)
			{
				CNotesCOMClient.LogException_Error(Log.Conference, ex, "MeetingOptionsDialog");
			}
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
           // Only a MeetingOptionsDialogViewModel DataContext is initialized; any other
           // DataContext is ignored.
           if(this.DataContext is MeetingOptionsDialogViewModel)
            {
                (this.DataContext as MeetingOptionsDialogViewModel)?.Initialize(m_conference, m_notesProxy);
            }
        }
    }
}
