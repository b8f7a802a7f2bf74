/*
 * Base for XPS directory search jobs. Static helpers turn an ATQuery into an RfcSearchRequest:
 * they build the filter, the requested source attributes, the size limit and the caller's
 * principal. Each result entry is pushed through the endpoint's first mapping into this job's
 * XPSTransferer. Its records are fixed up by UpdateResults and appended to Results. The
 * ManualResetEvent is only stored here for subclasses to signal, and IsFuzzyContact and LogDebug
 * serve subclasses that drop fuzzy matches and log lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.VDir.Filter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
	public abstract class VDJobSearchXPSBase : VDJobSearch
	{
		protected System.Threading.ManualResetEvent m_notifyEndpointFinishedEvent;

		internal XPSTransferer m_transferer;

		/// <summary>
		/// One XPSTransferer serves every result entry of this job, and Results starts empty and
		/// only grows through OnNewResult.
		/// </summary>
		protected VDJobSearchXPSBase(IVDVirtualDirectory a_vdir, RfcSearchRequest a_searchRequest, System.Threading.ManualResetEvent a_notifyEndpointFinishedEvent, VDEndpointBase a_endpoint) : base(a_vdir, a_searchRequest, a_endpoint)
		{
			m_notifyEndpointFinishedEvent = a_notifyEndpointFinishedEvent;
			LogSource = string.Empty;
			m_transferer = new XPSTransferer(a_endpoint);
			Results = new List<VDRecord>();
		}

		public List<VDRecord> Results { get; private set; }

		/// <summary>
		/// The endpoint identity is added first. An empty SID with an anonymous GUID adds the
		/// well-known anonymous identity, and any non-empty SID adds a Windows identity while
		/// ignoring the GUID. Otherwise a non-anonymous GUID adds the auto-attendants group
		/// identity or an Atlas user identity.
		/// </summary>
		protected static VDPrincipal CreatePrincipal(VDEndpointBase a_xpsEndpoint, ATQuery a_query)
		{
			VDPrincipal xsPrincipal = new VDPrincipal();
			xsPrincipal.AddIdentity(new VDEndpointIdentity(a_xpsEndpoint));
			if (IsAnonymWellknown(a_query))
			{
				xsPrincipal.AddIdentity(new VDWellknownAnonymous());
				return xsPrincipal;
			}
			if (IsWindowsUser(a_query))
			{
				xsPrincipal.AddIdentity(CreateWindowsUserIdentity(a_query.UserSID));
				return xsPrincipal;
			}
			if (IsAnonym(a_query.UserGuid) == false)
			{
				if(a_query.UserGuid == ATServices.GroupXSAutoAttendantsGuid)
				{
					xsPrincipal.AddIdentity(new VDWellknownAutoAttendants());
				}
				else
				{
					xsPrincipal.AddIdentity(new VDAtlasUserIdentity(a_query.UserGuid));
				}
			}
			return xsPrincipal;
		}

		static bool IsAnonymWellknown(ATQuery a_query)
		{
			return String.IsNullOrEmpty(a_query.UserSID) && IsAnonym(a_query.UserGuid);
		}

		static bool IsWindowsUser(ATQuery a_query)
		{
			return String.IsNullOrEmpty(a_query.UserSID) == false;
		}

		protected static bool IsAnonym(ATGuid a_userGuid)
		{
			// Anonymous means an empty GUID, UserXSSystemGuid or UserXSAnonymGuid.
			return a_userGuid.IsEmptyGuid || a_userGuid == ATServices.UserXSSystemGuid || a_userGuid == ATServices.UserXSAnonymGuid;
		}

		protected static VDWindowsUserIdentity CreateWindowsUserIdentity(string a_sid)
		{
			// A malformed SID string makes the SecurityIdentifier constructor throw, and the
			// exception leaves CreatePrincipal.
			return new VDWindowsUserIdentity(new SecurityIdentifier(a_sid));
		}

		protected override void OnNewResult(RfcSearchResultEntry a_resultEntry)
		{
			// Any exception, including First() on an empty mapping collection, is swallowed, so a
			// failing entry is silently dropped and the search goes on.
			try
			{
				var mapping = Endpoint.Mapping.First().Value;
				if (mapping.Transfer(m_transferer, a_resultEntry, true, null))
				{
					// UpdateResults edits the transferer's records in place, so Results receives
					// the already swapped values.
					UpdateResults(m_transferer.Results);
					Results.AddRange(m_transferer.Results);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Swaps xmppAccount and xmppAddress on every record whose xmppAccount has a non-empty
		/// first string value; e.g. account "a" and address "b" become account "b" and address "a".
		/// If xmppAddress is missing, or is not a VDValue, xmppAccount is set to null.
		/// </summary>
		protected void UpdateResults(List<VDRecord> a_results)
		{
			if (a_results == null || a_results.Count == 0)
			{
				return;
			}
			IVDValue xmppAccount;
			IVDValue xmppAddress;
			try
			{
				foreach (var result in a_results)
				{
					if (result == null)
					{
						continue;
					}
					if (result.TryGetValue("xmppAccount", out xmppAccount) && xmppAccount.ValueCount != 0 && String.IsNullOrEmpty(xmppAccount.GetValue(0, typeof(string)) as string) == false)
					{
						result.TryGetValue("xmppAddress", out xmppAddress);
						result["xmppAccount"] = xmppAddress as VDValue;
						result["xmppAddress"] = xmppAccount as VDValue;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.ERROR($"UpdateResult failed.\r\nException: {ex}");
			}
		}

		protected static RfcLdapDN CreateRfcLdapDN(IVDVirtualDirectory a_vdir, string a_searchBase)
		{
			if (String.IsNullOrEmpty(a_searchBase) == false)
			{
				// A relative base is put before the directory DN, e.g. "ou=x" with DN "dc=y" gives
				// "ou=x,dc=y"; an empty base searches the DN itself.
				return new RfcLdapDN($"{a_searchBase},{a_vdir.DN.stringValue()}");
			}
			return a_vdir.DN;
		}

		/// <summary>
		/// Returns the request and whether fuzzy matches should be dropped.
		/// </summary>
		protected static Tuple<RfcSearchRequest, bool> CreateSearchRequest(IVDVirtualDirectory a_vdir, VDEndpointBase a_xpsEndpoint, Func<string, string> a_columnTranslator, ATQuery a_query)
		{
			bool ignoreFuzzy = false;
			RfcFilter filter = null;
			if (a_query.Filter == null)
			{
				filter = new RfcFilter("(objectClass=*)");
			}
			else
			{
				filter = new RfcFilter();
				// ignoreFuzzy is read only when a filter is present; with no filter it stays false
				// even if the modifier is given.
				ignoreFuzzy = a_query.SearchModifiers != null && a_query.SearchModifiers.Contains("ignoreFuzzy");
				// The visitor writes the translated query tree into the empty filter, using the
				// column translator, the endpoint's DialParamGuid and its first mapping.
				RfcATVisitor rfcVisitor = new RfcATVisitor(filter, a_columnTranslator, a_query.Filter, a_xpsEndpoint.DialParamGuid, a_xpsEndpoint.Mapping.First().Value);
				a_query.Filter.ReceiveVisitor(rfcVisitor);
			}

			// With modifiers the final filter ANDs the base filter with one filter per modifier,
			// e.g. (&(base)(mod1)(mod2)); "ignoreFuzzy" is passed through here as well.
			if (a_query.SearchModifiers != null && a_query.SearchModifiers.Length != 0)
			{
				RfcFilter searchModifierFilter = new RfcFilter();
				searchModifierFilter.startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
				searchModifierFilter.AppendRfcFilter(filter);
				foreach (var searchmodifier in a_query.SearchModifiers)
				{
					RfcFilter tmpFilter = VDSearchModifierFilterHelper.CreateSearchModifierFilter(searchmodifier);
					searchModifierFilter.AppendRfcFilter(tmpFilter);
				}
				searchModifierFilter.endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
				filter = searchModifierFilter;
			}

			if (a_xpsEndpoint.SizeLimit != 0)
			{
				// The endpoint limit caps the query limit on the query object itself: query 0 with
				// endpoint 50 gives 50, query 100 gives 50, query 20 stays 20. An endpoint limit
				// of 0 leaves the query limit unchanged.
				a_query.SizeLimit = a_query.SizeLimit == 0 ? a_xpsEndpoint.SizeLimit : Math.Min(a_query.SizeLimit, a_xpsEndpoint.SizeLimit);
			}
			var querySimple = a_query.Filter as ATQueryElementEqual;
			// A single equality on ID is a direct lookup: its value becomes the base DN, with
			// scope 0 (base object) and an empty filter, instead of a scope 2 (subtree) search
			// under CreateRfcLdapDN.
			bool isRequestIdType = querySimple != null && querySimple.Attribute == "ID";

			var vdirAttrs = GetVDirAttributes(a_xpsEndpoint, a_columnTranslator, a_query.Attributes);
			RfcSearchRequest searchRequest;
			if (isRequestIdType)
			{
				searchRequest = new RfcSearchRequest((a_query.Filter as ATQueryElementEqual).Value as string, 0, 3, a_query.SizeLimit, a_query.TimeLimit, false, new RfcFilter(""), vdirAttrs, CreatePrincipal(a_xpsEndpoint, a_query), ATGuid.EmptyGuid());
			}
			else
			{
				searchRequest = new RfcSearchRequest(CreateRfcLdapDN(a_vdir, a_query.BaseDN), 2, 3, a_query.SizeLimit, a_query.TimeLimit, false, filter, vdirAttrs, CreatePrincipal(a_xpsEndpoint, a_query), ATGuid.EmptyGuid());
			}
			return new Tuple<RfcSearchRequest, bool>(searchRequest, ignoreFuzzy);
		}

		/// <summary>
		/// Each query attribute is translated, then the source IDs of its entry in the first
		/// mapping are collected. Untranslatable or unmapped attributes are skipped, and a repeated
		/// source ID is added once, in first-seen order.
		/// </summary>
		private static string[] GetVDirAttributes(VDEndpointBase a_endPoint, Func<string, string> a_columnTranslator, IEnumerable<string> a_queryAttr)
		{
			List<string> attributes = new List<string>();
			VDMappingEntry me = null;

			a_queryAttr.ToList().ForEach(qryAtt =>
			{
				var destField = a_columnTranslator(qryAtt);
				if (destField == null)
				{
					// Leaves only the lambda, so the next attribute is still processed.
					return;
				}
				if (a_endPoint.Mapping.First().Value.TryGetMappingEntry(destField, out me))
				{
					foreach (var mapName in me.Source.Where(src => src != null && src.ID != null && String.IsNullOrEmpty(src.ID.ToString()) == false && attributes.Contains(src.ID.ToString()) == false).Select(x => x.ID.ToString()).ToList())
					{
						attributes.Add(mapName);
					}
				}
			});
			return attributes.ToArray();
		}

		/// <summary>
		/// True only when the first fuzzyMatch value parses as boolean true, case-insensitively; a
		/// missing, empty, null or unparsable value counts as not fuzzy.
		/// </summary>
		protected bool IsFuzzyContact(IVDRecord a_record)
		{
			IVDValue fuzzy;
			if (a_record.TryGetValue("fuzzyMatch", out fuzzy) == false)
			{
				return false;
			}
			if (fuzzy.ValueCount == 0)
			{
				return false;
			}
			object tmp = fuzzy.GetValue(0, typeof(string));
			if (tmp == null)
			{
				return false;
			}
			bool.TryParse(tmp.ToString(), out bool result);
			return result;
		}

		/// <summary>
		/// The message delegate runs only when debug logging is enabled, and a failure while
		/// building or writing it is logged as an error rather than thrown.
		/// </summary>
		protected void LogDebug(Func<string> getMessage)
		{
			try
			{
				if (Log.Common.IsDebugEnabled)
				{
					Log.Common.LOG_DEBUG(LogSource, getMessage());
				}
			}
			catch (Exception ex)
			{
				Log.Common.ERROR(ex);
			}
		}

		/// <summary>
		/// The constructor sets it to an empty string, and subclasses override it to tag their
		/// debug messages.
		/// </summary>
		protected virtual string LogSource { get; }
	}
}
