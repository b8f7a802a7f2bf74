/*
 * Maps a toolbar or menu command to the brush that draws its icon, for use in WPF data bindings.
 * Convert takes an XPCommand and picks the command to draw: the command's IconId when it is set,
 * otherwise its CommandId. A large switch turns that command into a resource key. Some branches
 * also look at the command's parent toolbar, checked state, enabled state or root flag, and at
 * whether the binding asked for the hover variant. The converter parameter also works as a mode
 * switch: some values make Convert return a key string or an empty string instead of a brush.
 * ConvertBack takes no part, so the converter only supports one-way bindings.
 */
using System;
using System.Windows.Data;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas.Model;
using System.Windows;
using System.Windows.Media;
using CALBEREL.XPhone.Classes;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Stateless WPF value converter: every call works only from its arguments, so one instance can
    /// be shared by many bindings declared in XAML.
    /// </summary>
    public sealed class CommandToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Returns one of four kinds of result. It returns a brush from VectorIconsCache when a key
        /// was chosen, and Brushes.Transparent when no key was chosen. It returns string.Empty for
        /// the text and indicator modes of the parameter. For a few commands it returns the raw key
        /// string itself. a_targetType and a_culture are never read.
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // A parameter that is not a string becomes null here. That turns off both the
            // highlight mode and the string-returning modes, so the caller gets the plain brush.
            var parameter = a_parameter as string;
            // Stays null when the value is not an XPCommand, or when the chosen case assigns no
            // key. At the end, a null key becomes Brushes.Transparent instead of a cache lookup.
            string iconKey = null;
            // A null value, or any object that is not an XPCommand, skips the whole switch. It
            // then falls through to the parameter check and the transparent result.
            var buttonEntry = a_value as XPCommand;
            if (buttonEntry != null)
            {
                // Hover variants are picked only when the parameter is exactly "highlight",
                // ignoring case. "toStringHighlighted" and "toStringHighlightedSmall" do not set
                // this flag; they are handled only inside the cases that test for them.
                var highlight = parameter != null && parameter.Equals("highlight", StringComparison.OrdinalIgnoreCase);
                // Read once here and used by the room lock case; the mute case reads IsChecked
                // again from the command itself.
                var @checked = buttonEntry.IsChecked;
                // The icon is taken from CommandId unless IconId names another command. For
                // example, a button whose CommandId is redial and whose IconId is voicemail is
                // drawn with the voicemail brush, and it follows the voicemail rules about
                // toolbars.
                ATCommandId commandIconCandidate = buttonEntry.CommandId;
                if (buttonEntry.IconId != ATCommandId.none)
                {
                    commandIconCandidate = buttonEntry.IconId;
                }
                var commandIcon = commandIconCandidate;
                // Each case sets iconKey and breaks out of the switch, except for the two groups
                // that return a key string directly. Commands that are not listed get the default
                // brush, not a transparent one.
                switch (commandIcon)
                {
                    // These commands, ATCommandId.none among them, deliberately get no key. They
                    // end up as Brushes.Transparent, unless the parameter asks for the
                    // empty-string result.
                    case ATCommandId.none:
                    case ATCommandId.makewhitecalllist:
                    case ATCommandId.makeblackcalllist:
                    case ATCommandId.makeblackcallspecial:
                    case ATCommandId.calltomessage:
                    case ATCommandId.callnotationdlg:
                    case ATCommandId.callnotationclear:
                    case ATCommandId.showcallnotationbox:
                    case ATCommandId.cmdmenu_master_data:
                    case ATCommandId.imgwriter_3:
                    case ATCommandId.imgwriter_4:
                    case ATCommandId.imgwriter_15:
                    case ATCommandId.calltosecretary:
                    case ATCommandId.forwardtosecretary:
                    case ATCommandId.cmdstatushelp:
                    case ATCommandId.gotohomepage:
                    case ATCommandId.donazitetuzetnormal:
                    case ATCommandId.silentringdbcallireceived:
                    case ATCommandId.predictablepitchchanges:
                    case ATCommandId.ebeambegin:
                    case ATCommandId.ebeamvideocall_multi:
                    case ATCommandId.ebeamescalate_multi:
                    case ATCommandId.ebeamscreenshot:
                    case ATCommandId.ebeamstop:
                    case ATCommandId.ebeamendprivatecall:
                    case ATCommandId.ebeamback:
                    case ATCommandId.ebeamcallothergroup:
                    case ATCommandId.ebeamrequestforvideocallremote:
                    case ATCommandId.ebeamescalationmessagebox:
                    case ATCommandId.ebeamescalationmessagebox2:
                    case ATCommandId.ebeamfileopen:
                    case ATCommandId.ebeamfilesave:
                    case ATCommandId.ebeamundo:
                    case ATCommandId.ebeamredo:
                    case ATCommandId.ebeammove:
                    case ATCommandId.ebeamselect:
                    case ATCommandId.ebeamblackboardtype:
                    case ATCommandId.ebeamscreenshot2:
                    case ATCommandId.showcallnotationboxmouth:
                    case ATCommandId.ebeamadd_element:
                    case ATCommandId.sharedhistorylocal:
                    case ATCommandId.ninebbegin_multi:
                    case ATCommandId.ninebescalate_multi:
                    case ATCommandId.ninebstop:
                    case ATCommandId.ninebendprivatecall:
                    case ATCommandId.ninebdownload:
                    case ATCommandId.ninebcallclose:
                    case ATCommandId.ninebselect:
                    case ATCommandId.ninebannotation:
                    case ATCommandId.ninebannotationclose:
                    case ATCommandId.ninebfill:
                    case ATCommandId.ninbbresolution_toolbar:
                    case ATCommandId.ninbberaser:
                    case ATCommandId.ninbbannotationline:
                    case ATCommandId.ninbbgivecontrol:
                    case ATCommandId.ninbbtakecontrol:
                    case ATCommandId.ninbbpen_toolbar:
                    case ATCommandId.ninbbprivatecall:
                    case ATCommandId.userendprivatecall:
                    case ATCommandId.ninbbremoveclient:
                        break;
                    // The address book icon depends on where the button sits. On the standard
                    // toolbar it is the green phone with no hover variant. On the team panel
                    // manager toolbar it is the small grey phone. Everywhere else it is the normal
                    // grey phone.
                    case ATCommandId.cmdmenu_address_book:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbStandard)
                            iconKey = "PhoneGreenDrawingBrush";
                        else if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbTeamPanelManager)
                            iconKey = highlight ? "PhoneGreySmallHoverDrawingBrush" : "PhoneGreySmallDrawingBrush";
                        else
                            iconKey = highlight ? "PhoneGreyHoverDrawingBrush" : "PhoneGreyDrawingBrush";
                        break;
                    // Same grey phone pair as the address book fallback, without any check of the
                    // toolbar.
                    case ATCommandId.numpad_state:
                        iconKey = highlight ? "PhoneGreyHoverDrawingBrush" : "PhoneGreyDrawingBrush";
                        break;
                    // From here on, most cases follow one pattern: a base key and a matching
                    // "Hover" key, chosen by the highlight flag.
                    case ATCommandId.office_call:
                        iconKey = highlight ? "CallOfficeHoverDrawingBrush" : "CallOfficeDrawingBrush";
                        break;
                    case ATCommandId.private_call:
                        iconKey = highlight ? "CallMobileHoverDrawingBrush" : "CallMobileDrawingBrush";
                        break;
                    case ATCommandId.home_call:
                        iconKey = highlight ? "CallPrivateHoverDrawingBrush" : "CallPrivateDrawingBrush";
                        break;
                    case ATCommandId.other_call:
                        iconKey = highlight ? "CallPrivateAlternateHoverDrawingBrush" : "CallPrivateAlternateDrawingBrush";
                        break;
                    case ATCommandId.fax:
                        iconKey = highlight ? "FaxHoverDrawingBrush" : "FaxDrawingBrush";
                        break;
                    case ATCommandId.email:
                        iconKey = highlight ? "EmailHoverDrawingBrush" : "EmailDrawingBrush";
                        break;
                    case ATCommandId.newentryandnewdetail:
                        iconKey = highlight ? "AddContactHoverDrawingBrush" : "AddContactDrawingBrush";
                        break;
                    // A fixed key: the highlight flag has no effect, so this button looks the same
                    // whether or not the binding asks for the hover variant.
                    case ATCommandId.addcall:
                        iconKey = "FavoriteActiveDrawingBrush";
                        break;
                    // Both delete commands share the delete brush pair. Several other remove and
                    // delete commands further down reuse the same pair.
                    case ATCommandId.globaldelete:
                    case ATCommandId.commentdelete:
                        iconKey = highlight ? "DeleteHoverDrawingBrush" : "DeleteDrawingBrush";
                        break;
                    case ATCommandId.enablereminderthresholdbutton:
                        iconKey = "AdditionalItemDrawingBrush";
                        break;
                    case ATCommandId.globalnewgroupentry:
                    case ATCommandId.newprivategroup:
                        iconKey = "NewGroupDrawingBrush";
                        break;
                    case ATCommandId.entryview:
                        iconKey = highlight ? "ContactDetailHoverDrawingBrush" : "ContactDetailDrawingBrush";
                        break;                        
                    case ATCommandId.cmdedit:
                        iconKey = highlight ? "EditHoverDrawingBrush" : "EditDrawingBrush";
                        break;
                    // The group entry gets the big offline icon only when it is the root command.
                    // A non-root command of this id keeps a null key and is drawn transparent.
                    case ATCommandId.cmdlocalstatus_group:
                        if (buttonEntry.IsRoot)
                            iconKey = "OfflineBigDrawingBrush";
                        break;
                    // The large status icons take no notice of highlight and toolbar, so each
                    // status always shows its own single brush.
                    case ATCommandId.cmdstatusonlinebig:
                        iconKey = "OnlineBigDrawingBrush";
                        break;
                    case ATCommandId.cmdstatusofflinebig:
                        iconKey = "OfflineBigDrawingBrush";
                        break;
                    case ATCommandId.cmdstatusawaybig:
                        iconKey = "AwayBigDrawingBrush";
                        break;
                    case ATCommandId.cmdstatusbusybig:
                        iconKey = "BusyBigDrawingBrush";
                        break;
                    case ATCommandId.cmdstatusdonotdisturbbig:
                        iconKey = "DoNotDisturbBigDrawingBrush";
                        break;
                    // Both end-call commands show the grey phone when they sit on the CTI call
                    // toolbar, and the end-call brush on every other toolbar. Example: endcall on
                    // tbCTICall with parameter "highlight" gives "PhoneGreyHoverDrawingBrush".
                    case ATCommandId.endcall:
                    case ATCommandId.endcallall:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbCTICall)
                            iconKey = highlight ? "PhoneGreyHoverDrawingBrush" : "PhoneGreyDrawingBrush";
                        else
                            iconKey = highlight ? "EndCallHoverDrawingBrush" : "EndCallDrawingBrush";
                        break;
                    // Fixed key with no hover variant, whatever the parameter.
                    case ATCommandId.ignoreincomingcall:
                        iconKey = "RejectMediumDrawingBrush";
                        break;
                    // Hold has two command ids, one for the held state and one for the normal
                    // state. Each has its own brush pair, so the icon changes with the command
                    // instead of with IsChecked.
                    case ATCommandId.holdsessionactive:
                        iconKey = highlight ? "PauseHoverActiveDrawingBrush" : "PauseActiveDrawingBrush";
                        break;
                    case ATCommandId.holdsession:
                        iconKey = highlight ? "PauseHoverDrawingBrush" : "PauseDrawingBrush";
                        break;
                    case ATCommandId.cmdlaunchnumpad:
                        iconKey = highlight ? "NumpadCommandHoverDrawingBrush" : "NumpadCommandDrawingBrush";
                        break;
                    case ATCommandId.forward:
                        iconKey = highlight ? "ForwardConversationHoverDrawingBrush" : "ForwardConversationDrawingBrush";
                        break;
                    // Three ways of saving a caller as a contact share the add-new-contact pair.
                    case ATCommandId.savecaller:
                    case ATCommandId.detailnew:
                    case ATCommandId.savecallerwithquickcontactlist:
                        iconKey = highlight ? "AddNewContactHoverDrawingBrush" : "AddNewContactDrawingBrush";
                        break;
                    // The login commands and globaldelegate share the fixed green phone key, the
                    // same one the address book uses on the standard toolbar.
                    case ATCommandId.login:
                    case ATCommandId.logon:
                        iconKey = "PhoneGreenDrawingBrush";
                        break;
                    case ATCommandId.globaldelegate:
                        iconKey = "PhoneGreenDrawingBrush";
                        break;
                    // Starting a direct message shows the fixed big green check, as do the sharing
                    // start commands below.
                    case ATCommandId.directmsg_start:
                    case ATCommandId.directmsg_start_internal:
                        iconKey = "CheckGreenBigDrawingBrush";
                        break;
                    // On the phone book toolbar and its context toolbar the key is cleared, so
                    // these buttons render transparent there. Example: redial in
                    // tbPhoneBookContext with parameter null returns Brushes.Transparent. On every
                    // other toolbar, redial returns the transfer brush.
                    case ATCommandId.secondmemberjoinconf:
                    case ATCommandId.redial:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBook || buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBookContext)
                            iconKey = null;
                        else
                            iconKey = highlight ? "PhoneTransferHoverDrawingBrush" : "PhoneTransferDrawingBrush";
                        break;
                    // The same phone book rule is used for mobile calls, private calls, voicemail,
                    // federation help and the chat commands: no icon inside the phone book, the
                    // normal brush pair elsewhere.
                    case ATCommandId.callmobile:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBook || buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBookContext)
                            iconKey = null;
                        else
                            iconKey = highlight ? "CallMobileHoverDrawingBrush" : "CallMobileDrawingBrush";
                        break;
                    case ATCommandId.callprivate:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBook || buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBookContext)
                            iconKey = null;
                        else
                            iconKey = highlight ? "CallPrivateHoverDrawingBrush" : "CallPrivateDrawingBrush";
                        break;
                    case ATCommandId.voicemail:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBook || buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBookContext)
                            iconKey = null;
                        else
                            iconKey = highlight ? "VoicemailHoverDrawingBrush" : "VoicemailDrawingBrush";
                        break;
                    // The hover state uses the generic close hover brush, while the normal state
                    // uses the remove-member brush. Hovering therefore swaps the picture, not just
                    // its shade.
                    case ATCommandId.delusritemfromthegruop:
                    case ATCommandId.removemember_conf:
                    case ATCommandId.localremovemember_conf:
                    case ATCommandId.removemember_directmsg:
                        iconKey = highlight ? "CloseHoverDrawingBrush" : "RemoveMemberDrawingBrush";
                        break;
                    // Unlike the member removals above, attendant removal uses the close brush for
                    // both states.
                    case ATCommandId.removemember_attend:
                        iconKey = highlight ? "CloseHoverDrawingBrush" : "CloseDrawingBrush";
                        break;
                    case ATCommandId.referto:
                        iconKey = highlight ? "AcceptForwardedCallHoverDrawingBrushNew" : "AcceptForwardedCallDrawingBrushNew";
                        break;
                    // These keys do not end in "DrawingBrush". They are still passed unchanged to
                    // VectorIconsCache.GetIcon, so the cache must hold entries under exactly these
                    // names.
                    case ATCommandId.ewa_addrequest:
                        iconKey = highlight ? "InfoWhenAvailableHover" : "InfoWhenAvailable";
                        break;
                    case ATCommandId.ewa_removerequest:
                        iconKey = highlight ? "InfoWhenAvailableRemoveHover" : "InfoWhenAvailableRemove";
                        break;
                    case ATCommandId.newentry:
                        iconKey = highlight ? "AddContactHoverDrawingBrush" : "AddContactDrawingBrush";
                        break;
                    case ATCommandId.cmdcreatereminder:
                        iconKey = highlight ? "ReminderAddHoverDrawingBrush" : "ReminderAddDrawingBrush";
                        break;
                    // The settings command shares the reminder brush pair here; the options
                    // command further down uses the settings brushes.
                    case ATCommandId.cmdsettings:
                        iconKey = highlight ? "ReminderHoverDrawingBrush" : "ReminderDrawingBrush";
                        break;
                    case ATCommandId.cmdreminderstoreedit:
                        iconKey = highlight ? "OkCheckMarkHoverDrawingBrush" : "OkCheckMarkDrawingBrush";
                        break;
                    case ATCommandId.cmdreminderstorecancel:
                        iconKey = highlight ? "CancelArrowHoverDrawingBrush" : "CancelArrowDrawingBrush";
                        break;
                    case ATCommandId.cmdremindstoreremove:
                        iconKey = highlight ? "DeleteHoverDrawingBrush" : "DeleteDrawingBrush";
                        break;
                    case ATCommandId.cmdagentreminderwrapup:
                        iconKey = highlight ? "ChatHoverDrawingBrush" : "ChatDrawingBrush";
                        break;
                    case ATCommandId.newtitle:
                        iconKey = "RenameGroupDrawingBrush";
                        break;
                    case ATCommandId.removitemfromthegroup:
                    case ATCommandId.deleteownreminder:
                    case ATCommandId.deleteownreminderstoremanager:
                        iconKey = highlight ? "DeleteHoverDrawingBrush" : "DeleteDrawingBrush";
                        break;
                    case ATCommandId.moveitemsandgroups:
                        iconKey = "MoveGroupDrawingBrush";
                        break;
                    // The orange and grey variants of each team desk directory command map to the
                    // same keys, so the color suffix in the command id does not change the icon
                    // chosen here.
                    case ATCommandId.teamdeskaddtodirectory_orange:
                    case ATCommandId.teamdeskaddtodirectory_grey:
                        iconKey = highlight ? "AddContactHoverDrawingBrush" : "AddContactDrawingBrush";
                        break;
                    case ATCommandId.teamdeskmovetodirectory_orange:
                    case ATCommandId.teamdeskmovetodirectory_grey:
                        iconKey = highlight ? "MoveContactHoverDrawingBrush" : "MoveContactDrawingBrush";
                        break;
                    case ATCommandId.teamdeskremovefromdirectory_orange:
                    case ATCommandId.teamdeskremovefromdirectory_grey:
                    case ATCommandId.remove_record:
                    case ATCommandId.remove_bubble:
                        iconKey = highlight ? "DeleteHoverDrawingBrush" : "DeleteDrawingBrush";
                        break;
                    // Splitting entries and moving to ACD share the fixed favorite key that
                    // addcall also uses.
                    case ATCommandId.splitdbentries:
                    case ATCommandId.move_to_ACD:
                        iconKey = "FavoriteActiveDrawingBrush";
                        break;
                    case ATCommandId.FederationHelp:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBook || buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBookContext)
                            iconKey = null;
                        else
                            iconKey = highlight ? "FederationIconServerHoverDrawingBrush" : "FederationIconServerDrawingBrush";
                        break;
                    // Four messaging commands share the chat pair, except on the phone book
                    // toolbars, where they render transparent.
                    case ATCommandId.inputmessage:
                    case ATCommandId.cmdsendmail:
                    case ATCommandId.cmdnewchatconv_directmsg_intern:
                    case ATCommandId.cmdnewchatconv_fed:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBook || buttonEntry.ParentToolbarId == XPCommandToolbarId.tbPhoneBookContext)
                            iconKey = null;
                        else
                            iconKey = highlight ? "ChatHoverDrawingBrush" : "ChatDrawingBrush";
                        break;
                    case ATCommandId.cmdenterwanted:
                        iconKey = highlight ? "ChatActiveNormalHoverDrawingBrush" : "ChatActiveNormalDrawingBrush";
                        break;
                    case ATCommandId.cmdsenddirectmsg_start_internal:
                        iconKey = "CheckGreenBigDrawingBrush";
                        break;
                    // These list and overview commands support extra parameter modes. "toString"
                    // and "toStringHighlighted" return the key name itself as a string, so a
                    // binding can use the name instead of the brush. "toStringSmall" and
                    // "toStringHighlightedSmall" choose small brushes.
                    case ATCommandId.calllist:
                    case ATCommandId.pbd_newphonebook:
                    case ATCommandId.plugin:
                    case ATCommandId.cmdconferenceroom:
                    case ATCommandId.buttonopencallistview:
                    case ATCommandId.cmdsms:
                    case ATCommandId.cmdrecentsoverview:
                        // With a null parameter, this block is skipped and the plain highlight
                        // choice below applies.
                        if (parameter != null)
                        {                                                        
                            // An early return: the string is handed back without a cache lookup.
                            // It also skips the final check that would otherwise turn "toString"
                            // into string.Empty. These commands are the only ones, together with
                            // cmdwindowsettings, that yield a key name.
                            if (parameter.Equals("toString", StringComparison.OrdinalIgnoreCase))
                                return "AdditionalItemDrawingBrush";
                            else if (parameter.Equals("toStringHighlighted", StringComparison.OrdinalIgnoreCase))
                                return "DarkAdditionalItemDrawingBrush";
                            else if (parameter.Equals("toStringSmall", StringComparison.OrdinalIgnoreCase))
                            {
                                // This break leaves the whole switch, not just the if. The key
                                // then reaches the final check, and since "toStringSmall" is not
                                // one of the empty-string modes, the caller gets the brush from
                                // the cache.
                                iconKey = "SmallAdditionalItemDrawingBrush";
                                break;
                            }
                            else if (parameter.Equals("toStringHighlightedSmall", StringComparison.OrdinalIgnoreCase))
                            {
                                // Small hover variant. Like the small case above, this breaks out
                                // and is resolved into a brush at the end.
                                iconKey = "SmallAdditionalItemHoverDrawingBrush";
                                break;
                            }
                        }
                        // Reached for a null parameter, "highlight", or any other text. Example:
                        // parameter "highlight" gives the dark key, and parameter "foo" gives
                        // "AdditionalItemDrawingBrush".
                        iconKey = highlight ? "DarkAdditionalItemDrawingBrush" : "AdditionalItemDrawingBrush";
                        break;
                    case ATCommandId.editfax:
                    case ATCommandId.sendfax:
                        iconKey = highlight ? "FaxHoverDrawingBrush" : "FaxDrawingBrush";
                        break;
                    // Opening a fax uses the SMS brush pair, the same pair the new-SMS list
                    // command uses below.
                    case ATCommandId.openfax:
                        iconKey = highlight ? "SmsHoverDrawingBrush" : "SmsDrawingBrush";
                        break;
                    case ATCommandId.recentfaxlistdisplayfax:
                        iconKey = highlight ? "ShowFaxInViewerHoverDrawingBrush" : "ShowFaxInViewerDrawingBrush";
                        break;
                    case ATCommandId.recentfaxlistclicksound:
                        iconKey = highlight ? "PlayVoicemailHoverDrawingBrush" : "PlayVoicemailDrawingBrush";
                        break;
                    case ATCommandId.startchat:
                        iconKey = highlight ? "ChatHoverDrawingBrush" : "ChatDrawingBrush";
                        break;
                    case ATCommandId.loadconference:
                        iconKey = highlight ? "GroupChatHoverDrawingBrush" : "GroupChatDrawingBrush";
                        break;
                    // Both meeting-continuation commands, the dialog one and the direct one, map
                    // to the same brush pair.
                    case ATCommandId.recentconflistconnectdialog://continuemetting
                        iconKey = highlight ? "ContinueMeetingHoverDrawingBrush" : "ContinueMeetingDrawingBrush";
                        break;
                    case ATCommandId.recentconflistconnect://continuemetting
                        iconKey = highlight ? "ContinueMeetingHoverDrawingBrush" : "ContinueMeetingDrawingBrush";
                        break;
                    case ATCommandId.viewuserlist:
                        iconKey = highlight ? "GroupUserHoverDrawingBrush" : "GroupUserDrawingBrush";
                        break;
                    case ATCommandId.detailsdisplayedintabview:
                        iconKey = highlight ? "GroupUserHoverDrawingBrush" : "GroupUserDrawingBrush";
                        break;
                    // All the read and display commands of the recent lists use one brush pair;
                    // the edit commands below use the other pair.
                    case ATCommandId.viewdetails:
                    case ATCommandId.recentconflistconnectshowdetailswindow:
                    case ATCommandId.recentmsglistdisplayextern:
                        iconKey = highlight ? "MS_Outlook_Icon_Hover" : "MS_Outlook_Icon";
                        break;
                    case ATCommandId.recentmsglistdisplayread:
                    case ATCommandId.recentfaxlistdisplayread:
                    case ATCommandId.recentconflistdisplayread:
                        iconKey = highlight ? "MS_Outlook_Icon_Hover" : "MS_Outlook_Icon";
                        break;
                    case ATCommandId.recentmsglistdisplayedit:
                    case ATCommandId.recentfaxlistdisplayedit:
                    case ATCommandId.recentconflistdisplayedit:
                        iconKey = highlight ? "IBM_Notes_Icon_Hover" : "IBM_Notes_Icon";
                        break;
                    case ATCommandId.detailstabview:
                        iconKey = highlight ? "GroupUserHoverDrawingBrush" : "GroupUserDrawingBrush";
                        break;
                    case ATCommandId.send:
                    case ATCommandId.recentconflistdisplayeditnew:
                        iconKey = highlight ? "EmailHoverDrawingBrush" : "EmailDrawingBrush";
                        break;
                    case ATCommandId.cmdagentconfset:
                        iconKey = highlight ? "ConferenceRoomMuteAllHoverDrawingBrush" : "ConferenceRoomMuteAllDrawingBrush";
                        break;
                    case ATCommandId.cmdagentconfannoff:
                        iconKey = highlight ? "ConferenceRoomUnmuteAllHoverDrawingBrush" : "ConferenceRoomUnmuteAllDrawingBrush";
                        break;
                    // Uses the checked state captured before the switch. A checked (locked) room
                    // shows the unlock brush, offering the opposite action, and an unchecked room
                    // shows the lock brush.
                    case ATCommandId.cmdagentconflock:
                        if (@checked)
                            iconKey = highlight ? "UnLockRoomNewHoverDrawingBrush" : "UnLockRoomNewDrawingBrush";
                        else
                            iconKey = highlight ? "LockRoomNewHoverDrawingBrush" : "LockRoomNewDrawingBrush";
                        break;
                    case ATCommandId.cmdmenu_info:
                        iconKey = highlight ? "MenuInfoHoverDrawingBrush" : "MenuInfoDrawingBrush";
                        break;
                    case ATCommandId.cmdmenu_feedback:
                        iconKey = highlight ? "FeedbackIconHoverDrawingBrush" : "FeedbackIconDrawingBrush";
                        break;
                    case ATCommandId.cmdmenu_help:
                        iconKey = highlight ? "HelpHoverDrawingBrush" : "HelpDrawingBrush";
                        break;
                    case ATCommandId.cmdoptions:
                        iconKey = highlight ? "SettingsHoverDrawingBrush" : "SettingsDrawingBrush";
                        break;
                    case ATCommandId.tdlogin:
                    case ATCommandId.membersavailable:
                        iconKey = highlight ? "GroupUserHoverDrawingBrush" : "GroupUserDrawingBrush";
                        break;
                    case ATCommandId.addfile:
                        iconKey = highlight ? "ChatHoverDrawingBrush" : "ChatDrawingBrush";
                        break;
                    case ATCommandId.forwardscreen:
                        iconKey = highlight ? "NewConversationDrawingBrush" : "NewConversationHoverDrawingBrush";
                        break;
                    // The ACD state commands use fixed keys with no hover variants. The team desk
                    // available and not-available commands further down reuse the ready and
                    // signed-off keys.
                    case ATCommandId.set_state_busy:
                        iconKey = "TeamDeskACDStateBusyDrawingBrush";
                        break;
                    case ATCommandId.set_state_signout:
                        iconKey = "TeamDeskACDStateSignedOffDrawingBrush";
                        break;
                    case ATCommandId.set_state_ready:
                        iconKey = "TeamDeskACDStateReadyDrawingBrush";
                        break;
                    case ATCommandId.set_state_postproc:
                        iconKey = "TeamDeskACDStatePostprocessingDrawingBrush";
                        break;
                    case ATCommandId.recentfaxlistdisplayeditnew:
                        iconKey = highlight ? "FaxHoverDrawingBrush" : "FaxDrawingBrush";
                        break;
                    case ATCommandId.recentsmslistdisplayeditnew:
                        iconKey = highlight ? "SmsHoverDrawingBrush" : "SmsDrawingBrush";
                        break;
                    case ATCommandId.groupcall:
                        iconKey = highlight ? "GroupCallHoverDrawingBrush" : "GroupCallDrawingBrush";
                        break;
                    // On the screen-sharing awareness toolbar the sharing control shows a fixed
                    // turquoise brush; on every other toolbar it uses the normal sharing pair.
                    case ATCommandId.seminar_sharingControl:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbScreensharingAwareness)
                            iconKey = "SharingTurquoiseDrawingBrush";
                        else
                            iconKey = highlight ? "SharingHoverDrawingBrush" : "SharingDrawingBrush";
                        break;
                    case ATCommandId.stopsharing:
                    case ATCommandId.seminar_stopLocalSharing:
                        iconKey = highlight ? "ScreensharingActiveHoverDrawingBrush" : "ScreensharingActiveDrawingBrush";
                        break;
                    // Both start-sharing commands show the fixed big green check that the
                    // direct-message start commands also use.
                    case ATCommandId.seminar_startLocalSharing:
                    case ATCommandId.startsharing:
                        iconKey = "CheckGreenBigDrawingBrush";
                        break;
                    case ATCommandId.cmdon:
                        iconKey = "StatusCallProtectionDrawingBrush";
                        break;
                    case ATCommandId.recentmsglistCreateAnalyticsLink:
                        iconKey = "AnalyticsWebsiteDrawingBrush";
                        break;
                    case ATCommandId.recentmsglistAconTeamPanel:
                        iconKey = "TeamPanelDrawingBrush";
                        break;
                    case ATCommandId.dashboard_show_overall_process:
                        iconKey = highlight ? "DashboardHoverDrawingBrush" : "DashboardDrawingBrush";
                        break;
                    case ATCommandId.dashboard_show_process:
                        iconKey = highlight ? "DashboardActiveHoverDrawingBrush" : "DashboardActiveDrawingBrush";
                        break;
                    case ATCommandId.window_reducewindowsize:
                        iconKey = highlight ? "SizingOffHoverDrawingBrush" : "SizingOffDrawingBrush";
                        break;
                    case ATCommandId.window_expandwindowsize:
                        iconKey = highlight ? "SizingOnHoverDrawingBrush" : "SizingOnDrawingBrush";
                        break;
                    case ATCommandId.close:
                        iconKey = highlight ? "CloseSmallHoverDrawingBrush" : "CloseSmallDrawingBrush";
                        break;
                    case ATCommandId.TakeControl:
                        iconKey = highlight ? "TakeControlHoverDrawingBrush" : "TakeControlDrawingBrush";
                        break;
                    case ATCommandId.LoseControl:
                        iconKey = highlight ? "LeaveControlHoverDrawingBrush" : "LeaveControlDrawingBrush";
                        break;
                    // Reads IsChecked from the command: checked selects the inactive mute brushes
                    // and unchecked selects the active ones, each with its own hover variant.
                    case ATCommandId.mute:
                    case ATCommandId.cmdmuteown:
                        if (buttonEntry.IsChecked)
                            iconKey = highlight ? "MuteInactiveHoverDrawingBrush" : "MuteInactiveDrawingBrush";
                        else
                            iconKey = highlight ? "MuteActiveHoverDrawingBrush" : "MuteActiveDrawingBrush";
                        break;
                    // A disabled button always gets the disabled phone, even when the parameter
                    // asks for the hover variant.
                    case ATCommandId.cmdcalllistcomplete:
                        if (buttonEntry.IsEnabled)
                            iconKey = highlight ? "EndCallHoverDrawingBrush" : "EndCallDrawingBrush";
                        else
                            iconKey = "PhoneDisabledDrawingBrush";
                        break;
                    case ATCommandId.togglesmileyeditor:
                        iconKey = highlight ? "SmileyHoverDrawingBrush" : "SmileyDrawingBrush";
                        break;
                    case ATCommandId.cmdlogout:
                        iconKey = highlight ? "LogoutHoverDrawingBrush" : "LogoutDrawingBrush";
                        break;
                    // On the ACD call-state notification toolbar, the big variant of the
                    // new-conversation brush is used; everywhere else the normal-size one.
                    case ATCommandId.cmdacdnewconversation:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbACDCallstateNotification)
                            iconKey = highlight ? "AcdNewBigHoverDrawingBrush" : "AcdNewBigDrawingBrush";
                        else
                            iconKey = highlight ? "AcdNewHoverDrawingBrush" : "AcdNewDrawingBrush";
                        break;
                    case ATCommandId.cmdlistsort:
                        iconKey = highlight ? "SortDrawingBrush" : "SortHoverDrawingBrush";
                        break;
                    case ATCommandId.cmdlistremove:
                        iconKey = highlight ? "SortHoverDrawingBrush" : "SortDrawingBrush";
                        break;
                    case ATCommandId.sendcontactasvcf:
                        iconKey = highlight ? "SendContactAsVcfHoverDrawingBrush" : "SendContactAsVcfDrawingBrush";
                        break;
                    case ATCommandId.memberchangerole_administrator:
                        iconKey = highlight ? "MemberSetRoleAdministratorDrawingBrush" : "MemberSetRoleAdministratorDrawingBrush";
                        break;
                    // Supports only the two plain string modes, which return the hamburger key
                    // names directly. The small modes are not handled here, so "toStringSmall"
                    // falls through to the normal brush choice below.
                    case ATCommandId.cmdwindowsettings:
                        if (parameter != null)
                        {                            
                            if (parameter.Equals("toString", StringComparison.OrdinalIgnoreCase))
                                return "HamburgerIconDrawingBrush";
                            else if (parameter.Equals("toStringHighlighted", StringComparison.OrdinalIgnoreCase))
                                return "HamburgerIconHoverDrawingBrush";
                        }
                        // Reached when the parameter is null, "highlight", or a mode this case
                        // does not handle.
                        iconKey = highlight ? "HamburgerIconHoverDrawingBrush" : "HamburgerIconDrawingBrush";
                        break;
                    case ATCommandId.cmdendondeivcall:
                        iconKey = highlight ? "TerminateMeetingHoverDrawingBrush" : "TerminateMeetingDrawingBrush";
                        break;
                    case ATCommandId.cmdsendnumber:
                        iconKey = highlight ? "SendNumberHoverDrawingBrush" : "SendNumberDrawingBrush";
                        break;
                    case ATCommandId.cmdspoficeshowdetails:
                        iconKey = highlight ? "QueueDetailsHoverBrush" : "QueueDetailsBrush";
                        break;
                    case ATCommandId.Ati_teamdesk_assign:
                        iconKey = highlight ? "TeamDeskAssignAgentHoverDrawingBrush" : "TeamDeskAssignAgentDrawingBrush";
                        break;
                    case ATCommandId.Ati_teamdesk_unassign:
                        iconKey = highlight ? "TeamDeskUnassignAgentHoverDrawingBrush" : "TeamDeskUnassignAgentDrawingBrush";
                        break;
                    case ATCommandId.Ati_teamdesk_available:
                        iconKey = "TeamDeskACDStateReadyDrawingBrush";
                        break;
                    case ATCommandId.Ati_teamdesk_not_available:
                        iconKey = "TeamDeskACDStateSignedOffDrawingBrush";
                        break;
                    // Both commands share one brush pair.
                    case ATCommandId.workerbee:
                    case ATCommandId.relocate_2_base:
                        iconKey = highlight ? "SubmitToDatevHoverDrawingBrush" : "SubmitToDatevDrawingBrush";
                        break;
                    // The standard toolbar shows the fixed green check; other toolbars show the
                    // group user pair.
                    case ATCommandId.cmd_tools_plugins_external_plugin_linkto_sharepoint:
                        if (buttonEntry.ParentToolbarId == XPCommandToolbarId.tbStandard)
                            iconKey = "CheckGreenBigDrawingBrush";
                        else
                            iconKey = highlight ? "GroupUserHoverDrawingBrush" : "GroupUserDrawingBrush";
                        break;
                    // These keys are used as they stand, without the usual suffix, and they have
                    // no hover variant.
                    case ATCommandId.TeamPanelEditButton:
                        iconKey = "TeamPanelEditLabel";
                        break;
                    case ATCommandId.TeamPanelAddLabel:
                        iconKey = "TeamPanelAddLabel";
                        break;
                    case ATCommandId.TeamPanelDeleteLabel:
                        iconKey = "TeamPanelDeleteLabel";
                        break;
                    case ATCommandId.im_uploadfile:
                        iconKey = "UploadFileDrawingBrush";
                        break;
                    case ATCommandId.user_may_download_in_chat:
                        iconKey = "DownloadFileDrawingBrush";
                        break;
                    case ATCommandId.cmdmeeting_copy_webmeeting_url:
                        iconKey = "CopyWebMeetingUrlToastDrawingBrush";
                        break; 
                    // Any command not listed above gets the call protection brush, so a new
                    // command id shows this icon until it is given a case of its own.
                    default:
                        iconKey = "StatusCallProtectionDrawingBrush";
                        break;
                }
            }

            // Runs for every value that reaches this point, including values that are not
            // XPCommand. Only the list commands and cmdwindowsettings can skip this check, by
            // returning early above.
            if (parameter != null)
            {
                // These modes return an empty string instead of a brush. "supressIndicator" hides
                // the icon of every command. "toString" and "toStringHighlighted" yield an empty
                // string for every command except the list group and cmdwindowsettings, which
                // returned their key names earlier.
                if (parameter.Equals("toString", StringComparison.OrdinalIgnoreCase)
                    || parameter.Equals("toStringHighlighted", StringComparison.OrdinalIgnoreCase)
                    || parameter.Equals("supressIndicator", StringComparison.OrdinalIgnoreCase))
                    return string.Empty;
            }

            // The cast to object lets both branches of the conditional share one type. A null key,
            // whether from an unmatched value, a no-icon case, or the phone book rule, gives
            // Brushes.Transparent. Any other key is looked up in VectorIconsCache.
            return iconKey != null ? (object)VectorIconsCache.GetIcon(iconKey) : Brushes.Transparent;
        }

        /// <summary>
        /// Reverse conversion from a brush back to a command is not supported.
        /// </summary>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // DependencyProperty.UnsetValue tells the WPF binding engine that no value was
            // produced, so the source property is left unchanged.
            return DependencyProperty.UnsetValue;
        }
    }
}
