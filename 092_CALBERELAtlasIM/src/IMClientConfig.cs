using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Configuration data for Instant Messages.
    /// </summary>
    [DataContract]
    public class IMClientConfig :
        IExtensibleDataObject
    {
        #region Default Values

        /// <summary>
        /// Default for ComposingTimeout; the parameterless constructor copies every default here
        /// into the matching property.
        /// </summary>
        private static TimeSpan DefaultComposingTimeout = TimeSpan.FromSeconds(12);

        /// <summary>
        /// Three minutes, written out in seconds.
        /// </summary>
        private static TimeSpan DefaultActiveTimeout = TimeSpan.FromSeconds(180); // 3 * 60

        /// <summary>Timeout for any channel except 1:1 chat.</summary>
        private static TimeSpan DefaultSessionTimeoutAnyChannel = TimeSpan.FromSeconds(20);

        /// <summary>Timeout for 1:1 chat if setting is enabled to display toast and hide any other windows.</summary>
        private static TimeSpan DefaultSessionTimeoutChat1To1ToastShowAndHide = TimeSpan.FromSeconds(20);

        /// <summary>Timeout for 1:1 chat if setting is enabled to only display toast if no application is in front.</summary>
        private static TimeSpan DefaultSessionTimeoutChat1To1ToastShow = TimeSpan.FromHours(10);

        /// <summary>
        /// Zero is handled by GetSessionStartingTimeout, which then falls back to the starting
        /// timeout for its branch instead of passing zero through.
        /// </summary>
        private static TimeSpan DefaultSessionTimeoutChat1ToN = TimeSpan.Zero;

        /// <summary>Starting timeout for 1:1 chat if setting is enabled to display toast and hide any other windows.</summary>
        private static TimeSpan DefaultSessionStartingTimeoutToastShowAndHide = TimeSpan.FromSeconds(20);

        /// <summary>Starting timeout for 1:1 chat if setting is enabled to only display toast if no application is in front.</summary>
        private static TimeSpan DefaultSessionStartingTimeoutToastShow = TimeSpan.FromHours(10);

        /// <summary>
        /// Default for NotNoticedTimeout.
        /// </summary>
        private static TimeSpan DefaultNotNoticedTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Default for NoticedUpdateCycle.
        /// </summary>
        private static TimeSpan DefaultNoticedUpdateCycle = TimeSpan.FromSeconds(15);

        /// <summary>Timeout of a disabled 1:1 chat sessions. After that the session is closed.</summary>
        private static TimeSpan DefaultSessionDisabledTimeout1To1 = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Forty hours, against fifteen minutes for a disabled 1:1 session.
        /// </summary>
        private static TimeSpan DefaultSessionDisabledTimeout1ToN = TimeSpan.FromHours(40);

        /// <summary>
        /// Default capabilities; Update compares against Caps to decide whether a new instance is
        /// needed.
        /// </summary>
        private static IMCaps DefaultCaps = IMCaps.Empty;

        #endregion Default Values

        #region Constructor / Destructor

        /// <summary>
        /// Builds a config entirely from the static defaults above, in the same argument order as
        /// the full constructor.
        /// </summary>
        public IMClientConfig() :
            this(DefaultComposingTimeout,
                 DefaultActiveTimeout,
                 DefaultNotNoticedTimeout,
                 DefaultNoticedUpdateCycle,
                 DefaultSessionTimeoutAnyChannel,
                 DefaultSessionTimeoutChat1To1ToastShowAndHide,
                 DefaultSessionTimeoutChat1To1ToastShow,
                 DefaultSessionTimeoutChat1ToN,
                 DefaultSessionStartingTimeoutToastShowAndHide,
                 DefaultSessionStartingTimeoutToastShow,
                 DefaultSessionDisabledTimeout1To1,
                 DefaultSessionDisabledTimeout1ToN,
                 DefaultCaps)
        {
        }

        /// <summary>
        /// Values are stored as given, with no range checks; zero or negative spans pass through
        /// unchanged.
        /// </summary>
        public IMClientConfig(TimeSpan a_composingTimeout,
                              TimeSpan a_activeTimeout,
                              TimeSpan a_notNoticedTimeout,
                              TimeSpan a_noticedUpdateCycle,
                              TimeSpan a_sessionTimeoutAnyChannel,
                              TimeSpan a_sessionTimeoutChat1To1ToastShowAndHide,
                              TimeSpan a_sessionTimeoutChat1To1ToastShow,
                              TimeSpan a_sessionTimeoutChat1ToN,
                              TimeSpan a_sessionStartingTimeoutToastShowAndHide,
                              TimeSpan a_sessionStartingTimeoutToastShow,
                              TimeSpan a_sessionDisabledTimeout1To1,
                              TimeSpan a_sessionDisabledTimeout1ToN,
                              IMCaps a_caps)
        {
            ComposingTimeout = a_composingTimeout;
            ActiveTimeout = a_activeTimeout;
            NotNoticedTimeout = a_notNoticedTimeout;
            NoticedUpdateCycle = a_noticedUpdateCycle;
            SessionTimeoutAnyChannel = a_sessionTimeoutAnyChannel;
            SessionTimeoutChat1To1ToastShowAndHide = a_sessionTimeoutChat1To1ToastShowAndHide;
            SessionTimeoutChat1To1ToastShow = a_sessionTimeoutChat1To1ToastShow;
            SessionTimeoutChat1ToN = a_sessionTimeoutChat1ToN;
            SessionStartingTimeoutToastShowAndHide = a_sessionStartingTimeoutToastShowAndHide;
            SessionStartingTimeoutToastShow = a_sessionStartingTimeoutToastShow;
            SessionDisabledTimeout1To1 = a_sessionDisabledTimeout1To1;
            SessionDisabledTimeout1ToN = a_sessionDisabledTimeout1ToN;
            Caps = a_caps;
        }

        #endregion Constructor / Destructor

        #region Properties

        /// <summary>
        /// Only the four properties marked DataMember are serialized; the session timeouts and Caps
        /// fall back to the static defaults when a serialized config is read back.
        /// </summary>
        [DataMember] public TimeSpan ComposingTimeout { get; private set; }

        [DataMember] public TimeSpan ActiveTimeout { get; private set; }

        [DataMember] public TimeSpan NotNoticedTimeout { get; private set; }

        [DataMember] public TimeSpan NoticedUpdateCycle { get; private set; }

        /// <summary>Returns timeout for any channel except 1:1 chat.</summary>
        public TimeSpan SessionTimeoutAnyChannel { get; private set; }

        /// <summary>Returns timeout for 1:1 chat if setting is enabled to display toast and hide any other windows.</summary>
        public TimeSpan SessionTimeoutChat1To1ToastShowAndHide { get; private set; }

        /// <summary>Returns timeout for 1:1 chat if setting is enabled to only display toast if no application is in front.</summary>
        public TimeSpan SessionTimeoutChat1To1ToastShow { get; private set; }

        /// <summary>
        /// Returned for group chats on the chat channel; the default is zero.
        /// </summary>
        public TimeSpan SessionTimeoutChat1ToN { get; private set; }

        /// <summary>
        /// Private, so callers reach it only through GetSessionStartingTimeout, and Update can copy
        /// it only because it sits inside this class.
        /// </summary>
        private TimeSpan SessionStartingTimeoutToastShowAndHide { get; set; }

        private TimeSpan SessionStartingTimeoutToastShow { get; set; }

        /// <summary>Session timeout for 1:1 chats if session has been disabled locally.</summary>
        public TimeSpan SessionDisabledTimeout1To1 { get; private set; }

        /// <summary>
        /// Session timeout for group chats if the session has been disabled locally.
        /// </summary>
        public TimeSpan SessionDisabledTimeout1ToN { get; private set; }

        /// <summary>
        /// Resolves timeout.
        /// </summary>
        /// <param name="a_isMUC">Is group chat</param>
        /// <param name="a_channel">Channel</param>
        /// <param name="a_behaviour">Only for user chat</param>
        /// <returns>Timeout</returns>
        /// <remarks>No locking required. Internal state cannot be modified as the object is readonly and this method does not access any other implgicit or explicit members.</remarks>
        public TimeSpan GetSessionTimeout(bool a_isMUC, IMChannels a_channel, ATChatBehaviourEnum a_behaviour)
        {
            // Any other set flag is ignored once Chat is present, so a channel combining Chat with
            // others is treated as chat.
            if (a_channel.HasFlag(IMChannels.Chat))
            {
                if (!a_isMUC)
                {
                    // Without ShowAndHideToast the long toast-only timeout applies; with
                    // defaults that is 20 seconds versus 10 hours.
                    return a_behaviour.HasFlag(ATChatBehaviourEnum.ShowAndHideToast) ? SessionTimeoutChat1To1ToastShowAndHide : SessionTimeoutChat1To1ToastShow;
                }
                return SessionTimeoutChat1ToN;
            }
            return SessionTimeoutAnyChannel;
        }

        /// <summary>
        /// Modify starting timeout in case of 1:1 chat and not showing a notification window
        /// </summary>
        /// <param name="a_isMUC">Is group chat</param>
        /// <param name="a_sessionTimeout">Valid result of <see cref="GetSessionTimeout"/></param>
        /// <param name="a_behaviour">Only for user chat</param>
        /// <returns>Starting timeout</returns>
        /// <remarks>No locking required. Internal state cannot be modified as the object is readonly and this method does not access any other implgicit or explicit members.</remarks>
        public TimeSpan GetSessionStartingTimeout(bool a_isMUC, TimeSpan a_sessionTimeout, ATChatBehaviourEnum a_behaviour)
        {
            // Group chats share the show-and-hide branch, whatever the behaviour flags.
            if (a_isMUC || a_behaviour.HasFlag(ATChatBehaviourEnum.ShowAndHideToast))
            {
                // Caps the starting timeout: with defaults, a 10 hour session timeout becomes 20
                // seconds, and a zero session timeout also becomes 20 seconds.
                if (a_sessionTimeout == TimeSpan.Zero || a_sessionTimeout > SessionStartingTimeoutToastShowAndHide)
                {
                    return SessionStartingTimeoutToastShowAndHide;
                }
            }
            else
            {
                // With defaults, a 20 second session timeout stays 20 seconds here, while zero
                // becomes 10 hours.
                if (a_sessionTimeout == TimeSpan.Zero || a_sessionTimeout > SessionStartingTimeoutToastShow)
                {
                    return SessionStartingTimeoutToastShow;
                }
            }
            // Reached only when the session timeout is nonzero and no larger than the cap of its
            // branch.
            return a_sessionTimeout;
        }

        /// <summary>
        /// Not a DataMember, so like the session timeouts it reads back as its static default.
        /// </summary>
        public IMCaps Caps { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the same instance when Caps is unchanged, so callers can compare references to
        /// detect a change; otherwise it copies every timeout into a new object.
        /// </summary>
        public static IMClientConfig Update(IMClientConfig a_clientConfig,
                                            IMCaps a_caps)
        {
            // a_clientConfig must not be null; it is dereferenced here.
            if (a_caps == a_clientConfig.Caps)
            {
                return a_clientConfig;
            }

            return new IMClientConfig(a_clientConfig.ComposingTimeout,
                                      a_clientConfig.ActiveTimeout,
                                      a_clientConfig.NotNoticedTimeout,
                                      a_clientConfig.NoticedUpdateCycle,
                                      a_clientConfig.SessionTimeoutAnyChannel,
                                      a_clientConfig.SessionTimeoutChat1To1ToastShowAndHide,
                                      a_clientConfig.SessionTimeoutChat1To1ToastShow,
                                      a_clientConfig.SessionTimeoutChat1ToN,
                                      a_clientConfig.SessionStartingTimeoutToastShowAndHide,
                                      a_clientConfig.SessionStartingTimeoutToastShow,
                                      a_clientConfig.SessionDisabledTimeout1To1,
                                      a_clientConfig.SessionDisabledTimeout1ToN,
                                      a_caps);
        }

        #endregion Methods

        #region Serialization

        /// <summary>
        /// Hours field wraps at a day, so spans of 24 hours or more lose their day part in
        /// ToString; the 40 hour default shows as 16:00:00.
        /// </summary>
        private static readonly string m_format = @"hh\:mm\:ss";

        [DebuggerHidden]
        public override string ToString()
        {
            return string.Format("IMClientConfig (ComposingTimeout = {0}, ActiveTimeout = {1}, NotNoticedTimeout = {2}, SessionTimeoutAnyChannel = {3}, SessionTimeoutChat1To1ToastShowAndHide = {4}, SessionTimeoutChat1To1ToastShow = {5}, SessionTimeoutChat1ToN = {6}, SessionStartingTimeoutToastShowAndHide = {7}, SessionStartingTimeoutToastShow = {8}, SessionDisabledTimeout1To1 = {9}, SessionDisabledTimeout1ToN = {10}, Caps = {11})",
                                 ComposingTimeout.ToString(m_format),
                                 ActiveTimeout.ToString(m_format),
                                 NotNoticedTimeout.ToString(m_format),
                                 SessionTimeoutAnyChannel.ToString(m_format),
                                 SessionTimeoutChat1To1ToastShowAndHide.ToString(m_format),
                                 SessionTimeoutChat1To1ToastShow.ToString(m_format),
                                 SessionTimeoutChat1ToN.ToString(m_format),
                                 SessionStartingTimeoutToastShowAndHide.ToString(m_format),
                                 SessionStartingTimeoutToastShow.ToString(m_format),
                                 SessionDisabledTimeout1To1.ToString(m_format),
                                 SessionDisabledTimeout1ToN.ToString(m_format),
                                 Caps);
        }

        /// <summary>
        /// Holds unknown data members across DataContract round trips.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.OrderingRules",
                         "SA1201:ElementsMustAppearInTheCorrectOrder",
                         Justification = "C#6: Properties with get/set-Methods.")]
        public ExtensionDataObject ExtensionData { get; set; }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext a_context)
        {
            SessionTimeoutAnyChannel = DefaultSessionTimeoutAnyChannel;
            SessionTimeoutChat1To1ToastShowAndHide = DefaultSessionTimeoutChat1To1ToastShowAndHide;
            SessionTimeoutChat1To1ToastShow = DefaultSessionTimeoutChat1To1ToastShow;
            SessionTimeoutChat1ToN = DefaultSessionTimeoutChat1ToN;
            SessionStartingTimeoutToastShowAndHide = DefaultSessionStartingTimeoutToastShowAndHide;
            SessionStartingTimeoutToastShow = DefaultSessionStartingTimeoutToastShow;
            SessionDisabledTimeout1To1 = DefaultSessionDisabledTimeout1To1;
            SessionDisabledTimeout1ToN = DefaultSessionDisabledTimeout1ToN;
            Caps = DefaultCaps;
        }
        #endregion Serialization
    }
}
