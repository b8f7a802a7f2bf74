namespace CALBEREL.Atlas.IM
{
   using System;
   using System.Linq;
   using System.Runtime.Serialization;
   using System.ServiceModel;
   using CALBEREL.Atlas.Connection;
   #region enum IMState
   /// <summary>
   /// Current state of the user.
   /// </summary>
   [DataContractAttribute]
   [FlagsAttribute]
   public enum IMState : uint
   {
      /// <summary>
      /// Unknown/not registered. Don't know anything about the state of the the user, e.g. because he logged out without correctly announcing that he logged out.
      /// </summary>
      [EnumMemberAttribute]
      Unknown = 0,

      /// <summary>
      /// User is not registered.
      /// </summary>
      [EnumMemberAttribute]
      Unregistered = 1,

      /// <summary>
      /// Registered, ready to send and receive messages.
      /// </summary>
      [EnumMemberAttribute]
      Registered = 2,

      /// <summary>
      /// Do not disturb.
      /// </summary>
      [EnumMemberAttribute]
      DND = 4,

      /// <summary>
      /// Mask for active state. Use for state comparison.
      /// </summary>
      [EnumMemberAttribute]
      MaskState = 0x0F,

      /// <summary>
      /// At least one end-point has registered for the IM-Chat channel. (Automatically set by the IM-Service)
      /// </summary>
      [EnumMemberAttribute]
      AnyChatChannelRegistered = 0x10,

      /// <summary>
      /// At least one end-point has registered for the IM-Video channel. (Automatically set by the IM-Service)
      /// </summary>
      [EnumMemberAttribute]
      AnyVideoChannelRegistered = 0x20,

      /// <summary>
      /// At least one end-point has registered for the IM-DesktopSharing channel. (Automatically set by the IM-Service)
      /// </summary>
      [EnumMemberAttribute]
      AnyDesktopSharingChannelRegistered = 0x40,

      /// <summary>
      /// At least one end-point has registered for the IM-Conversation channel. (Automatically set by the IM-Service)
      /// </summary>
      [EnumMemberAttribute]
      AnyConversationChannelRegistered = 0x80,

      /// <summary>
      /// Mask for all registered channels only.
      /// </summary>
      [EnumMemberAttribute]
      MaskChannel = AnyChatChannelRegistered | AnyVideoChannelRegistered | AnyDesktopSharingChannelRegistered | AnyConversationChannelRegistered,

      /// <summary>
      /// The user has a mailbox, can receive SMS (named by other client versions; the next bits
      /// above the channel mask).
      /// </summary>
      [EnumMemberAttribute]
      HasMailbox = 0x100,

      [EnumMemberAttribute]
      HasSMS = 0x200,

      /// <summary>
      /// Every bit (named by other client versions), e.g. as a filter that lets every state pass.
      /// </summary>
      [EnumMemberAttribute]
      Max = 0xFFFFFFFF
   } // enum IMState
   #endregion enum IMState
   #region enum IMChannels
   /// <summary>
   /// IM channels/functions that are registered
   /// </summary>
   [DataContractAttribute]
   [FlagsAttribute]
   public enum IMChannels : uint
   {
      /// <summary>
      /// No channel at all.
      /// </summary>
      [EnumMemberAttribute]
      Empty = 0,

      /// <summary>
      /// Instant messaging and chat is supported.
      /// </summary>
      [EnumMemberAttribute]
      Chat = 1,

      /// <summary>
      /// Video messages are supported.
      /// </summary>
      [EnumMemberAttribute]
      Video = 2,

      /// <summary>
      /// Collaboration messages are supported.
      /// </summary>
      [EnumMemberAttribute]
      DesktopSharing = 4,

      /// <summary>
      /// Conversation messages are supported.
      /// </summary>
      [EnumMemberAttribute]
      Conversation = 8,

      /// <summary>
      /// Mail and SMS messages are supported (named by other client versions; the next bits).
      /// </summary>
      [EnumMemberAttribute]
      Mail = 16,

      [EnumMemberAttribute]
      SMS = 32,
   } // enum IMChannels
   #endregion enum IMChannels
   #region enum IMCaps
   /// <summary>
   /// End-point capabilities that can help to call a client
   /// </summary>
   [DataContractAttribute]
   [FlagsAttribute]
   public enum IMCaps : uint
   {
      /// <summary>
      /// No capability at all.
      /// </summary>
      [EnumMemberAttribute]
      Empty = 0,

      /// <summary>
      /// The client/service supports file transfer for IM.
      /// </summary>
      [EnumMemberAttribute]
      FileTransfer = 1,
   } // enum IMCaps
   #endregion enum IMCaps
   #region enum IMChatState
   /// <summary>
   /// Typing and session state.
   /// </summary>
   [DataContractAttribute]
   public enum IMChatState : uint
   {
      /// <summary>
      /// Unknown state, session is in this state before StartSession has been called or before ending the session.
      /// </summary>
      [EnumMemberAttribute]
      Unknown = 0,

      /// <summary>
      /// Start timer before accept is called.
      /// </summary>
      [EnumMemberAttribute]
      Starting,

      /// <summary>
      /// Session target is active
      /// </summary>
      [EnumMemberAttribute]
      Active,
      
      /// <summary>
      /// Another client is typing.
      /// </summary>
      [EnumMemberAttribute]
      Composing,

      /// <summary>
      /// Another client has typed but stopt to type.
      /// </summary>
      [EnumMemberAttribute]
      Paused,

      /// <summary>
      /// Another client is inactive as session shares the focus.
      /// </summary>
      [EnumMemberAttribute]
      Inactive,

      /// <summary>
      /// Another client is disabled, e.g. the user has muted his microphone.
      /// </summary>
      [EnumMemberAttribute]
      Disabled,

      /// <summary>
      /// Session was accepted and closed.
      /// </summary>
      [EnumMemberAttribute]
      Gone,
   } // enum IMChatState
   #endregion enum IMChatState
   #region enum IMCloseStateReason
   /// <summary>
   /// Reason for a closed session chat state.
   /// </summary>
   [DataContractAttribute]
   public enum IMCloseStateReason : uint
   {
      /// <summary>
      /// Unknown state, session is in this state before StartSession has been called or before ending the session.
      /// </summary>
      [EnumMemberAttribute]
      Unknown = 0,

      /// <summary>
      /// This client closes the session..
      /// </summary>
      [EnumMemberAttribute]
      ClientCloseSession,

      /// <summary>
      /// Server closed the session, cause may be that IM server has been shut down.
      /// </summary>
      [EnumMemberAttribute]
      ServerCloseSession,

      /// <summary>
      /// Session is closed by server because all clients are in chat mode state "Starting"
      /// </summary>
      [EnumMemberAttribute]
      ClientsInStartingState,

      /// <summary>
      /// Session is closed by server because all clients are in chat mode state "Disabled"
      /// </summary>
      [EnumMemberAttribute]
      ClientsInDisabledState,

      /// <summary>
      /// Session is closed by server because a member was removed from the chat.
      /// </summary>
      [EnumMemberAttribute]
      MemberRemoved,
   } // enum IMCloseStateReason
   #endregion enum IMCloseStateReason
   #region enum WellKnownIMMessage
   /// <summary>
   /// Message types. ID's greater zero are user messages, ID's lower zero are reserved for IM-Server, only.
   /// </summary>
   [DataContractAttribute]
   public enum WellKnownIMMessage : Int64
   {
      /// <summary>
      /// FSM notification about a started conversion to multi end-point chat and an existing client which is able to
      /// provide application start parameters for the second local user's. This message informates about the second user and how to start his application instance
      /// </summary>
      [EnumMemberAttribute]
      ChatStarted = -1,

      /// <summary>
      /// Notification about server shutdown.
      /// </summary>
      [EnumMemberAttribute]
      ServerShutdown = 0,
   } // enum WellKnownIMMessage
   #endregion enum WellKnownIMMessage
   #region enum IMMessageFlags
   /// <summary>
   /// Format of message
   /// </summary>
   [DataContractAttribute]
   [FlagsAttribute]
   public enum IMMessageFlags : uint
   {
      /// <summary>
      /// Default flags, possible some server default handling
      /// </summary>
      [EnumMemberAttribute]
      Empty = 0,

      /// <summary>
      /// Turns on the flag for internal system message.
      /// </summary>
      [EnumMemberAttribute]
      SystemMessage = 1,

      /// <summary>
      /// This flag enable sending of the message to all session members (also the sender of the message). Otherwise the sender will not receive the message.
      /// </summary>
      [EnumMemberAttribute]
      SendMessageToAllMembers = 2,

      /// <summary>
      /// The message contains an resource id as content.
      /// </summary>
      [EnumMemberAttribute]
      ResourceFormat = 4,

      /// <summary>
      /// The message contains a binary data as content.
      /// </summary>
      [EnumMemberAttribute]
      BinaryFormat = 8,

		/// <summary>
		/// This flag disables the message invite. When the remote client is not connected or busy it will not get the message.
		/// </summary>
		[EnumMemberAttribute]
		DisableNewSessions = 0x10,
      /// <summary>
      /// This flag allows to send messages in one-to-one session, when the chat partner is GONE. When not set it's rejected.
      /// </summary>
      [EnumMemberAttribute]
      AllowSendForGoneMemberInOneToOneSession = 0x20,

      /// <summary>
      /// This message was been send by a own client using the WebApi.
      /// </summary>
      [EnumMemberAttribute]
      SendByWebApiClient = 0x40,

      /// <summary>
      /// Mask of the format flags (no flag of its own).
      /// </summary>
      MessageFormats = ResourceFormat | BinaryFormat,
   } // enum IMMessageFlags
   #endregion enum IMMessageFlags
   #region enum IMSessionFlags
   /// <summary>
   /// Flags of a session
   /// </summary>
   [DataContractAttribute]
   [FlagsAttribute]
   public enum IMSessionFlags : uint
   {
      /// <summary>
      /// Default flags, possible some server default handling
      /// </summary>
      [EnumMemberAttribute]
      Empty = 0,

      /// <summary>
      /// The session is forced to get create a MUC, even when there are only two end-points
      /// (e.g. after logout the remote client cannot be messaged and the IM Server must hold the remote client call trials in a queue)
      /// </summary>
      [EnumMemberAttribute]
      ForceMUC = 1,

      /// <summary>
      /// Disables logging of message history to the database.
      /// </summary>
      [EnumMemberAttribute]
      DisableMessageHistory = 2,
      
      /// <summary>
      /// Enables to add new clients to a created group chat, e.g. all endpoints of a user. If not set only the absolutly number of users must be given.
      /// </summary>
      [EnumMemberAttribute]
      AddNewClients = 4,

      /// <summary>
      /// Enables any client to invite new clients to the chat, when not set only the owner can invite new client's.
      /// </summary>
      [EnumMemberAttribute]
      AllowMultipleActiveClients = 8,

		/// <summary>
		/// Tries to add a new member to the chat. When the session has only one (the owner) it will fail.
		/// </summary>
		[EnumMemberAttribute]
		TryAddMember = 0x10,

		/// <summary>
		/// This chat session which was started by any WebApiClient.
		/// </summary>
		[EnumMemberAttribute]
      CreateGroupChatByWebApiClient = 32,

      /// <summary>
      /// A session the user does not see (e.g. the conversation's control session).
      /// </summary>
      [EnumMemberAttribute]
      Hidden = 0x40,

      /// <summary>
      /// The session stays open on the server while no member is connected.
      /// </summary>
      [EnumMemberAttribute]
      Persistent = 0x80,
   } // enum IMSessionFlags
   #endregion enum IMSessionFlags
   #region enum IMSessionEventsResult
   /// <summary>
   /// Result of session events enabling.
   /// </summary>
   [DataContractAttribute]
   public enum IMSessionEventsResult : uint
   {
      /// <summary>
      /// Enabled session events successful.
      /// </summary>
      [EnumMemberAttribute]
      Success = 0,

      /// <summary>
      /// Enabled session events failed because of unregistered user.
      /// </summary>
      [EnumMemberAttribute]
      NotRegistered,

      /// <summary>
      /// Session events were already enabled.
      /// </summary>
      [EnumMemberAttribute]
      AlreadyEnabled,

      /// <summary>
      /// Enabling session events failed because of an error.
      /// </summary>
      [EnumMemberAttribute]
      Failed,
   } // enum IMSessionEventsResult
   #endregion enum IMSessionEventsResult
   #region enum IMClientState
   /// <summary>
   /// State of the end-points of a client.
   /// </summary>
   [FlagsAttribute]
   public enum IMClientState : uint
   {
      /// <summary>
      /// No endpoints registered
      /// </summary>
      NoEndpoints = 0,

      /// <summary>
      /// One ore more endpoints registered
      /// </summary>
      HasEndpoints = 1,

      /// <summary>
      /// One ore more endpoints registered state DND
      /// </summary>
      HasActiveEndpoint = 2,

      /// <summary>
      /// This endpoint is a local registered one.
      /// </summary>
      HasLocalEndpoint = 4,

      /// <summary>
      /// This endpoint is a local registered one and is in DND state.
      /// </summary>
      HasLocalActiveEndpoint = 8,
   } // enum IMClientState
   #endregion enum IMClientState
   #region enum IMInstanceUsage
   /// <summary>
   /// Specifies the usage of an instance that has registered at the server.
   /// </summary>
   [DataContractAttribute]
   public enum IMInstanceUsage : int
   {
      /// <summary>
      /// An unknown instance usage.
      /// </summary>
      [EnumMemberAttribute]
      Unknown = 0,

      /// <summary>
      /// The instance has registered via the IMServices WebApi
      /// </summary>
      [EnumMemberAttribute]
      WebApi
   } // enum IMInstanceUsage
   #endregion enum IMInstanceUsage
   #region enum IMSendMessageProtocol
   /// <summary>
   /// Protocol with that a message should be/has been delivered.
   /// </summary>
   [DataContractAttribute]
   public enum IMSendMessageProtocol : uint
   {
      /// <summary>
      /// An unknown protocol.
      /// </summary>
      [EnumMemberAttribute]
      Unknown = 0,

      /// <summary>
      /// Internal phone message.
      /// </summary>
      [EnumMemberAttribute]
      Internal,

      /// <summary>
      /// sip im message.
      /// </summary>
      [EnumMemberAttribute]
      SIP,

      /// <summary>
      /// xmpp message
      /// </summary>
      [EnumMemberAttribute]
      XMPP,
   } // enum IMSendMessageProtocol
   #endregion enum IMSendMessageProtocol
   #region enum IMMessageState
   /// <summary>
   /// Sending state of the message from user
   /// </summary>
   [DataContractAttribute]
   public enum IMMessageState : uint
   {
      /// <summary>
      /// Undefined state.
      /// </summary>
      [EnumMemberAttribute]
      Unknown = 0,

      /// <summary>
      /// Message was sucessfully uploaded to clients in state registerd and received, other is maybe in sync during login
      /// </summary>
      [EnumMemberAttribute]
      Sent,

      /// <summary>
      /// Messages uploaded to all receivers that are reachable, state must be requested from user manually
      /// </summary>
      [EnumMemberAttribute]
      Failed_SomeMembersNotReachable,

      /// <summary>
      /// When one or more members are not registered when sending a message (also any own client instance)
      /// </summary>
      [EnumMemberAttribute]
      Failed_MembersNotRegistered,

      /// <summary>
      /// General exception from server (broadcast read/write, ...)
      /// </summary>
      [EnumMemberAttribute]
      Failed_Exception,

      /// <summary>
      /// While sending a message every client that is registered at the IM Server increments the count of notifies.
      /// This count is fetched when sending the message is finished and the IM Server sets this state when the count is zero.
      /// Currently this is only supported for SIP or XMPP clients.
      /// When a message is sent to a local or Internal-Managed client this value is set to Sent. The server should not have to wait until the InternalManaged-clients have sent
      /// their mail inbox updates and count of inbox updates updated.
      /// </summary>
      [EnumMemberAttribute]
      Noticed,

      /// <summary>
      /// Flag confirms the noticed state.
      /// </summary>
      [EnumMemberAttribute]
      NotNoticed,
   } // enum IMMessageState
   #endregion enum IMMessageState
   #region enum IMAttachmentState
   /// <summary>
   /// States of an attachment to signal if it is okay or has been deleted.
   /// </summary>
   [DataContractAttribute]
   [FlagsAttribute]
   public enum IMAttachmentState : uint
   {
      /// <summary>
      /// Unknown attachment state.
      /// </summary>
      [EnumMemberAttribute]
      Unknown = 0,

      /// <summary>
      /// Attachment was successfully uploaded to the storage cluster.
      /// </summary>
      [EnumMemberAttribute]
      Uploaded = 1,

      /// <summary>
      /// Attachment was deleted from the storage cluster.
      /// </summary>
      [EnumMemberAttribute]
      Deleted = 2,
   } // enum IMAttachmentState
   #endregion enum IMAttachmentState
}
