/*
 * Stores the MSAL user token cache in a per-user file under the roaming AppData folder, encrypted
 * with Windows DPAPI for the current user. EnableSerialization hooks two callbacks onto a token
 * cache. Before each access the file is decrypted and merged into memory, and after each access
 * that changed the cache it is re-encrypted and written back. A single static lock serializes the
 * file reads and writes within the process, and I/O or decryption errors are only logged.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using CALBEREL.Atlas.Log;

using Microsoft.Identity.Client;

namespace CALBEREL.ClientSync.EWS.Authentication
{
    public class EWSTokenCache
    {
        protected static readonly string CacheFileDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CALBEREL\O365\EWS");
        protected static readonly string CacheFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CALBEREL\O365\EWS\msalcache.bin3");
        protected static readonly object FileLock = new object();

        protected EWSTokenCache()
        {
        }

        /// <summary>
        /// Creates the directory when it is missing; false means an empty path or a failed create.
        /// </summary>
        protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
        {
            if (string.IsNullOrEmpty(a_dir)) return false;

            var logger = ATLogVerifier.Verify(a_log);
            try
            {
                var dir = a_dir;
                if (Directory.Exists(dir)) return true;

                Directory.CreateDirectory(dir);
                return true;
            }
            catch (Exception e)
            {
                logger.ERROR(e);
            }
            return false;
        }

        protected static IATLog Logger => Log.EWSLibrary;

        protected static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                try
                {
                    // A missing file passes null, and shouldClearExistingCache set to false keeps
                    // entries already in memory.
                    args.TokenCache.DeserializeMsalV3(File.Exists(CacheFile) ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFile), null, DataProtectionScope.CurrentUser) : null, shouldClearExistingCache: false);
                }
                catch (Exception e)
                {
                    Logger.ERROR(e);
                }
            }
        }

        protected static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // Writes only when MSAL reports a change, so plain reads do not rewrite the file.
            if (args.HasStateChanged)
            {
                lock (FileLock)
                {
                    try
                    {
                        if (ExistsDirectory(CacheFileDirectory))
                        {
                            File.WriteAllBytes(CacheFile, ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null, DataProtectionScope.CurrentUser));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.ERROR(e);
                    }
                }
            }
        }

        public static bool EnableSerialization(ITokenCache tokenCache)
        {
            if (null != tokenCache)
            {
                tokenCache.SetBeforeAccess(BeforeAccessNotification);
                tokenCache.SetAfterAccess(AfterAccessNotification);
                return true;
            }
            // A null cache leaves nothing hooked and returns false.
            return false;
        }
    }
}
