/*
 * Manages the conference and UM (SMS and fax) ribbon controls of the add-in: it wires and unwires
 * their event handlers, and it switches their visibility and enabled state. Controls are looked up
 * in _controlIDs_2_ctrls by a control ID and then by an Outlook context (Explorer or
 * OutlookAppointment). Each lookup yields a list of wrappers whose typed views (AsRibbonTab,
 * AsRibbonGroup, AsRibbonButton, AsRibbonDialogBoxLauncher) pick the concrete control. Turning
 * controls on refreshes captions through Set_Controls_Caption. The single-button show and hide
 * methods call MainRibbonTabGuiControlVisibility after every change.
 */
namespace AddinOutlookApp
{
    using System;
    using System.Linq;
    using System.Reflection;

    using AddinExpress.MSO;

    using CALBEREL.Atlas.Log;

    using AddInOutlookApp.UM;

    using AddinOutlookApp.CTI;
    using AddinOutlookApp.Conference;

    public partial class AddinModule
    {
        /// <summary>
        /// Unsubscribes the conference module's handlers from the inspector buttons, the Outlook
        /// explorer and inspector events, and the explorer new-conference buttons. A freshly
        /// created delegate still removes the earlier one, because delegates compare equal on
        /// target and method. Removing a handler that was never added does nothing. The first
        /// exception, such as a missing dictionary key, is logged as ERROR and skips every removal
        /// after it.
        /// </summary>
        internal void DetachEventsToConferenceControls()
        {
            try
            {
                this.adxRbnBtn_insp_appointment_newConference.OnClick -= new ADXRibbonOnAction_EventHandler(m_conferenceModule.AppointmentNewConferenceBtn_Click);
                this.adxOutlookEvents.ExplorerSelectionChange -= new ADXOlExplorer_EventHandler(this.m_conferenceModule.adxOutlookEvents_ExplorerSelectionChange);
                this.adxOutlookEvents.NewInspector -= new ADXOlInspector_EventHandler(this.m_conferenceModule.adxOutlookEvents_NewInspector);
                this.adxOutlookEvents.InspectorClose -= new ADXOlInspector_EventHandler(this.m_conferenceModule.adxOutlookEvents_InspectorClose);
                this.adxOutlookEvents.InspectorActivate -= new ADXOlInspector_EventHandler(this.m_conferenceModule.adxOutlookEvents_InspectorActivate);

                this.adxRbnBtn_insp_appointment_ConferenceOptions.OnClick -= new ADXRibbonOnAction_EventHandler(this.m_conferenceModule.AppointmentShowConferenceOptions_Click);

                // Runs over every wrapper registered under this ID for the Explorer context. There
                // is no AsRibbonButton null filter here, so a wrapper without a button view throws
                // into the catch below.
                _controlIDs_2_ctrls["id_btn_neues_conference_blank"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick -= new ADXRibbonOnAction_EventHandler(this.m_conferenceModule.CalendarExplorerNewConferenceBlankBtn_Click));
                _controlIDs_2_ctrls["id_btn_neues_conference_vorbelegt"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick -= new ADXRibbonOnAction_EventHandler(this.m_conferenceModule.CalendarExplorerNewConferenceBtn_Click));
            }
            catch (Exception ex)
            { m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}"); }
        }

        /// <summary>
        /// Sets Visible on the tabs, groups, buttons and dialog box launchers under the conference
        /// group ID, in both the Explorer and the appointment contexts, then on the two explorer
        /// new-conference buttons. Each pass filters on one typed view, so a wrapper is only
        /// touched through the views that are non-null. There is no try/catch, so a missing key
        /// reaches the caller.
        /// </summary>
        internal void ConferenceGuiControlVisibility(bool a_visible)
        {
            // ToList turns the filtered sequence into a List so that List.ForEach can be used;
            // Where alone returns an IEnumerable without ForEach.
            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonTab != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonTab.Visible = a_visible);
            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.OutlookAppointment].Where(a_x => a_x.AsRibbonTab != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonTab.Visible = a_visible);

            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonGroup != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonGroup.Visible = a_visible);
            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.OutlookAppointment].Where(a_x => a_x.AsRibbonGroup != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonGroup.Visible = a_visible);

            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);
            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.OutlookAppointment].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);

            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonDialogBoxLauncher != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonDialogBoxLauncher.Visible = a_visible);
            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.OutlookAppointment].Where(a_x => a_x.AsRibbonDialogBoxLauncher != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonDialogBoxLauncher.Visible = a_visible);

            _controlIDs_2_ctrls["id_btn_neues_conference_vorbelegt"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);
            _controlIDs_2_ctrls["id_btn_neues_conference_blank"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);

            // Captions are refreshed only when showing; hiding leaves the current caption text as
            // it is.
            if (a_visible)
            { Set_Controls_Caption(); }
        }
        /// <summary>
        /// Changes Enabled only on buttons; tabs, groups and launchers keep their state, so the
        /// conference group stays in place with greyed buttons. For example, false disables all
        /// matching buttons and switches captions to the no-connection text; true re-enables them
        /// and restores the normal captions.
        /// </summary>
        private void ConferenceGuiControlEnable(bool a_enable)
        {
            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Enabled = a_enable);
            //just enable the Button, the link to the Calendar has to be possible too
            _controlIDs_2_ctrls["id_rbn_group_conference"][ControlOlContext.OutlookAppointment].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Enabled = a_enable);
            // The explorer new-conference buttons live under their own IDs, so they need separate
            // passes besides the group ID.
            _controlIDs_2_ctrls["id_btn_neues_conference_vorbelegt"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Enabled = a_enable);
            _controlIDs_2_ctrls["id_btn_neues_conference_blank"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Enabled = a_enable);

            if (a_enable)
            { Set_Controls_Caption(); }
            else
            { Set_Controls_Caption_No_Connection(); }
        }

        /// <summary>
        /// Hides the new-conference button on the appointment inspector ribbon, then recomputes the
        /// main tab's visibility so that the tab follows the button's new state. Failures are
        /// logged at INFO with DebugHigh rather than ERROR.
        /// </summary>
        internal void HideNewConferenceButtonInOpenAppointment()
        {
            try
            {
                this.adxRbnBtn_insp_appointment_newConference.Visible = false;

                this.MainRibbonTabGuiControlVisibility();
            }
            catch (Exception ex)
            { m_getDependency.GetLogger().INFO($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", null, ATLogLevel.DebugHigh); }
        }
        /// <summary>
        /// Counterpart of the hide method: shows the button, then recomputes the main tab's
        /// visibility the same way.
        /// </summary>
        internal void ShowNewConferenceButtonInOpenAppointment()
        {
            try
            {
                this.adxRbnBtn_insp_appointment_newConference.Visible = true;

                this.MainRibbonTabGuiControlVisibility();
            }
            catch (Exception ex)
            { m_getDependency.GetLogger().INFO($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", null, ATLogLevel.DebugHigh); }
        }

        /// <summary>
        /// Hides the conference options button in the open appointment and re-evaluates the main
        /// ribbon tab afterwards.
        /// </summary>
        internal void HideConferenceOptionsButtonInOpenAppointment()
        {
            try
            {
                this.adxRbnBtn_insp_appointment_ConferenceOptions.Visible = false;

                this.MainRibbonTabGuiControlVisibility();
            }
            catch (Exception ex)
            { m_getDependency.GetLogger().INFO($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", null, ATLogLevel.DebugHigh); }
        }
        /// <summary>
        /// Shows the conference options button and re-evaluates the main ribbon tab, logging any
        /// failure at DebugHigh.
        /// </summary>
        internal void ShowConferenceOptionsButtonInOpenAppointment()
        {
            try
            {
                this.adxRbnBtn_insp_appointment_ConferenceOptions.Visible = true;

                this.MainRibbonTabGuiControlVisibility();
            }
            catch (Exception ex)
            { m_getDependency.GetLogger().INFO($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", null, ATLogLevel.DebugHigh); }
        }

        /// <summary>
        /// Subscribes the UM module to NewInspector and to the four explorer SMS and fax button
        /// clicks. Each call adds one more subscription, so calling it twice without a detach runs
        /// every handler twice per click. Each attach needs one matching DetachEventsToUmControls
        /// call.
        /// </summary>
        internal void AttachEventsToUmControls()
        {
            try
            {
                this.adxOutlookEvents.NewInspector += new ADXOlInspector_EventHandler(m_umModule.adxOutlookEvents_NewInspector);

                // The two vorbelegt buttons route to neueSMS_OnClick and neuesFAX_OnClick, while
                // the blank buttons below route to the separate ...Blank_OnClick handlers.
                _controlIDs_2_ctrls["id_btn_neue_sms_vorbelegt"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(m_umModule.neueSMS_OnClick));
                _controlIDs_2_ctrls["id_btn_neues_fax_vorbelegt"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(m_umModule.neuesFAX_OnClick));
                _controlIDs_2_ctrls["id_btn_neue_sms_blank"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(m_umModule.neueSMSBlank_OnClick));
                _controlIDs_2_ctrls["id_btn_neues_fax_blank"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(m_umModule.neuesFAXBlank_OnClick));
            }
            catch (Exception ex)
            { m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}"); }
        }

        /// <summary>
        /// Mirrors AttachEventsToUmControls line for line. Every removal must name the same
        /// m_umModule method that was added, or that subscription stays in place.
        /// </summary>
        internal void DetachEventsToUmControls()
        {
            try
            {
                this.adxOutlookEvents.NewInspector -= new ADXOlInspector_EventHandler(m_umModule.adxOutlookEvents_NewInspector);

                _controlIDs_2_ctrls["id_btn_neue_sms_vorbelegt"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick -= new ADXRibbonOnAction_EventHandler(m_umModule.neueSMS_OnClick));
                _controlIDs_2_ctrls["id_btn_neues_fax_vorbelegt"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick -= new ADXRibbonOnAction_EventHandler(m_umModule.neuesFAX_OnClick));
                _controlIDs_2_ctrls["id_btn_neue_sms_blank"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick -= new ADXRibbonOnAction_EventHandler(m_umModule.neueSMSBlank_OnClick));
                _controlIDs_2_ctrls["id_btn_neues_fax_blank"][ControlOlContext.Explorer].ForEach(a_ctrl => a_ctrl.AsRibbonButton.OnClick -= new ADXRibbonOnAction_EventHandler(m_umModule.neuesFAXBlank_OnClick));
            }
            catch (Exception ex)
            { m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}"); }
        }

        /// <summary>
        /// Shows or hides all four SMS and fax buttons in the Explorer context. For example,
        /// UmguiControlVisibility(true) followed by SmsguiControlVisibility(false) leaves the two
        /// fax buttons visible and both SMS buttons hidden.
        /// </summary>
        private void UmguiControlVisibility(bool a_visible)
        {
            _controlIDs_2_ctrls["id_btn_neue_sms_vorbelegt"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);
            _controlIDs_2_ctrls["id_btn_neues_fax_vorbelegt"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);
            _controlIDs_2_ctrls["id_btn_neue_sms_blank"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);
            _controlIDs_2_ctrls["id_btn_neues_fax_blank"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);

            if (a_visible)
            { Set_Controls_Caption(); }
        }

        /// <summary>
        /// Touches only the two SMS buttons, so the fax buttons keep whatever visibility they last
        /// had. Showing also refreshes captions.
        /// </summary>
        private void SmsguiControlVisibility(bool a_visible)
        {
            _controlIDs_2_ctrls["id_btn_neue_sms_vorbelegt"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);
            _controlIDs_2_ctrls["id_btn_neue_sms_blank"][ControlOlContext.Explorer].Where(a_x => a_x.AsRibbonButton != null).ToList().ForEach(a_ctrl => a_ctrl.AsRibbonButton.Visible = a_visible);

            if (a_visible)
            { Set_Controls_Caption(); }
        }

    }
}
