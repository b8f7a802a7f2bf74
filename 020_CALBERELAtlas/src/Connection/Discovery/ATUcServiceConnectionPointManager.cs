/*
 * Keeps one service connection point per server instance in Active Directory and records its
 * objectGuid in the local machine registry. The constructor derives the instance's object name.
 * Create places the point under this computer's directory object with a fixed keyword set and
 * stores the returned GUID. Update, ChangeRight and Remove later find the point only through that
 * stored GUID. When the registry value is missing, Update and ChangeRight log and return false,
 * and Remove returns true. All directory work goes through one shared
 * ATServiceConnectionPointManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection.Discovery
{
    public class ATUcServiceConnectionPointManager
    {
        private const string RegistryBaseKey = "Software\\CALBEREL\\{0}\\";
        private const string RegistryValue = "GUIDBindingString";
        /// <summary>
        /// This first keyword is the one FindConnectionPoints searches on, so every point Create
        /// writes can be found by it.
        /// </summary>
        private const string KeywordFind = "453C8285-655F-4005-8109-AD99337086BA";
        private const string Keyword2 = "XPhone Connect Server";
        private const string Keyword3 = "CALBEREL";
        private const string AdsNameBase = "XPhone Connect Server";
        private readonly string m_adsNameInstance;
        /// <summary>
        /// One manager serves all instances. The manager class shown has no fields, so sharing it
        /// carries no per-instance state.
        /// </summary>
        private static readonly ATServiceConnectionPointManager s_connectionPointMgr;

        static ATUcServiceConnectionPointManager()
        {
            s_connectionPointMgr = new ATServiceConnectionPointManager();
        }

        public ATUcServiceConnectionPointManager() : this(string.Empty)
        {
        }

        public ATUcServiceConnectionPointManager(string a_xphoneServerInstanceName)
        {
            m_adsNameInstance = CreateAdsNameInstance(a_xphoneServerInstanceName);
        }

        /// <summary>
        /// Writes the placeholder binding "-" and grants no identity any rights.
        /// </summary>
        public bool Create(bool a_throwException = false) => Create("-", null);

        public bool Create(string a_bindingInformation, IdentityReference a_identity, bool a_throwException = false) => Create(new string[] { a_bindingInformation }, a_identity, a_throwException);

        public bool Create(string[] a_bindingInformation, IdentityReference a_identity, bool a_throwException = false)
        {
            bool created = false;
            try
            {
                // The machine name is used both to find the computer object and as the DNS name
                // stored on the point.
                string computerName = GetComputerName();
                var scp = s_connectionPointMgr.CreateConnectionPoint(GetKeywords(), computerName, m_adsNameInstance, computerName, a_bindingInformation);
                // The GUID is stored before rights are granted, so later calls can find the point
                // through the registry. A failed registry write is only traced, and Create still
                // returns true.
                SaveInRegistry(scp.ObjectGuid);
                if (a_identity != null)
                {
                    s_connectionPointMgr.AddRight(scp, a_identity);
                }
                created = true;
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Auto);
                if (a_throwException)
                {
                    throw;
                }
            }
            return created;
        }

        /// <summary>
        /// Each address's ServerAddressWithAccessType string becomes one binding, and the new list
        /// replaces the stored bindings entirely.
        /// </summary>
        public bool Update(ATServerAddressData[] a_serverAddressDatas) => Update(a_serverAddressDatas.Select(a_data => a_data.ServerAddressWithAccessType).ToArray());

        private bool Update(string a_bindingInformation) => Update(new string[] { a_bindingInformation });

        private bool Update(string[] a_bindingInformation)
        {
            bool updated = false;
            try
            {
                // The stored GUID is the only link to the directory object; without it, nothing is
                // changed.
                if (!TryGetObjectGuid(out var guid))
                {
                    AtlasCltLog.Connection.TRACE("Für diese Instanz {0} wurde keine ServiceConnectionPoint-ObjectGuid gefunden!", null, ATLogEventType.Auto);
                    return updated;
                }
                var scp = GetConnectionPointByGuid(guid);
                // Only the bindings change. The DNS name and keywords are written back as read,
                // and UpdateConnectionPoint skips the write when nothing differs.
                scp.SvcBindings = a_bindingInformation;
                if (!s_connectionPointMgr.UpdateConnectionPoint(scp))
                {
                    AtlasCltLog.Connection.TRACE("Für diese Instanz {0} konnte der ServiceConnectionPoint nicht aktualisiert werden!", null, ATLogEventType.Auto);
                }
                else
                {
                    updated = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at debug level and reported as false; Update never rethrows.
                AtlasCltLog.Connection.WARNING("Beim Update des ServiceConnectionPoint ist ein Fehler aufgetreten: {0}", new object[] { ex }, ATLogLevel.Debug);
            }
            return updated;
        }

        public bool AddRight(IdentityReference a_identityToAdd, bool a_throwException = false) => ChangeRight(a_identityToAdd, null);

        public bool RemoveRight(IdentityReference a_identityToRemove, bool a_throwException = false) => ChangeRight(null, a_identityToRemove);

        public bool ChangeRight(IdentityReference a_identityToAdd, IdentityReference a_identityToRemove, bool a_throwException = false)
        {
            bool changed = false;
            try
            {
                if (!TryGetObjectGuid(out var guid))
                {
                    AtlasCltLog.Connection.TRACE("Für diese Instanz wurde keine ServiceConnectionPoint-ObjectGuid gefunden", null, ATLogEventType.Auto);
                    return changed;
                }
                var scp = GetConnectionPointByGuid(guid);
                if (scp == null)
                {
                    AtlasCltLog.Connection.TRACE("Für die Guid: {0} wurde keine ServiceConnectionPoint-ObjectGuid gefunden", new object[] { guid }, ATLogEventType.Auto);
                    return changed;
                }
                // Success is assumed once the point is found; a failure in either step below
                // clears it.
                changed = true;
                // A null identity is skipped, so calling with only one identity reports the
                // result of that one step.
                if (a_identityToRemove != null && !RemoveRight(scp, a_identityToRemove))
                {
                    changed = false;
                }
                // Removal runs first, so when the same identity is passed for both steps, the rule
                // ends up present.
                if (a_identityToAdd != null && !AddRight(scp, a_identityToAdd))
                {
                    changed = false;
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING("Die Rechte konnten nicht angepasst werden: {0}", new object[] { ex }, ATLogLevel.Debug);
                if (a_throwException)
                {
                    throw;
                }
            }
            return changed;
        }

        public bool Remove()
        {
            bool removed = true;
            try
            {
                // With no stored GUID there is nothing to remove, and the result stays true.
                if (TryGetObjectGuid(out var guid))
                {
                    var scp = GetConnectionPointByGuid(guid);
                    if (scp != null && !s_connectionPointMgr.Remove(scp))
                    {
                        removed = false;
                    }
                    // The registry value is removed even when the directory object was already
                    // gone, so no stale GUID remains. If the directory removal throws, this step
                    // is skipped and the exception is rethrown.
                    if (!RemoveFromRegistry())
                    {
                        removed = false;
                    }
                }
            }
            catch (Exception)
            {
                removed = false;
                throw;
            }
            return removed;
        }

        private string CreateAdsNameInstance(string a_xphoneServerInstanceName)
        {
            // A null or empty instance name gives the bare base name. Otherwise spaces and
            // backslashes become underscores: "SQL\Main Inst" gives the base name followed by
            // "_SQL_Main_Inst".
            if (string.IsNullOrEmpty(a_xphoneServerInstanceName))
            {
                return "XPhone Connect Server";
            }
            string instanceTeilString = a_xphoneServerInstanceName.Replace(' ', '_').Replace('\\', '_');
            return string.Format("{0}_{1}", "XPhone Connect Server", instanceTeilString);
        }

        /// <summary>
        /// A missing value returns false with Guid.Empty. A value that is present but does not
        /// parse as a GUID also returns false.
        /// </summary>
        private bool TryGetObjectGuid(out Guid a_objectGuid)
        {
            string regPath = GetRegistryPath();
            if (!ATRegistryHelper.ExistsInLocalMachine(regPath, "GUIDBindingString", ATClientConnectionDefines.RegistryView))
            {
                a_objectGuid = Guid.Empty;
                return false;
            }
            string guidString = ATRegistryHelper.ReadLocalMachine(regPath, "GUIDBindingString", Guid.Empty.ToString(), ATClientConnectionDefines.RegistryView);
            return Guid.TryParse(guidString, out a_objectGuid);
        }

        /// <summary>
        /// The subkey is named after the instance's object name, so instances on one machine keep
        /// separate GUIDs.
        /// </summary>
        private string GetRegistryPath() => string.Format("Software\\CALBEREL\\{0}\\", m_adsNameInstance);

        private string GetComputerName() => Environment.MachineName;

        private void SaveInRegistry(Guid a_objectGuid)
        {
            string regPath = GetRegistryPath();
            if (!ATRegistryHelper.WriteLocalMachine(regPath, "GUIDBindingString", a_objectGuid.ToString(), ATClientConnectionDefines.RegistryView, Microsoft.Win32.RegistryValueKind.Unknown))
            {
                AtlasCltLog.Connection.TRACE("Schreiben des ADSConnectionPoint in die Registry nicht möglich", null, ATLogEventType.Auto);
            }
        }

        private bool RemoveFromRegistry() => ATRegistryHelper.RemoveLocalMachineValue(GetRegistryPath(), "GUIDBindingString", ATClientConnectionDefines.RegistryView);

        private bool AddRight(ATServiceConnectionPoint a_serviceConnectionPoint, IdentityReference a_identity)
        {
            bool rightChanged = false;
            try
            {
                if (a_identity == null)
                {
                    return false;
                }
                rightChanged = s_connectionPointMgr.AddRight(a_serviceConnectionPoint, a_identity);
                if (!rightChanged)
                {
                    AtlasCltLog.Connection.WARNING("Die Rechte konnten zum ServiceConnectionPoint nicht hinzugefügt werden.", null, ATLogLevel.Debug);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING("Die Rechte konnten zum ServiceConnectionPoint nicht hinzugefügt werden: {0}", new object[] { ex }, ATLogLevel.Debug);
            }
            return rightChanged;
        }

        private bool RemoveRight(ATServiceConnectionPoint a_serviceConnectionPoint, IdentityReference a_identity)
        {
            bool rightChanged = false;
            try
            {
                if (a_identity == null)
                {
                    return false;
                }
                // An identity that translates to the LocalSystem SID is reported as removed
                // without touching the directory, so that right is kept. A failed translation
                // throws, lands in the catch below and gives false.
                if (a_identity.IsValidTargetType(typeof(SecurityIdentifier)) && a_identity.Translate(typeof(SecurityIdentifier)) is SecurityIdentifier sidIdentity && sidIdentity.IsWellKnown(WellKnownSidType.LocalSystemSid))
                {
                    return true;
                }
                rightChanged = s_connectionPointMgr.RemoveRight(a_serviceConnectionPoint, a_identity);
                if (!rightChanged)
                {
                    AtlasCltLog.Connection.WARNING("Die Rechte konnten vom ServiceConnectionPoint nicht entfernt werden.", null, ATLogLevel.Debug);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING("Die Rechte konnten vom ServiceConnectionPoint nicht entfernt werden: {0}", new object[] { ex }, ATLogLevel.Debug);
            }
            return rightChanged;
        }

        private string[] GetKeywords() => new string[] { KeywordFind, "XPhone Connect Server", Keyword3 };

        /// <summary>
        /// Lists only the point's explicit rules, one line per rule.
        /// </summary>
        public static string GetRightInfo(ATServiceConnectionPoint a_serviceConnectionPoint) => s_connectionPointMgr.GetRightsInfo(a_serviceConnectionPoint);

        /// <summary>
        /// Searches from the default domain root for points that carry the fixed search keyword,
        /// whichever instance or computer created them.
        /// </summary>
        public static List<ATServiceConnectionPoint> FindConnectionPoints() => s_connectionPointMgr.FindConnectionPoints(KeywordFind);

        public static ATServiceConnectionPoint GetConnectionPointByGuid(Guid a_guid) => s_connectionPointMgr.GetConnectionPoint(a_guid);
    }
}
