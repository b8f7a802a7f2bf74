/*
 * View model behind the WPF meeting options window: it loads a conference into bindable
 * properties, lets the user choose a language and mark internal members as moderators, and writes
 * those choices back to the server. Initialize must run before either command can act; it copies
 * the IDs, PIN, start state and culture, and builds Members from each non-external conference
 * member, with the organizer sorted first. SaveChanges writes the culture and the promotions onto
 * the same conference object, then sends it through UpdateConference. An error text from that call
 * stays in ErrorMessage, which also switches WindowHeight between the normal and error sizes, and
 * the window stays open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.XPhone.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;


namespace CALBEREL.XpNotesCOMClient
{
    sealed class MeetingOptionsDialogViewModel : ViewModelBase
    {
        #region private members
        /// <summary>
        /// Window heights exposed through WindowHeight: the error height leaves room for
        /// ErrorMessage, and m_windowHeight starts at the normal value.
        /// </summary>
        double m_windowHeightNormal = 395;
        double m_windowHeightError = 450;
        double m_windowHeight = 395;

        ATTSetupConference m_conference;
        CNotesCOMClient m_notesProxy;
        ICommand m_saveChangesCommand;
        ICommand m_cancelChangesCommand;
        string m_teilnehmerId;
        string m_meetingId;
        string m_moderatorPin;
        Languages m_language;
        ObservableCollection<Member> m_members;
        String m_errorMessage;
        bool m_meetingHasAlreadyStarted;
        #endregion

        #region public members

        /// <summary>
        /// Called from the window's Loaded handler. Any exception is logged and leaves the
        /// properties filled only up to the step that failed.
        /// </summary>
        public void Initialize(ATTSetupConference a_conference, CNotesCOMClient a_notesProxy)
        {
            ErrorMessage = "";
            
            try
            {
                m_conference = a_conference;
                m_notesProxy = a_notesProxy;

                MeetingID = m_conference.Password;
                ModeratorPin = m_conference.ModeratorPassword;
                MeetingHasAlreadyStarted = m_conference.Started;

                // Only the language part of the culture is used: a culture of "it-IT" yields "it"
                // and Italian, and any unlisted language falls back to English.
                string language = m_conference.Culture.TwoLetterISOLanguageName;
                switch( language )
                {
                    case "en":
                    case "en-US":
                        Language = Languages.English;
                        break;
                    case "de":
                    case "de-DE":
                        Language = Languages.German;
                        break;
                    case "fr":
                    case "fr-FR":
                        Language = Languages.French;
                        break;
                    case "it":
                    case "it-IT":
                        Language = Languages.Italian;
                        break;
                    default:
                        Language = Languages.English;
                        break;
                }

                // log all conference members in server object
                Log.Cti.TRACE( () => "Conference members before opening dialog:\n" + CConferencing.MembersToLogString( m_conference ), ATLogEventType.Information );


                m_members = new ObservableCollection<Member>();
                foreach (ATTSetupConferenceMember member in m_conference.Members)
                {
                    // External participants are left out, so they are neither shown nor promoted.
                    if (member.User != ATTSetupConferenceUser.External)
                    {

                        Member membertoadd = new Member();
                        
                        membertoadd.MemberEmail = new List<CALBEREL.Atlas.ATUri>();

                        membertoadd.IsModerator = false;
                        membertoadd.IsModeratorReadOnly = false;
                        membertoadd.IsOrganizer = false;

                        // The display name falls back to the user id, and mailto ids lose their
                        // "mailto:" prefix.
                        if (string.IsNullOrEmpty(member.DisplayName))
                        {
                            if (member.UserId.Kind == CALBEREL.Atlas.ATUri.UriKind.Mailto)
                            {
                                membertoadd.MemberName = ((object)member.UserId).ToString().Replace("mailto:", "");
                            }
                            else
                            { membertoadd.MemberName = ((object)member.UserId).ToString(); }
                        }
                        else
                        {
                            membertoadd.MemberName = member.DisplayName;
                        }

                        if (member.EmailAddresses != null)
                        {
                            membertoadd.MemberEmail = member.EmailAddresses;
                        }
                            
                        // The user id is always appended, so SaveChanges can find this member in
                        // the conference even when no e-mail addresses are set.
                        membertoadd.MemberEmail.Add(member.UserId);

                        // member is moderator
                        if (member.User == ATTSetupConferenceUser.XPhoneModerator)
                        {
							membertoadd.IsModerator = true;
							membertoadd.IsModeratorReadOnly = true;
                        }
                        
                        // member is organizer
                        else if(member.User == ATTSetupConferenceUser.XPhoneOwner)
                        {
                            membertoadd.IsOrganizer = true;
							membertoadd.IsModerator = true;
                            membertoadd.MemberName = membertoadd.MemberName + " (" + ResX.Organisator + ")";
                            TeilnehmerID = member.DialInId;
                        }
                        
                        m_members.Add(membertoadd);
                    }
                }

                // Sorts the organizer to the top; OrderByDescending is stable, so the other
                // members keep their conference order.
                this.Members = new ObservableCollection<Member>(Members.OrderByDescending(i => i.IsOrganizer));
               
                if( Members != null )
                { 
                    Log.Cti.TRACE( () => "Members in dialog:\n" +
                        string.Join( "\n", Members.Select( x => string.Format( "{0} IsOrganizer:{1} IsModerator:{2} IsModeratorReadOnly:{3}", x.MemberName, x.IsOrganizer, x.IsModerator, x.IsModeratorReadOnly ) ).ToList() ), ATLogEventType.Information );
                }

                RaisePropertyChanged( () => Members );

                // Setting ErrorMessage here also switches the window to the error height.
                if (MeetingHasAlreadyStarted)
                {
                    ErrorMessage = ResX.MeetingAlreadyStarted;
                }
			}
            catch (System.Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Conference, ex, "Initialize");
            }
        }

        /// <summary>
        /// Bound through SaveChangesCommand with the window as its parameter. It clears the
        /// previous error first, then closes with DialogResult true only when UpdateConference
        /// returns an empty string.
        /// </summary>
        private void SaveChanges(Window window)
        {
			try
			{
				ErrorMessage = "";
				
				string success;

				// The selected language always overwrites the conference culture; an unknown value
				// falls back to English.
				switch (Language)
				{
					case Languages.English:
						m_conference.Culture = new System.Globalization.CultureInfo("en");
						break;
					case Languages.German:
						m_conference.Culture = new System.Globalization.CultureInfo("de");
						break;
					case Languages.French:
						m_conference.Culture = new System.Globalization.CultureInfo("fr");
						break;
					case Languages.Italian:
						m_conference.Culture = new System.Globalization.CultureInfo("it");
						break;
					default:
						m_conference.Culture = new System.Globalization.CultureInfo("en");
						break;
				}
				foreach (Member member in Members)
				{
					// A failure for one member is logged, and the loop goes on with the next
					// member.
					try
					{
						// Only ticked non-organizers are processed, and only upward: a member
						// whose box is cleared keeps its role, since nothing here assigns any
						// other role.
						if (member.IsModerator == true && member.IsOrganizer == false)
						{
							if (member.MemberEmail != null)
							{
								if (member.MemberEmail.Count > 0)
								{
									foreach (CALBEREL.Atlas.ATUri emailaddress in member.MemberEmail)
									{
										// Each address in the dialog row is matched against
										// conference user ids, so a row with several matching
										// addresses updates each matching conference member.
										ATTSetupConferenceMember memberToAdd = m_conference.Members.Find(x => x.UserId.Equals(emailaddress));

										if (memberToAdd != null)
										{
											// change participant to moderator
											memberToAdd.User = ATTSetupConferenceUser.XPhoneModerator;
											Log.Cti.TRACE(() => string.Format("Member '{0}' will get the role {1}\n{2}", memberToAdd.UserId, ATTSetupConferenceUser.XPhoneModerator, CConferencing.MemberToLogString(memberToAdd)), ATLogEventType.Information);
										}
									}
								}
							}
						}
					}
					catch (System.Exception ex)
					{
						CNotesCOMClient.LogException_Error(Log.Conference, ex, "SaveChanges");
					}
				}

				success = UpdateConference(m_conference);

				// A non-empty result keeps the dialog open and shows the text, e.g. "Proxy is
				// null".
				if (success != string.Empty)
				{
					ErrorMessage = success;
					return;
				}

				window.DialogResult = true;
				window.Close();
			}
			catch (System.Exception ex)
			{
				CNotesCOMClient.LogException_Error(Log.Conference, ex, "SaveChanges");
			}
        }

        /// <summary>
        /// Closes with DialogResult false; nothing is sent to the server.
        /// </summary>
        private void CancelChanges(Window window)
        {
            window.DialogResult = false;
            window.Close();
        }

        /// <summary>
        /// updates a conference
        /// </summary>
        /// <param name="conference">conference object</param>
        /// <returns>empty or error</returns>
        private string UpdateConference(ATTSetupConference conference)
        {
			try
			{
				// Returns an empty string when the Guid is empty and when the update ran. A missing
				// proxy or a thrown exception (after logging) returns text.
				if (!conference.Guid.IsEmptyGuid)
				{
					if (m_notesProxy != null)
					{
						Log.Cti.TRACE(() => string.Format("Update conference DBGuid:{0} / Guid:{1} from MeetingOptions-Dialog", conference.DBGuid, conference.Guid), ATLogEventType.Information);

						// log all conference members in client object
						Log.Cti.TRACE(() => "Conference members before updating on server:\n" + CConferencing.MembersToLogString(conference), ATLogEventType.Information);

						// The conference returned by the server is only logged; m_conference is
						// not replaced by it.
						ATTSetupConference conferenceAfter = this.m_notesProxy.Conferencing.Update(conference);

						if (conferenceAfter != null)
						{
							// log all conference members in server object
							Log.Cti.TRACE(() => "Conference members after updating on server:\n" + CConferencing.MembersToLogString(conferenceAfter), ATLogEventType.Information);

						}
					}
					else
					{
						return "Proxy is null";
					}
				}
			}
			catch (System.Exception ex)
			{
				// The exception message becomes the dialog's error text.
				CNotesCOMClient.LogException_Error(Log.Conference, ex, "UpdateConference");
				return ex.Message;
			}
            
            return string.Empty;
        }

        #endregion

        #region properties

        public double WindowHeight
        {
            get { return m_windowHeight; }
            set { m_windowHeight = value; RaisePropertyChanged(() => WindowHeight); }
        }

        public bool MeetingHasAlreadyStarted
        {
            get { return m_meetingHasAlreadyStarted; }
            private set { m_meetingHasAlreadyStarted = value; RaisePropertyChanged( () => MeetingHasAlreadyStarted ); }
        }

        public ObservableCollection<Member> Members
        {
            get => m_members;
            private set
            {
                m_members = value;
                RaisePropertyChanged(() => Members);
            }
        }

        public Languages Language
        {
            get { return m_language; }
            set
            {
                m_language = value;
                RaisePropertyChanged(() => Language);
            }
        }

        public string MeetingID
        {
            get => m_meetingId;
            private set
            {
                m_meetingId = value;
                RaisePropertyChanged(() => MeetingID);
            }
        }

        public string TeilnehmerID
        {
            get => m_teilnehmerId;
            private set
            {
                m_teilnehmerId = value;
                RaisePropertyChanged(() => TeilnehmerID);
            }
        }

        public string ModeratorPin
        {
            get => m_moderatorPin;
            private set
            {
                m_moderatorPin = value;
                RaisePropertyChanged(() => ModeratorPin);
            }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set
            {
                m_errorMessage = value;

                // Null or empty text selects 395 and any other text selects 450; WindowHeight
                // raises its own change notification.
                if (string.IsNullOrEmpty(m_errorMessage))
                {
                    WindowHeight = m_windowHeightNormal;
                }
                else
                {
                    WindowHeight = m_windowHeightError;
                }

                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Commands are created on first access and then reused; their parameter is the Window to
        /// close.
        /// </summary>
        public ICommand SaveChangesCommand => m_saveChangesCommand ?? (m_saveChangesCommand = new RelayCommand<Window>(SaveChanges));
        public ICommand CancelChangesCommand => m_cancelChangesCommand ?? (m_cancelChangesCommand = new RelayCommand<Window>(CancelChanges));

        #endregion
    }
}
