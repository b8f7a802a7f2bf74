/*
 * Builds a lookup from string control IDs to per-context lists of Add-in Express ribbon controls,
 * then uses that lookup to assign icons, switch the dial menus' visibility and enabled state, and
 * attach conference click handlers. Create_Map_ControlIDs_2_Ctrls must run before the other
 * methods, because they index the dictionary directly and a missing ID or context throws
 * KeyNotFoundException. All icons come from the one shared m_imageList, whose positions are fixed
 * by Load_ImageList; buttons and groups refer to those positions only by number. Image assignment
 * and event wiring catch and log exceptions, while the visibility and enable methods let them
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using CALBEREL.Atlas.Log;
using AddinExpress.MSO;
using AddinExpress.OL;
using AddinOutlookApp.CTI;

namespace AddinOutlookApp
{
	public partial class AddinModule : ADXAddinModule
	{
		#region" Ribbon functions: Create egister tabs"

		/// <summary>
		/// Maps each ID to an inner dictionary keyed by ControlOlContext, with one control list per
		/// context. Dictionary.Add throws on a duplicate key, so each ID can be registered only
		/// once. One control may sit in several lists; for example,
		/// adxRbnTab_exp_calendar_selectedAppointment is under both "id_rbn_tab_main" and
		/// "id_rbn_group_conference".
		/// </summary>
		private void Create_Map_ControlIDs_2_Ctrls()
		{
			// A fresh dictionary is assigned, so a second call replaces the previous map instead
			// of failing on duplicate keys.
			_controlIDs_2_ctrls = new Dictionary<string, Dictionary<ControlOlContext, List<ADXRibbonCustomControl>>>();

			//Map Hauptmenü
				_controlIDs_2_ctrls.Add( "id_rbn_tab_main", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> {
					{ ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnTab_exp_calendar, adxRbnTab_exp_calendar_selectedAppointment, adxRbnTab_exp_calendar_selectedRecurrenceAppointment, adxRbnTab_exp_contact, adxRbnTab_exp_journal, adxRbnTab_exp_mail, adxRbnTab_exp_note, adxRbnTab_exp_task } },
					{ ControlOlContext.Inspector, new List<ADXRibbonCustomControl>() { adxRbnTab_insp_appointment, adxRbnTab_insp_mail_compose, adxRbnTab_insp_contact, adxRbnTab_insp_journal, adxRbnTab_insp_mail_read, adxRbnTab_insp_task } },
					{ ControlOlContext.OutlookAppointment, new List<ADXRibbonCustomControl>() { adxRbnTab_insp_appointment, adxRbnTab_insp_meeting_read, adxRbnTab_insp_meeting_send } },
				});

			//Map control_dial
				_controlIDs_2_ctrls.Add( "id_menue_dial", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> {
					{ ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnMenu_exp_dial_calendar, adxRbnMenu_exp_dial_calendar_selectedAppointment, adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment, adxRbnMenu_exp_dial_contact, adxRbnMenu_exp_dial_journal, adxRbnMenu_exp_dial_mail, adxRbnMenu_exp_dial_note, adxRbnMenu_exp_dial_task } },
					{ ControlOlContext.Inspector, new List<ADXRibbonCustomControl>() { adxRbnMenu_insp_dial_compose, adxRbnMenu_insp_dial_task, adxRbnMenu_insp_dial_read, adxRbnMenu_insp_dial_contact, adxRbnMenu_insp_dial_appointment, adxRbnMenu_insp_dial_meeting_read, adxRbnMenu_insp_dial_meeting_send, adxRbnMenu_insp_dial_journal } },
					{ ControlOlContext.OutlookAppointment, new List<ADXRibbonCustomControl>() { adxRbnMenu_insp_dial_meeting_read, adxRbnMenu_insp_dial_meeting_send } },

				});


			//Map control_group
				_controlIDs_2_ctrls.Add( "id_rbn_group_main", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> {
					{ ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnGrp_exp_calendar, adxRbnGrp_exp_calendar_selectedAppointment, adxRbnGrp_exp_calendar_selectedRecurrenceAppointment, adxRbnGrp_exp_contact, adxRbnGrp_exp_journal, adxRbnGrp_exp_mail, adxRbnGrp_exp_note, adxRbnGrp_exp_task } },
					{ ControlOlContext.Inspector, new List<ADXRibbonCustomControl>() { adxRbnGrp_insp_appointment, adxRbnGrp_insp_compose, adxRbnGrp_insp_contact, adxRbnGrp_insp_journal, adxRbnGrp_insp_read, adxRbnGrp_insp_task } },
					{ ControlOlContext.OutlookAppointment, new List<ADXRibbonCustomControl>() { adxRbnGrp_insp_meeting_read, adxRbnGrp_insp_meeting_send } },
				});

			//Map control_doubleControl
				_controlIDs_2_ctrls.Add( "id_adxRbnDblShowSettingsDialog", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> {
					{ ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnDbl_exp_calendar, adxRbnDbl_exp_calendar_selectedAppointment, adxRbnDbl_exp_calendar_selectedRecurrenceAppointment, adxRbnDbl_exp_contact, adxRbnDbl_exp_journal, adxRbnDbl_exp_mail, adxRbnDbl_exp_note, adxRbnDbl_exp_task } },
				});

			//Map Conference Controls
				_controlIDs_2_ctrls.Add( "id_rbn_group_conference", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> {
					{ ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnTab_exp_calendar_selectedAppointment, adxRbnGrp_exp_calendar_selectedAppointment, adxRbnBtn_exp_calendar_newConference, adxRbnDbl_exp_calendar_selectedAppointment } },
					{ ControlOlContext.Inspector, new List<ADXRibbonCustomControl>() { adxRbnTab_exp_calendar_selectedAppointment, adxRbnGrp_exp_calendar_selectedAppointment, adxRbnBtn_exp_calendar_newConference, adxRbnDbl_exp_calendar_selectedAppointment } },
					{ ControlOlContext.OutlookAppointment, new List<ADXRibbonCustomControl>() { adxRbnTab_exp_calendar_selectedAppointment, adxRbnGrp_exp_calendar_selectedAppointment, adxRbnBtn_insp_appointment_newConference, adxRbnDbl_exp_calendar_selectedAppointment, adxRbnBtn_insp_appointment_ConferenceOptions } },
				});
			// The SMS, fax and conference button IDs register only an Explorer list, so looking
			// them up with Inspector or OutlookAppointment throws. Contact buttons go under the
			// *_vorbelegt keys and the other buttons under the *_blank keys; later code gives each
			// key its own image or click handler.
			_controlIDs_2_ctrls.Add("id_btn_neue_sms_vorbelegt", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> { { ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnBtn_exp_contact_sms,adxRbnBtn_ContactItem_ContextMenuCreate_Sms } }, });
			_controlIDs_2_ctrls.Add( "id_btn_neue_sms_blank", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> { { ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnBtn_exp_journal_sms, adxRbnBtn_exp_mail_sms, adxRbnBtn_exp_note_sms, adxRbnBtn_exp_task_sms,adxRbnBtn_exp_newItemsList_sms } }, });

			_controlIDs_2_ctrls.Add( "id_btn_neues_fax_vorbelegt", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> { { ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnBtn_exp_contact_fax,adxRbnBtn_ContactItem_ContextMenuCreate_Fax } }, });
			_controlIDs_2_ctrls.Add( "id_btn_neues_fax_blank", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> { { ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnBtn_exp_journal_fax, adxRbnBtn_exp_mail_fax, adxRbnBtn_exp_note_fax, adxRbnBtn_exp_task_fax, adxRbnBtn_exp_newItemsList_fax } }, });

			_controlIDs_2_ctrls.Add("id_btn_neues_conference_vorbelegt", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> { { ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnBtn_exp_contact_conference, adxRbnBtn_ContactItem_ContextMenuCreate_conference } }, });
			// adxRbnBtn_exp_calendar_newConference is in this list and is also set directly by
			// MapImageToButton, so it receives image 5 twice and the blank-conference click
			// handler.
			_controlIDs_2_ctrls.Add( "id_btn_neues_conference_blank", new Dictionary<ControlOlContext, List<ADXRibbonCustomControl>> { { ControlOlContext.Explorer, new List<ADXRibbonCustomControl>() { adxRbnBtn_exp_mail_conference, adxRbnBtn_exp_journal_conference, adxRbnBtn_exp_task_conference, adxRbnBtn_exp_note_conference, adxRbnBtn_exp_calendar_newConference, adxRbnBtn_exp_newItemsList_conference } }, });
		}

		#endregion

		#region "Ribbon functions: Image handling"

		/// <summary>
		/// Order matters: the image list is filled first, because the later steps only store
		/// indexes into it.
		/// </summary>
		private void MapImagesToControls()
		{
			/* Imageliste laden*/
			Load_ImageList();
			// Reads _controlIDs_2_ctrls, so the control map must already be built.
			Assign_Images_2_Btns();
			AssignImagesToGroups();
		}

		/// <summary>
		/// Muss zwangsläufig in feste Stelle geladen werden. Index müssen identisch sein.
		/// Die Include's können jedoch verschoben werden.
		/// </summary>
		private void Load_ImageList()
		{
			// Clearing first keeps the indexes at 0 to 12 when this runs again; without it, new
			// images would be appended after the old ones and the fixed numbers would point at the
			// wrong images.
			m_imageList.Images.Clear();
			// The trailing numbers are the positions other code relies on: 0 for the dial menus, 5
			// for conference buttons, 7 for conference options, 10 for fax, 11 for SMS and 12 for
			// groups.
			m_imageList.Images.Add(AddinOutlookApp.CTI.ResX.img_rbn_btn_showcontacts);  /*0*/
			m_imageList.Images.Add(AddinOutlookApp.CTI.ResX.ico_callhome);              /*1*/
			m_imageList.Images.Add(AddinOutlookApp.CTI.ResX.ico_callmobile);            /*2*/
			m_imageList.Images.Add(AddinOutlookApp.CTI.ResX.ico_calloffice);            /*3*/
			m_imageList.Images.Add(AddinOutlookApp.CTI.ResX.img_rbn_btn_search);        /*4*/
			m_imageList.Images.Add(AddinOutlookApp.Conference.ResX.img_conference);     /*5*/
			m_imageList.Images.Add(AddinOutlookApp.Conference.ResX.img_enterconference);	/*6*/
			m_imageList.Images.Add(AddinOutlookApp.Conference.ResX.img_conferenceoptions);	/*7*/
			m_imageList.Images.Add(AddInOutlookApp.UM.ResX.img_rbn_btn_fax);		     /*8*/
			m_imageList.Images.Add(AddInOutlookApp.UM.ResX.img_rbn_btn_sms);		     /*9*/
			m_imageList.Images.Add(AddInOutlookApp.UM.ResX.img_rbn_btn_fax32);		     /*10*/
			m_imageList.Images.Add(AddInOutlookApp.UM.ResX.img_rbn_btn_sms32);		     /*11*/
			m_imageList.Images.Add(AddinOutlookApp.CTI.ResX.img_groupicon);				 /*12*/
		}

		/// <summary>
		/// Ribbonbuttons mit Bildern hinterlegen.
		/// </summary>
		private void Assign_Images_2_Btns()
		{
			// One try covers every step, so an exception in an early step skips all later image
			// assignments and is only logged.
			try
			{
				// Telefoneinheit Bilder auf Menü und Buttons
				Action<string, ControlOlContext, int> SetTelefonMenuIcons = (a_ctrlId, a_olContext, a_imageIndex) =>
				{
					_controlIDs_2_ctrls[a_ctrlId][a_olContext]
					.ForEach((a_ctrl) =>
					{
						if (a_ctrlId == "id_menue_dial")
						{
							a_ctrl.AsRibbonMenu.ImageList = m_imageList;
							a_ctrl.AsRibbonMenu.ImageList.ColorDepth = ColorDepth.Depth32Bit;
							a_ctrl.AsRibbonMenu.ImageList.ImageSize = new Size(32, 32);
							a_ctrl.AsRibbonMenu.Image = a_imageIndex;
						}
					});
				};

				// No call is made for OutlookAppointment, but both of that context's dial menus
				// also appear in the Inspector list, so they get image 0 here.
				SetTelefonMenuIcons("id_menue_dial", ControlOlContext.Explorer, 0);
				SetTelefonMenuIcons("id_menue_dial", ControlOlContext.Inspector, 0);


				// Conference Einheit Bilder auf Buttons
				this.MapImageToButton(this.adxRbnBtn_exp_calendar_newConference, 5);
				// Uses the same 32×32, 32-bit settings on the shared list as the dial menus, with
				// image 5 for new conference and 7 for conference options.
				this.MapImageToButton(this.adxRbnBtn_insp_appointment_newConference, 5);
				this.MapImageToButton(this.adxRbnBtn_insp_appointment_ConferenceOptions, 7);

				// Telefax Bilder auf Buttons
				_controlIDs_2_ctrls["id_btn_neues_fax_vorbelegt"][ControlOlContext.Explorer]
					.ForEach((a_ctrl) =>
					{
						// Fax buttons use index 10 without setting size or depth; they rely on the
						// settings the shared list already received in the earlier steps.
						a_ctrl.AsRibbonButton.ImageList = m_imageList;
						a_ctrl.AsRibbonButton.Image = 10;
					});
				_controlIDs_2_ctrls["id_btn_neues_fax_blank"][ControlOlContext.Explorer]
					.ForEach((a_ctrl) =>
					{
						a_ctrl.AsRibbonButton.ImageList = m_imageList;
						a_ctrl.AsRibbonButton.Image = 10;
					});

				// SMS Bilder auf Buttons
				_controlIDs_2_ctrls["id_btn_neue_sms_vorbelegt"][ControlOlContext.Explorer]
					.ForEach((a_ctrl) =>
					{
						// SMS buttons use index 11 in the same way.
						a_ctrl.AsRibbonButton.ImageList = m_imageList;
						a_ctrl.AsRibbonButton.Image = 11;
					});
				_controlIDs_2_ctrls["id_btn_neue_sms_blank"][ControlOlContext.Explorer]
					.ForEach((a_ctrl) =>
					{
						a_ctrl.AsRibbonButton.ImageList = m_imageList;
						a_ctrl.AsRibbonButton.Image = 11;
					});


				_controlIDs_2_ctrls["id_btn_neues_conference_vorbelegt"][ControlOlContext.Explorer]
					.ForEach((a_ctrl) =>
					{
						// Pre-filled and blank conference buttons both use index 5, the same image
						// as the calendar and appointment conference buttons.
						a_ctrl.AsRibbonButton.ImageList = m_imageList;
						a_ctrl.AsRibbonButton.Image = 5;
					});
				_controlIDs_2_ctrls["id_btn_neues_conference_blank"][ControlOlContext.Explorer]
					.ForEach((a_ctrl) =>
					{
						a_ctrl.AsRibbonButton.ImageList = m_imageList;
						a_ctrl.AsRibbonButton.Image = 5;
					});
			}
			catch( Exception ex )
			{
                // The exception is logged with LogPrefix and the method name, then swallowed, so
                // the caller goes on with group images.
                m_getDependency.GetLogger().ERROR( $"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}" );
			}
		}

		/// <summary>
		/// Also changes ColorDepth and ImageSize on the shared list, so calling it with other sizes
		/// would change every control that uses m_imageList.
		/// </summary>
		private void MapImageToButton(ADXRibbonButton a_ribbonButton, int a_imageIndex)
		{
			a_ribbonButton.ImageList = m_imageList;
			a_ribbonButton.ImageList.ColorDepth = ColorDepth.Depth32Bit;
			a_ribbonButton.ImageList.ImageSize = new Size(32, 32);
			a_ribbonButton.Image = a_imageIndex;
		}

		/// <summary>
		/// Gruppenbilder hinterlegen.
		/// </summary>
		private void AssignImagesToGroups()
		{
			AddinExpress.MSO.ADXRibbonGroup[] a_ribbonGroups;

			// Sixteen groups, covering the Explorer folder groups, the Inspector groups and the
			// two calendar-selection groups.
			a_ribbonGroups = new AddinExpress.MSO.ADXRibbonGroup[] {
				// alle Gruppen bis auf "Grp_Telefonie_ShowDialog" brauchen das Bild
				this.adxRbnGrp_exp_mail,
				this.adxRbnGrp_exp_calendar,
				this.adxRbnGrp_exp_contact,
				this.adxRbnGrp_exp_journal,
				this.adxRbnGrp_exp_task,
				this.adxRbnGrp_exp_note,
				this.adxRbnGrp_insp_compose,
				this.adxRbnGrp_insp_task,
				this.adxRbnGrp_insp_journal,
				this.adxRbnGrp_insp_read,
				this.adxRbnGrp_insp_contact,
				this.adxRbnGrp_insp_appointment,
				this.adxRbnGrp_insp_meeting_read,
				this.adxRbnGrp_insp_meeting_send,
				this.adxRbnGrp_exp_calendar_selectedAppointment,
				this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment
			};

			foreach (AddinExpress.MSO.ADXRibbonGroup a_ribbonGroup in a_ribbonGroups)
			{
				a_ribbonGroup.ImageList = m_imageList;
				// Index 12 is the group icon. This method has no try/catch, so an exception here
				// reaches the caller of MapImagesToControls.
				a_ribbonGroup.Image = 12;
			}

		}

		#endregion

		#region "Visibility/Availability Control"

		/// <summary>
		/// Switches the Ctigui Control Visibility on/off
		/// </summary>
		/// <param name="a_visible"></param>
		private void CtiguiControlVisibility(bool a_visible)
		{
			// Only the dial menus change; the OutlookAppointment dial menus are covered because
			// they are also in the Inspector list.
			this._controlIDs_2_ctrls["id_menue_dial"][ControlOlContext.Explorer].ForEach((a_ctrl) => { a_ctrl.AsRibbonMenu.Visible = a_visible; } );
			this._controlIDs_2_ctrls["id_menue_dial"][ControlOlContext.Inspector].ForEach((a_ctrl) => { a_ctrl.AsRibbonMenu.Visible = a_visible; });

			//Wenn die Controls wieder sichtbar gemacht werden, Captions aus den laufenden Einstellungen setzen
			if (a_visible)
			{
				// Captions are refreshed only when showing; hiding leaves the current captions in
				// place.
				this.Set_Controls_Caption();
			}
		}

        /// <summary>
        /// Switches the Ctigui Control Contexts on/off
        /// </summary>
        /// <param name="a_enable">Enable/Disable</param>
        private void CtiguiControlEnable(bool a_enable)
		{
			// Enabled is toggled on the same Explorer and Inspector dial menus that
			// CtiguiControlVisibility shows and hides.
			this._controlIDs_2_ctrls["id_menue_dial"][ControlOlContext.Explorer].ForEach((a_ctrl) => { a_ctrl.AsRibbonMenu.Enabled = a_enable; });
			this._controlIDs_2_ctrls["id_menue_dial"][ControlOlContext.Inspector].ForEach((a_ctrl) => { a_ctrl.AsRibbonMenu.Enabled = a_enable; });

			if (a_enable)
			{
				// Enabling restores the normal captions from the current settings.
				this.Set_Controls_Caption();
			}
			else
			{
				// Disabling switches the menus to the no-connection captions, so disabled menus
				// show a different caption and not just a greyed-out one.
				this.Set_Controls_Caption_No_Connection();
			}		
		}

		#endregion


		#region "Attach Events To Controls"

		/// <summary>
		/// Attach Events to Conference Controls
		/// </summary>
		internal void AttachEventsToConferenceControls()
		{
			try
			{
				// Handlers are added with +=, so each further call of this method attaches another
				// copy, and a click then runs the handler once per call.
				this.adxRbnBtn_insp_appointment_newConference.OnClick += new ADXRibbonOnAction_EventHandler(m_conferenceModule.AppointmentNewConferenceBtn_Click);
				// The conference module receives Outlook explorer and inspector events straight
				// from adxOutlookEvents, on top of any other subscribers.
				this.adxOutlookEvents.ExplorerSelectionChange += new ADXOlExplorer_EventHandler(m_conferenceModule.adxOutlookEvents_ExplorerSelectionChange);
				this.adxOutlookEvents.NewInspector += new ADXOlInspector_EventHandler(m_conferenceModule.adxOutlookEvents_NewInspector);
				this.adxOutlookEvents.InspectorClose += new ADXOlInspector_EventHandler(m_conferenceModule.adxOutlookEvents_InspectorClose);
				this.adxOutlookEvents.InspectorActivate += new ADXOlInspector_EventHandler(m_conferenceModule.adxOutlookEvents_InspectorActivate);
				this.adxRbnBtn_insp_appointment_ConferenceOptions.OnClick += new ADXRibbonOnAction_EventHandler(m_conferenceModule.AppointmentShowConferenceOptions_Click);
				// Blank conference buttons, including adxRbnBtn_exp_calendar_newConference, go to
				// CalendarExplorerNewConferenceBlankBtn_Click, while the pre-filled contact
				// buttons below go to CalendarExplorerNewConferenceBtn_Click.
				_controlIDs_2_ctrls["id_btn_neues_conference_blank"][ControlOlContext.Explorer].ForEach((a_ctrl) =>
				{
					a_ctrl.AsRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(m_conferenceModule.CalendarExplorerNewConferenceBlankBtn_Click);
				});
				_controlIDs_2_ctrls["id_btn_neues_conference_vorbelegt"][ControlOlContext.Explorer].ForEach((a_ctrl) =>
				{
					a_ctrl.AsRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(m_conferenceModule.CalendarExplorerNewConferenceBtn_Click);
				});
			}
			catch (Exception ex)
			{
                // Handlers attached before the failure stay attached; the ones after it are
                // skipped and only the log records this.
                m_getDependency.GetLogger().ERROR( $"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}" );
			}		
		}

		#endregion

	}
}
