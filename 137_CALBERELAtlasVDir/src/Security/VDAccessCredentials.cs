/*
 * Builds System.DirectoryServices.AccountManagement PrincipalContext objects and looks up user
 * principals, turning failures into null results instead of exceptions. The protected helpers in
 * VDAccessPrincipalFunctions read the default directory search root, create a context for a
 * context type with an optional container name and path, and log through an optional IATLoggingEx.
 * VDAccessPrincipalContext exposes these helpers as public Create overloads. For a domain context,
 * Create first tries a plain context and falls back to one rooted at the search root only when
 * that yields null. A returned context or principal is left to the caller to dispose.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Security
{
    [Serializable]
    public class VDAccessPrincipalFunctions {

        /// <summary>
        /// Reads the name and distinguishedName of the search root of a DirectorySearcher built
        /// with no arguments. On any failure, such as no reachable directory or a missing property,
        /// the outputs keep whatever was assigned before the failure.
        /// </summary>
        protected static void getSearchRoot2(out string a_containerName, out string a_containerPath) {
            a_containerName = null;
            a_containerPath = null;

            try {
                DirectorySearcher dirSearcher = new DirectorySearcher();

                // The path is read before the name, so if reading the name fails, a_containerPath
                // is set and a_containerName stays null; createContext then ignores the path and
                // builds a plain context.
                a_containerPath = dirSearcher.SearchRoot.Properties["distinguishedName"][0].ToString();

                a_containerName = dirSearcher.SearchRoot.Properties["name"][0].ToString();
            }
            catch { }
        }

        protected static void getSearchRoot(out string a_name, out string a_container) {
			a_name = null;
			a_container = null;

            const string LDAP_PROTOKOLL = "ldap://";
            const string LDAP = "ldap";

			try {
                DirectorySearcher dirSearcher = new DirectorySearcher();

                // This assumes a name of at least three characters; a shorter one throws, and the
                // catch leaves both outputs null.
                a_name = dirSearcher.SearchRoot.Name.Substring(3); // skip 'CN='

                string path = dirSearcher.SearchRoot.Path;
                if (path != null) {
                    string pathLower = path.ToLower();
                    if (pathLower.StartsWith(LDAP_PROTOKOLL)) {
                        a_container = path.Remove(0, LDAP_PROTOKOLL.Length);
                    }
                    else if (pathLower.StartsWith(LDAP)) {
                        a_container = path.Remove(0, LDAP.Length);
                    }
                    else {
                        a_container = path;
                    }
                }

			}
			catch{}
		}

        protected static Principal findUserByIdentity(IATLoggingEx a_logger, string a_user, string a_containerName, string a_containerPath) {
            return findUserByIdentity(a_logger, ContextType.Domain, a_user, a_containerName, a_containerPath);
        }

        /// <summary>
        /// Returns null for a null user, for a context that cannot be created, for an identity
        /// FindByIdentity does not find, and for any exception.
        /// </summary>
        protected static Principal findUserByIdentity(IATLoggingEx a_logger, ContextType a_contextType, string a_user, string a_containerName, string a_containerPath) {
            Principal ret = null;

            if (a_user == null) {
                return null;
            }

            int iRet = 0;

            PrincipalContext principalContext = null;
            Principal user = null;
            string serverName = null;

            try {
                principalContext = createContext(a_logger, a_contextType, a_containerName, a_containerPath, out serverName);
                if (principalContext == null) {
                    return null;
                }

                user = UserPrincipal.FindByIdentity(principalContext, a_user);

                ret = user;
            }
            catch (Exception) {
                // iRet marks a failure so that the finally block disposes any principal already
                // fetched; on success the principal is returned undisposed.
                iRet = -1;
            }

            finally {
                if (iRet != 0 && user != null) {
                    user.Dispose();
                }
            }

            return ret;
        }

        protected static PrincipalContext createContext(IATLoggingEx a_logger, ContextType a_contextType) {
            string connectedServerName = null;
            return createContext(a_logger, a_contextType, null, null, out connectedServerName);
        }

        /// <summary>
        /// The search-root container is used only when bSetStartContainer is true and the type is
        /// Domain; every other combination builds a context with no container.
        /// </summary>
        protected static PrincipalContext createContext(IATLoggingEx a_logger, ContextType a_contextType, bool bSetStartContainer) {
            string connectedServerName = null;

            if (!bSetStartContainer) {
                return createContext(a_logger, a_contextType, null, null, out connectedServerName);
            }

            if (ContextType.Domain != a_contextType) {
                return createContext(a_logger, a_contextType, null, null, out connectedServerName);
            }

            string containerName = null;
            string containerPath = null;

            getSearchRoot2(out containerName, out containerPath);

            return createContext(a_logger, a_contextType, containerName, containerPath, out connectedServerName);
        }

        /// <summary>
        /// For Domain, a name plus path gives a container-rooted context, a name alone gives a
        /// context for that name, and neither gives the default domain; the connected server is
        /// reported only for Domain. For other types, a_containerPath is ignored. Exceptions are
        /// logged and yield null.
        /// </summary>
        protected static PrincipalContext createContext(IATLoggingEx a_logger, ContextType a_contextType, string a_containerName, string a_containerPath, out string a_connectedServer) {
			a_connectedServer = null;

			bool bException = false;
			PrincipalContext ret = null;
			string serverName = null;

            // The message is passed as a delegate, and its inner catch keeps a formatting error
            // from escaping into createContext.
            logTrace(a_logger, () => {
                try {
                    return string.Format("VDAccessMailbox.createContext  type({0}), container({1}), path({2})", a_contextType.ToString(), a_containerName ?? "", a_containerPath ?? "");
                }
                catch { }
                return "";
            });

            try {
                if (ContextType.Domain == a_contextType) {
                    if (a_containerName != null && a_containerPath != null) {
                        ret = new PrincipalContext(a_contextType, a_containerName, a_containerPath);
                        // ConnectedServer is read inside the try, so a context that is constructed
                        // but then fails here is disposed below rather than returned.
                        serverName = ret.ConnectedServer;
                    }
                    else if (a_containerName != null) {
                        ret = new PrincipalContext(a_contextType, a_containerName);
                        serverName = ret.ConnectedServer;
                    }
                    else {
                        ret = new PrincipalContext(a_contextType);
                        serverName = ret.ConnectedServer;
                    }

                    a_connectedServer = serverName;
                }
                else {
                    if (a_containerName != null) {
                        ret = new PrincipalContext(a_contextType, a_containerName);
                    }
                    else {
                        ret = new PrincipalContext(a_contextType);
                    }
                }

            }
            catch (Exception ex) {
                bException = true;
                logError(a_logger, "VDAccessMailbox.createContext", ex);
            }


            // ret can be non-null after an exception only when the constructor succeeded and a
            // later step, such as ConnectedServer, threw.
            if (bException && ret != null) {
                ret.Dispose();
                ret = null;
            }

            return ret;
        }

		/// <summary>
		/// A null logger or a null message delegate makes this call do nothing.
		/// </summary>
		protected static void logTrace(IATLoggingEx a_logger, Func<string> a_msgFunc) {
			IATLoggingEx logger = a_logger;
			if (logger == null)
				return;
			if (a_msgFunc == null)
				return;
			logger.TRACE(a_msgFunc);

		}

        protected static void logError(IATLoggingEx a_logger, string a_source, Exception ex) {
			IATLoggingEx logger = a_logger;
			if (logger == null)
				return;
			string source = a_source ?? "n.a.";
			logger.LOG_ERROR(source, ex);
		}
	}


    [Serializable]
    public class VDAccessPrincipalContext : VDAccessPrincipalFunctions {

        public static PrincipalContext Create(ContextType a_contextType) {
            return Create(null, a_contextType);
        }

        public static PrincipalContext Create(ContextType a_contextType, bool bSetStartContainer) {
            return Create(null, a_contextType, bSetStartContainer);
        }

        public static PrincipalContext Create(ContextType a_contextType, string a_containerName) {
            return Create(null, a_contextType, a_containerName);
        }

        /// <summary>
        /// Example: a Domain context that fails with no container (null) is retried rooted at the
        /// search root; a Machine context that fails returns null at once.
        /// </summary>
        public static PrincipalContext Create(IATLoggingEx a_logger, ContextType a_contextType) {
            PrincipalContext ctxResult = null;

            ctxResult = createContext(a_logger, a_contextType, false);
            if (ctxResult != null) {
                return ctxResult;
            }

            if (ContextType.Domain != a_contextType) {
                return ctxResult;
            }

            return createContext(a_logger, a_contextType, true);
        }

        public static PrincipalContext Create(IATLoggingEx a_logger, ContextType a_contextType, bool bSetStartContainer) {
            return createContext(a_logger, a_contextType, bSetStartContainer);
        }

        /// <summary>
        /// The container path is passed as null, so only the name narrows the context.
        /// </summary>
        public static PrincipalContext Create(IATLoggingEx a_logger, ContextType a_contextType, string a_containerName) {
            string connectedServerName = null;
            return createContext(a_logger, a_contextType, a_containerName, null, out connectedServerName);
        }

        public static PrincipalContext Create(IATLoggingEx a_logger, ContextType a_contextType, string a_containerName, string a_containerPath) {
            string connectedServerName = null;
            return createContext(a_logger, a_contextType, a_containerName, a_containerPath, out connectedServerName);
        }
    }


}
