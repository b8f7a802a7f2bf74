/*
 * Data contracts for the connection lifecycle: a server notice that it is closing the connection,
 * the client's login data, and event args for a change of the user's language. ATClientLoginData
 * owns its password as a SecureString and disposes it. Clone gives the copy its own SecureString,
 * while CloneWithoutPassword leaves the copy with an empty one. WindowsIdentityForImpersonation
 * and Password carry no DataMember attribute, so they are never serialized with the rest.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Principal;
using CALBEREL.Atlas.Log;
using System;
using System.Security.Cryptography;

namespace CALBEREL.Atlas.Connection
{
    [DataContract]
    public class ConnectionClosingByServerData : IExtensibleDataObject
    {
        [DataMember]
        public string DisconnectReason { get; set; }

        /// <summary>
        /// A whole number of seconds sent with the disconnect reason.
        /// </summary>
        [DataMember]
        public int NextReconnectTryInSeconds { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract]
    public class ATClientLoginData : IATReadOnlyClientLoginData, IDisposable, IExtensibleDataObject
    {
        [DataMember]
        public bool AutoAuthentication { get; set; }

        [DataMember]
        public ATClientLoginMode LoginMode { get; set; }

        [DataMember]
        public string UcUsername { get; set; }

        [DataMember]
        public string WindowsUsername { get; set; }

        [DataMember]
        public string WindowsDomain { get; set; }

        [DataMember]
        public bool SavePassword { get; set; }

        /// <summary>
        /// Clones copy this by reference, so a clone and its source share one WindowsIdentity.
        /// </summary>
        public WindowsIdentity WindowsIdentityForImpersonation { get; set; }

        /// <summary>
        /// Backing field that Dispose sets to null; the getter then lazily creates a new empty
        /// SecureString, so reading Password never yields null.
        /// </summary>
        private SecureString m_password = new SecureString();
        public SecureString Password
        {
            get { return m_password ?? (m_password = new SecureString()); }
            set
            {
                m_password = value;
            }
        }

        /// <summary>
        /// Delegates with an empty UC username.
        /// </summary>
        public ATClientLoginData(ATClientLoginMode a_loginMode) : this(a_loginMode, string.Empty) { }

        /// <summary>
        /// Defaults: empty Windows user and domain, a fresh empty password, AutoAuthentication on
        /// and SavePassword off.
        /// </summary>
        public ATClientLoginData(ATClientLoginMode a_loginMode, string a_ucUsername)
        {
            LoginMode = a_loginMode;
            UcUsername = a_ucUsername;
            WindowsUsername = string.Empty;
            WindowsDomain = string.Empty;
            Password = new SecureString();
            AutoAuthentication = true;
            SavePassword = false;
        }

        /// <summary>
        /// Copy creates an independent SecureString, so the clone and the source must each be
        /// disposed. If the source password was already disposed, Copy throws
        /// ObjectDisposedException. That is logged, and the clone keeps the empty password set by
        /// its constructor.
        /// </summary>
        public ATClientLoginData Clone()
        {
            var clone = CloneWithoutPassword();
            try
            {
                clone.Password = Password.Copy();
            }
            catch (ObjectDisposedException ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }

            return clone;
        }

        /// <summary>
        /// Copies every field except the password, which stays the fresh empty SecureString from
        /// the constructor.
        /// </summary>
        public ATClientLoginData CloneWithoutPassword()
        {
            return new ATClientLoginData(LoginMode, UcUsername)
            {
                WindowsUsername = WindowsUsername,
                WindowsDomain = WindowsDomain,
                AutoAuthentication = AutoAuthentication,
                SavePassword = SavePassword,
                WindowsIdentityForImpersonation = WindowsIdentityForImpersonation
            };
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison; string.CompareOrdinal treats two nulls as equal.
        /// AutoAuthentication and SavePassword are ignored, as well as the password.
        /// </summary>
        public bool EqualsExceptPassword(ATClientLoginData a_other)
        {
            return string.CompareOrdinal(UcUsername, a_other.UcUsername) == 0 &&
                   string.CompareOrdinal(WindowsUsername, a_other.WindowsUsername) == 0 &&
                   string.CompareOrdinal(WindowsDomain, a_other.WindowsDomain) == 0 &&
                   LoginMode == a_other.LoginMode;
        }

        public ExtensionDataObject ExtensionData { get; set; }

        // ReSharper disable once RedundantNameQualifier
        public void Dispose()
        {
            // Dispose can be called repeatedly, since the field is nulled after the first call.
            if (m_password != null)
            {
                ATCSServices.SafeDispose(m_password);
                m_password = null;
            }
        }

        public override string ToString()
        {
            // Reports only whether a password is present or empty, never its characters, so the
            // text can be logged.
            string passwordInfo = Password == null ? "none" : Password.Length > 0 ? "available" : "empty";
            return "AutoAuthentication: " + AutoAuthentication.ToString() + Environment.NewLine +
                   "LoginMode: " + LoginMode.ToString() + Environment.NewLine +
                   "Password: " + passwordInfo + Environment.NewLine +
                   "SavePassword: " + SavePassword.ToString() + Environment.NewLine +
                   "UcUsername: " + UcUsername + Environment.NewLine +
                   "WindowsDomain: " + WindowsDomain + Environment.NewLine +
                   "WindowsUsername: " + WindowsUsername;
        }
    }

    /// <summary>
    /// Immutable after construction: the culture is set once in the constructor and the setter is
    /// private.
    /// </summary>
    public class IATClientUserLanguageChangedEventArgs : EventArgs
    {
        public CultureInfo UserCulture { get; private set; }

        public IATClientUserLanguageChangedEventArgs(CultureInfo a_newUserCulture)
        {
            UserCulture = a_newUserCulture;
        }
    }
}
