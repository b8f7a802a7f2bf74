namespace CALBEREL.Atlas.IM
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.ServiceModel;
   using System.Threading.Tasks;
   using CALBEREL.Atlas.Connection;

   /// <summary>
   /// Service interface class
   /// </summary>
   [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IIMClientCallbackContract))]
   [ATContract(typeof(IIMClientContract), null, CallbackContract = typeof(IIMClientCallbackContract))]
   #region ServiceKnownType
   [ServiceKnownType(typeof(ATUri))]
   [ServiceKnownType(typeof(IMRegistration))]
   [ServiceKnownType(typeof(IMSessionInfo))]
   [ServiceKnownType(typeof(IMMessage))]
   [ServiceKnownType(typeof(IMAttachment))]
   [ServiceKnownType(typeof(IMClientConfig))]
   [ServiceKnownType(typeof(IMSendMessageInfo))]
   #endregion ServiceKnownType
   [ATWcfShieldExceptions(true, true)]
   public interface IIMClientContract
   {
      #region Connection
      /// <summary>
      /// Connect to the IM service
      /// </summary>
      void Connect();
      #endregion Connection
      #region ClientConnection
      /// <summary>
      /// The users registers itself at the system.
      /// </summary>
      /// <param name="a_user">XPhone Phone User endpoint/identifier (Account Id)</param>
      /// <param name="a_nick">Nick of the XPhone Phone-User</param>
      /// <param name="a_initialState">Initial IM state (Registered, DND)</param>
      /// <param name="a_channels">Channels that should be supported (Chat, DesktopSharing). It's possible to register both channels or the ImContact will only return the nick, when none channel are set.</param>
      /// <returns>user endpoint and registered channels</returns>
      /// <remarks>
      /// Throws an exception when
      ///		called for a user who's already registered
      ///		can't subscribe to the user state
      /// When the IM-Service receives an unregistered state world update for this user, it re-registers it automatically.
      /// When the user goes offline or is not reachable for a specified timespan, the server unregisters him automatically.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.Register")]
      Tuple<ATUri, IMChannels> Register(ATUri a_user, string a_nick, IMState a_initialState = IMState.Registered, IMChannels a_channels = IMChannels.Chat, Int32 a_initialPriority = 0);

      /// <summary>
      /// The users registers itself at the system.
      /// </summary>
      /// <param name="a_user">XPhone Phone User endpoint/identifier (Account Id)</param>
      /// <param name="a_nick">Nick of the XPhone Phone-User</param>
      /// <param name="a_initialState">Initial IM state (Registered, DND)</param>
      /// <param name="a_channels">Channels that should be supported (Chat, DesktopSharing). It's possible to register both channels or the ImContact will only return the nick, when none channel are set.</param>
      /// <param name="a_reconnectEndpoint">Endpoint for reconnection state machine.</param>
      /// <returns>user endpoint and registered channels</returns>
      /// <remarks>
      /// Throws an exception when
      ///		called for a user who's already registered
      ///		can't subscribe to the user state
      /// When the IM-Service receives an unregistered state world update for this user, it re-registers it automatically.
      /// When the user goes offline or is not reachable for a specified timespan, the server unregisters him automatically.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.RegisterEndpoint")]
      Tuple<ATUri, IMChannels> Register(ATUri a_user, string a_nick, IMState a_initialState, IMChannels a_channels, Int32 a_initialPriority, ATUri a_reconnectEndpoint);

      /// <summary>
      /// Unregister logged in user at the im server.
      /// </summary>
      [OperationContract(Name = "IIMClientContract.Unregister")]
      void Unregister();

      /// <summary>
      /// Get the registration state of user and his end-points.
      /// </summary>
      /// <param name="a_user">User which registration state should be fetched.</param>
      /// <param name="a_userState">List of registrations from the server</param>
      /// <param name="a_registrations">List of registrations from the server</param>
      /// <returns>registration state</returns>
      /// <remarks>
      /// Throws an exception when
      ///		can not access database
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.GetState")]
      void GetState(ATUri a_user, out IMState a_userState, out List<IMRegistration> a_registrations);

      /// <summary>
      /// Set new state of the user.
      /// </summary>
      /// <param name="a_user">XPhone Phone User endpoint</param>
      /// <param name="a_userState">New user state</param>
      /// <remarks>
      /// Throws an exception when
      ///		can not access database
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.SetState")]
      void SetState(ATUri a_user, IMState a_userState);

      /// <summary>
      /// Changes the available channels of the user end-point, e.g. the chat or video capabilities.
      /// </summary>
      /// <param name="a_endpoint">XPhone Phone User end-point</param>
      /// <param name="a_channels">New user channels</param>
      /// <returns>The valid channels for the end-point.</returns>
      [OperationContract(Name = "IIMClientContract.SetChannels")]
      IMChannels SetChannels(ATUri a_endpoint, IMChannels a_channels);

      /// <summary>
      /// Sets the priority of the user end-point.
      /// </summary>
      /// <param name="a_endpoint">XPhone Phone User end-point</param>
      /// <param name="a_priority">Priority of the endpoint(with highest priority).</param>
      /// <remarks>
      /// On client connect, the system generates a randomly priority, so the priority of the clients are different.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.SetPriority")]
      void SetPriority(ATUri a_endpoint, int a_priority);

      /// <summary>
      /// Enables callbacks to report new world states to the specified user
      /// </summary>
      /// <param name="a_user">XPhone Phone User endpoint</param>
      /// <param name="a_stateChange">Enable state change event</param>
      /// <param name="a_registrationChange">Enable state registration change event</param>
      /// <returns>Real enabled account. Endpoints are ignored and removed from account id</returns>
      [OperationContract(Name = "IIMClientContract.EnableOnStateChanged")]
      ATUri EnableOnStateChanged(ATUri a_user, bool a_stateChange, bool a_registrationChange);
      #endregion ClientConnection
      #region ClientSessions
      /// <summary>
      /// Creates a new chat session with the specified remote members (One, Many or none) and sends the passed message to this target list.
      /// When the target list is empty, no message can be sent and this parameter is ignored.
      /// </summary>
      /// <param name="a_members">List of members or none. The user itself is not required to be in this list but is implicitly added, the user will be excluded when added. Is refferd as owner.</param>
      /// <param name="a_channel">Session Channel</param>
      /// <param name="a_subject">Subject of the group session or better a description</param>
      /// <param name="a_message">Optional initial Text to be sent in UTF-8</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_sessionFlags">Flags to define the kind of session.</param>
      /// <param name="a_mergeToMUC">Parameter to create a group chat, when the given list of users consists of more than three members. When it's not empty, someone can react on more than one message.</param>
      /// <param name="a_sessionTimeout">
      /// Session timeout in milliseconds. Timeout is overwritten in case of chat with multiple endpoints for one chat user.
      /// Can be used to create a start timeout than a next timeout of another message. Default is 30 seconds.
      /// </param>
      /// <param name="a_tag">Tag of the new session.</param>
      /// <returns>Tuple with session id, Status of each single user and message id.</returns>
      /// <remarks>
      /// Returns:
      ///		The message number of the sent message.
      /// Remarks:
      ///		Throws an exception when
      ///		The creator is unknown
      ///		An owner id already used for an active conference.
      ///		The method could not create a new session at the remote client
      ///		Can not upload the message (while sending they may occur some other errors)
      /// After the creation of a session the remote client get a invitation for the session. During invitation there is maybe an error:
      /// 1. Client is not registered: The server tries to wake up the client with a wake up message to register itself. After retry some times the server gives up and returns an error to the creator.
      /// 2. Client could not be instanced: The server retries number times with a timeout to invite the client. After retrying the confirm the server checks if the
      ///    error was intended and returns an error or ignores the error.
      /// One-To-One: When the remote client fails, the session is closed.
      /// Conference: When there are more than three total participants, creating a conference is required (MUC). The chat will be instanced when all members have accepted
      ///    the session, when one fails (Reject, No answer, timeout) the creator will be informed about the failed client. When the client continues after the rejection
      ///    message, we react like 1. When the client continues after a timeout, we return an error to the session creator.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.CreateSessionAsync")]
      Task<Tuple<DateTime, List<Tuple<ATUri, IMChatState>>, Int64, IMMessageState>> CreateSessionAsync(List<ATUri> a_members, IMChannels a_channel, string a_subject, string a_message, IMMessageFlags a_messageFlags, IMSessionFlags a_sessionFlags, List<DateTime> a_mergeToMUC, TimeSpan? a_sessionTimeout, string a_tag);

      /// <summary>
      /// Creates a new chat session with the specified remote members (One, Many or none) and sends the passed message to this target list.
      /// When the target list is empty, no message can be sent and this parameter is ignored.
      /// </summary>
      /// <param name="a_members">List of members or none. The user itself is not required to be in this list but is implicitly added, the user will be excluded when added. Is refferd as owner.</param>
      /// <param name="a_channel">Session Channel</param>
      /// <param name="a_subject">Subject of the group session or better a description</param>
      /// <param name="a_message">Optional initial Text to be sent in UTF-8</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_sessionFlags">Flags to define the kind of session.</param>
      /// <param name="a_mergeToMUC">Parameter to create a group chat, when the given list of users consists of more than three members. When it's not empty, someone can react on more than one message.</param>
      /// <param name="a_sessionTimeout">
      /// Session timeout in milliseconds. Timeout is overwritten in case of chat with multiple endpoints for one chat user.
      /// Can be used to create a start timeout than a next timeout of another message. Default is 30 seconds.
      /// </param>
      /// <param name="a_tag">Tag of the new session.</param>
      /// <param name="a_key">Optional unique key that can be used by the session creator to assign the new session id.</param>
      /// <returns>Tuple with session id, Status of each single user and message id.</returns>
      /// <remarks>
      /// Returns:
      ///		The message number of the sent message.
      /// Remarks:
      ///		Throws an exception when
      ///		The creator is unknown
      ///		An owner id already used for an active conference.
      ///		The method could not create a new session at the remote client
      ///		Can not upload the message (while sending they may occur some other errors)
      /// After the creation of a session the remote client get a invitation for the session. During invitation there is maybe an error:
      /// 1. Client is not registered: The server tries to wake up the client with a wake up message to register itself. After retry some times the server gives up and returns an error to the creator.
      /// 2. Client could not be instanced: The server retries number times with a timeout to invite the client. After retrying the confirm the server checks if the
      ///    error was intended and returns an error or ignores the error.
      /// One-To-One: When the remote client fails, the session is closed.
      /// Conference: When there are more than three total participants, creating a conference is required (MUC). The chat will be instanced when all members have accepted
      ///    the session, when one fails (Reject, No answer, timeout) the creator will be informed about the failed client. When the client continues after the rejection
      ///    message, we react like 1. When the client continues after a timeout, we return an error to the session creator.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.CreateSessionAsyncWithKey")]
      Task<Tuple<DateTime, List<Tuple<ATUri, IMChatState>>, Int64, IMMessageState>> CreateSessionAsync(List<ATUri> a_members, IMChannels a_channel, string a_subject, string a_message, IMMessageFlags a_messageFlags, IMSessionFlags a_sessionFlags, List<DateTime> a_mergeToMUC, TimeSpan? a_sessionTimeout, string a_tag, string a_key);

      /// <summary>
      /// Creates a new chat session with the specified remote members (One, Many or none) and sends the passed message to this target list.
      /// When the target list is empty, no message can be sent and this parameter is ignored.
      /// </summary>
      /// <param name="a_members">List of members or none. The user itself is not required to be in this list but is implicitly added, the user will be excluded when added. Is refferd as owner.</param>
      /// <param name="a_channel">Session Channel</param>
      /// <param name="a_subject">Subject of the group session or better a description</param>
      /// <param name="a_message">Optional initial Text to be sent in UTF-8</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_sessionFlags">Flags to define the kind of session.</param>
      /// <param name="a_mergeToMUC">Parameter to create a group chat, when the given list of users consists of more than three members. When it's not empty, someone can react on more than one message.</param>
      /// <param name="a_sessionTimeout">
      /// Session timeout in milliseconds. Timeout is overwritten in case of chat with multiple endpoints for one chat user.
      /// Can be used to create a start timeout than a next timeout of another message. Default is 30 seconds.
      /// </param>
      /// <param name="a_tag">Tag of the new session.</param>
      /// <param name="a_key">Optional unique key that can be used by the session creator to assign the new session id.</param>
      /// <param name="a_attachments">Collection of attachments that should be uploaded.</param>
      /// <returns>Tuple with session id, Status of each single user and message id.</returns>
      /// <remarks>
      /// Returns:
      ///		The message number of the sent message.
      /// Remarks:
      ///		Throws an exception when
      ///		The creator is unknown
      ///		An owner id already used for an active conference.
      ///		The method could not create a new session at the remote client
      ///		Can not upload the message (while sending they may occur some other errors)
      /// After the creation of a session the remote client get a invitation for the session. During invitation there is maybe an error:
      /// 1. Client is not registered: The server tries to wake up the client with a wake up message to register itself. After retry some times the server gives up and returns an error to the creator.
      /// 2. Client could not be instanced: The server retries number times with a timeout to invite the client. After retrying the confirm the server checks if the
      ///    error was intended and returns an error or ignores the error.
      /// One-To-One: When the remote client fails, the session is closed.
      /// Conference: When there are more than three total participants, creating a conference is required (MUC). The chat will be instanced when all members have accepted
      ///    the session, when one fails (Reject, No answer, timeout) the creator will be informed about the failed client. When the client continues after the rejection
      ///    message, we react like 1. When the client continues after a timeout, we return an error to the session creator.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.CreateSessionAsyncWithAttachment")]
      Task<Tuple<DateTime, List<Tuple<ATUri, IMChatState>>, Int64, IMMessageState>> CreateSessionAsync(List<ATUri> a_members, IMChannels a_channel, string a_subject, string a_message, IMMessageFlags a_messageFlags, IMSessionFlags a_sessionFlags, List<DateTime> a_mergeToMUC, TimeSpan? a_sessionTimeout, string a_tag, string a_key, IMAttachment[] a_attachments);

      /// <summary>
      /// Creates a new chat session with the specified remote members (One, Many or none) and sends the passed message to this target list.
      /// When the target list is empty, no message can be sent and this parameter is ignored.
      /// </summary>
      /// <param name="a_members">List of members or none. The user itself is not required to be in this list but is implicitly added, the user will be excluded when added. Is refferd as owner.</param>
      /// <param name="a_channel">Session Channel</param>
      /// <param name="a_subject">Subject of the group session or better a description</param>
      /// <param name="a_message">Optional initial Text to be sent in UTF-8</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_sessionFlags">Flags to define the kind of session.</param>
      /// <param name="a_mergeToMUC">Parameter to create a group chat, when the given list of users consists of more than three members. When it's not empty, someone can react on more than one message.</param>
      /// <param name="a_sessionTimeout">
      /// Session timeout in milliseconds. Timeout is overwritten in case of chat with multiple endpoints for one chat user.
      /// Can be used to create a start timeout than a next timeout of another message. Default is 30 seconds.
      /// </param>
      /// <param name="a_tag">Tag of the new session.</param>
      /// <param name="a_key">Optional unique key that can be used by the session creator to assign the new session id.</param>
      /// <param name="a_attachments">Collection of attachments that should be uploaded.</param>
      /// <param name="a_messageKey">Optional unique key that can be used by the session creator to assign the new message id.</param>
      /// <returns>Tuple with session id, Status of each single user and message id.</returns>
      /// <remarks>
      /// Returns:
      ///		The message number of the sent message.
      /// Remarks:
      ///		Throws an exception when
      ///		The creator is unknown
      ///		An owner id already used for an active conference.
      ///		The method could not create a new session at the remote client
      ///		Can not upload the message (while sending they may occur some other errors)
      /// After the creation of a session the remote client get a invitation for the session. During invitation there is maybe an error:
      /// 1. Client is not registered: The server tries to wake up the client with a wake up message to register itself. After retry some times the server gives up and returns an error to the creator.
      /// 2. Client could not be instanced: The server retries number times with a timeout to invite the client. After retrying the confirm the server checks if the
      ///    error was intended and returns an error or ignores the error.
      /// One-To-One: When the remote client fails, the session is closed.
      /// Conference: When there are more than three total participants, creating a conference is required (MUC). The chat will be instanced when all members have accepted
      ///    the session, when one fails (Reject, No answer, timeout) the creator will be informed about the failed client. When the client continues after the rejection
      ///    message, we react like 1. When the client continues after a timeout, we return an error to the session creator.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.CreateSessionAsyncWithMessageKey")]
      Task<Tuple<DateTime, List<Tuple<ATUri, IMChatState>>, Int64, IMMessageState>> CreateSessionAsync(List<ATUri> a_members, IMChannels a_channel, string a_subject, string a_message, IMMessageFlags a_messageFlags, IMSessionFlags a_sessionFlags, List<DateTime> a_mergeToMUC, TimeSpan? a_sessionTimeout, string a_tag, string a_key, IMAttachment[] a_attachments, string a_messageKey);

      /// <summary>
      /// Creates a new chat session with the specified remote members (One, Many or none) and sends the passed message to this target list.
      /// When the target list is empty, no message can be sent and this parameter is ignored.
      /// </summary>
      /// <param name="a_members">List of members or none. The user itself is not required to be in this list but is implicitly added, the user will be excluded when added. Is refferd as owner.</param>
      /// <param name="a_channel">Session Channel</param>
      /// <param name="a_subject">Subject of the group session or better a description</param>
      /// <param name="a_message">Optional initial Text to be sent in UTF-8</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_sessionFlags">Flags to define the kind of session.</param>
      /// <param name="a_mergeToMUC">Parameter to create a group chat, when the given list of users consists of more than three members. When it's not empty, someone can react on more than one message.</param>
      /// <param name="a_sessionTimeout">
      /// Session timeout in milliseconds. Timeout is overwritten in case of chat with multiple endpoints for one chat user.
      /// Can be used to create a start timeout than a next timeout of another message. Default is 30 seconds.
      /// </param>
      /// <param name="a_tag">Tag of the new session.</param>
      /// <param name="a_key">Optional unique key that can be used by the session creator to assign the new session id.</param>
      /// <param name="a_attachments">Collection of attachments that should be uploaded.</param>
      /// <param name="a_messageKey">Optional unique key that can be used by the session creator to assign the new message id.</param>
      /// <returns>Session Id, Status of each single user and message Id.</returns>
      /// <remarks>
      /// Returns:
      ///		The message number of the sent message.
      /// Remarks:
      ///		Throws an exception when
      ///		The creator is unknown
      ///		An owner id already used for an active conference.
      ///		The method could not create a new session at the remote client
      ///		Can not upload the message (while sending they may occur some other errors)
      /// After the creation of a session the remote client get a invitation for the session. During invitation there is maybe an error:
      /// 1. Client is not registered: The server tries to wake up the client with a wake up message to register itself. After retry some times the server gives up and returns an error to the creator.
      /// 2. Client could not be instanced: The server retries number times with a timeout to invite the client. After retrying the confirm the server checks if the
      ///    error was intended and returns an error or ignores the error.
      /// One-To-One: When the remote client fails, the session is closed.
      /// Conference: When there are more than three total participants, creating a conference is required (MUC). The chat will be instanced when all members have accepted
      ///    the session, when one fails (Reject, No answer, timeout) the creator will be informed about the failed client. When the client continues after the rejection
      ///    message, we react like 1. When the client continues after a timeout, we return an error to the session creator.
      /// </remarks>
      [OperationContract(Name = "IIMClientContract.CreateSessionExAsync")]
      Task<Tuple<DateTime, List<Tuple<ATUri, IMChatState>>, IMSendMessageInfo>> CreateSessionExAsync(List<ATUri> a_members, IMChannels a_channel, string a_subject, string a_message, IMMessageFlags a_messageFlags, IMSessionFlags a_sessionFlags, List<DateTime> a_mergeToMUC, TimeSpan? a_sessionTimeout, string a_tag, string a_key, IMAttachment[] a_attachments, string a_messageKey);

      /// <summary>
      /// Initialize a chat session in case of already exists.
      /// </summary>
      /// <param name="a_sessionId">Id of the target chat session</param>
      /// <returns>Session info</returns>
      [OperationContract(Name = "IIMClientContract.OpenSessionAsync")]
      Task<IMSessionInfo> OpenSessionAsync(DateTime a_sessionId);

      /// <summary>
      /// This method is used to accept an incoming session. When receiving a SessionCreated event. This must either be accepted or rejected by the client. When
      /// the call was rejected the call may also fail to close immediately: e.g. when disconnected or a session timeout...
      /// </summary>
      /// <param name="a_sessionId">Session being accepted</param>
      /// <returns>valid task</returns>
      [OperationContract(Name = "IIMClientContract.AcceptSessionAsync")]
      Task AcceptSessionAsync(DateTime a_sessionId);

      /// <summary>
      /// This method closes a chat session that has been accepted before (this is the same method to reject a chat even if AcceptSession was not called yet)
      /// </summary>
      /// <param name="a_sessionId">Session being closed.</param>
      /// <returns>valid task</returns>
      [OperationContract(Name = "IIMClientContract.CloseSessionAsync")]
      Task CloseSessionAsync(DateTime a_sessionId);

      /// <summary>
      /// Gets the the chat states of all participants of a session including the session user
      /// </summary>
      /// <param name="a_sessionId">Id of the session that should be closed.</param>
      /// <returns>List of member with end-points (if announced) and their chat state</returns>
      [OperationContract(Name = "IIMClientContract.GetSessionState")]
      Dictionary<ATUri, Tuple<IMChatState, string>> GetSessionState(DateTime a_sessionId);

      /// <summary>
      /// Gets the the chat states of all participants of a session including the session user
      /// </summary>
      /// <param name="a_sessionId">Id of the session that should be closed.</param>
      /// <returns>List of member with end-points and their chat state and member with their own chat state</returns>
      [OperationContract(Name = "IIMClientContract.GetSessionStateEx")]
      Tuple<List<Tuple<ATUri, IMChatState, string>>, Dictionary<ATUri, IMChatState>> GetSessionStateEx(DateTime a_sessionId);

      /// <summary>
      /// Used to state of the own chat session.
      /// </summary>
      /// <param name="a_sessionId">Id of the session to use</param>
      /// <param name="a_state">Activity state of the chat</param>
      /// <returns>Returns the real set state.</returns>
      [OperationContract(Name = "IIMClientContract.SetSessionStateAsync")]
      Task<IMChatState> SetSessionStateAsync(DateTime a_sessionId, IMChatState a_state);

      /// <summary>
      /// This method is used to send a new message to all members of the session.
      /// Messages are uploaded before they are send. Uploaded messages are stored in the message history3. In the case the recipient are logged off, the recipient fetches all missing
      /// messages on client connect. When all recipients are connected when sending the message and the send process fails, the remote clients also fetch all missing
      /// messages to ensure that the client has the same message range.
      /// </summary>
      /// <param name="a_sessionId">Session that this message should be appended to</param>
      /// <param name="a_message">Utf-8 coded content of the message</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <returns>Task with message id and send status.</returns>
      [OperationContract(Name = "IIMClientContract.SendMessageAsync")]
      Task<Tuple<Int64, IMMessageState>> SendMessageAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags);

      /// <summary>
      /// This method is used to send a new message to all members of the session.
      /// Messages are uploaded before they are send. Uploaded messages are stored in the message history3. In the case the recipient are logged off, the recipient fetches all missing
      /// messages on client connect. When all recipients are connected when sending the message and the send process fails, the remote clients also fetch all missing
      /// messages to ensure that the client has the same message range.
      /// </summary>
      /// <param name="a_sessionId">Session that this message should be appended to</param>
      /// <param name="a_message">Utf-8 coded content of the message</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_attachments">Collection of attachments that should be uploaded.</param>
      /// <returns>Task with message id and send status.</returns>
      [OperationContract(Name = "IIMClientContract.SendMessage2Async")]
      Task<Tuple<Int64, IMMessageState>> SendMessageAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, IMAttachment[] a_attachments);

      /// <summary>
      /// This method is used to send a new message to all members of the session.
      /// Messages are uploaded before they are send. Uploaded messages are stored in the message history3. In the case the recipient are logged off, the recipient fetches all missing
      /// messages on client connect. When all recipients are connected when sending the message and the send process fails, the remote clients also fetch all missing
      /// messages to ensure that the client has the same message range.
      /// </summary>
      /// <param name="a_sessionId">Session that this message should be appended to</param>
      /// <param name="a_message">Utf-8 coded content of the message</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_attachments">Collection of attachments that should be uploaded.</param>
      /// <param name="a_key">Optional unique key that can be used by the session creator to assign the new message id.</param>
      /// <returns>Task with message id and send status.</returns>
      [OperationContract(Name = "IIMClientContract.SendMessage3Async")]
      Task<Tuple<Int64, IMMessageState>> SendMessageAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, IMAttachment[] a_attachments, string a_key);

      /// <summary>
      /// This method is used to send a new message to all members of the session.
      /// Messages are uploaded before they are send. Uploaded messages are stored in the message history3. In the case the recipient are logged off, the recipient fetches all missing
      /// messages on client connect. When all recipients are connected when sending the message and the send process fails, the remote clients also fetch all missing
      /// messages to ensure that the client has the same message range.
      /// </summary>
      /// <param name="a_sessionId">Session that this message should be appended to</param>
      /// <param name="a_message">Utf-8 coded content of the message</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_attachments">Collection of attachments that should be uploaded.</param>
      /// <param name="a_key">Optional unique key that can be used by the session creator to assign the new message id.</param>
      /// <returns>List of member with end-points and announced rege.</returns>
      [OperationContract(Name = "IIMClientContract.SendMessageExAsync")]
      Task<IMSendMessageInfo> SendMessageExAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, IMAttachment[] a_attachments, string a_key);

      /// <summary>
      /// This method is used to send a new message to all members of the session.
      /// Messages are uploaded before they are send. Uploaded messages are stored in the message history3. In the case the recipient are logged off, the recipient fetches all missing
      /// messages on client connect. When all recipients are connected when sending the message and the send process fails, the remote clients also fetch all missing
      /// messages to ensure that the client has the same message range.
      /// </summary>
      /// <param name="a_sessionId">Session that this message should be appended to</param>
      /// <param name="a_message">Utf-8 coded content of the message</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_members">List of target members to which the message should be sent.</param>
      /// <returns>Id of the uploaded message</returns>
      [OperationContract(Name = "IIMClientContract.SendMessageToAsync")]
      Task<Tuple<Int64, IMMessageState>> SendMessageToAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, List<ATUri> a_members);

      /// <summary>
      /// This method is used to send a new message to all members of the session.
      /// Messages are uploaded before they are send. Uploaded messages are stored in the message history3. In the case the recipient are logged off, the recipient fetches all missing
      /// messages on client connect. When all recipients are connected when sending the message and the send process fails, the remote clients also fetch all missing
      /// messages to ensure that the client has the same message range.
      /// </summary>
      /// <param name="a_sessionId">Session that this message should be appended to</param>
      /// <param name="a_message">Utf-8 coded content of the message</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_members">List of target members to which the message should be sent.</param>
      /// <param name="a_attachments">Collection of attachments, maybe there maybe are already uploaded.</param>
      /// <returns>Id and send state of the uploaded message.</returns>
      [OperationContract(Name = "IIMClientContract.SendMessageTo2Async")]
      Task<Tuple<Int64, IMMessageState>> SendMessageToAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, List<ATUri> a_members, IMAttachment[] a_attachments);

      /// <summary>
      /// This method is used to send a new message to all members of the session.
      /// Messages are uploaded before they are send. Uploaded messages are stored in the message history3. In the case the recipient are logged off, the recipient fetches all missing
      /// messages on client connect. When all recipients are connected when sending the message and the send process fails, the remote clients also fetch all missing
      /// messages to ensure that the client has the same message range.
      /// </summary>
      /// <param name="a_sessionId">Session that this message should be appended to</param>
      /// <param name="a_message">Utf-8 coded content of the message</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_members">List of target members to which the message should be sent.</param>
      /// <param name="a_attachments">Collection of attachments, maybe there maybe are already uploaded.</param>
      /// <returns>List of member with end-points and announced rege.</returns>
      [OperationContract(Name = "IIMClientContract.SendMessageToExAsync")]
      Task<IMSendMessageInfo> SendMessageToExAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, List<ATUri> a_members, IMAttachment[] a_attachments);

      /// <summary>
      /// Returns the infos of the messages from the [a_firstMessage, a_lastMessage] range.
      /// </summary>
      /// <param name="a_sessionId">Id of the session from that the messages should be returned.</param>
      /// <param name="a_firstMessage">The id of the first message. Gets the first message of the history when empty.</param>
      /// <param name="a_lastMessage">The id of the last message. Gets the last message of the history when empty.</param>
      /// <param name="a_count">Count of message from the messages (first, last] message range. The first message is not included.</param>
      /// <param name="a_firstMessageInfo">Message info of the first message.</param>
      /// <param name="a_lastMessageInfo">Message info of the last message.</param>
      [Obsolete("Aktuell ist das in der GUI nicht vorgesehen, daher braucht man auch diese Funktion nicht.")]
      [OperationContract(Name = "IIMClientContract.GetMessageInfos")]
      void GetMessageInfos(DateTime a_sessionId, Tuple<Int64?, DateTime?> a_firstMessage, Tuple<Int64?, DateTime?> a_lastMessage, out Int64 a_count, out Tuple<long, DateTime> a_firstMessageInfo, out Tuple<long, DateTime> a_lastMessageInfo);

      /// <summary>
      /// Returns the infos of the messages from the [a_firstMessage, a_lastMessage] range of all user's for [a_member] end-point.
      /// </summary>
      /// <param name="a_member">Member for witch the messages info should be fetched.</param>
      /// <param name="a_firstMessage">The id of the first message. Gets the first message of the history when empty.</param>
      /// <param name="a_lastMessage">The id of the last message. Gets the last message of the history when empty.</param>
      /// <param name="a_count">Count of message from the messages (first, last] message range. The first message is not included.</param>
      /// <param name="a_firstMessageInfo">Message info of the first message.</param>
      /// <param name="a_lastMessageInfo">Message info of the last message.</param>
      [Obsolete("Aktuell ist das in der GUI nicht vorgesehen, daher braucht man auch diese Funktion nicht.")]
      [OperationContract(Name = "IIMClientContract.GetMemberMessageInfos")]
      void GetMemberMessageInfos(ATUri a_member, Tuple<Int64?, DateTime?> a_firstMessage, Tuple<Int64?, DateTime?> a_lastMessage, out Int64 a_count, out Tuple<long, DateTime> a_firstMessageInfo, out Tuple<long, DateTime> a_lastMessageInfo);

      /// <summary>
      /// Gets the messages from the (first, last] message range. The first message is not included. It's possible to fetch all from the begin by set the first message id to zero.
      /// </summary>
      /// <param name="a_sessionId">Id of the session from that the messages should be returned.</param>
      /// <param name="a_firstMessage">The id of the first message. Gets the first message of the history when empty.</param>
      /// <param name="a_lastMessage">The id of the last message. Gets the last message of the history when empty.</param>
      /// <param name="a_maxCount">Maximum count of messages to return (Less or equal to zero to return all messages.</param>
      /// <returns>List of messages</returns>
      [OperationContract(Name = "IIMClientContract.GetMessagesAsync")]
      Task<Tuple<List<IMMessage>, Boolean>> GetMessagesAsync(DateTime a_sessionId, Tuple<Int64?, DateTime?> a_firstMessage, Tuple<Int64?, DateTime?> a_lastMessage, int a_maxCount);

      /// <summary>
      /// Gets the messages of the given member from the (first, last] message range.
      /// </summary>
      /// <param name="a_member">Member for which the messages should be returned.</param>
      /// <param name="a_firstMessage">The id of the first message. Gets the first message of the history when empty.</param>
      /// <param name="a_lastMessage">The id of the last message. Gets the last message of the history when empty.</param>
      /// <param name="a_maxCount">Maximum count of messages to return.</param>
      /// <returns>List of messages</returns>
      [OperationContract(Name = "IIMClientContract.GetMemberMessagesAsync")]
      Task<Tuple<List<IMMessage>, Boolean>> GetMemberMessagesAsync(ATUri a_member, Tuple<Int64?, DateTime?> a_firstMessage, Tuple<Int64?, DateTime?> a_lastMessage, int a_maxCount);

      /// <summary>
      /// Deletes all message of the session with the given id from the database.
      /// </summary>
      /// <param name="a_sessionId">Id of the session where the messages should be deleted.</param>
      [Obsolete("Der Nachrichtenverlauf wird aktuell nur serverseitig über das Journal-Module gelöscht, daher erstmal NotImplementedException werfen.")]
      [OperationContract(Name = "IIMClientContract.DeleteMessagesAsync")]
      Task DeleteMessagesAsync(DateTime a_sessionId);

      /// <summary>
      /// Deletes all messages from the given user's from all sessions.
      /// </summary>
      /// <param name="a_member">User's of which the messages should be deleted.</param>
      [Obsolete("Der Nachrichtenverlauf wird aktuell nur serverseitig über das Journal-Module gelöscht, daher erstmal NotImplementedException werfen.")]
      [OperationContract(Name = "IIMClientContract.DeleteMemberMessagesAsync")]
      Task DeleteMemberMessagesAsync(ATUri a_member);

      /// <summary>
      /// Adds users to the session. This will add users to a one-to-one chat session and convert it to a multi user chat (conference).
      /// </summary>
      /// <param name="a_sessionId">Id of the session in which the user should be added.</param>
      /// <param name="a_members">List of members or none.</param>
      /// <param name="a_message">Text message, displayed in the new created multi user chat</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_mergeToMUC">Parameter to create a group chat, when the given list of users consists of more than three members. When it's not empty, someone can react on more than one message.</param>
      /// <returns>Session Id, Status of each single user and message Id.</returns>
      /// <exception cref="IMMessageStateException">Sending initial member add message not fully success</exception>
      /// <exception cref="IMUserNotRegisteredException">Add message is pending because member is not registered</exception>
      [OperationContract(Name = "IIMClientContract.AddSessionMembersAsync")]
      Task<Tuple<List<Tuple<ATUri, IMChatState>>, Int64, IMMessageState>> AddSessionMembersAsync(DateTime a_sessionId, List<ATUri> a_members, string a_message, IMMessageFlags a_messageFlags, List<DateTime> a_mergeToMUC);

      /// <summary>
      /// Adds users to the session. This will add users to a one-to-one chat session and convert it to a multi user chat (conference).
      /// </summary>
      /// <param name="a_sessionId">Id of the session in which the user should be added.</param>
      /// <param name="a_members">List of members or none.</param>
      /// <param name="a_message">Text message, displayed in the new created multi user chat</param>
      /// <param name="a_messageFlags">Message content type</param>
      /// <param name="a_mergeToMUC">Parameter to create a group chat, when the given list of users consists of more than three members. When it's not empty, someone can react on more than one message.</param>
      /// <returns>Session Id, Status of each single user and message Id.</returns>
      /// <exception cref="IMMessageStateException">Sending initial member add message not fully success</exception>
      /// <exception cref="IMUserNotRegisteredException">Add message is pending because member is not registered</exception>
      [OperationContract(Name = "IIMClientContract.AddSessionMembersExAsync")]
      Task<Tuple<List<Tuple<ATUri, IMChatState>>, IMSendMessageInfo>> AddSessionMembersExAsync(DateTime a_sessionId, List<ATUri> a_members, string a_message, IMMessageFlags a_messageFlags, List<DateTime> a_mergeToMUC);

      /// <summary>
      /// Removes users from the session. When the session is an group chat (MUC) it will converted to an one-to-one chat when only one user remains.
      /// </summary>
      /// <param name="a_sessionId">Id of the session in which the user should be added.</param>
      /// <param name="a_members">List of members or none.</param>
      [OperationContract(Name = "IIMClientContract.RemoveSessionMembersAsync")]
      Task RemoveSessionMembersAsync(DateTime a_sessionId, List<ATUri> a_members);
      /// <summary>
      /// Gets the configuration of the client.
      /// </summary>
      /// <returns>Configuration of the client.</returns>
      [OperationContract(Name = "IIMClientContract.GetClientConfig")]
      IMClientConfig GetClientConfig();

      /// <summary>
      /// Changes the subject/description of the session.
      /// </summary>
      /// <param name="a_sessionId">Id of the session in which the user should be added.</param>
      /// <param name="a_subject">New subject, new created multi user chat</param>
      /// <returns>Code</returns>
      [OperationContract(Name = "IIMClientContract.SetSubjectAsync")]
      Task SetSubjectAsync(DateTime a_sessionId, String a_subject);

      /// <summary>
      /// Changes the tag/description of the session.
      /// </summary>
      /// <param name="a_sessionId">Id of the session in which the user should be added.</param>
      /// <param name="a_tag">New Tag, new created multi user chat</param>
      /// <returns>Code</returns>
      [OperationContract(Name = "IIMClientContract.SetTagAsync")]
      Task SetTagAsync(DateTime a_sessionId, String a_tag);

      /// <summary>
      /// Set message state
      /// </summary>
      /// <param name="a_sessionId">Id of the session that this message is appended to</param>
      /// <param name="a_messageId">Message Id</param>
      /// <param name="a_messageState">State of the message</param>
      /// <returns>valid task</returns>
      [OperationContract(Name = "IIMClientContract.SetMessageStateAsync")]
      Task SetMessageStateAsync(DateTime a_sessionId, Int64 a_messageId, IMMessageState a_messageState);

      /// <summary>
      /// Returns the session info of the given session. 
      /// </summary>
      /// <param name="a_sessionId">Session to get the info from</param>
      /// <returns>Requested session info.</returns>
      [OperationContract(Name = "IIMClientContract.GetSessionInfo")]
      IMSessionInfo GetSessionInfo(DateTime a_sessionId);

      /// <summary>
      /// Returns session events that were been triggered in the past, when the client didn't received the
      /// message about the creation or change reason of a session (because of a disconrnection or something else).
      /// </summary>
      [OperationContract(Name = "IIMClientContract.EnableSessionEvents")]
      void EnableSessionEvents();

      /// <summary>
      /// Enables callbacks to report new world states to the specified user
      /// </summary>
      /// <param name="a_channels">Channels for that the state changes should be enabled.</param>
      /// <returns>List of changes of remote user's and this user.</returns>
      [OperationContract(Name = "IIMClientContract.EnableOnClientStateChanged")]
      List<Tuple<DateTime, IMChannels, List<Tuple<ATUri, Boolean>>, ATUri>> EnableOnClientStateChanged(IMChannels a_channels);

      /// <summary>
      /// Gets the state of the attachment with the given id.
      /// </summary>
      /// <param name="a_guid">Id of the attachment.</param>
      /// <returns>State of the attachment.</returns>
      [OperationContract(Name = "IIMClientContract.GetAttachmentState")]
      IMAttachmentState GetAttachmentState(Guid a_guid);
      #endregion ClientSessions
   } // interface IIMClientContract
}
