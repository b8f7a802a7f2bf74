namespace CALBEREL.Atlas.IM
{
    #region using

    using System;
    using System.Resources;
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;

    using CALBEREL.Atlas.Resource;

    #endregion

    /// <summary>
    /// Accessor class over the "InstantMessaging" resource table. Every member reads its text on
    /// each call and caches nothing, so the text follows whatever culture the resource services
    /// resolve at that moment. Keys are case-sensitive literals and must match the table entries
    /// exactly.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Tools.System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]

    // ReSharper disable once StyleCop.SA1649
    internal sealed class ResX
    {
        /// <summary>
        /// Looks up a localized string similar to There are no session members!.
        /// </summary>
        public static string Ids_MsgNoMembers
        {
            // Looked up again on every read. Keep the returned string if you need the same text
            // several times, such as in a loop.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgNoMembers"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to There are no session members!.
        /// </summary>
        public static ATResourceString Ids_MsgNoMembersObj
        {
            // Each read builds a new ATResourceString holding only the table and key. The text is
            // resolved later by whoever consumes the object, so this form suits values stored
            // before the display culture is known.
            get { return new ATResourceString("InstantMessaging", "ids_msgNoMembers"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Member {0} no longer exists!.
        /// </summary>
        public static string Ids_MsgMemberGone(global::System.Object arg0)
        {
            // The single argument fills {0}. The parameter is an object, so a value type is boxed.
            // A null argument is passed on to the formatter as it is.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_msgMemberGone", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Member {0} no longer exists!.
        /// </summary>
        public static ATResourceString Ids_MsgMemberGoneObj(global::System.Object arg0)
        {
            // The argument is captured in the new object together with the key. Formatting waits
            // until the string is resolved, so a mutable argument is rendered in its state at that
            // point, not its state at this call.
            return new ATResourceString("InstantMessaging", "ids_msgMemberGone", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to The uri specified refers to a host, is valid but is in the wrong format.
        /// </summary>
        public static string Ids_MsgInvalidUri
        {
            // This key has no placeholders, so it is read with GetString and not Format.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgInvalidUri"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to The uri specified refers to a host, is valid but is in the wrong format.
        /// </summary>
        public static ATResourceString Ids_MsgInvalidUriObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgInvalidUri"); }
        }

        /// <summary>
        /// Looks up a localized string similar to State change from &lt;{0}, {1}&gt; to &lt;{2}, {3}&gt; is forbidden.
        /// </summary>
        public static string Ids_ValidStateChange(global::System.Object arg0, global::System.Object arg1
                                                , global::System.Object arg2, global::System.Object arg3)
        {
            // The four arguments fill {0} to {3} in order. The text shows them as two pairs,
            // from-pair then to-pair, so arguments must be passed as old first, old second, new
            // first, new second.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_validStateChange", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to State change from &lt;{0}, {1}&gt; to &lt;{2}, {3}&gt; is forbidden.
        /// </summary>
        public static ATResourceString Ids_ValidStateChangeObj(global::System.Object arg0, global::System.Object arg1
                                                                        , global::System.Object arg2, global::System.Object arg3)
        {
            // This is the deferred form of the same four-argument text. Argument order is the same
            // as in the string variant.
            return new ATResourceString("InstantMessaging", "ids_validStateChange", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Looks up a localized string similar to Multi user chat does not exist!.
        /// </summary>
        public static string Ids_MsgSendFailedMUC
        {
            // The key ends in "MUC", matching the multi user chat texts.
            // Ids_MsgSendFailedReasonMUC adds a session id line to similar text under a separate
            // key.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgSendFailedMUC"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Multi user chat does not exist!.
        /// </summary>
        public static ATResourceString Ids_MsgSendFailedMUCObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgSendFailedMUC"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Message could not be sent!.
        /// </summary>
        public static string Ids_MsgSendFailed
        {
            // Generic send failure with no reason. Ids_MsgSendFailedReason is the variant that
            // appends a reason through {0}.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgSendFailed"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Message could not be sent!.
        /// </summary>
        public static ATResourceString Ids_MsgSendFailedObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgSendFailed"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Send IM message request timed out.
        /// </summary>
        public static string Ids_MsgSendFailedReasonTimeout
        {
            // The text is a plain sentence with no placeholder. It can be used as the {0} value of
            // Ids_MsgSendFailedReason.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgSendFailedReasonTimeout"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Send IM message request timed out.
        /// </summary>
        public static ATResourceString Ids_MsgSendFailedReasonTimeoutObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgSendFailedReasonTimeout"); }
        }

        /// <summary>
        /// Looks up a localized string similar to An IM error occurred.
        /// </summary>
        public static string Ids_IMException
        {
            // Generic error text with no arguments.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMException"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to An IM error occurred.
        /// </summary>
        public static ATResourceString Ids_IMExceptionObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMException"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Session key {0} for component {1} already exists!.
        /// </summary>
        public static string Ids_SessionKeyAlreadyExists(global::System.Object arg0, global::System.Object arg1)
        {
            // Argument order is the key first, then the component. Swapping them produces a
            // message that reads wrongly but raises no error.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_sessionKeyAlreadyExists", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Session key {0} for component {1} already exists!.
        /// </summary>
        public static ATResourceString Ids_SessionKeyAlreadyExistsObj(global::System.Object arg0, global::System.Object arg1)
        {
            return new ATResourceString("InstantMessaging", "ids_sessionKeyAlreadyExists", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized string similar to Adding session members not allowed!.
        /// </summary>
        public static string Ids_CannotAddSessionMembers
        {
            // Its text is close to Ids_NotAllowedToAddSessionMembers, but the keys differ, so each
            // can be translated on its own. Changing one does not change the other.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_cannotAddSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Adding session members not allowed!.
        /// </summary>
        public static ATResourceString Ids_CannotAddSessionMembersObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_cannotAddSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Session member {0} already exists in session {1}.
        /// </summary>
        public static string Ids_SessionMemberAlreadyExists(global::System.Object arg0, global::System.Object arg1)
        {
            // {0} is the member and {1} the session. Both are objects, so whatever their ToString
            // yields is what appears in the text.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_sessionMemberAlreadyExists", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Session member {0} already exists in session {1}.
        /// </summary>
        public static ATResourceString Ids_SessionMemberAlreadyExistsObj(global::System.Object arg0, global::System.Object arg1)
        {
            return new ATResourceString("InstantMessaging", "ids_sessionMemberAlreadyExists", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized string similar to Removing users from session not allowed.
        /// </summary>
        public static string Ids_NotAllowedToRemoveSessionMembers
        {
            // Compare with Ids_CannotRemoveSessionMembers. The wording differs slightly, and each
            // has its own key and translation entry.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_notAllowedToRemoveSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Removing users from session not allowed.
        /// </summary>
        public static ATResourceString Ids_NotAllowedToRemoveSessionMembersObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_notAllowedToRemoveSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Attachments.
        /// </summary>
        public static string Ids_IMMessage_Attachments
        {
            // Plural label. Ids_IMMessage_Attachment is the singular form under its own key.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMMessage_Attachments"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Attachments.
        /// </summary>
        public static ATResourceString Ids_IMMessage_AttachmentsObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMMessage_Attachments"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Multi user chat not longer registered!.
        /// </summary>
        public static string Ids_MsgNotRegisteredMUC
        {
            // The key uses "Registered", not "Reachable". Ids_MsgNotReachableMUC is a different
            // entry.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgNotRegisteredMUC"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Multi user chat not longer registered!.
        /// </summary>
        public static ATResourceString Ids_MsgNotRegisteredMUCObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgNotRegisteredMUC"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Connection lost!.
        /// </summary>
        public static string Ids_Ex_ChatDisconnected
        {
            // Same family as Ids_Ex_ChatOffline and Ids_Ex_ChatClosed. All three have no
            // placeholders.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_ex_ChatDisconnected"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Connection lost!.
        /// </summary>
        public static ATResourceString Ids_Ex_ChatDisconnectedObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_ex_ChatDisconnected"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Instant Messaging.
        /// </summary>
        public static string Ids_ModuleDisplayName
        {
            // The same English text as Ids_DescrLogCategory, but under a different key.
            // Translations can diverge, so do not swap one for the other.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_ModuleDisplayName"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Instant Messaging.
        /// </summary>
        public static ATResourceString Ids_ModuleDisplayNameObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_ModuleDisplayName"); }
        }

        /// <summary>
        /// Looks up a localized string similar to The channel {0} is not supported by the endpoint {1}.
        /// </summary>
        public static string Ids_ChannelIsNotSupported(global::System.Object arg0, global::System.Object arg1)
        {
            // {0} is the channel and {1} the endpoint.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_channelIsNotSupported", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to The channel {0} is not supported by the endpoint {1}.
        /// </summary>
        public static ATResourceString Ids_ChannelIsNotSupportedObj(global::System.Object arg0, global::System.Object arg1)
        {
            return new ATResourceString("InstantMessaging", "ids_channelIsNotSupported", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized string similar to State change from &lt;{0}, {1}&gt; to &lt;{2}, {3}&gt; is forbidden.
        /// </summary>
        public static string Ids_InvalidStateChangeException(global::System.Object arg0, global::System.Object arg1
                                                                      , global::System.Object arg2, global::System.Object arg3)
        {
            // Same text as Ids_ValidStateChange, but read from the key
            // "ids_invalidStateChangeException". The two entries are separate in the table and can
            // be translated differently.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_invalidStateChangeException", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to State change from &lt;{0}, {1}&gt; to &lt;{2}, {3}&gt; is forbidden.
        /// </summary>
        public static ATResourceString Ids_InvalidStateChangeExceptionObj(global::System.Object arg0, global::System.Object arg1
                                                                                   , global::System.Object arg2, global::System.Object arg3)
        {
            // Deferred form of the invalid-state-change text. It takes the same four arguments in
            // the same order.
            return new ATResourceString("InstantMessaging", "ids_invalidStateChangeException", new object[] { arg0, arg1, arg2, arg3 });
        }

        /// <summary>
        /// Looks up a localized string similar to Endpoint uri {0} is invalid.
        /// </summary>
        public static string Ids_InvalidEndpointUri(global::System.Object arg0)
        {
            // {0} is the endpoint uri. Ids_InvalidUserUri is the equivalent message for user uris.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_invalidEndpointUri", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Endpoint uri {0} is invalid.
        /// </summary>
        public static ATResourceString Ids_InvalidEndpointUriObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_invalidEndpointUri", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to Uri {0} invalid.
        /// </summary>
        public static string Ids_InvalidUserUri(global::System.Object arg0)
        {
            // The user uri is inserted as given. Nothing here validates or shortens it.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_invalidUserUri", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Uri {0} invalid.
        /// </summary>
        public static ATResourceString Ids_InvalidUserUriObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_invalidUserUri", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to Attachment.
        /// </summary>
        public static string Ids_IMMessage_Attachment
        {
            // Singular label that sits with the Image, Audio, Location and Contact attachment
            // labels.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMMessage_Attachment"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Attachment.
        /// </summary>
        public static ATResourceString Ids_IMMessage_AttachmentObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMMessage_Attachment"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Removing session members not allowed.
        /// </summary>
        public static string Ids_CannotRemoveSessionMembers
        {
            // Key differs from Ids_NotAllowedToRemoveSessionMembers. See the note there.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_cannotRemoveSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Removing session members not allowed.
        /// </summary>
        public static ATResourceString Ids_CannotRemoveSessionMembersObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_cannotRemoveSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Chats with yourself not allowed!.
        /// </summary>
        public static string Ids_MsgSelfNotAllowed
        {
            // No arguments. The text does not name the user.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgSelfNotAllowed"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Chats with yourself not allowed!.
        /// </summary>
        public static ATResourceString Ids_MsgSelfNotAllowedObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgSelfNotAllowed"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Sending is not allowed to disabled endpoints!.
        /// </summary>
        public static string Ids_MsgEndpointDisabled
        {
            // No arguments. The text does not name which endpoint is disabled.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgEndpointDisabled"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Sending is not allowed to disabled endpoints!.
        /// </summary>
        public static ATResourceString Ids_MsgEndpointDisabledObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgEndpointDisabled"); }
        }

        /// <summary>
        /// Looks up a localized string similar to User {0} is not a member of session {1}.
        /// </summary>
        public static string Ids_UserIsNotSessionMember(global::System.Object arg0, global::System.Object arg1)
        {
            // {0} is the user and {1} the session, the same order as
            // Ids_SessionMemberAlreadyExists.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_userIsNotSessionMember", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to User {0} is not a member of session {1}.
        /// </summary>
        public static ATResourceString Ids_UserIsNotSessionMemberObj(global::System.Object arg0, global::System.Object arg1)
        {
            return new ATResourceString("InstantMessaging", "ids_userIsNotSessionMember", new object[] { arg0, arg1 });
        }

        /// <summary>
        /// Looks up a localized string similar to Instant Messaging.
        /// </summary>
        public static string Ids_DescrLogCategory
        {
            // The log category text has its own key apart from the module display name, so the two
            // can be translated independently.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_descrLogCategory"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Instant Messaging.
        /// </summary>
        public static ATResourceString Ids_DescrLogCategoryObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_descrLogCategory"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Connection shut down!.
        /// </summary>
        public static string Ids_MsgServerShutdown
        {
            // Separate key from Ids_Ex_ChatDisconnected, though the texts are close.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgServerShutdown"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Connection shut down!.
        /// </summary>
        public static ATResourceString Ids_MsgServerShutdownObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgServerShutdown"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Peer went offline!.
        /// </summary>
        public static string Ids_Ex_ChatOffline
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_ex_ChatOffline"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Peer went offline!.
        /// </summary>
        public static ATResourceString Ids_Ex_ChatOfflineObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_ex_ChatOffline"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Member {0} was removed by owner!.
        /// </summary>
        public static string Ids_MsgMemberRemoved(global::System.Object arg0)
        {
            // {0} is the removed member. The owner is not named in the text.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_msgMemberRemoved", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Member {0} was removed by owner!.
        /// </summary>
        public static ATResourceString Ids_MsgMemberRemovedObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_msgMemberRemoved", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to You have been invited for MUC {0} by owner!.
        /// </summary>
        public static string Ids_MsgInvite(global::System.Object arg0)
        {
            // {0} is the multi user chat. The inviting owner is not an argument.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_msgInvite", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to You have been invited for MUC {0} by owner!.
        /// </summary>
        public static ATResourceString Ids_MsgInviteObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_msgInvite", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to Not registered for instant messaging yet!.
        /// </summary>
        public static string Ids_MsgNotRegistered
        {
            // No arguments.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgNotRegistered"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Not registered for instant messaging yet!.
        /// </summary>
        public static ATResourceString Ids_MsgNotRegisteredObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgNotRegistered"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Instant Messaging service is not connected.
        /// </summary>
        public static string Ids_IMNotConnectedException
        {
            // No arguments.
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMNotConnectedException"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Instant Messaging service is not connected.
        /// </summary>
        public static ATResourceString Ids_IMNotConnectedExceptionObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMNotConnectedException"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Added new member {0}.
        /// </summary>
        public static string Ids_MsgMemberNew(global::System.Object arg0)
        {
            // {0} is the added member.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_msgMemberNew", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Added new member {0}.
        /// </summary>
        public static ATResourceString Ids_MsgMemberNewObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_msgMemberNew", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to Image.
        /// </summary>
        public static string Ids_IMMessage_AttachmentImage
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMMessage_AttachmentImage"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Image.
        /// </summary>
        public static ATResourceString Ids_IMMessage_AttachmentImageObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMMessage_AttachmentImage"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Multi user chat not reachable!.
        /// </summary>
        public static string Ids_MsgNotReachableMUC
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgNotReachableMUC"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Multi user chat not reachable!.
        /// </summary>
        public static ATResourceString Ids_MsgNotReachableMUCObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgNotReachableMUC"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Audio.
        /// </summary>
        public static string Ids_IMMessage_AttachmentAudio
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMMessage_AttachmentAudio"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Audio.
        /// </summary>
        public static ATResourceString Ids_IMMessage_AttachmentAudioObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMMessage_AttachmentAudio"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Session {0} does not exist!.
        /// </summary>
        public static string Ids_SessionNotExist(global::System.Object arg0)
        {
            // {0} is the session identifier, inserted as it is.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_sessionNotExist", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Session {0} does not exist!.
        /// </summary>
        public static ATResourceString Ids_SessionNotExistObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_sessionNotExist", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to New multi user chat {0} created!.
        /// </summary>
        public static string Ids_MsgMergedToMUC(global::System.Object arg0)
        {
            // {0} is the newly created multi user chat.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_msgMergedToMUC", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to New multi user chat {0} created!.
        /// </summary>
        public static ATResourceString Ids_MsgMergedToMUCObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_msgMergedToMUC", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to Session closed!.
        /// </summary>
        public static string Ids_Ex_ChatClosed
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_ex_ChatClosed"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Session closed!.
        /// </summary>
        public static ATResourceString Ids_Ex_ChatClosedObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_ex_ChatClosed"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Location.
        /// </summary>
        public static string Ids_IMMessage_AttachmentLocation
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMMessage_AttachmentLocation"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Location.
        /// </summary>
        public static ATResourceString Ids_IMMessage_AttachmentLocationObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMMessage_AttachmentLocation"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Contact.
        /// </summary>
        public static string Ids_IMMessage_AttachmentContact
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_IMMessage_AttachmentContact"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Contact.
        /// </summary>
        public static ATResourceString Ids_IMMessage_AttachmentContactObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_IMMessage_AttachmentContact"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Adding users to session not allowed.
        /// </summary>
        public static string Ids_NotAllowedToAddSessionMembers
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_notAllowedToAddSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Adding users to session not allowed.
        /// </summary>
        public static ATResourceString Ids_NotAllowedToAddSessionMembersObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_notAllowedToAddSessionMembers"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Instant Messaging module.
        /// </summary>
        public static string Ids_ModuleDescription
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_ModuleDescription"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Instant Messaging module.
        /// </summary>
        public static ATResourceString Ids_ModuleDescriptionObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_ModuleDescription"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Message could not be sent!
        ///reason: {0} .
        /// </summary>
        public static string Ids_MsgSendFailedReason(global::System.Object arg0)
        {
            // The resource text has a line break before "reason". The result is therefore two
            // lines, with {0} placed on the second.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_msgSendFailedReason", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Message could not be sent!
        ///reason: {0} .
        /// </summary>
        public static ATResourceString Ids_MsgSendFailedReasonObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_msgSendFailedReason", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to Multi user chat does not exist!
        ///session-id: {0} .
        /// </summary>
        public static string Ids_MsgSendFailedReasonMUC(global::System.Object arg0)
        {
            // Also two lines, with the session id on the second line.
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("InstantMessaging", "ids_msgSendFailedReasonMUC", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized resource object similar to Multi user chat does not exist!
        ///session-id: {0} .
        /// </summary>
        public static ATResourceString Ids_MsgSendFailedReasonMUCObj(global::System.Object arg0)
        {
            return new ATResourceString("InstantMessaging", "ids_msgSendFailedReasonMUC", new object[] { arg0 });
        }

        /// <summary>
        /// Looks up a localized string similar to Destination unreachable!.
        /// </summary>
        public static string Ids_MsgSendFailedReasonNotAvailable
        {
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgSendFailedReasonNotAvailable"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Destination unreachable!.
        /// </summary>
        public static ATResourceString Ids_MsgSendFailedReasonNotAvailableObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgSendFailedReasonNotAvailable"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Destination unreachable
        ///user not found!.
        /// </summary>
        public static string Ids_MsgSendFailedReasonUserNotFound
        {
            // The text holds a line break between "unreachable" and "user not found".
            get { return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("InstantMessaging", "ids_msgSendFailedReasonUserNotFound"); }
        }

        /// <summary>
        /// Looks up a localized resource object similar to Destination unreachable
        ///user not found!.
        /// </summary>
        public static ATResourceString Ids_MsgSendFailedReasonUserNotFoundObj
        {
            get { return new ATResourceString("InstantMessaging", "ids_msgSendFailedReasonUserNotFound"); }
        }
    }
}
