/*
 * Persists an MSAL token cache to a per-user file under the roaming application data folder,
 * encrypted with DPAPI in current-user scope. EnableSerialization attaches two callbacks. Before
 * each cache access the file is read, decrypted and loaded. After an access that changed the
 * cache, the cache is serialized, encrypted and written back, and the directory is created first
 * if needed. A static lock keeps these file operations apart within one process. Errors are logged
 * at debug level and swallowed, so a failed read or write leaves only the in-memory cache.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Identity.Client;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.Atlas.Log;


namespace CALBEREL.XPGraphAPILibrary.Access
{
    public class TokenCacheHelper
    {
        protected static readonly string CacheDirectory = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"CALBEREL\O365");
        protected static readonly string CacheFile = System.IO.Path.Combine(CacheDirectory, "msalcache.bin3");
        /// <summary>
        /// One lock shared by both callbacks, so a load never overlaps a write in this process.
        /// </summary>
        protected static readonly object FileLock = new object();

        #region CALBEREL

        /// <summary>
        /// Protected and all members static, so the class is used through its static members or a
        /// subclass.
        /// </summary>
        protected TokenCacheHelper() { }

        #endregion CALBEREL

        #region XC4Graph.Client.Access.Cache

        /// <summary>
        /// Creates the directory when it is missing and returns true. It returns false for an empty
        /// path or when creation throws.
        /// </summary>
        protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
        {
            if (String.IsNullOrEmpty(a_dir) == true)
                return false;

            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                String cachePath = a_dir;

                if (Directory.Exists(cachePath))
                    return true;

                Directory.CreateDirectory(cachePath);
                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e, a_level: ATLogLevel.Debug);
            }

            return false;
        }

        #endregion XC4Graph.Client.Access.Cache

        #region Logger

        protected static IATLog Logger => Log.GraphAPI;

        #endregion Logger

        protected static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                try
                {
                    // When no file exists yet, null is passed to the deserializer instead of file
                    // bytes.
                    args.TokenCache.DeserializeMsalV3(File.Exists(CacheFile)
                    ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFile), null, DataProtectionScope.CurrentUser)
                    : null);
                }
                catch (Exception e)
                {
                    Logger.ERROR(e, a_level: ATLogLevel.Debug);
                }
            }
        }

        protected static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // if the access operation resulted in a cache update
            if (args.HasStateChanged)
            {
                lock (FileLock)
                {
                    try
                    {
                        if (ExistsDirectory(CacheDirectory))
                        {
                            // reflect changesgs in the persistent store
                            File.WriteAllBytes(CacheFile,
                            ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null, DataProtectionScope.CurrentUser));
                        }

                        else
                        {
                            Logger.WARNING($"Directory {CacheDirectory} does not exist. Write cache file failed.");
                        }

                    }
                    catch (Exception e)
                    {
                        Logger.ERROR(e, a_level: ATLogLevel.Debug);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and attaches nothing when no cache is passed.
        /// </summary>
        public static bool EnableSerialization(ITokenCache tokenCache)
        {
            if (tokenCache != null)
            {
                tokenCache.SetBeforeAccess(BeforeAccessNotification);
                tokenCache.SetAfterAccess(AfterAccessNotification);

                return true;
            }

            return false;
        }
    }
}
