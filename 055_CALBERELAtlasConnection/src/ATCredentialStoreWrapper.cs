/*
 * Saves, loads and deletes a login password in a protected credential store entry chosen by a key,
 * and tags the stored user name with a prefix for the login mode. Storing first deletes any entry
 * under the key, then saves the prefix plus user name with the password, kept either per local
 * machine or only for the session. Loading reads the entry back and copies the password into the
 * login data only when the stored name starts with the prefix of the current mode, so a password
 * saved under one mode is not applied in the other. Each call builds a new store object from the
 * key and a fixed entropy byte array.
 */
using System;
using System.Text;
using System.Security;
using CALBEREL.Atlas.CredentialStore;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection
{
    internal static class ATCredentialStoreWrapper
    {
        const string WindowsPrefix = "Windows:";
        const string AtlasPrefix = "UCServer:";

        /// <summary>
        /// Returns true once a load was tried for the Windows or server mode, even if the prefix
        /// did not match and no password was set; returns false for any other mode, or when the
        /// load throws, after logging the exception.
        /// </summary>
        static internal bool LoadPassword(string a_key, ATClientLoginData a_loginData)
        {
            try
            {
                AtlasCltLog.Connection.TRACE("Load Password if its stored and required....");

                switch (a_loginData.LoginMode)
                {
                    case ATClientLoginMode.UCWindows:
                        LoadPasswordIfWindows(a_key, a_loginData);
                        return true;
                    case ATClientLoginMode.UCServer:
                        LoadPasswordIfAtlas(a_key, a_loginData);
                        return true;
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                return false;
            }
            AtlasCltLog.Connection.TRACE("Load Password: not required");
            return false;
        }

        public static bool StorePassword(string a_key, ATClientLoginData a_loginData, bool a_savePasswordPermanent)
        {
            try
            {
                // Clearing the old entry first means a save in one mode leaves no credential from
                // the other mode under the same key; failures here are only logged.
                DeletePassword(a_key);

                var persist = a_savePasswordPermanent ? CredentialStoreApi.CredPersist.LocalMachine : CredentialStoreApi.CredPersist.Session;

                switch (a_loginData.LoginMode)
                {
                    case ATClientLoginMode.UCWindows:
                        SaveWindowsPassword(a_key, a_loginData, persist);
                        return true;
                    case ATClientLoginMode.UCServer:
                        SaveAtlasPassword(a_key, a_loginData, persist);
                        return true;
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                return false;
            }
            // Modes other than the two handled arrive here and report success without saving
            // anything.
            return true;
        }

        static void LoadPasswordIfAtlas(string a_key, ATClientLoginData a_loginData)
        {
            LoadAndSetUsernameIfPrefixOk(a_key, a_loginData, AtlasPrefix);
        }

        static void LoadPasswordIfWindows(string a_key, ATClientLoginData a_loginData)
        {
            LoadAndSetUsernameIfPrefixOk(a_key, a_loginData, WindowsPrefix);
        }

        static void SaveAtlasPassword(string a_key, ATClientLoginData a_loginData, CredentialStoreApi.CredPersist a_credPersist)
        {
            try
            {
                AtlasCltLog.Connection.TRACE("Save Atlas Password **** for " + a_loginData.UcUsername);
                // For user name user1 the stored name becomes "UCServer:user1"; the rethrow makes
                // StorePassword log again and return false.
                GetCredentialStore(a_key).Save(string.Format("{0}{1}", AtlasPrefix, a_loginData.UcUsername), a_loginData.Password, a_credPersist);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                throw;
            }

        }

        static void SaveWindowsPassword(string a_key, ATClientLoginData a_loginData, CredentialStoreApi.CredPersist a_credPersist)
        {
            try
            {
                AtlasCltLog.Connection.TRACE("Save Windows Password **** for " + a_loginData.UcUsername);
                GetCredentialStore(a_key).Save(string.Format("{0}{1}", WindowsPrefix, a_loginData.UcUsername), a_loginData.Password, a_credPersist);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                throw;
            }
        }

        static void LoadAndSetUsernameIfPrefixOk(string a_key, ATClientLoginData a_loginData, string a_prefix)
        {
            string userName;
            SecureString password;
            // Load takes no user name, so the key alone selects the entry.
            GetCredentialStore(a_key).Load(out userName, out password);

            // For example, a stored "Windows:user1" checked against "UCServer:" does not match,
            // and the login data keeps its current password.
            if (IsUsername(userName, a_prefix))
            {
                a_loginData.Password = password;
            }
        }

        static bool IsUsername(string a_username, string a_prefix)
        {
            return a_username.StartsWith(a_prefix);
        }

        public static void DeletePassword(string a_key)
        {
            // The store is built outside the try, so a failing constructor reaches the caller,
            // where StorePassword catches it.
            var credentialStore = GetCredentialStore(a_key);
            try
            {
                credentialStore.Delete();
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }
        }

        static readonly byte[] s_defaultEntropy = Encoding.ASCII.GetBytes("ENTROPY_PLACEHOLDER");

        static CredentialStoreProtected GetCredentialStore(string a_key)
        {
            return new CredentialStoreProtected(a_key, s_defaultEntropy);
        }

        /// <summary>
        /// Checks the key directly through the API without the entropy, so it reports only that an
        /// entry exists, not which mode it belongs to.
        /// </summary>
        public static bool ExistsPassword(string a_key)
        {
            return CredentialStoreApi.Exists(a_key);
        }
    }
}
