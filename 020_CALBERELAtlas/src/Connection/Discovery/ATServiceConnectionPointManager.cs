/*
 * Finds, creates, updates and deletes Active Directory service connection point objects, and
 * grants or revokes a full-control access rule on them. Searches go through DirectorySearcher with
 * keyword or computer filters whose values pass through EscapeLdapFilterValue. Direct lookups bind
 * by objectGuid or by distinguished name. New points are created as children of the computer
 * object found by name; if a child of that name already exists, its bindings are updated instead.
 * ATServiceConnectionPoint values are copies: UpdateConnectionPoint rereads the directory object
 * by GUID and writes only when the stored values differ.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection.Discovery
{
    internal class ATServiceConnectionPointManager
    {
        /// <summary>
        /// Without a search root, DirectorySearcher starts at the root of the current domain.
        /// </summary>
        public List<ATServiceConnectionPoint> FindConnectionPoints(string a_keyword) => GetSCPList(a_keyword);

        public List<ATServiceConnectionPoint> FindConnectionPoints(string a_keyword, string a_computerName)
        {
            // GetComputerObject returns null when no computer matches. GetSCPList then gets a null
            // root and searches from the default domain root instead.
            using (DirectoryEntry searchRoot = GetComputerObject(a_computerName))
            {
                return GetSCPList(a_keyword, searchRoot);
            }
        }

        public ATServiceConnectionPoint GetConnectionPoint(Guid a_objectGuid)
        {
            using (DirectoryEntry entry = GetDirectoryEntryByObjectGuid(a_objectGuid))
            {
                // The point is built from the entry before the using block disposes it.
                return entry == null ? null : ATServiceConnectionPoint.CreateFromDirectoryEntry(entry);
            }
        }

        public ATServiceConnectionPoint CreateConnectionPoint(string[] a_keyword, string a_computerName, string a_adsName, string a_dnsName, string[] a_bindingInfo)
        {
            ATServiceConnectionPoint result = null;
            DirectoryEntry computerEntry = GetComputerObject(a_computerName);
            if (computerEntry == null)
            {
                return null;
            }
            using (computerEntry)
            {
                // Names without "CN=" get the prefix so that Children.Find and Children.Add
                // receive a relative name. For example, "Server_A" becomes "CN=Server_A", while
                // "CN=Server_A" stays as it is.
                if (!a_adsName.Contains("CN="))
                {
                    a_adsName = "CN=" + a_adsName;
                }
                DirectoryEntry entry = null;
                // Children.Find throws when no child has that name. The exception is swallowed, so
                // entry stays null and the create branch below runs.
                try
                {
                    entry = computerEntry.Children.Find(a_adsName);
                }
                catch (Exception)
                {
                }
                if (entry == null)
                {
                    // The attributes are set on the new serviceConnectionPoint object before
                    // CommitChanges, which writes the object to the directory.
                    using (entry = computerEntry.Children.Add(a_adsName, "serviceConnectionPoint"))
                    {
                        SetValuesToScpEntry(entry, a_keyword, a_dnsName, a_bindingInfo);
                        entry.CommitChanges();
                        result = ATServiceConnectionPoint.CreateFromDirectoryEntry(entry);
                    }
                }
                else
                {
                    // An existing point keeps the keywords and DNS name it was read with. Only the
                    // binding strings are replaced before UpdateConnectionPoint writes them back.
                    result = ATServiceConnectionPoint.CreateFromDirectoryEntry(entry);
                    result.SvcBindings = a_bindingInfo;
                    UpdateConnectionPoint(result);
                }
            }
            return result;
        }

        public bool UpdateConnectionPoint(ATServiceConnectionPoint a_connectionPoint)
        {
            // The directory is reread by objectGuid, so the comparison below uses the current
            // stored values rather than the caller's copy.
            using (DirectoryEntry DirectoryEntry = GetDirectoryEntryByObjectGuid(a_connectionPoint.ObjectGuid))
            {
                ATServiceConnectionPoint connectionPointOnDirectoryEntry = (DirectoryEntry != null) ? ATServiceConnectionPoint.CreateFromDirectoryEntry(DirectoryEntry) : null;
                if (connectionPointOnDirectoryEntry == null)
                {
                    return false;
                }
                else if (a_connectionPoint.Equals(connectionPointOnDirectoryEntry, true))
                {
                    return true;
                }
                // The three attributes are replaced and then committed together; keywords and
                // bindings take the caller's arrays as whole values.
                DirectoryEntry.Properties["serviceDNSName"].Value = a_connectionPoint.DnsName;
                DirectoryEntry.Properties["serviceBindingInformation"].Value = a_connectionPoint.SvcBindings;
                DirectoryEntry.Properties["keywords"].Value = a_connectionPoint.SvcKeywords;
                DirectoryEntry.CommitChanges();
                return true;
            }
        }

        public bool Remove(IEnumerable<ATServiceConnectionPoint> a_svcList)
        {
            // Every point is tried even after a failure, and an exception from one counts as a
            // failure. The result is true only when all removals succeed, which includes an empty
            // list.
            bool removed = true;
            foreach (ATServiceConnectionPoint svcToRemove in a_svcList)
            {
                try
                {
                    if (!Remove(svcToRemove))
                    {
                        removed = false;
                    }
                }
                catch (Exception)
                {
                    removed = false;
                }
            }
            return removed;
        }

        public bool Remove(ATServiceConnectionPoint a_serviceConnectionPoint)
        {
            bool removed = false;
            if (a_serviceConnectionPoint != null)
            {
                // The object is bound by its distinguished-name path and removed through its
                // parent's Children collection. This method returns false only for null input;
                // directory errors go up to the caller.
                using (DirectoryEntry serviceObjectDirectoryEntry = new DirectoryEntry(a_serviceConnectionPoint.DnPath))
                {
                    using (DirectoryEntry parentEntry = serviceObjectDirectoryEntry.Parent)
                    {
                        parentEntry.Children.Remove(serviceObjectDirectoryEntry);
                        removed = true;
                    }
                }
            }
            return removed;
        }

        public bool AddRight(ATServiceConnectionPoint a_serviceConnectionPoint, IdentityReference a_identity)
        {
            // Any exception while binding, changing or committing the security descriptor is
            // traced and reported as false.
            bool added = false;
            try
            {
                using (DirectoryEntry serviceObjectDirectoryEntry = GetDirectoryEntryByDn(a_serviceConnectionPoint.DnPath))
                {
                    AddRightToDirectoryEntry(serviceObjectDirectoryEntry, a_identity);
                    added = true;
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Auto);
            }
            return added;
        }

        public bool RemoveRight(ATServiceConnectionPoint a_serviceConnectionPoint, IdentityReference a_identity)
        {
            bool removed = false;
            try
            {
                using (DirectoryEntry serviceObjectDirectoryEntry = GetDirectoryEntryByDn(a_serviceConnectionPoint.DnPath))
                {
                    RemoveRightFromDirectoryEntry(serviceObjectDirectoryEntry, a_identity);
                    removed = true;
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex, null, ATLogEventType.Auto);
            }
            return removed;
        }

        public string GetRightsInfo(ATServiceConnectionPoint a_serviceConnectionPoint)
        {
            StringBuilder text = new StringBuilder();
            using (DirectoryEntry serviceObjectDirectoryEntry = GetDirectoryEntryByDn(a_serviceConnectionPoint.DnPath))
            {
                // GetAccessRules(true, false, typeof(NTAccount)) returns only explicit rules, not
                // inherited ones, with identities given as account names. Each rule becomes one
                // line such as "account: GenericAll".
                AuthorizationRuleCollection authorizationRules = serviceObjectDirectoryEntry.ObjectSecurity.GetAccessRules(true, false, typeof(NTAccount));
                foreach (ActiveDirectoryAccessRule acEntry in authorizationRules)
                {
                    string identity = acEntry.IdentityReference.Value;
                    string right = acEntry.ActiveDirectoryRights.ToString();
                    text.Append(identity);
                    text.Append(": ");
                    text.Append(right);
                    text.AppendLine();
                }
            }
            return text.ToString();
        }

        private DirectoryEntry GetDirectoryEntryByDn(string a_dn)
        {
            DirectoryEntry scpEntry = new DirectoryEntry(a_dn);
            return scpEntry;
        }

        private DirectoryEntry GetDirectoryEntryByObjectGuid(Guid a_objectGuid)
        {
            // The "<GUID=...>" binding form, with the hyphenated "D" format, finds the object by
            // its objectGuid without needing its path.
            DirectoryEntry scpEntry = new DirectoryEntry($"LDAP://<GUID={a_objectGuid.ToString("D")}>");
            return scpEntry;
        }

        /// <summary>
        /// Finds a named child of the computer object without creating it. Returns null when the
        /// computer or the child cannot be found.
        /// </summary>
        private DirectoryEntry GetDirectoryEntry(string a_computerName, string a_adsName)
        {
            DirectoryEntry entry = null;
            DirectoryEntry computerEntry = GetComputerObject(a_computerName);
            if (computerEntry == null)
            {
                return null;
            }
            using (computerEntry)
            {
                if (!a_adsName.Contains("CN="))
                {
                    a_adsName = "CN=" + a_adsName;
                }
                try
                {
                    entry = computerEntry.Children.Find(a_adsName);
                }
                catch (Exception)
                {
                }
            }
            return entry;
        }

        private DirectoryEntry GetComputerObject(string a_objectName)
        {
            using (DirectorySearcher searchDirManager = new DirectorySearcher())
            {
                // The filter matches computer objects whose cn or dn equals the name. Escaping
                // keeps characters such as '*' or '(' in the name from changing the filter's
                // structure.
                searchDirManager.Filter = string.Format("(&(objectClass=computer)(|(cn={0})(dn={0})))", EscapeLdapFilterValue(a_objectName));
                SearchResult res = searchDirManager.FindOne();
                if (res == null)
                {
                    return null;
                }
                // The entry is returned undisposed and the caller owns it; only the searcher is
                // disposed here.
                DirectoryEntry computerEntry = res.GetDirectoryEntry();
                return computerEntry;
            }
        }

        private void SetValuesToScpEntry(DirectoryEntry a_entry, string[] a_keywords, string a_dnsName, string[] a_bindingInfos)
        {
            a_entry.Properties["serviceDNSName"].Value = a_dnsName;
            a_entry.Properties["keywords"].Value = a_keywords;
            a_entry.Properties["serviceBindingInformation"].Value = a_bindingInfos;
        }

        private List<ATServiceConnectionPoint> GetSCPList(string a_keyword, DirectoryEntry a_searchRoot = null)
        {
            // Only objects whose keywords attribute holds exactly this value match, because the
            // escaped value contains no wildcard.
            string filter = $"(keywords={EscapeLdapFilterValue(a_keyword)})";
            List<string> propertiesToRead = new List<string>
            {
                "serviceDNSName",
                "serviceBindingInformation"
            };
            DirectorySearcher searchDirManager = (a_searchRoot == null) ? new DirectorySearcher(filter) : new DirectorySearcher(a_searchRoot, filter);
            using (searchDirManager)
            {
                // These two attributes are the only ones returned in the search results
                // themselves.
                searchDirManager.PropertiesToLoad.AddRange(propertiesToRead.ToArray());
                using (SearchResultCollection res = searchDirManager.FindAll())
                {
                    // An empty search gives a new empty list, never null.
                    if (res == null || res.Count == 0)
                    {
                        return new List<ATServiceConnectionPoint>();
                    }
                    List<ATServiceConnectionPoint> resultList = new List<ATServiceConnectionPoint>();
                    // Für jedes SearchResult an ein DiretoryEntry gehen, damit die Properties korrekt ausgelesen werden können
                    foreach (SearchResult diretoryEntry in res)
                    {
                        using (DirectoryEntry entry = diretoryEntry.GetDirectoryEntry())
                        {
                            resultList.Add(ATServiceConnectionPoint.CreateFromDirectoryEntry(entry));
                        }
                    }
                    return resultList;
                }
            }
        }

        private static string EscapeLdapFilterValue(string a_value)
        {
            // Null and empty values come back unchanged, so a null keyword produces the filter
            // "(keywords=)".
            if (string.IsNullOrEmpty(a_value))
            {
                return a_value;
            }
            StringBuilder escaped = new StringBuilder();
            foreach (char character in a_value)
            {
                // Each filter metacharacter becomes a backslash followed by its two-digit hex
                // code. For example, "a*(b)" becomes "a\2a\28b\29".
                switch (character)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(character); break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// The rule is added to the entry's cached security descriptor, and CommitChanges writes
        /// the descriptor back to the directory.
        /// </summary>
        private void AddRightToDirectoryEntry(DirectoryEntry a_directoryEntry, IdentityReference a_identity)
        {
            ActiveDirectorySecurity desc = a_directoryEntry.ObjectSecurity;
            desc.AddAccessRule(CreateAccessRule(a_identity));
            a_directoryEntry.CommitChanges();
        }

        private void RemoveRightFromDirectoryEntry(DirectoryEntry a_directoryEntry, IdentityReference a_identity)
        {
            ActiveDirectorySecurity desc = a_directoryEntry.ObjectSecurity;
            // The rule to remove is rebuilt with the same values CreateAccessRule uses when
            // adding, so removal targets the rule that AddRightToDirectoryEntry sets.
            desc.RemoveAccessRule(CreateAccessRule(a_identity));
            a_directoryEntry.CommitChanges();
        }

        /// <summary>
        /// Grants GenericAll (full control) to the identity on the object itself and on all objects
        /// below it.
        /// </summary>
        private ActiveDirectoryAccessRule CreateAccessRule(IdentityReference a_identity) => new ActiveDirectoryAccessRule(a_identity, ActiveDirectoryRights.GenericAll, AccessControlType.Allow, ActiveDirectorySecurityInheritance.SelfAndChildren);
    }
}
