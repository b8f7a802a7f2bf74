using System.Runtime.Serialization;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Describes a session between two clients, can be custom message or chat session
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class IMSessionInfo : IExtensibleDataObject
    {
        #region private fields
        private string m_key;
        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_channel">The target channel</param>
        /// <param name="a_subject">The session's subject</param>
        /// <param name="a_tag">The session's tag</param>
        /// <param name="a_key">The session's key, if a_key is empty, then null is stored!</param>
        public IMSessionInfo(IMChannels a_channel, string a_subject, string a_tag, string a_key)
        {
            Channel = a_channel;
            Subject = a_subject;
            Tag = a_tag;
            Key = a_key;
        }
        #endregion

        #region publics
        /// <summary>
        /// The target channel
        /// </summary>
        [DataMember]
        public IMChannels Channel { get; private set; }

        /// <summary>
        /// The subject
        /// </summary>
        [DataMember]
        public string Subject { get; private set; }

        /// <summary>
        /// The tag
        /// </summary>
        [DataMember]
        public string Tag { get; private set; }

        /// <summary>
        /// The key
        /// </summary>
        /// <remarks>Empty keys are transformed into null keys!</remarks>
        [DataMember]
        public string Key
        {
            get { return m_key; }
            // Null and empty keys are normalized to null, so a key copied through UpdateSubject or
            // UpdateTag stays null.
            private set { m_key = string.IsNullOrEmpty(value) ? null : value; }
        }

        /// <summary>
        /// If the subject is unchanged, the same instance is returned. Otherwise a copy is returned
        /// with only the subject replaced.
        /// </summary>
        public static IMSessionInfo UpdateSubject(IMSessionInfo a_sessionInfo, string a_subject)
        {
            if (a_subject == a_sessionInfo.Subject)
                return a_sessionInfo;

            return new IMSessionInfo(a_sessionInfo.Channel, a_subject, a_sessionInfo.Tag, a_sessionInfo.Key);
        }

        /// <summary>
        /// If the tag is unchanged, the same instance is returned. Otherwise a copy is returned
        /// with only the tag replaced.
        /// </summary>
        public static IMSessionInfo UpdateTag(IMSessionInfo a_sessionInfo, string a_tag)
        {
            if (a_tag == a_sessionInfo.Tag)
                return a_sessionInfo;

            return new IMSessionInfo(a_sessionInfo.Channel, a_sessionInfo.Subject, a_tag, a_sessionInfo.Key);
        }
        #endregion

        #region overrides
        /// <summary>
        /// Object's <see cref="System.Object.ToString"/> override
        /// </summary>
        /// <returns>Object as string form</returns>
        public override string ToString()
        {
            return string.Format("IMSessionInfo (Channel = {0}, Subject = {1}, Key = {2}, Tag = {3})", Channel, Subject ?? "null", Key ?? "null", Tag ?? "null");
        }
        #endregion

        #region implementation of IExtensibleDataObject
        /// <summary>
        /// Extension data is excluded from binary serialization because of [Serializable]. It is
        /// still kept for the data contract round trip.
        /// </summary>
        [System.NonSerialized]
        private System.Runtime.Serialization.ExtensionDataObject m_extensionData;
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get { return m_extensionData; }
            set { m_extensionData = value; }
        }
        #endregion
    }

}
