/*
 * Creates and configures the Outlook ribbon controls, region forms and event handlers for the
 * add-in.
 */
using System;

namespace AddinOutlookApp
{
    public partial class AddinModule : AddinExpress.MSO.ADXAddinModule
	{
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.adxRbnTab_exp_mail = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_mail = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_mail = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnBtn_exp_mail_conference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_mail_fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_mail_sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnDbl_exp_mail = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.adxRbnTab_exp_calendar = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_calendar = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_calendar = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnBtn_exp_calendar_newConference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_calendar_fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_calendar_sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnDbl_exp_calendar = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxRbnTab_exp_contact = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_contact = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_contact = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnBtn_exp_contact_conference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_contact_fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_contact_sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnDbl_exp_contact = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxRbnTab_exp_journal = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_journal = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_journal = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnBtn_exp_journal_conference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_journal_fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_journal_sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnDbl_exp_journal = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxRbnTab_exp_task = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_task = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_task = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnBtn_exp_task_conference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_task_fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_task_sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnDbl_exp_task = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxRbnTab_exp_note = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_note = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_note = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnBtn_exp_note_conference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_note_fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_note_sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnDbl_exp_note = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxRbnTab_insp_mail_compose = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_compose = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_compose = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnTab_insp_task = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_task = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_task = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnTab_insp_journal = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_journal = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_journal = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnTab_insp_mail_read = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_read = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_read = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnTab_insp_contact = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_contact = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_contact = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnTab_insp_appointment = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_appointment = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_appointment = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnBtn_insp_appointment_newConference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_insp_appointment_ConferenceOptions = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnTab_insp_meeting_read = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_meeting_read = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_meeting_read = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnTab_insp_meeting_send = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_insp_meeting_send = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_insp_dial_meeting_send = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnTab_exp_calendar_selectedAppointment = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_calendar_selectedAppointment = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnDbl_exp_calendar_selectedAppointment = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxOlFormsManager = new AddinExpress.OL.ADXOlFormsManager(this.components);
            this.adxOlFrmColItem_fax = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlFrmColItem_voice = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.contextMenu2SelectContactSource = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.adxRbnTab_exp_calendar_selectedRecurrenceAppointment = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRbnDbl_exp_calendar_selectedRecurrenceAppointment = new AddinExpress.MSO.ADXRibbonDialogBoxLauncher(this.components);
            this.adxRbnContextMenu_exp_newItemsList = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxRbnContextMenu_exp_newItemsList_Separator = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.adxRbnBtn_exp_newItemsList_conference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_newItemsList_fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_exp_newItemsList_sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonContextMenu_exp_ContactItem = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxRibbonMenu_exp_ContactItem_Create = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.adxRbnBtn_ContactItem_ContextMenuCreate_conference = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Fax = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Sms = new AddinExpress.MSO.ADXRibbonButton(this.components);
            // 
            // adxRbnTab_exp
            // 
            this.adxRbnTab_exp_mail.Caption = "adxRibbonTab1";
            this.adxRbnTab_exp_mail.Controls.Add(this.adxRbnGrp_exp_mail);
            this.adxRbnTab_exp_mail.Id = "adxRibbonTab_d6902d64845f44a389ccc167d5eb5f6b";
            this.adxRbnTab_exp_mail.IdMso = "TabMail";
            this.adxRbnTab_exp_mail.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnTab_exp_mail.Visible = false;
            // 
            // adxRbnGrp_exp_mail
            // 
            this.adxRbnGrp_exp_mail.Caption = "[XPhone]";
            this.adxRbnGrp_exp_mail.Controls.Add(this.adxRbnMenu_exp_dial_mail);
            this.adxRbnGrp_exp_mail.Controls.Add(this.adxRbnBtn_exp_mail_conference);
            this.adxRbnGrp_exp_mail.Controls.Add(this.adxRbnBtn_exp_mail_fax);
            this.adxRbnGrp_exp_mail.Controls.Add(this.adxRbnBtn_exp_mail_sms);
            this.adxRbnGrp_exp_mail.Controls.Add(this.adxRbnDbl_exp_mail);
            this.adxRbnGrp_exp_mail.Id = "adxRibbonGroup_4e9f58d8a0c340f0a013eb9ad829d4fd";
            this.adxRbnGrp_exp_mail.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_mail.InsertBeforeIdMso = "GroupMailDelete";
            this.adxRbnGrp_exp_mail.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnGrp_exp_mail.Visible = false;
            // 
            // adxRbnMenu_exp_dial_mail
            // 
            this.adxRbnMenu_exp_dial_mail.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_mail.Dynamic = true;
            this.adxRbnMenu_exp_dial_mail.Id = "adxRibbonMenu_be74696fb1724b8bafcbb3f2e5dbdad7";
            this.adxRbnMenu_exp_dial_mail.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_mail.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_mail.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_exp_dial_mail.Visible = false;
            // 
            // adxRbnBtn_exp_mail_conference
            // 
            this.adxRbnBtn_exp_mail_conference.Caption = "[Neue Konferenz]";
            this.adxRbnBtn_exp_mail_conference.Id = "adxRibbonButton_9b7d1bec64504aadb2214ee2ee05b312";
            this.adxRbnBtn_exp_mail_conference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_mail_conference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_mail_conference.Visible = false;
            // 
            // adxRbnBtn_exp_mail_fax
            // 
            this.adxRbnBtn_exp_mail_fax.Caption = "[Neues Fax]";
            this.adxRbnBtn_exp_mail_fax.Id = "adxRibbonButton_acad1833e65f461f86b98dba83b30dd7";
            this.adxRbnBtn_exp_mail_fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_mail_fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_mail_fax.Visible = false;
            // 
            // adxRbnBtn_exp_mail_sms
            // 
            this.adxRbnBtn_exp_mail_sms.Caption = "[Neue SMS]";
            this.adxRbnBtn_exp_mail_sms.Id = "adxRibbonButton_005be7950b204eadb264c89a533871c2";
            this.adxRbnBtn_exp_mail_sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_mail_sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_mail_sms.Visible = false;
            // 
            // adxRbnDbl_exp_mail
            // 
            this.adxRbnDbl_exp_mail.Id = "adxRibbonDialogBoxLauncher_668b3ff7dcc14a57a5a12ff733d2d148";
            this.adxRbnDbl_exp_mail.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxOutlookEvents
            // 
            this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.adxOutlookEvents_ItemSend);
            this.adxOutlookEvents.Startup += new System.EventHandler(this.adxOutlookEvents_Startup);
            this.adxOutlookEvents.Quit += new System.EventHandler(this.adxOutlookEvents_Quit);
            this.adxOutlookEvents.NewExplorer += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_NewExplorer);
            this.adxOutlookEvents.ExplorerActivate += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerActivate);
            // 
            // adxRbnTab_exp_calendar
            // 
            this.adxRbnTab_exp_calendar.Caption = "adxRibbonTab1";
            this.adxRbnTab_exp_calendar.Controls.Add(this.adxRbnGrp_exp_calendar);
            this.adxRbnTab_exp_calendar.Id = "adxRibbonTab_6926b6e2e47a42d8b0e5eee6b1173a00";
            this.adxRbnTab_exp_calendar.IdMso = "TabCalendar";
            this.adxRbnTab_exp_calendar.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnTab_exp_calendar.Visible = false;
            // 
            // adxRbnGrp_exp_calendar
            // 
            this.adxRbnGrp_exp_calendar.Caption = "[XPhone]";
            this.adxRbnGrp_exp_calendar.Controls.Add(this.adxRbnMenu_exp_dial_calendar);
            this.adxRbnGrp_exp_calendar.Controls.Add(this.adxRbnBtn_exp_calendar_newConference);
            this.adxRbnGrp_exp_calendar.Controls.Add(this.adxRbnBtn_exp_calendar_fax);
            this.adxRbnGrp_exp_calendar.Controls.Add(this.adxRbnBtn_exp_calendar_sms);
            this.adxRbnGrp_exp_calendar.Controls.Add(this.adxRbnDbl_exp_calendar);
            this.adxRbnGrp_exp_calendar.Id = "adxRibbonGroup_394db472220a40439418298ae036c749";
            this.adxRbnGrp_exp_calendar.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_calendar.InsertAfterIdMso = "GroupCalendarNew";
            this.adxRbnGrp_exp_calendar.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnGrp_exp_calendar.Visible = false;
            // 
            // adxRbnMenu_exp_dial_calendar
            // 
            this.adxRbnMenu_exp_dial_calendar.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_calendar.Dynamic = true;
            this.adxRbnMenu_exp_dial_calendar.Id = "adxRibbonMenu_32a5cd42e9b944a6aadd143945e2a2e6";
            this.adxRbnMenu_exp_dial_calendar.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_calendar.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_calendar.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_exp_dial_calendar.Visible = false;
            // 
            // adxRbnBtn_exp_calendar_newConference
            // 
            this.adxRbnBtn_exp_calendar_newConference.Caption = "[Neue XPhone-Besprechung]";
            this.adxRbnBtn_exp_calendar_newConference.Id = "adxRibbonButton_8a6b6c5d0bce400bbcc5ad15857b9003";
            this.adxRbnBtn_exp_calendar_newConference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_calendar_newConference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_calendar_newConference.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnBtn_exp_calendar_newConference.Visible = false;
            // 
            // adxRbnBtn_exp_calendar_fax
            // 
            this.adxRbnBtn_exp_calendar_fax.Caption = "[Neues Fax]";
            this.adxRbnBtn_exp_calendar_fax.Id = "adxRibbonButton_c26f040a9158447fb128faddb7ac1d0d";
            this.adxRbnBtn_exp_calendar_fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_calendar_fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_calendar_fax.Visible = false;
            // 
            // adxRbnBtn_exp_calendar_sms
            // 
            this.adxRbnBtn_exp_calendar_sms.Caption = "[Neue SMS]";
            this.adxRbnBtn_exp_calendar_sms.Id = "adxRibbonButton_7fab9c1a81f94216b67bbf47392d0fef";
            this.adxRbnBtn_exp_calendar_sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_calendar_sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_calendar_sms.Visible = false;
            // 
            // adxRbnDbl_exp_calendar
            // 
            this.adxRbnDbl_exp_calendar.Id = "adxRibbonDialogBoxLauncher_ef149eb21ff842d6be34680e4a6a2d85";
            this.adxRbnDbl_exp_calendar.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnTab_exp_contact
            // 
            this.adxRbnTab_exp_contact.Caption = "adxRibbonTab1";
            this.adxRbnTab_exp_contact.Controls.Add(this.adxRbnGrp_exp_contact);
            this.adxRbnTab_exp_contact.Id = "adxRibbonTab_354af7de49254241ac33de0da16b68f3";
            this.adxRbnTab_exp_contact.IdMso = "TabContacts";
            this.adxRbnTab_exp_contact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnTab_exp_contact.Visible = false;
            // 
            // adxRbnGrp_exp_contact
            // 
            this.adxRbnGrp_exp_contact.Caption = "[XPhone]";
            this.adxRbnGrp_exp_contact.Controls.Add(this.adxRbnMenu_exp_dial_contact);
            this.adxRbnGrp_exp_contact.Controls.Add(this.adxRbnBtn_exp_contact_conference);
            this.adxRbnGrp_exp_contact.Controls.Add(this.adxRbnBtn_exp_contact_fax);
            this.adxRbnGrp_exp_contact.Controls.Add(this.adxRbnBtn_exp_contact_sms);
            this.adxRbnGrp_exp_contact.Controls.Add(this.adxRbnDbl_exp_contact);
            this.adxRbnGrp_exp_contact.Id = "adxRibbonGroup_7177f4d18c6f49ef94828541a06ada83";
            this.adxRbnGrp_exp_contact.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_contact.InsertAfterIdMso = "GroupContactsNew";
            this.adxRbnGrp_exp_contact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnGrp_exp_contact.Visible = false;
            // 
            // adxRbnMenu_exp_dial_contact
            // 
            this.adxRbnMenu_exp_dial_contact.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_contact.Dynamic = true;
            this.adxRbnMenu_exp_dial_contact.Id = "adxRibbonMenu_e07a6c30f23746e6aa121d81334d0d7e";
            this.adxRbnMenu_exp_dial_contact.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_contact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_contact.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_exp_dial_contact.Visible = false;
            // 
            // adxRbnBtn_exp_contact_conference
            // 
            this.adxRbnBtn_exp_contact_conference.Caption = "[Neue Konferenz]";
            this.adxRbnBtn_exp_contact_conference.Id = "adxRibbonButton_5a383575b01d4891933cdcce7a7e52aa";
            this.adxRbnBtn_exp_contact_conference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_contact_conference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_contact_conference.Visible = false;
            // 
            // adxRbnBtn_exp_contact_fax
            // 
            this.adxRbnBtn_exp_contact_fax.Caption = "[Neues Fax]";
            this.adxRbnBtn_exp_contact_fax.Id = "adxRibbonButton_cfd161b6028548d19b48b250b6319d06";
            this.adxRbnBtn_exp_contact_fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_contact_fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_contact_fax.Visible = false;
            // 
            // adxRbnBtn_exp_contact_sms
            // 
            this.adxRbnBtn_exp_contact_sms.Caption = "[Neue SMS]";
            this.adxRbnBtn_exp_contact_sms.Id = "adxRibbonButton_e5cc171208d7448f8325f5072c0a6e90";
            this.adxRbnBtn_exp_contact_sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_contact_sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_contact_sms.Visible = false;
            // 
            // adxRbnDbl_exp_contact
            // 
            this.adxRbnDbl_exp_contact.Id = "adxRibbonDialogBoxLauncher_dca7346c88204cc68107a97c471b36f9";
            this.adxRbnDbl_exp_contact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnTab_exp_journal
            // 
            this.adxRbnTab_exp_journal.Caption = "adxRbnTab_exp";
            this.adxRbnTab_exp_journal.Controls.Add(this.adxRbnGrp_exp_journal);
            this.adxRbnTab_exp_journal.Id = "adxRibbonTab_34894a849af84e3eb7b5dfadbb88e2d0";
            this.adxRbnTab_exp_journal.IdMso = "TabJournals";
            this.adxRbnTab_exp_journal.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnTab_exp_journal.Visible = false;
            // 
            // adxRbnGrp_exp_journal
            // 
            this.adxRbnGrp_exp_journal.Caption = "[XPhone]";
            this.adxRbnGrp_exp_journal.Controls.Add(this.adxRbnMenu_exp_dial_journal);
            this.adxRbnGrp_exp_journal.Controls.Add(this.adxRbnBtn_exp_journal_conference);
            this.adxRbnGrp_exp_journal.Controls.Add(this.adxRbnBtn_exp_journal_fax);
            this.adxRbnGrp_exp_journal.Controls.Add(this.adxRbnBtn_exp_journal_sms);
            this.adxRbnGrp_exp_journal.Controls.Add(this.adxRbnDbl_exp_journal);
            this.adxRbnGrp_exp_journal.Id = "adxRibbonGroup_682affd9b1e14867a60f34c3d64a2aa0";
            this.adxRbnGrp_exp_journal.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_journal.InsertBeforeIdMso = "GroupDelete";
            this.adxRbnGrp_exp_journal.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnGrp_exp_journal.Visible = false;
            // 
            // adxRbnMenu_exp_dial_journal
            // 
            this.adxRbnMenu_exp_dial_journal.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_journal.Dynamic = true;
            this.adxRbnMenu_exp_dial_journal.Id = "adxRibbonMenu_aa6b6b6d222a499eaf67d61ce1a54473";
            this.adxRbnMenu_exp_dial_journal.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_journal.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_journal.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_exp_dial_journal.Visible = false;
            // 
            // adxRbnBtn_exp_journal_conference
            // 
            this.adxRbnBtn_exp_journal_conference.Caption = "[Neue Konferenz]";
            this.adxRbnBtn_exp_journal_conference.Id = "adxRibbonButton_7a486f616e6f4ca8aef3a07da05dc45f";
            this.adxRbnBtn_exp_journal_conference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_journal_conference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_journal_conference.Visible = false;
            // 
            // adxRbnBtn_exp_journal_fax
            // 
            this.adxRbnBtn_exp_journal_fax.Caption = "[Neues Fax]";
            this.adxRbnBtn_exp_journal_fax.Id = "adxRibbonButton_518dcc6fa4e8484195ad5128dfc150e5";
            this.adxRbnBtn_exp_journal_fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_journal_fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_journal_fax.Visible = false;
            // 
            // adxRbnBtn_exp_journal_sms
            // 
            this.adxRbnBtn_exp_journal_sms.Caption = "[Neue SMS]";
            this.adxRbnBtn_exp_journal_sms.Id = "adxRibbonButton_a2a683ea5897459fa5d589e22a61bd8b";
            this.adxRbnBtn_exp_journal_sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_journal_sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_journal_sms.Visible = false;
            // 
            // adxRbnDbl_exp_journal
            // 
            this.adxRbnDbl_exp_journal.Id = "adxRibbonDialogBoxLauncher_bd6af20bf24344729fde11c0e6189162";
            this.adxRbnDbl_exp_journal.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnTab_exp_task
            // 
            this.adxRbnTab_exp_task.Caption = "adxRibbonTab1";
            this.adxRbnTab_exp_task.Controls.Add(this.adxRbnGrp_exp_task);
            this.adxRbnTab_exp_task.Id = "adxRibbonTab_081f6985246249a39a2d52044e8add31";
            this.adxRbnTab_exp_task.IdMso = "TabTasks";
            this.adxRbnTab_exp_task.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnTab_exp_task.Visible = false;
            // 
            // adxRbnGrp_exp_task
            // 
            this.adxRbnGrp_exp_task.Caption = "[XPhone]";
            this.adxRbnGrp_exp_task.Controls.Add(this.adxRbnMenu_exp_dial_task);
            this.adxRbnGrp_exp_task.Controls.Add(this.adxRbnBtn_exp_task_conference);
            this.adxRbnGrp_exp_task.Controls.Add(this.adxRbnBtn_exp_task_fax);
            this.adxRbnGrp_exp_task.Controls.Add(this.adxRbnBtn_exp_task_sms);
            this.adxRbnGrp_exp_task.Controls.Add(this.adxRbnDbl_exp_task);
            this.adxRbnGrp_exp_task.Id = "adxRibbonGroup_01342bb1d58f4136a594441e75996a26";
            this.adxRbnGrp_exp_task.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_task.InsertAfterIdMso = "GroupTasksNew";
            this.adxRbnGrp_exp_task.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnGrp_exp_task.Visible = false;
            // 
            // adxRbnMenu_exp_dial_task
            // 
            this.adxRbnMenu_exp_dial_task.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_task.Dynamic = true;
            this.adxRbnMenu_exp_dial_task.Id = "adxRibbonMenu_e5df5c8948674c7580ce0b3448b05803";
            this.adxRbnMenu_exp_dial_task.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_task.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_task.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_exp_dial_task.Visible = false;
            // 
            // adxRbnBtn_exp_task_conference
            // 
            this.adxRbnBtn_exp_task_conference.Caption = "[Neue Konferenz]";
            this.adxRbnBtn_exp_task_conference.Id = "adxRibbonButton_5158b1fa68924b9686d952cafe52dd5d";
            this.adxRbnBtn_exp_task_conference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_task_conference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_task_conference.Visible = false;
            // 
            // adxRbnBtn_exp_task_fax
            // 
            this.adxRbnBtn_exp_task_fax.Caption = "[Neues Fax]";
            this.adxRbnBtn_exp_task_fax.Id = "adxRibbonButton_4e7458b709df4dffa7a99866bb069edb";
            this.adxRbnBtn_exp_task_fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_task_fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_task_fax.Visible = false;
            // 
            // adxRbnBtn_exp_task_sms
            // 
            this.adxRbnBtn_exp_task_sms.Caption = "[Neue SMS]";
            this.adxRbnBtn_exp_task_sms.Id = "adxRibbonButton_4d4d89acea134b45a8a12d2ac78122e7";
            this.adxRbnBtn_exp_task_sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_task_sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_task_sms.Visible = false;
            // 
            // adxRbnDbl_exp_task
            // 
            this.adxRbnDbl_exp_task.Id = "adxRibbonDialogBoxLauncher_5c8d2f8c4865459cb8b5d11118025dbe";
            this.adxRbnDbl_exp_task.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnTab_exp_note
            // 
            this.adxRbnTab_exp_note.Caption = "XPhone";
            this.adxRbnTab_exp_note.Controls.Add(this.adxRbnGrp_exp_note);
            this.adxRbnTab_exp_note.Id = "adxRibbonTab_79eb45683c33468ab4f1e7437a7747f8";
            this.adxRbnTab_exp_note.IdMso = "TabNotes";
            this.adxRbnTab_exp_note.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnTab_exp_note.Visible = false;
            // 
            // adxRbnGrp_exp_note
            // 
            this.adxRbnGrp_exp_note.Caption = "[XPhone]";
            this.adxRbnGrp_exp_note.Controls.Add(this.adxRbnMenu_exp_dial_note);
            this.adxRbnGrp_exp_note.Controls.Add(this.adxRbnBtn_exp_note_conference);
            this.adxRbnGrp_exp_note.Controls.Add(this.adxRbnBtn_exp_note_fax);
            this.adxRbnGrp_exp_note.Controls.Add(this.adxRbnBtn_exp_note_sms);
            this.adxRbnGrp_exp_note.Controls.Add(this.adxRbnDbl_exp_note);
            this.adxRbnGrp_exp_note.Id = "adxRibbonGroup_77ad4b0a44e0497f91d4e33ade2c00bb";
            this.adxRbnGrp_exp_note.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_note.InsertAfterIdMso = "GroupNotesNew";
            this.adxRbnGrp_exp_note.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnGrp_exp_note.Visible = false;
            // 
            // adxRbnMenu_exp_dial_note
            // 
            this.adxRbnMenu_exp_dial_note.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_note.Dynamic = true;
            this.adxRbnMenu_exp_dial_note.Id = "adxRibbonMenu_703f8d79a9474b52b17b7d604b61a274";
            this.adxRbnMenu_exp_dial_note.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_note.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_note.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_exp_dial_note.Visible = false;
            // 
            // adxRbnBtn_exp_note_conference
            // 
            this.adxRbnBtn_exp_note_conference.Caption = "[Neue Konferenz]";
            this.adxRbnBtn_exp_note_conference.Id = "adxRibbonButton_f0a09db6cf74435ab4164e7f116946d3";
            this.adxRbnBtn_exp_note_conference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_note_conference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_note_conference.Visible = false;
            // 
            // adxRbnBtn_exp_note_fax
            // 
            this.adxRbnBtn_exp_note_fax.Caption = "[Neues Fax]";
            this.adxRbnBtn_exp_note_fax.Id = "adxRibbonButton_23be08fdcbce45c9a6ea2435b7b58b98";
            this.adxRbnBtn_exp_note_fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_note_fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_note_fax.Visible = false;
            // 
            // adxRbnBtn_exp_note_sms
            // 
            this.adxRbnBtn_exp_note_sms.Caption = "[Neue SMS]";
            this.adxRbnBtn_exp_note_sms.Id = "adxRibbonButton_baa424f6ef644ebd8be20222828aa946";
            this.adxRbnBtn_exp_note_sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_note_sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_exp_note_sms.Visible = false;
            // 
            // adxRbnDbl_exp_note
            // 
            this.adxRbnDbl_exp_note.Id = "adxRibbonDialogBoxLauncher_b303dfb3f7f144a18fa462de90c6be57";
            this.adxRbnDbl_exp_note.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnTab_insp_mail_compose
            // 
            this.adxRbnTab_insp_mail_compose.Caption = "adxRbnTab_insp";
            this.adxRbnTab_insp_mail_compose.Controls.Add(this.adxRbnGrp_insp_compose);
            this.adxRbnTab_insp_mail_compose.Id = "adxRibbonTab_e40683418e7347b2aadcbca51292bd65";
            this.adxRbnTab_insp_mail_compose.IdMso = "TabNewMailMessage";
            this.adxRbnTab_insp_mail_compose.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookPostCompose;
            this.adxRbnTab_insp_mail_compose.Visible = false;
            // 
            // adxRbnGrp_insp_compose
            // 
            this.adxRbnGrp_insp_compose.Caption = "[XPhone]";
            this.adxRbnGrp_insp_compose.Controls.Add(this.adxRbnMenu_insp_dial_compose);
            this.adxRbnGrp_insp_compose.Id = "adxRibbonGroup_d89c2ce27ef54fddb3ff2f160e3353bb";
            this.adxRbnGrp_insp_compose.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_compose.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookPostCompose;
            this.adxRbnGrp_insp_compose.Visible = false;
            // 
            // adxRbnMenu_insp_dial_compose
            // 
            this.adxRbnMenu_insp_dial_compose.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_compose.Dynamic = true;
            this.adxRbnMenu_insp_dial_compose.Id = "adxRibbonMenu_82e75bab6f2043fc9f7220f3e1936132";
            this.adxRbnMenu_insp_dial_compose.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_compose.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookPostCompose;
            this.adxRbnMenu_insp_dial_compose.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_compose.Visible = false;
            // 
            // adxRbnTab_insp_task
            // 
            this.adxRbnTab_insp_task.Caption = "adxRbnTap_insp";
            this.adxRbnTab_insp_task.Controls.Add(this.adxRbnGrp_insp_task);
            this.adxRbnTab_insp_task.Id = "adxRibbonTab_1451a96aa0e74ed98b34b263f951dc6e";
            this.adxRbnTab_insp_task.IdMso = "TabTask";
            this.adxRbnTab_insp_task.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            this.adxRbnTab_insp_task.Visible = false;
            // 
            // adxRbnGrp_insp_task
            // 
            this.adxRbnGrp_insp_task.Caption = "[XPhone]";
            this.adxRbnGrp_insp_task.Controls.Add(this.adxRbnMenu_insp_dial_task);
            this.adxRbnGrp_insp_task.Id = "adxRibbonGroup_34d03b1aea6d4c448c9d4c4bb63996d0";
            this.adxRbnGrp_insp_task.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_task.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            this.adxRbnGrp_insp_task.Visible = false;
            // 
            // adxRbnMenu_insp_dial_task
            // 
            this.adxRbnMenu_insp_dial_task.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_task.Dynamic = true;
            this.adxRbnMenu_insp_dial_task.Id = "adxRibbonMenu_f439c64b1c644442836971d2c34b7b99";
            this.adxRbnMenu_insp_dial_task.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_task.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            this.adxRbnMenu_insp_dial_task.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_task.Visible = false;
            // 
            // adxRbnTab_insp_journal
            // 
            this.adxRbnTab_insp_journal.Caption = "adxRbnTab_insp";
            this.adxRbnTab_insp_journal.Controls.Add(this.adxRbnGrp_insp_journal);
            this.adxRbnTab_insp_journal.Id = "adxRibbonTab_2887564cd29f49e29d03807ae150f88d";
            this.adxRbnTab_insp_journal.IdMso = "TabJournal";
            this.adxRbnTab_insp_journal.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookJournal;
            this.adxRbnTab_insp_journal.Visible = false;
            // 
            // adxRbnGrp_insp_journal
            // 
            this.adxRbnGrp_insp_journal.Caption = "[XPhone]";
            this.adxRbnGrp_insp_journal.Controls.Add(this.adxRbnMenu_insp_dial_journal);
            this.adxRbnGrp_insp_journal.Id = "adxRibbonGroup_3e159d2f78c64a77a38525cfc6532188";
            this.adxRbnGrp_insp_journal.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_journal.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookJournal;
            this.adxRbnGrp_insp_journal.Visible = false;
            // 
            // adxRbnMenu_insp_dial_journal
            // 
            this.adxRbnMenu_insp_dial_journal.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_journal.Dynamic = true;
            this.adxRbnMenu_insp_dial_journal.Id = "adxRibbonMenu_4d1493c91f934bd4bd172dbf46b866a0";
            this.adxRbnMenu_insp_dial_journal.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_journal.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookJournal;
            this.adxRbnMenu_insp_dial_journal.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_journal.Visible = false;
            // 
            // adxRbnTab_insp_mail_read
            // 
            this.adxRbnTab_insp_mail_read.Caption = "adxRbnTap_insp";
            this.adxRbnTab_insp_mail_read.Controls.Add(this.adxRbnGrp_insp_read);
            this.adxRbnTab_insp_mail_read.Id = "adxRibbonTab_bae51898904a43eda1a33635c1252a5f";
            this.adxRbnTab_insp_mail_read.IdMso = "TabReadMessage";
            this.adxRbnTab_insp_mail_read.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookResponseRead;
            this.adxRbnTab_insp_mail_read.Visible = false;
            // 
            // adxRbnGrp_insp_read
            // 
            this.adxRbnGrp_insp_read.Caption = "[XPhone]";
            this.adxRbnGrp_insp_read.Controls.Add(this.adxRbnMenu_insp_dial_read);
            this.adxRbnGrp_insp_read.Id = "adxRibbonGroup_1223f7e8fbd74fc3a37cc952fce77a72";
            this.adxRbnGrp_insp_read.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_read.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookResponseRead;
            this.adxRbnGrp_insp_read.Visible = false;
            // 
            // adxRbnMenu_insp_dial_read
            // 
            this.adxRbnMenu_insp_dial_read.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_read.Dynamic = true;
            this.adxRbnMenu_insp_dial_read.Id = "adxRibbonMenu_63c4a2d4a88f4620912db21ef1d07491";
            this.adxRbnMenu_insp_dial_read.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_read.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookResponseRead;
            this.adxRbnMenu_insp_dial_read.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_read.Visible = false;
            // 
            // adxRbnTab_insp_contact
            // 
            this.adxRbnTab_insp_contact.Caption = "adxRbnTap_insp";
            this.adxRbnTab_insp_contact.Controls.Add(this.adxRbnGrp_insp_contact);
            this.adxRbnTab_insp_contact.Id = "adxRibbonTab_6da384d24cbc4f09a094838f2bac86c6";
            this.adxRbnTab_insp_contact.IdMso = "TabContact";
            this.adxRbnTab_insp_contact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookContact;
            this.adxRbnTab_insp_contact.Visible = false;
            // 
            // adxRbnGrp_insp_contact
            // 
            this.adxRbnGrp_insp_contact.Caption = "[XPhone]";
            this.adxRbnGrp_insp_contact.Controls.Add(this.adxRbnMenu_insp_dial_contact);
            this.adxRbnGrp_insp_contact.Id = "adxRibbonGroup_05e585dffba84d3780c3d705f5b0f0c0";
            this.adxRbnGrp_insp_contact.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_contact.InsertAfterIdMso = "GroupShow";
            this.adxRbnGrp_insp_contact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookContact;
            this.adxRbnGrp_insp_contact.Visible = false;
            // 
            // adxRbnMenu_insp_dial_contact
            // 
            this.adxRbnMenu_insp_dial_contact.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_contact.Dynamic = true;
            this.adxRbnMenu_insp_dial_contact.Id = "adxRibbonMenu_0fdd708996bd43c3807b06d2fccef40b";
            this.adxRbnMenu_insp_dial_contact.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_contact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookContact;
            this.adxRbnMenu_insp_dial_contact.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_contact.Visible = false;
            // 
            // adxRbnTab_insp_appointment
            // 
            this.adxRbnTab_insp_appointment.Caption = "adxRbnTap_insp";
            this.adxRbnTab_insp_appointment.Controls.Add(this.adxRbnGrp_insp_appointment);
            this.adxRbnTab_insp_appointment.Id = "adxRibbonTab_7353bef010124bb7b3ccd33e4804e4ab";
            this.adxRbnTab_insp_appointment.IdMso = "TabAppointment";
            this.adxRbnTab_insp_appointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            this.adxRbnTab_insp_appointment.Visible = false;
            // 
            // adxRbnGrp_insp_appointment
            // 
            this.adxRbnGrp_insp_appointment.Caption = "[XPhone]";
            this.adxRbnGrp_insp_appointment.Controls.Add(this.adxRbnMenu_insp_dial_appointment);
            this.adxRbnGrp_insp_appointment.Controls.Add(this.adxRbnBtn_insp_appointment_newConference);
            this.adxRbnGrp_insp_appointment.Controls.Add(this.adxRbnBtn_insp_appointment_ConferenceOptions);
            this.adxRbnGrp_insp_appointment.Id = "adxRibbonGroup_e2ba61704d1e460ebca2b581714ced9f";
            this.adxRbnGrp_insp_appointment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_appointment.InsertAfterIdMso = "GroupShow";
            this.adxRbnGrp_insp_appointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            this.adxRbnGrp_insp_appointment.Visible = false;
            // 
            // adxRbnMenu_insp_dial_appointment
            // 
            this.adxRbnMenu_insp_dial_appointment.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_appointment.Dynamic = true;
            this.adxRbnMenu_insp_dial_appointment.Id = "adxRibbonMenu_42fd6154d67f463e999339b37624114a";
            this.adxRbnMenu_insp_dial_appointment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_appointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            this.adxRbnMenu_insp_dial_appointment.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_appointment.Visible = false;
            // 
            // adxRbnBtn_insp_appointment_newConference
            // 
            this.adxRbnBtn_insp_appointment_newConference.Caption = "[Neue Besprechung]";
            this.adxRbnBtn_insp_appointment_newConference.Id = "adxRibbonButton_cbe3ee7e237742c8ba9d4ecf198c4487";
            this.adxRbnBtn_insp_appointment_newConference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_insp_appointment_newConference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            this.adxRbnBtn_insp_appointment_newConference.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnBtn_insp_appointment_newConference.Visible = false;
            // 
            // adxRbnBtn_insp_appointment_ConferenceOptions
            // 
            this.adxRbnBtn_insp_appointment_ConferenceOptions.Caption = "[Besprechungs- Optionen]";
            this.adxRbnBtn_insp_appointment_ConferenceOptions.Id = "adxRibbonButton_a31b263b59174c37aa344b0619a74320";
            this.adxRbnBtn_insp_appointment_ConferenceOptions.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_insp_appointment_ConferenceOptions.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            this.adxRbnBtn_insp_appointment_ConferenceOptions.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnBtn_insp_appointment_ConferenceOptions.Visible = false;
            // 
            // adxRbnTab_insp_meeting_read
            // 
            this.adxRbnTab_insp_meeting_read.Caption = "adxRbnTap_insp";
            this.adxRbnTab_insp_meeting_read.Controls.Add(this.adxRbnGrp_insp_meeting_read);
            this.adxRbnTab_insp_meeting_read.Id = "adxRibbonTab_34aa496accfb417591cd135df4e29002";
            this.adxRbnTab_insp_meeting_read.IdMso = "TabReadMessage";
            this.adxRbnTab_insp_meeting_read.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMeetingRequestRead;
            this.adxRbnTab_insp_meeting_read.Visible = false;
            // 
            // adxRbnGrp_insp_meeting_read
            // 
            this.adxRbnGrp_insp_meeting_read.Caption = "[XPhone]";
            this.adxRbnGrp_insp_meeting_read.Controls.Add(this.adxRbnMenu_insp_dial_meeting_read);
            this.adxRbnGrp_insp_meeting_read.Id = "adxRibbonGroup_5d8ad6a2ade74dbca940660fccffd614";
            this.adxRbnGrp_insp_meeting_read.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_meeting_read.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMeetingRequestRead;
            this.adxRbnGrp_insp_meeting_read.Visible = false;
            // 
            // adxRbnMenu_insp_dial_meeting_read
            // 
            this.adxRbnMenu_insp_dial_meeting_read.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_meeting_read.Dynamic = true;
            this.adxRbnMenu_insp_dial_meeting_read.Id = "adxRibbonMenu_3e6abe85f6e5434e9e5fdecd6905413d";
            this.adxRbnMenu_insp_dial_meeting_read.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_meeting_read.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMeetingRequestRead;
            this.adxRbnMenu_insp_dial_meeting_read.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_meeting_read.Visible = false;
            // 
            // adxRbnTab_insp_meeting_send
            // 
            this.adxRbnTab_insp_meeting_send.Caption = "adxRbnTap_insp";
            this.adxRbnTab_insp_meeting_send.Controls.Add(this.adxRbnGrp_insp_meeting_send);
            this.adxRbnTab_insp_meeting_send.Id = "adxRibbonTab_427ac4cda77844e9a942114910025d1a";
            this.adxRbnTab_insp_meeting_send.IdMso = "TabNewMailMessage";
            this.adxRbnTab_insp_meeting_send.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMeetingRequestSend;
            this.adxRbnTab_insp_meeting_send.Visible = false;
            // 
            // adxRbnGrp_insp_meeting_send
            // 
            this.adxRbnGrp_insp_meeting_send.Caption = "[XPhone]";
            this.adxRbnGrp_insp_meeting_send.Controls.Add(this.adxRbnMenu_insp_dial_meeting_send);
            this.adxRbnGrp_insp_meeting_send.Id = "adxRibbonGroup_aaeea8b4cf2a42c89802e4e95fbd8570";
            this.adxRbnGrp_insp_meeting_send.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_insp_meeting_send.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMeetingRequestSend;
            this.adxRbnGrp_insp_meeting_send.Visible = false;
            // 
            // adxRbnMenu_insp_dial_meeting_send
            // 
            this.adxRbnMenu_insp_dial_meeting_send.Caption = "[Anrufen]";
            this.adxRbnMenu_insp_dial_meeting_send.Dynamic = true;
            this.adxRbnMenu_insp_dial_meeting_send.Id = "adxRibbonMenu_bf4dfca43ec042248358b71cc926be3b";
            this.adxRbnMenu_insp_dial_meeting_send.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_insp_dial_meeting_send.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMeetingRequestSend;
            this.adxRbnMenu_insp_dial_meeting_send.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_insp_dial_meeting_send.Visible = false;
            // 
            // adxRbnTab_exp_calendar_selectedAppointment
            // 
            this.adxRbnTab_exp_calendar_selectedAppointment.Caption = "XPhone-Besprechung";
            this.adxRbnTab_exp_calendar_selectedAppointment.Context = "Outlook.TabSetAppointment";
            this.adxRbnTab_exp_calendar_selectedAppointment.Controls.Add(this.adxRbnGrp_exp_calendar_selectedAppointment);
            this.adxRbnTab_exp_calendar_selectedAppointment.Id = "adxRibbonTab_de2cf6d20013403e823695500fdbde98";
            this.adxRbnTab_exp_calendar_selectedAppointment.IdMso = "TabAppointment";
            this.adxRbnTab_exp_calendar_selectedAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnGrp_exp_calendar_selectedAppointment
            // 
            this.adxRbnGrp_exp_calendar_selectedAppointment.Caption = "[XPhone]";
            this.adxRbnGrp_exp_calendar_selectedAppointment.Controls.Add(this.adxRbnMenu_exp_dial_calendar_selectedAppointment);
            this.adxRbnGrp_exp_calendar_selectedAppointment.Controls.Add(this.adxRbnDbl_exp_calendar_selectedAppointment);
            this.adxRbnGrp_exp_calendar_selectedAppointment.Id = "adxRibbonGroup_09929df164bc4f049bb3526cab75cb36";
            this.adxRbnGrp_exp_calendar_selectedAppointment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_calendar_selectedAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnGrp_exp_calendar_selectedAppointment.Visible = false;
            // 
            // adxRbnMenu_exp_dial_calendar_selectedAppointment
            // 
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment.Dynamic = true;
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment.Id = "adxRibbonMenu_3d9e906c32f740bd82cb926840b69e78";
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRbnMenu_exp_dial_calendar_selectedAppointment.Visible = false;
            // 
            // adxRbnDbl_exp_calendar_selectedAppointment
            // 
            this.adxRbnDbl_exp_calendar_selectedAppointment.Id = "adxRibbonDialogBoxLauncher_f7d0a5212dc44603a1005d4277162042";
            this.adxRbnDbl_exp_calendar_selectedAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnDbl_exp_calendar_selectedAppointment.Visible = false;
            // 
            // adxOlFormsManager
            // 
            this.adxOlFormsManager.Items.Add(this.adxOlFrmColItem_fax);
            this.adxOlFormsManager.Items.Add(this.adxOlFrmColItem_voice);

            this.adxOlFormsManager.OnInitialize += new AddinExpress.OL.ADXOlFormsManager.OnComponentInitialize_EventHandler(this.adxOlFormsManager_OnInitialize);

            this.adxOlFormsManager.SetOwner(this);

            // adxOlFrmColItem_fax
            // 
            this.adxOlFrmColItem_fax.Cached = AddinExpress.OL.ADXOlCachingStrategy.OneInstanceForAllFolders;
            this.adxOlFrmColItem_fax.Enabled = false;
            this.adxOlFrmColItem_fax.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olMailItem | AddinExpress.OL.ADXOlExplorerItemTypes.olPostItem;
            this.adxOlFrmColItem_fax.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.ReadingPane;
            this.adxOlFrmColItem_fax.FormClassName = "AddInOutlookApp.UM.MailItems.Fax.adxFrmFax";
            this.adxOlFrmColItem_fax.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.CompleteReplacement;
            this.adxOlFrmColItem_fax.InspectorMessageClasses.AddRange(new string[] {
            "IPM.Note.CALBEREL.Fax",
            "IPM.Note.CALBEREL.FaxIn",
            "IPM.Note.CALBEREL.FaxInForward",
            "IPM.Note.CALBEREL.FaxInReply",
            "IPM.Note.CALBEREL.FaxDR",
            "IPM.Note.CALBEREL.FaxNDR"});
            this.adxOlFrmColItem_fax.UseOfficeThemeForBackground = true;

            // adxOlFrmColItem_voice
            // 
            this.adxOlFrmColItem_voice.Cached = AddinExpress.OL.ADXOlCachingStrategy.OneInstanceForAllFolders;
            this.adxOlFrmColItem_voice.Enabled = true;
            this.adxOlFrmColItem_voice.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olMailItem | AddinExpress.OL.ADXOlExplorerItemTypes.olPostItem;
            this.adxOlFrmColItem_voice.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.ReadingPane;
            this.adxOlFrmColItem_voice.FormClassName = "AddInOutlookApp.UM.MailItems.Voice.adxFrmVoice";
            this.adxOlFrmColItem_voice.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.InspectorRegion;
            this.adxOlFrmColItem_voice.InspectorMessageClasses.AddRange(new string[] {
            "IPM.Note.CALBEREL.VoiceIn",
            "IPM.Note.CALBEREL.VoiceInForward",
            "IPM.Note.CALBEREL.VoiceInReply"});
            this.adxOlFrmColItem_voice.UseOfficeThemeForBackground = true;
            // 
            // contextMenu2SelectContactSource
            // 
            this.contextMenu2SelectContactSource.Name = "contextMenu2SelectContactSource";
            this.contextMenu2SelectContactSource.Size = new System.Drawing.Size(61, 4);
            // 
            // adxRbnTab_exp_calendar_selectedRecurrenceAppointment
            // 
            this.adxRbnTab_exp_calendar_selectedRecurrenceAppointment.Caption = "adxRibbonTab1";
            this.adxRbnTab_exp_calendar_selectedRecurrenceAppointment.Context = "Outlook.TabSetReccurringAppointment";
            this.adxRbnTab_exp_calendar_selectedRecurrenceAppointment.Controls.Add(this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment);
            this.adxRbnTab_exp_calendar_selectedRecurrenceAppointment.Id = "adxRibbonTab_f9c993824e194b8fbbd9b2d6ff0f2625";
            this.adxRbnTab_exp_calendar_selectedRecurrenceAppointment.IdMso = "TabRecurringAppointment";
            this.adxRbnTab_exp_calendar_selectedRecurrenceAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnGrp_exp_calendar_selectedRecurrenceAppointment
            // 
            this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment.Caption = "[XPhone]";
            this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment.Controls.Add(this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment);
            this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment.Controls.Add(this.adxRbnDbl_exp_calendar_selectedRecurrenceAppointment);
            this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment.Id = "adxRibbonGroup_a443d3f95ee54572aa5921aac0dce3b3";
            this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnGrp_exp_calendar_selectedRecurrenceAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment
            // 
            this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment.Caption = "[Anrufen]";
            this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment.Dynamic = true;
            this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment.Id = "adxRibbonMenu_7fd66244deab49228801d8a52717984b";
            this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            // 
            // adxRbnDbl_exp_calendar_selectedRecurrenceAppointment
            // 
            this.adxRbnDbl_exp_calendar_selectedRecurrenceAppointment.Id = "adxRibbonDialogBoxLauncher_ccbc6e1014c640c9a7567395d358f3a1";
            this.adxRbnDbl_exp_calendar_selectedRecurrenceAppointment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnContextMenu_exp_newItemsList
            // 
            this.adxRbnContextMenu_exp_newItemsList.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.MenuContactsNewItem",
            "Outlook.Explorer.MenuCalendarNewItem",
            "Outlook.Explorer.MenuMailNewItem",
            "Outlook.Explorer.MenuNotesNewItem",
            "Outlook.Explorer.MenuTasksNewItem",
            "Outlook.Explorer.MenuJournalNewItem"});
            this.adxRbnContextMenu_exp_newItemsList.Controls.Add(this.adxRbnContextMenu_exp_newItemsList_Separator);
            this.adxRbnContextMenu_exp_newItemsList.Controls.Add(this.adxRbnBtn_exp_newItemsList_conference);
            this.adxRbnContextMenu_exp_newItemsList.Controls.Add(this.adxRbnBtn_exp_newItemsList_fax);
            this.adxRbnContextMenu_exp_newItemsList.Controls.Add(this.adxRbnBtn_exp_newItemsList_sms);
            this.adxRbnContextMenu_exp_newItemsList.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment | AddinExpress.MSO.ADXRibbons.msrOutlookContact | AddinExpress.MSO.ADXRibbons.msrOutlookJournal | AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            // 
            // adxRbnContextMenu_exp_newItemsList_Separator
            // 
            this.adxRbnContextMenu_exp_newItemsList_Separator.Caption = "adxRibbonMenuSeparator1";
            this.adxRbnContextMenu_exp_newItemsList_Separator.Id = "adxRibbonMenuSeparator_390b77dedc7c46bdb0d5f6a9561069e3";
            this.adxRbnContextMenu_exp_newItemsList_Separator.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment | AddinExpress.MSO.ADXRibbons.msrOutlookContact | AddinExpress.MSO.ADXRibbons.msrOutlookJournal | AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            // 
            // adxRbnBtn_exp_newItemsList_conference
            // 
            this.adxRbnBtn_exp_newItemsList_conference.Caption = "[Neue Konferenz]";
            this.adxRbnBtn_exp_newItemsList_conference.Id = "adxRibbonButton_c9e564f4424c4026a5776e50644ff8bd";
            this.adxRbnBtn_exp_newItemsList_conference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_newItemsList_conference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment | AddinExpress.MSO.ADXRibbons.msrOutlookContact | AddinExpress.MSO.ADXRibbons.msrOutlookJournal | AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            this.adxRbnBtn_exp_newItemsList_conference.Visible = false;
            // 
            // adxRbnBtn_exp_newItemsList_fax
            // 
            this.adxRbnBtn_exp_newItemsList_fax.Caption = "[Neues Fax]";
            this.adxRbnBtn_exp_newItemsList_fax.Id = "adxRibbonButton_82eb427ce7b74897903c3b198204cc7e";
            this.adxRbnBtn_exp_newItemsList_fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_newItemsList_fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment | AddinExpress.MSO.ADXRibbons.msrOutlookContact | AddinExpress.MSO.ADXRibbons.msrOutlookJournal | AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            this.adxRbnBtn_exp_newItemsList_fax.Visible = false;
            // 
            // adxRbnBtn_exp_newItemsList_sms
            // 
            this.adxRbnBtn_exp_newItemsList_sms.Caption = "[Neue SMS]";
            this.adxRbnBtn_exp_newItemsList_sms.Id = "adxRibbonButton_5c7585fe76334e84a47cc41e6b118fe6";
            this.adxRbnBtn_exp_newItemsList_sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_exp_newItemsList_sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment | AddinExpress.MSO.ADXRibbons.msrOutlookContact | AddinExpress.MSO.ADXRibbons.msrOutlookJournal | AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            this.adxRbnBtn_exp_newItemsList_sms.Visible = false;
            // 
            // adxRibbonContextMenu_exp_ContactItem
            // 
            this.adxRibbonContextMenu_exp_ContactItem.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.ContextMenuContactItem"});
            this.adxRibbonContextMenu_exp_ContactItem.Controls.Add(this.adxRibbonMenu_exp_ContactItem_Create);
            this.adxRibbonContextMenu_exp_ContactItem.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenu_exp_ContactItem_Create
            // 
            this.adxRibbonMenu_exp_ContactItem_Create.Controls.Add(this.adxRibbonMenuSeparator1);
            this.adxRibbonMenu_exp_ContactItem_Create.Controls.Add(this.adxRbnBtn_ContactItem_ContextMenuCreate_conference);
            this.adxRibbonMenu_exp_ContactItem_Create.Controls.Add(this.adxRbnBtn_ContactItem_ContextMenuCreate_Fax);
            this.adxRibbonMenu_exp_ContactItem_Create.Controls.Add(this.adxRbnBtn_ContactItem_ContextMenuCreate_Sms);
            this.adxRibbonMenu_exp_ContactItem_Create.Id = "adxRibbonMenu_9c664b500a0e4356ba705ceee227b09c";
            this.adxRibbonMenu_exp_ContactItem_Create.IdMso = "ContactCreateMenu";
            this.adxRibbonMenu_exp_ContactItem_Create.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu_exp_ContactItem_Create.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenuSeparator1
            // 
            this.adxRibbonMenuSeparator1.Caption = "adxRibbonMenuSeparator1";
            this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_92b50317cba24221b44797216f800410";
            this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRbnBtn_ContactItem_ContextMenuCreate_conference
            // 
            this.adxRbnBtn_ContactItem_ContextMenuCreate_conference.Caption = "[Konferenz erstellen]";
            this.adxRbnBtn_ContactItem_ContextMenuCreate_conference.Id = "adxRibbonButton_98c85837b5854f40a03a8eb4581ea2fd";
            this.adxRbnBtn_ContactItem_ContextMenuCreate_conference.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_ContactItem_ContextMenuCreate_conference.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_ContactItem_ContextMenuCreate_conference.Visible = false;
            // 
            // adxRbnBtn_ContactItem_ContextMenuCreate_Fax
            // 
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Fax.Caption = "[Fax erstellen]";
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Fax.Id = "adxRibbonButton_f37321043e3c4325b05e8ca1f574f8af";
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Fax.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Fax.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Fax.Visible = false;
            // 
            // adxRbnBtn_ContactItem_ContextMenuCreate_Sms
            // 
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Sms.Caption = "[SMS erstellen]";
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Sms.Id = "adxRibbonButton_c232c81aead241c79a85a8a6d0c0c53c";
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Sms.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Sms.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRbnBtn_ContactItem_ContextMenuCreate_Sms.Visible = false;
            // 
            // AddinModule
            // 
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
            this.OnRibbonBeforeCreate += new AddinExpress.MSO.ADXRibbonBeforeCreate_EventHandler(this.AddinModule_OnRibbonBeforeCreate);
            this.OnRibbonBeforeLoad += new AddinExpress.MSO.ADXRibbonBeforeLoad_EventHandler(this.AddinModule_OnRibbonBeforeLoad);
            this.OnRibbonLoaded += new AddinExpress.MSO.ADXRibbonLoaded_EventHandler(this.AddinModule_OnRibbonLoaded);

        }
	}
}
