/*
 * Shows, hides, enables and sizes the add-in's ribbon controls and sets their captions and
 * tooltips. Every control is reached through _controlIDs_2_ctrls, looked up first by a control id
 * string and then by ControlOlContext, which yields a list of ADXRibbonCustomControl entries whose
 * As... properties are checked or used to reach the concrete ribbon type. The SMS/fax toggles end
 * by calling one of three caption routines: one sets the normal texts, one puts a
 * no-server-connection text into the supertips, and one puts a manifest-problem text into the
 * SMS/fax supertips only. MainRibbonTabGuiControlVisibility hides tabs and groups that hold no
 * visible button or menu and sizes the main tab's buttons by how many share a tab.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using AddinExpress.MSO;
using CALBEREL.Atlas.Log;
using AddinOutlookApp.Conference;
using AddinOutlookApp.CTI;
using System.Runtime.CompilerServices;

namespace AddinOutlookApp
{
    partial class AddinModule
    {
        #region FAX-GUI
        /// <summary>
        /// Only the Explorer entries of the two fax buttons are touched, and only entries that are
        /// buttons. The indexers throw KeyNotFoundException to the caller if an id or context is
        /// missing, since there is no try here.
        /// </summary>
        private void FaxGuiControlVisibility(bool a_visible)
        {
            _controlIDs_2_ctrls["id_btn_neues_fax_vorbelegt"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Visible = a_visible;
            });

            _controlIDs_2_ctrls["id_btn_neues_fax_blank"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Visible = a_visible;
            });

            // Captions are refreshed only when showing; hiding leaves the existing texts and
            // tooltips as they are.
            if (a_visible == true)
            {
                Set_Controls_Caption();
            }
        }
        #endregion FAX-GUI

        #region SMS-GUI
        /// <summary>
        /// Enables or disables the four SMS/fax buttons in the Explorer context, then matches their
        /// texts to the state. Disabling calls Set_Controls_Caption_No_Connection, so the supertips
        /// of the dial menu, SMS, fax and conference controls show the no-server-connection text.
        /// Missing dictionary keys throw to the caller, because there is no try block.
        /// </summary>
        private void UmguiControlEnable(bool a_enable)
        {
            _controlIDs_2_ctrls["id_btn_neue_sms_vorbelegt"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            _controlIDs_2_ctrls["id_btn_neues_fax_vorbelegt"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            _controlIDs_2_ctrls["id_btn_neue_sms_blank"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            _controlIDs_2_ctrls["id_btn_neues_fax_blank"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            // The enable path calls Set_Controls_Caption, which puts back the normal supertips
            // that the disable path replaced.
            if (a_enable == true)
            {
                Set_Controls_Caption();
            }
            else
            {
                Set_Controls_Caption_No_Connection();
            }
        }

        /// <summary>
        /// Toggles the same four SMS/fax buttons as UmguiControlEnable but, when disabling, calls
        /// Set_Controls_Caption_Win10_ManifestProblem. That routine only rewrites the SMS and fax
        /// texts, so the group, dial menu and conference captions keep whatever they had before.
        /// </summary>
        private void UmguiControlDisableBecauseWin10Manifest(bool a_enable)
        {
            _controlIDs_2_ctrls["id_btn_neue_sms_vorbelegt"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            _controlIDs_2_ctrls["id_btn_neues_fax_vorbelegt"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            _controlIDs_2_ctrls["id_btn_neue_sms_blank"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            _controlIDs_2_ctrls["id_btn_neues_fax_blank"][ControlOlContext.Explorer]
            .Where(a_x => a_x.AsRibbonButton != null).ToList()
            .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonButton.Enabled = a_enable;
            });

            // Enabling again goes through Set_Controls_Caption, which overwrites the
            // manifest-problem supertips with the normal ones.
            if (a_enable == true)
            {
                Set_Controls_Caption();
            }
            else
            {
                Set_Controls_Caption_Win10_ManifestProblem();
            }
        }
        #endregion SMS-GUI-GUI

        #region MAIN-RIBBON
        /// <summary>
        /// Runs the tab/group visibility pass for the main tab and the conference group in every
        /// context. Only the main tab in the Explorer context also gets its buttons resized. Any
        /// exception is caught and logged, so a missing id stops the remaining passes without
        /// reaching the caller.
        /// </summary>
        private void MainRibbonTabGuiControlVisibility()
        {
            try
            {
                Dictionary<ADXRibbonButton, string> l_dic = RibbonGuiControl("id_rbn_tab_main", ControlOlContext.Explorer);

                if (l_dic != null)
                {
                    foreach (KeyValuePair<ADXRibbonButton, string> item in l_dic)
                    {
                        // Counts how many collected buttons carry the same tab Id as this one. A
                        // button alone in its tab becomes Large, and all buttons of a tab with two
                        // or more become Regular. For example, tab A with one visible button gives
                        // Count 1, so Large; tab B with three gives Count 3 for each, so all three
                        // are Regular.
                        if (l_dic.Select(a_m => a_m.Value).Where(a_k => a_k.Equals(item.Value)).Count() == 1)
                        {
                            item.Key.Size = ADXRibbonXControlSize.Large;
                        }
                        else
                        {
                            item.Key.Size = ADXRibbonXControlSize.Regular;
                        }
                    }
                }

                // These calls are made only for their visibility side effects on tabs and groups;
                // the returned dictionaries are discarded.
                _ = RibbonGuiControl("id_rbn_tab_main", ControlOlContext.Inspector);
                _ = RibbonGuiControl("id_rbn_tab_main", ControlOlContext.OutlookAppointment);
                _ = RibbonGuiControl("id_rbn_group_conference", ControlOlContext.Explorer);
                _ = RibbonGuiControl("id_rbn_group_conference", ControlOlContext.Inspector);
                _ = RibbonGuiControl("id_rbn_group_conference", ControlOlContext.OutlookAppointment);
            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", a_memberName: "MainRibbonTabGuiControlVisibility");
            }
        }

        /// <summary>
        /// Walks every entry under a_controlId and a_controlOlContext that is a tab, and returns
        /// each visible button found in its groups mapped to that tab's Id. Entries that are not
        /// tabs are skipped. If the lookup or walk throws, the error is logged and whatever was
        /// collected so far is returned. The result is empty but not null when nothing is found.
        /// </summary>
        private Dictionary<ADXRibbonButton, string> RibbonGuiControl(string a_controlId, ControlOlContext a_controlOlContext)
        {
            // Key--> Control-Instanz, Value-->Tab-Id
            Dictionary<ADXRibbonButton, string> l_DicARName = new Dictionary<ADXRibbonButton, string>();

            try
            {
                foreach (ADXRibbonTab item in _controlIDs_2_ctrls[a_controlId][a_controlOlContext].Where(a_x => a_x.AsRibbonTab != null).ToList())
                {
                    // isVisible starts true per tab and means that no visible button or menu has
                    // been found yet. It is not reset between groups, so once one group shows
                    // content, that group and every later group in the same tab are set visible.
                    bool isVisible = true;

                    // The casts in these foreach loops assume that a tab's controls are groups and
                    // a group's controls are custom controls. A failed cast ends the whole walk
                    // through the outer catch.
                    foreach (ADXRibbonGroup l_group in item.Controls)
                    {
                        foreach (ADXRibbonCustomControl l_ctrl in l_group.Controls)
                        {
                            // A visible menu counts as content for showing the group and tab, but
                            // it is not added to the returned dictionary, so it plays no part in
                            // button sizing.
                            if (l_ctrl.AsRibbonMenu != null && l_ctrl.AsRibbonMenu.Visible)
                            {
                                isVisible = false;
                            }

                            if (l_ctrl.AsRibbonButton != null && l_ctrl.AsRibbonButton.Visible)
                            {
                                isVisible = false;

                                try
                                {
                                    // The same button instance twice would make Add throw on the
                                    // duplicate key. The catch skips that entry and moves on to
                                    // the next control, keeping the first tab Id.
                                    l_DicARName.Add((ADXRibbonButton)l_ctrl.AsRibbonButton, item.Id);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                        }

                        // Set after the group's controls are scanned: the group is shown as soon
                        // as this group or an earlier group of the same tab had a visible button
                        // or menu.
                        l_group.Visible = !isVisible;
                    }

                    // The tab is hidden only if none of its groups had a visible button or menu.
                    item.Visible = !isVisible;
                }
            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", a_memberName: "RibbonGuiControl");
            }

            return l_DicARName;
        }
        #endregion MAIN-RIBBON

        #region SETTINGSDIALOG-BOXLAUNCHER
        /// <summary>
        /// Sets visibility on every Explorer entry under this id with no type filter, so each entry
        /// is used as a dialog box launcher.
        /// </summary>
        private void SettingsDialogBoxLauncherGUIControl(bool a_visible)
        {
            _controlIDs_2_ctrls["id_adxRbnDblShowSettingsDialog"][ControlOlContext.Explorer].ForEach(delegate (ADXRibbonCustomControl a_ctrl)
            {
                a_ctrl.AsRibbonDialogBoxLauncher.Visible = a_visible;
            });
        }
        #endregion SETTINGSDIALOG-BOXLAUNCHER


        #region CONNECTION
        /// <summary>
        /// Puts the normal captions, screen tips and supertips on the CTI group, the dial menu, the
        /// SMS/fax buttons and the conference buttons. Also used after enabling or showing controls
        /// to replace any error supertips set by the other two caption routines.
        /// </summary>
        private void Set_Controls_Caption()
        {
            try
            {
                // l_SetNormal applies a caption to every entry under an id and context, choosing
                // the ribbon type by the id. Ids that match no branch leave their entries
                // unchanged. The group gets only a caption, while the menu and buttons also get
                // their screen tip and supertip from the resources.
                Action<string, ControlOlContext, string> l_SetNormal = new Action<string, ControlOlContext, string>((a_ctrlId, a_olContext, a_caption)
                => _controlIDs_2_ctrls[a_ctrlId][a_olContext]
                .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
                {
                    if (a_ctrlId == "id_rbn_group_main")
                    {
                        a_ctrl.AsRibbonGroup.Caption = a_caption;
                    }
                    else if (a_ctrlId == "id_menue_dial")
                    {
                        a_ctrl.AsRibbonMenu.Caption = a_caption;
                        a_ctrl.AsRibbonMenu.ScreenTip = CTI.ResX.Rbn_Menu_Dial_ScreenTip;
                        a_ctrl.AsRibbonMenu.SuperTip = CTI.ResX.Rbn_Menu_Dial_SuperTip;
                    }
                    else if (a_ctrlId == "id_btn_neue_sms_vorbelegt" || a_ctrlId == "id_btn_neue_sms_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neue_SMS_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neue_SMS_SuperTip;
                    }
                    else if (a_ctrlId == "id_btn_neues_fax_vorbelegt" || a_ctrlId == "id_btn_neues_fax_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neues_FAX_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neues_FAX_SuperTip;
                    }
                    else if (a_ctrlId == "id_btn_neue_xphonebesprechung" || a_ctrlId == "id_btn_neues_conference_vorbelegt" || a_ctrlId == "id_btn_neues_conference_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddinOutlookApp.Conference.ResX.Rbn_Btn_Neues_Meeting_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddinOutlookApp.Conference.ResX.Rbn_Btn_Neues_Meeting_SuperTip;
                    }
                    else if (a_ctrlId == "id_btn_xphone_besprechungsoptionen")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                    }
                }));
                // Each call indexes the dictionary directly. A missing id or context throws, and
                // the catch then skips all later updates, including the three conference buttons
                // set by field below.
                l_SetNormal("id_rbn_group_main", ControlOlContext.Explorer, CTI.ResX.Rbn_Grp_CTI);
                l_SetNormal("id_rbn_group_main", ControlOlContext.Inspector, CTI.ResX.Rbn_Grp_CTI);

                l_SetNormal("id_menue_dial", ControlOlContext.Explorer, CTI.ResX.Rbn_Menu_Dial);
                l_SetNormal("id_menue_dial", ControlOlContext.Inspector, CTI.ResX.Rbn_Menu_Dial);

                l_SetNormal("id_btn_neue_sms_blank", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Neue_SMS);
                l_SetNormal("id_btn_neue_sms_vorbelegt", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Create_SMS);

                l_SetNormal("id_btn_neues_fax_blank", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Neues_FAX);
                l_SetNormal("id_btn_neues_fax_vorbelegt", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Create_FAX);

                l_SetNormal("id_btn_neues_conference_blank", ControlOlContext.Explorer, AddinOutlookApp.Conference.ResX.ConferenceNewMeeting);
                l_SetNormal("id_btn_neues_conference_vorbelegt", ControlOlContext.Explorer, AddinOutlookApp.Conference.ResX.ConferenceCreateMeeting);

                // These three conference buttons are set through their own fields rather than the
                // dictionary, so only the caption changes for them.
                adxRbnBtn_insp_appointment_newConference.Caption = AddinOutlookApp.Conference.ResX.ConferenceNewMeeting;
                adxRbnBtn_exp_calendar_newConference.Caption = AddinOutlookApp.Conference.ResX.ConferenceNewMeeting;
                adxRbnBtn_insp_appointment_ConferenceOptions.Caption = AddinOutlookApp.Conference.ResX.ConferenceMeetingOptions;
            }
            catch (Exception ex)
            {
                // Failures here are logged at INFO level, unlike the ERROR level used by the other
                // routines in this file.
                m_getDependency.GetLogger().INFO($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", a_memberName: "Set_Controls_Caption");
            }
        }
        #endregion CONNECTION

        #region SET-CAPTION
        /// <summary>
        /// Sets the same captions and screen tips as Set_Controls_Caption, but replaces the
        /// supertips of the dial menu, SMS, fax and conference buttons with the
        /// no-server-connection text. The group caption and the options button only get their
        /// caption, as in the normal routine.
        /// </summary>
        private void Set_Controls_Caption_No_Connection()
        {
            try
            {
                // Branches as in Set_Controls_Caption; only the SuperTip value differs.
                Action<string, ControlOlContext, string> l_SetNormal = new Action<string, ControlOlContext, string>((a_ctrlId, a_olContext, a_caption)
                => _controlIDs_2_ctrls[a_ctrlId][a_olContext]
                .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
                {
                    if (a_ctrlId == "id_rbn_group_main")
                    {
                        a_ctrl.AsRibbonGroup.Caption = a_caption;
                    }
                    else if (a_ctrlId == "id_menue_dial")
                    {
                        a_ctrl.AsRibbonMenu.Caption = a_caption;
                        a_ctrl.AsRibbonMenu.ScreenTip = CTI.ResX.Rbn_Menu_Dial_ScreenTip;
                        a_ctrl.AsRibbonMenu.SuperTip = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
                    }
                    else if (a_ctrlId == "id_btn_neue_sms_vorbelegt" || a_ctrlId == "id_btn_neue_sms_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neue_SMS_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
                    }
                    else if (a_ctrlId == "id_btn_neues_fax_vorbelegt" || a_ctrlId == "id_btn_neues_fax_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neues_FAX_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
                    }
                    else if (a_ctrlId == "id_btn_neue_xphonebesprechung" || a_ctrlId == "id_btn_neues_conference_vorbelegt" || a_ctrlId == "id_btn_neues_conference_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddinOutlookApp.Conference.ResX.Rbn_Btn_Neues_Meeting_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
                    }
                    else if (a_ctrlId == "id_btn_xphone_besprechungsoptionen")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                    }
                }));
                l_SetNormal("id_rbn_group_main", ControlOlContext.Explorer, CTI.ResX.Rbn_Grp_CTI);
                l_SetNormal("id_rbn_group_main", ControlOlContext.Inspector, CTI.ResX.Rbn_Grp_CTI);

                l_SetNormal("id_menue_dial", ControlOlContext.Explorer, CTI.ResX.Rbn_Menu_Dial);
                l_SetNormal("id_menue_dial", ControlOlContext.Inspector, CTI.ResX.Rbn_Menu_Dial);

                l_SetNormal("id_btn_neue_sms_blank", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Neue_SMS);
                l_SetNormal("id_btn_neue_sms_vorbelegt", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Create_SMS);

                l_SetNormal("id_btn_neues_fax_blank", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Neues_FAX);
                l_SetNormal("id_btn_neues_fax_vorbelegt", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Create_FAX);

                l_SetNormal("id_btn_neues_conference_blank", ControlOlContext.Explorer, AddinOutlookApp.Conference.ResX.ConferenceNewMeeting);
                l_SetNormal("id_btn_neues_conference_vorbelegt", ControlOlContext.Explorer, AddinOutlookApp.Conference.ResX.ConferenceCreateMeeting);

                // The field-referenced conference buttons get the same captions as in the normal
                // state, and their tooltips are left untouched.
                adxRbnBtn_insp_appointment_newConference.Caption = AddinOutlookApp.Conference.ResX.ConferenceNewMeeting;
                adxRbnBtn_exp_calendar_newConference.Caption = AddinOutlookApp.Conference.ResX.ConferenceNewMeeting;
                adxRbnBtn_insp_appointment_ConferenceOptions.Caption = AddinOutlookApp.Conference.ResX.ConferenceMeetingOptions;
            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", a_memberName: "Set_Controls_Caption_No_Connection");
            }
        }

        /// <summary>
        /// Rewrites only the four SMS/fax buttons in the Explorer context, keeping the normal
        /// captions and screen tips and setting the manifest-problem text as the supertip. Every
        /// other control keeps its current texts.
        /// </summary>
        private void Set_Controls_Caption_Win10_ManifestProblem()
        {
            try
            {
                // This lambda has no branches for the group, the menu or the conference ids, so
                // passing one of them would change nothing.
                Action<string, ControlOlContext, string> l_SetNormal = new Action<string, ControlOlContext, string>((a_ctrlId, a_olContext, a_caption)
                => _controlIDs_2_ctrls[a_ctrlId][a_olContext]
                .ForEach(delegate (ADXRibbonCustomControl a_ctrl)
                {
                    if (a_ctrlId == "id_btn_neue_sms_vorbelegt" || a_ctrlId == "id_btn_neue_sms_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neue_SMS_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddInOutlookApp.ResX.Err_Technical_Win10ManifestProblem;
                    }
                    else if (a_ctrlId == "id_btn_neues_fax_vorbelegt" || a_ctrlId == "id_btn_neues_fax_blank")
                    {
                        a_ctrl.AsRibbonButton.Caption = a_caption;
                        a_ctrl.AsRibbonButton.ScreenTip = AddInOutlookApp.UM.ResX.Rbn_Btn_Neues_FAX_ScreenTip;
                        a_ctrl.AsRibbonButton.SuperTip = AddInOutlookApp.ResX.Err_Technical_Win10ManifestProblem;
                    }
                }));
                // The order of these calls does not matter, since each one writes to a different
                // id; the first failure, however, skips the calls after it.
                l_SetNormal("id_btn_neue_sms_blank", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Neue_SMS);
                l_SetNormal("id_btn_neue_sms_vorbelegt", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Create_SMS);

                l_SetNormal("id_btn_neues_fax_blank", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Neues_FAX);
                l_SetNormal("id_btn_neues_fax_vorbelegt", ControlOlContext.Explorer, AddInOutlookApp.UM.ResX.Rbn_Btn_Create_FAX);
            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}", a_memberName: "Set_Controls_Caption_Win10_ManifestProblem");
            }
        }
        #endregion SET-CAPTION
    }
}
