using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.CredentialStore;
using System;
using System.Linq;
using System.Security;

namespace CALBEREL.Atlas.Connection
{
    using static CredentialStoreApi;

    /// <summary>
    /// Wrapper for CALBEREL.Atlas.CredentialStore.
    ///
    /// The stored username is prefixed by the login mode (Windows or Atlas server login),
    /// in the form [Prefix]+[username], so that a loaded password is only used for the matching login mode.
    ///  </summary>
    static class ATCredentialStoreWrapper
    {        
        private const string WindowsPrefix = "Windows:";
        private const string AtlasPrefix = "UCServer:";

        /// <summary>
        /// Load password from the store when the access mode allows it
        /// Returns true when password was supposed to be loaded, false if it was not 
        /// </summary>
        internal static bool LoadPassword(string a_key, ATClientLoginData a_loginData)
        {
            try
            {
                AtlasCltLog.Connection.TRACE("Load Password if its stored and required....");
                // Only WindowsWithUserCredentials and Atlas read a password; every other mode
                // falls through and returns false.
                switch(a_loginData.LoginMode)
                {
                    case ATClientLoginMode.WindowsWithUserCredentials:
                        LoadPasswordIfWindows(a_key, a_loginData);
                        return true;

                    case ATClientLoginMode.Atlas:
                        LoadPasswordIfAtlas(a_key, a_loginData);
                        return true;
                }
            }
            catch(Exception e)
            {
                // The exception is logged and swallowed, so a failed load reports false and the
                // login goes on without a stored password.
                AtlasCltLog.Connection.TRACE(e); // continue with null password
                return false;
            }
            AtlasCltLog.Connection.TRACE("Load Password: not required");
            return false;
        }

        /// <summary>
        /// Store password, if it is needed for the login mode
        /// </summary>
        public static bool StorePassword(string a_key, ATClientLoginData a_loginData, bool a_savePasswordPermanent)
        {
            try
            {
                // Any old entry for the key is removed first, so a mode whose case is not handled
                // below leaves no password stored at all, yet the method still returns true.
                DeletePassword(a_key);

                // Permanent saves persist on the local machine; otherwise the entry lasts only for
                // the logon session.
                CredPersist persistMode = a_savePasswordPermanent ? CredPersist.LocalMachine : CredPersist.Session;

                switch(a_loginData.LoginMode)
                {
                    case ATClientLoginMode.WindowsWithUserCredentials:
                        SaveWindowsPassword(a_key, a_loginData, persistMode);
                        break;

                    case ATClientLoginMode.Atlas:
                        SaveAtlasPassword(a_key, a_loginData, persistMode);
                        break;
                }
            }
            catch(Exception e)
            {
                AtlasCltLog.Connection.TRACE(e);
                return false;
            }

            return true;
        }

        private static void LoadPasswordIfAtlas(string a_key, ATClientLoginData a_loginData)
        {
            LoadAndSetUsernameIfPrefixOk(a_key, a_loginData, AtlasPrefix);
        }

        private static void LoadPasswordIfWindows(string a_key, ATClientLoginData a_loginData)
        {
            LoadAndSetUsernameIfPrefixOk(a_key, a_loginData, WindowsPrefix);
        }

        private static void SaveAtlasPassword(string a_key, ATClientLoginData a_loginData, CredPersist a_credPersist)
        {            
            try
            {
                AtlasCltLog.Connection.TRACE("Save Atlas Password **** for " + a_loginData.UcUsername);
                // The name is stored as prefix plus username, e.g. "UCServer:" and "jdoe" give
                // "UCServer:jdoe", and the load side checks exactly this prefix.
                GetCredentialStore(a_key).Save(string.Format("{0}{1}", AtlasPrefix, a_loginData.UcUsername), a_loginData.Password, a_credPersist);
            }
            catch(Exception e)
            {
                // Save failures are logged and passed on, so StorePassword returns false.
                AtlasCltLog.Connection.TRACE(e);
                throw;
            }
        }

        private static void SaveWindowsPassword(string a_key, ATClientLoginData a_loginData, CredPersist a_credPersist)
        {
            try
            {
                AtlasCltLog.Connection.TRACE("Save Windows Password **** for " + a_loginData.UcUsername);
                GetCredentialStore(a_key).Save(string.Format("{0}{1}", WindowsPrefix, a_loginData.UcUsername), a_loginData.Password, a_credPersist);
            }
            catch(Exception e)
            {
                AtlasCltLog.Connection.TRACE(e);
                throw;
            }
        }

        private static void LoadAndSetUsernameIfPrefixOk(string a_key, ATClientLoginData a_loginData, string a_prefix)
        {
            string username;
            SecureString sspassword;

            CredentialStoreProtected store = GetCredentialStore(a_key);
            store.Load(out username, out sspassword);

            // The stored name is matched only by its prefix, so a password saved under the other
            // login mode is ignored and the caller keeps a null password. A null username from the
            // store would throw here; LoadPassword catches that and returns false.
            if(IsUsername(username, a_prefix))
            {
                a_loginData.Password = sspassword;
            }
        }

        private static bool IsUsername(string a_username, string a_prefix)
        {
            // This is an ordinal-sensitive check that depends on the current culture, since no
            // StringComparison is passed.
            return a_username.StartsWith(a_prefix);
        }

        /// <summary>
        /// Entropy used for the protected credential store; it must not be null.
        /// </summary>
        static readonly byte[] s_defaultEntropy = new byte[64];

        #region store/load credentials operations


        /// <summary>
        /// Deletes the credential saved for given key. In case an exception is raised it is not propagated outside.
        /// </summary>
        /// <param name="a_key">The key of the credential being deleted.</param>
        public static void DeletePassword(string a_key)
        {
            // The store is created outside the try, so a failure while constructing it reaches the
            // caller; only failures in Delete are swallowed.
            CredentialStoreProtected store = GetCredentialStore(a_key);
            try
            {
                store.Delete();
            }
            catch(Exception e)
            {
                AtlasCltLog.Connection.TRACE(e); // ignore any problems with credential store
            }
        }

        private static CredentialStoreProtected GetCredentialStore(string a_key)
        {
            // A new store object is built on every call with the same key and shared entropy; save
            // and load must use the same entropy to read each other's data.
            return new CredentialStoreProtected(a_key, s_defaultEntropy);
        }


        /// <summary>
        /// Tests whether a credential for the specified key exists in the credential store.
        /// </summary>
        /// <param name="a_key">The key for which the credential existance is tested.</param>
        /// <returns>True if a credential for the key exists, otherwise false.</returns>
        public static bool ExistsPassword(string a_key)
	    {
            // This checks only that an entry exists for the key, not which login-mode prefix it
            // carries.
            return CredentialStoreApi.Exists(a_key);
        }


        #endregion store/load credentials operations

    }

    public static class ATClientLoginModeHelper
    {
        public static ATClientLoginMode[] GetAll()
        {
            return new ATClientLoginMode[]
                                        {
                                            ATClientLoginMode.WindowsIntegrated,
                                            ATClientLoginMode.WindowsWithUserCredentials,
                                            ATClientLoginMode.Atlas
                                        };
        }


    }
}
