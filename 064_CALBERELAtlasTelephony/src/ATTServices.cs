using System;
using System.Security;
using System.Threading;

using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Allgemeine Telephony Services
   /// </summary>
   public static class ATTServices
   {
      #region IsTelephonyWriteAdmin

      /// <summary>
      /// Abfrage nach Telephony-Admin
      /// </summary>
      /// <param name="throwException">True, dann wird bei mangelnder Berechtigung ein Exception geworfen. </param>
      /// <returns><b>true</b>: Zugriff erlaubt, <b>false</b>: Zugriff nicht erlaubt</returns>
      public static bool IsTelephonyWriteAdmin(bool a_throwException = true)
      {
         // Delegates to the branch-aware overload with no branch lookup, so only system, privilege
         // and global admin role can grant access here.
         return IsTelephonyWriteAdmin(null, a_throwException);
      }

      //=============================================================================
      /// <summary>
      /// Privilegien, die Telephony-Admin-Rechte haben
      /// </summary>
      public static ATPrivilegeBits AllowAllPrivileges
      {
         // Lazily builds the privilege set on first read and caches it in a static field; later
         // reads return the cached instance.
         get
         {
            // The flag, not a null check on the field, decides whether the set still has to be
            // built. Two threads entering at once may both build it, and the last write wins.
            if (!s_telefonAdminPrivsSet)
            {
               // Both privilege names are put into one set. Holding either of them, as judged by
               // HasPrivilege, counts as telephony admin for both the write and the read check.
               Interlocked.Exchange(
                  ref s_telefonAdminPrivs,
                  s_telefonAdminPrivs = ATPrivilegeBits.BuildPrivilegeBits(new String[] { "XSPrivilegAllAllowed", "XSPrivilegBackupRestore" }));
               // The flag is set only after the field has been assigned. A reader that sees the
               // flag as true therefore never gets the unbuilt field.
               s_telefonAdminPrivsSet = true;
            }
            return s_telefonAdminPrivs;
         }
      }

      /// <summary>
      /// Cached result of AllowAllPrivileges. It is only meaningful once s_telefonAdminPrivsSet is
      /// true.
      /// </summary>
      private static ATPrivilegeBits s_telefonAdminPrivs;
      private static bool s_telefonAdminPrivsSet = false;

      //=============================================================================
      /// <summary>
      /// Abfrage nach Telephony-Admin
      /// </summary>
      /// <param name="a_funcGetBranchGuid">Funktion zum ermitteln des Branch-Guids, der in Betracht gezogen wird, oder null falls keine Branch-Überprüfung gemacht werden soll.</param>
      /// <param name="throwException">True, dann wird bei mangelnder Berechtigung ein Exception geworfen. </param>
      /// <returns>true: Zugriff erlaubt, false: Zugriff nicht erlaubt</returns>
      public static bool IsTelephonyWriteAdmin(Func<ATGuid> a_funcGetBranchGuid, bool a_throwException = true)
      {
         // Any exception raised while gathering the token, roles or branch is rethrown when
         // a_throwException is true. Otherwise it is swallowed, and the caller gets false as if
         // access were denied.
         try
         {
            // All checks below run against the security token of the current caller.
            ATSecurityAccessToken sat = ATAuthenticationServices.SecurityAccessToken;

            // Bei System sofort 'ja' zurückgeben
            if (sat.IsSystem)
            {
               // The system account passes before any privilege or role lookup, so it needs no
               // user manager call.
               return true;
            }

            // Geht's über die Privilegien?
            if (sat.PrivilegeBits != null && sat.PrivilegeBits.HasPrivilege(AllowAllPrivileges))
            {
               // PrivilegeBits may be null; in that case the privilege route is skipped rather
               // than failing.
               return true;
            }

            // Geht's über die globale Admin-Rolle?
            if ((ATTSrvRoot.UserManager.AdminGetRoles(sat.ClientUserID) & ATAdminRoleEnum.Admin) == ATAdminRoleEnum.Admin)
            {
               // The role result is a flag set, so the Admin bit is masked out. Other role bits
               // held alongside it do not matter.
               return true;
            }

            // Geht's über den Besitz des richtigen Branch?
            if (a_funcGetBranchGuid != null)
            {
               // The branch is resolved only after all global checks have failed, so the delegate
               // is not called for system, privileged or admin callers.
               ATBranch branchTelephonyGroup = ATTSrvRoot.UserManager.BranchQuery(a_funcGetBranchGuid(), false);
               // Membership in the branch's admin security group is enough for write access. If
               // the branch query returns null, the dereference throws, and the catch block then
               // decides between rethrowing and returning false.
               if (sat.GroupMembership.Contains(branchTelephonyGroup.GuidSecGroupAdmins))
               {
                  return true;
               }
            }
         }
         catch (Exception)
         {
            // A bare throw keeps the original exception and stack. It does not turn the failure
            // into a security exception.
            if (a_throwException)
            {
               throw;
            }
         }
         // Reached when every route has failed, or when an exception was swallowed.
         if (a_throwException)
         {
            throw new ATTSecurityException(ResX.Ids_Ex_sec_FailedObj);
         }
         return false;
      }

      #endregion

      /// <summary>
      /// Abfrage nach Telephony-Admin
      /// </summary>
      /// <param name="throwException">True, dann wird bei mangelnder Berechtigung ein Exception geworfen. </param>
      /// <returns><b>true</b>: Zugriff erlaubt, <b>false</b>: Zugriff nicht erlaubt</returns>
      public static bool IsTelephonyReadAdmin(bool a_throwException = true)
      {
         // Same exception handling as the write check: rethrow when a_throwException is true,
         // otherwise treat the failure as denial.
         try
         {
            // Unlike the write check, there is no branch route here; only system, privilege or
            // admin status grants read access.
            ATSecurityAccessToken sat = ATAuthenticationServices.SecurityAccessToken;

            // Bei System sofort 'ja' zurückgeben
            if (sat.IsSystem)
            {
               // The system account passes without any further lookup.
               return true;
            }

            // Geht's über die Privilegien?
            if (sat.PrivilegeBits != null && sat.PrivilegeBits.HasPrivilege(AllowAllPrivileges))
            {
               // Reuses the same privilege set as the write check, so these privileges grant both
               // read and write access.
               return true;
            }

            // Geht's über die globale Admin-Rolle?
            if (ATTSrvRoot.UserManager.IsAdmin(sat.ClientUserID))
            {
               // IsAdmin is asked here, whereas the write check masks the Admin bit from
               // AdminGetRoles. The two checks therefore rely on different user manager calls.
               return true;
            }
         }
         catch (Exception)
         {
            if (a_throwException)
            {
               throw;
            }
         }
         if (a_throwException)
         {
            // Denial is reported with the same resource id as the write check.
            throw new ATTSecurityException(ResX.Ids_Ex_sec_FailedObj);
         }
         return false;
      }

      /// <summary>
      /// Privilegien für DeleteInternal-Rechte
      /// </summary>
      public static ATPrivilegeBits DeleteInternalObjectPrivileges
      {
         // Same lazy caching pattern as AllowAllPrivileges, built from the single
         // delete-internal-object privilege name.
         get
         {
            // As with the admin set, concurrent first reads may build the set twice; the last
            // assignment is kept.
            if (!s_deleteInternalObjectPrivsSet)
            {
               Interlocked.Exchange(
                  ref s_deleteInternalObjectPrivs,
                  s_deleteInternalObjectPrivs = ATPrivilegeBits.BuildPrivilegeBits(new String[] { ATTSrvDefines.ConfigRights.PrivilegDeleteInternalObject }));
               // The flag is set after the assignment, so a reader that sees true gets the built
               // set.
               s_deleteInternalObjectPrivsSet = true;
            }
            return s_deleteInternalObjectPrivs;
         }
      }
      /// <summary>
      /// Cached result of DeleteInternalObjectPrivileges. It is only meaningful once
      /// s_deleteInternalObjectPrivsSet is true.
      /// </summary>
      private static ATPrivilegeBits s_deleteInternalObjectPrivs;
      private static bool s_deleteInternalObjectPrivsSet = false;

      //=============================================================================
      /// <summary>
      /// Abfrage nach Recht interne Objekte zu löschen
      /// </summary>
      /// <param name="throwException">True, dann wird bei mangelnder Berechtigung ein Exception geworfen. </param>
      /// <returns>true: Zugriff erlaubt, false: Zugriff nicht erlaubt</returns>
      public static bool CanDeleteInternalObject(bool a_throwException = true)
      {
         // Exceptions are rethrown or swallowed according to a_throwException, as in the admin
         // checks.
         try
         {
            ATSecurityAccessToken sat = ATAuthenticationServices.SecurityAccessToken;

            // Both conditions must hold: the caller must be system or an admin, and must also hold
            // the delete privilege. Being system alone is not enough here, unlike in the admin
            // checks.
            bool hasPrivs =
               sat.IsSystem ||
               (ATTSrvRoot.UserManager.IsAdmin(sat.ClientUserID));

            // Without system or admin status, the privilege is never checked and access is denied.
            if (hasPrivs)
            {
               // Privilegien ebenso checken
               if (sat.PrivilegeBits != null && sat.PrivilegeBits.HasPrivilege(DeleteInternalObjectPrivileges))
               {
                  // A null PrivilegeBits denies access even to the system account.
                  return true;
               }
            }
         }
         catch (Exception)
         {
            // A bare throw preserves the original exception.
            if (a_throwException)
            {
               throw;
            }
         }
         // Reached when either condition failed or an exception was swallowed.
         if (a_throwException)
         {
            throw new ATTSecurityException(ResX.Ids_Ex_sec_FailedObj);
         }
         return false;
      }
   }

   /// <summary>
   /// Voraussetzungen des EdgeServer
   /// </summary>
   public class ATTEdgeServerInfo
   {
      /// <summary>
      /// Versionsnummer des EdgeServers (major.minor.build.revision)
      /// </summary>
      public String EdgeServerAssemblyVersion { get; private set; }

      /// <summary>
      /// Interface des EdgeSeervers
      /// </summary>
      public int EdgeServerInterfaceVersion { get; private set; }

      /// <summary>
      /// Versionsnummer des XPTel3Net (mxpbx.dll) (major.minor.build.revision)
      /// </summary>
      public String MXPPbxAssemblyVersion { get; private set; }

      /// <summary>
      /// Interface des XPTel3Net (mxpbx.dll)
      /// </summary>
      public int MXPPbxInterfaceVersion { get; private set; }

      /// <summary>
      /// Warnung (Version der Assemblies stimmt nicht überein)
      /// </summary>
      public Boolean IsWarning
      {
         get { return (EdgeServerAssemblyVersion != MXPPbxAssemblyVersion); }
      }

      /// <summary>
      /// Fehler (Interface des EdgeServers und des XPTel3Net stimmt nicht überein)
      /// </summary>
      public Boolean IsError
      {
         // Interface numbers must be exactly equal. Any mismatch is an error, regardless of the
         // assembly versions.
         get { return (EdgeServerInterfaceVersion != MXPPbxInterfaceVersion); }
      }

      /// <summary>
      /// Klasse instanzieren
      /// Ctor.
      /// </summary>
      /// <param name="a_EdgeServerAssemblyVersion">Versionsnummer des EdgeServer (Interface definiert in der XPServer.dll)</param>
      /// <param name="a_EdgeServerInterfaceVersion">Interfacenummer des EdgeServers</param>
      /// <param name="a_MXPPbxAssemblyVersion">Versionsnummer des XPTel3Net (mxpbx.dll)</param>
      /// <param name="a_MXPPbxInterfaceVersion">Interfacenummer des XPTel3Net (mxpbx.dll)</param>
      public ATTEdgeServerInfo(
         String a_EdgeServerAssemblyVersion,
         int a_EdgeServerInterfaceVersion,
         String a_MXPPbxAssemblyVersion,
         int a_MXPPbxInterfaceVersion)
      {
         // Values are stored as given and not checked, so versions may be null or empty.
         EdgeServerAssemblyVersion = a_EdgeServerAssemblyVersion;
         EdgeServerInterfaceVersion = a_EdgeServerInterfaceVersion;
         MXPPbxAssemblyVersion = a_MXPPbxAssemblyVersion;
         MXPPbxInterfaceVersion = a_MXPPbxInterfaceVersion;
      }
   }
}
