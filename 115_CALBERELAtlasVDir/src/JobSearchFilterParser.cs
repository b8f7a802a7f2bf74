/*
 * Rewrites an LDAP search request's filter so a worker can run it, and decides on the spot any
 * terms that are about the adapter itself. ModifyFilterForWorker creates a parser for one adapter
 * and hands it to BasicFilter.Create, which calls the Open, Add and Close methods as it walks the
 * filter tree. Each leaf pushes a value onto a shared stack. That value is a bool when the term
 * can be decided from the adapter's name, virtual directory, DN, classification or objectClass,
 * and an RfcFilter to forward otherwise. Each Open pushes a null marker, and the matching Close
 * pops back to it and folds the operands into one bool or a rebuilt AND, OR or NOT filter. The
 * value left on top becomes the new request's filter, where true widens to (objectClass=*) and
 * false yields null.
 */
namespace CALBEREL.Atlas.VDir
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Collections;
  using CALBEREL.Atlas.VDir.Filter;
  using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
  using CALBEREL.Atlas.VDir.Adapter;
  using CALBEREL.Atlas.VDir.Mapping;

  //SearchFilter Parser for Job Tree
  //  Job       ::= '(' Contents ')'
  //  Contents  ::= OP_AND Job* |
  //                OP_OR Job+ |
  //                OP_NOT Job |
  //                AttrID ('=' | '>=' | '<=' | '~=') Value |
  //                AttrID '=' [Initial] ['*' (Value '*')*] [Final] |
  //                AttrID '=*' |
  //                AttrID ':' [DN] ':' MatchingRuleID ':='

  internal class JobSearchFilterParser : IFilterGenerator
  {
    #region private members


    /// <summary>
    /// Operand stack shared by all callbacks. It holds null group markers, bool results of locally
    /// decided terms, and RfcFilter terms for the worker; nesting works only because every Close
    /// pops exactly back to its own Open's null.
    /// </summary>
    private Stack<Object> m_ops = new Stack<Object>();

    /// <summary>
    /// Mapping of the adapter. It stays null when no adapter is given, and then no mapping or index
    /// check is made, so every non-local attribute becomes a forwarded filter.
    /// </summary>
    private Dictionary<string, VDMapping> m_fieldmapping;
    private VDAdapterBase m_adapter;

    #endregion private members


    #region private methods


    /// <summary>
    /// Private, so instances come only from ModifyFilterForWorker, one per request, which keeps the
    /// stack fresh.
    /// </summary>
    private JobSearchFilterParser(VDAdapterBase a_adapter)
    {
      m_adapter = a_adapter;
      if (m_adapter != null) { m_fieldmapping = a_adapter.Mapping; }
    }

    #endregion private methods


    #region public methods IFilterGenerator methods

    /// <summary>
    /// The null pushed here is the marker CloseAnd stops at; AddAnd has nothing to do because
    /// operands push themselves.
    /// </summary>
    public bool OpenAnd() { m_ops.Push(null); return true; }
    public bool AddAnd() { return true; }
    /// <summary>
    /// Folds the operands of one AND group. A false operand makes the whole AND false and discards
    /// any collected filters. A true operand is dropped when filters exist, since it cannot narrow
    /// the result. For example, stack null, true, F(cn), F(sn) gives an AND of F(sn) and F(cn), in
    /// popped order.
    /// </summary>
    public bool CloseAnd()
    {
      // pop operands until a null is found
      // if a null is found --> abort and return null
      // if all operands are not null --> calculate and return result
      try
      {
        // Stays false only if no operand changes it; it is set to true when a true bool is seen
        // without filters.
        Object result = false;
        List<RfcFilter> filters = new List<RfcFilter>(); // Contains only Generated Filters , no results!

        // Pop throws on an empty stack, for instance on an unbalanced Close; that lands in the
        // catch below.
        Object obj = m_ops.Pop();
        while (obj != null)
        {
          // Filters are collected in pop order, which is the reverse of their order in the
          // original filter.
          if (obj is RfcFilter)
            filters.Add(obj as RfcFilter);
          else if (obj is bool)
          {
            if (!((bool)obj))
            { // false
              filters.Clear();
              result = false;
              // Drains the rest of this group down to its marker, so the outer group's operands
              // stay untouched.
              while (obj != null)
              {
                obj = m_ops.Pop();
              }
              break;
            }
            else
              result = true;
          }
          obj = m_ops.Pop();
        }

        // Two or more filters are wrapped in a new nested AND. A single filter is passed through
        // unwrapped, so (&(adapter=X)(cn=a)) with a matching adapter reduces to just (cn=a).
        if (filters.Count > 1)
        {
          result = new RfcFilter();
          ((RfcFilter)result).startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
          foreach (RfcFilter filter in filters)
          {
            ((RfcFilter)result).AppendRfcFilter(filter);
          }
          ((RfcFilter)result).endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_AND);
        }
        else if (filters.Count == 1)
          result = filters[0];

        // Exactly one value replaces the whole group, so the enclosing group sees it as a single
        // operand.
        m_ops.Push(result);
      }
      catch
      {
        // Any failure while folding leaves true, which does not restrict the enclosing expression.
        m_ops.Push(true);
      }
      return true;
    }



    public bool OpenOr() { m_ops.Push(null); return true; }
    public bool AddOr() { return true; }
    /// <summary>
    /// The dual of CloseAnd. A true operand makes the whole OR true and drops the collected
    /// filters, while false operands are ignored. For example, (|(adapter=Other)(cn=a)) with a
    /// non-matching adapter reduces to (cn=a).
    /// </summary>
    public bool CloseOr()
    {
      // pop operands until a null is found
      // if one operand is not null --> result is true, cancel return result
      // if in the end all operands are till null --> result is false and return result
      try
      {
        // Stays false when the group has only false operands, so such an OR excludes everything.
        Object result = false;
        List<RfcFilter> filters = new List<RfcFilter>(); // Contains only Generated Filters , no results!

        Object obj = m_ops.Pop();
        while (obj != null)
        {
          if (obj is RfcFilter)
            filters.Add(obj as RfcFilter);
          else if (obj is bool && ((bool)obj))
          {
            // A true branch satisfies the OR on its own, so forwarding the other branches would
            // only narrow a result that is already all-inclusive.
            filters.Clear();
            result = true;
            while (obj != null)
            {
              obj = m_ops.Pop();
            }
            break;
          }
          obj = m_ops.Pop();
        }

        // Same packing as CloseAnd: several filters become one nested OR, and a single filter
        // passes through.
        if (filters.Count > 1)
        {
          result = new RfcFilter();
          ((RfcFilter)result).startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_OR);
          foreach (RfcFilter filter in filters)
          {
            ((RfcFilter)result).AppendRfcFilter(filter);
          }
          ((RfcFilter)result).endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_OR);
        }
        else if (filters.Count == 1)
          result = filters[0];

        m_ops.Push(result);
      }
      catch
      {
        m_ops.Push(true);
      }
      return true;
    }


    public bool OpenNot() { m_ops.Push(null); return true; }
    /// <summary>
    /// Pops everything down to the marker even though NOT has one operand. A bool is negated, so
    /// (!(adapter=X)) with a matching adapter gives false.
    /// </summary>
    public bool CloseNot()
    {
      // pop one operand, must not be null
      // calculate result and return
      try
      {
        Object result = false;
        List<RfcFilter> filters = new List<RfcFilter>(); // Contains only Generated Filters , no results!

        Object obj = m_ops.Pop();
        while (obj != null)
        {
          if (obj is RfcFilter)
            filters.Add(obj as RfcFilter);
          else if (obj is bool)
          {
            result = !(bool)obj;
          }
          obj = m_ops.Pop();
        }
        // Any collected filters are wrapped together in one NOT, and a wrapped filter takes
        // precedence over a negated bool.
        if (filters.Count >= 1)
        {
          result = new RfcFilter();
          ((RfcFilter)result).startNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
          foreach (RfcFilter filter in filters)
          {
            ((RfcFilter)result).AppendRfcFilter(filter);
          }
          ((RfcFilter)result).endNestedFilter(Rfc2251AssertionType.LDAP_FILTER_NOT);
        }

        m_ops.Push(result);
      }
      catch
      {
        m_ops.Push(true);
      }
      return true;
    }


    /// <summary>
    /// The comparison ignores case, so "Alpha" equals "ALPHA". The same rule applies to the
    /// ordering and approximate variants below.
    /// </summary>
    private static bool CalculateEqual(string a_resultValue, string a_filterValue)
    { return (string.Compare(a_resultValue, a_filterValue, true) == 0); }
    private static RfcFilter GenerateEqual(string a_attrName, string a_attrValue)
    {
      RfcFilter filter = new RfcFilter();
      // The value goes into the assertion as the byte form of an RfcLdapString, not as a raw .NET
      // string.
      filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_EQUALITY, a_attrName, (new RfcLdapString(a_attrValue)).byteValue());
      return filter;
    }

    /// <summary>
    /// Attributes of the adapter itself are decided here. For example, with an adapter named "hr",
    /// (adapter=HR) pushes true. Other attributes are forwarded unless a mapping exists and the
    /// attribute is not mapped or not indexed, in which case the term is false.
    /// </summary>
    public bool AddEqual(string AttrName, string AttrValue)
    {
      // m_adapter is dereferenced without a null check; the resulting exception reaches
      // ModifyFilterForWorker, which then returns the original request.
      if (string.Compare(AttrName, "adapter", true) == 0)
      { m_ops.Push(CalculateEqual(m_adapter.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "vdir", true) == 0)
      { m_ops.Push(CalculateEqual(m_adapter.VirtualDirectory.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "distinguishedName", true) == 0)
      { m_ops.Push(CalculateEqual(m_adapter.DN.stringValue(), AttrValue)); return true; }
      if (string.Compare(AttrName, "adapterClassification", true) == 0)
      { m_ops.Push(CalculateEqual(m_adapter.Classification, AttrValue)); return true; }
      // objectClass=adapter or objectClass=vdir is false, and any other objectClass value is true,
      // so objectClass terms are never forwarded.
      if (string.Compare(AttrName, "objectClass", true) == 0)
      {
        if (string.Compare(AttrValue, "adapter", true) == 0 || string.Compare(AttrValue, "vdir", true) == 0) m_ops.Push(false);
        else m_ops.Push(true); return true;
      }
      // An attribute the adapter cannot map or search is decided as false instead of being
      // forwarded to the worker.
      if (m_fieldmapping != null)
      {
        if (!ContainedInMappingAndSearchable(AttrName)) { m_ops.Push(false); return true; }
      }
      // only create a filter for the Worker-Engine, calculation of result not available (eg.: postalcode not available) 
      m_ops.Push(GenerateEqual(AttrName, AttrValue));
      return true;
    }


    private static bool CalculateGreaterOrEqual(string a_resultValue, string a_filterValue)
    { return (string.Compare(a_resultValue, a_filterValue, true) >= 0); }
    private static RfcFilter GenerateGreaterOrEqual(string a_attrName, string a_attrValue)
    {
      RfcFilter filter = new RfcFilter();
      filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_GE, a_attrName, (new RfcLdapString(a_attrValue)).byteValue());
      return filter;
    }

    /// <summary>
    /// Same routing as AddEqual, with an ordering comparison for the local attributes. objectClass
    /// is true for any value.
    /// </summary>
    public bool AddGreaterOrEqual(string AttrName, string AttrValue)
    {
      if (string.Compare(AttrName, "adapter", true) == 0)
      { m_ops.Push(CalculateGreaterOrEqual(m_adapter.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "vdir", true) == 0)
      { m_ops.Push(CalculateGreaterOrEqual(m_adapter.VirtualDirectory.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "distinguishedName", true) == 0)
      { m_ops.Push(CalculateGreaterOrEqual(m_adapter.DN.stringValue(), AttrValue)); return true; }
      if (string.Compare(AttrName, "adapterClassification", true) == 0)
      { m_ops.Push(CalculateGreaterOrEqual(m_adapter.Classification, AttrValue)); return true; }
      if (string.Compare(AttrName, "objectClass", true) == 0) { m_ops.Push(true); return true; }
      if (m_fieldmapping != null)
      {
        if (!ContainedInMappingAndSearchable(AttrName)) { m_ops.Push(false); return true; }
      }
      // only create a filter for the Worker-Engine, calculation of result not available (eg.: postalcode not available) 
      m_ops.Push(GenerateGreaterOrEqual(AttrName, AttrValue));
      return true;
    }


    private static bool CalculateLessOrEqual(string a_resultValue, string a_filterValue)
    { return (string.Compare(a_resultValue, a_filterValue, true) <= 0); }
    private static RfcFilter GenerateLessOrEqual(string a_attrName, string a_attrValue)
    {
      RfcFilter filter = new RfcFilter();
      filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_LE, a_attrName, (new RfcLdapString(a_attrValue)).byteValue());
      return filter;
    }

    /// <summary>
    /// Same routing as AddEqual, with an ordering comparison for the local attributes. objectClass
    /// is true for any value.
    /// </summary>
    public bool AddLessOrEqual(string AttrName, string AttrValue)
    {
      if (string.Compare(AttrName, "adapter", true) == 0)
      { m_ops.Push(CalculateLessOrEqual(m_adapter.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "vdir", true) == 0)
      { m_ops.Push(CalculateLessOrEqual(m_adapter.VirtualDirectory.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "distinguishedName", true) == 0)
      { m_ops.Push(CalculateLessOrEqual(m_adapter.DN.stringValue(), AttrValue)); return true; }
      if (string.Compare(AttrName, "adapterClassification", true) == 0)
      { m_ops.Push(CalculateLessOrEqual(m_adapter.Classification, AttrValue)); return true; }
      if (string.Compare(AttrName, "objectClass", true) == 0) { m_ops.Push(true); return true; }
      if (m_fieldmapping != null)
      {
        if (!ContainedInMappingAndSearchable(AttrName)) { m_ops.Push(false); return true; }
      }
      // only create a filter for the Worker-Engine, calculation of result not available (eg.: postalcode not available) 
      m_ops.Push(GenerateLessOrEqual(AttrName, AttrValue));
      return true;
    }


    private static RfcFilter GeneratePresent(string a_attrName)
    {
      RfcFilter filter = new RfcFilter();
      filter.addPresent(a_attrName);
      return filter;
    }

    /// <summary>
    /// All five local attributes always count as present, so only mapped attributes produce a
    /// presence filter.
    /// </summary>
    public bool AddPresent(string AttrName)
    {
      if (string.Compare(AttrName, "adapter", true) == 0) { m_ops.Push(true); return true; }
      if (string.Compare(AttrName, "vdir", true) == 0) { m_ops.Push(true); return true; }
      if (string.Compare(AttrName, "distinguishedName", true) == 0) { m_ops.Push(true); return true; }
      if (string.Compare(AttrName, "adapterClassification", true) == 0) { m_ops.Push(true); return true; }
      if (string.Compare(AttrName, "objectClass", true) == 0) { m_ops.Push(true); return true; }
      if (m_fieldmapping != null)
      {
        if (!ContainedInMappingAndSearchable(AttrName)) { m_ops.Push(false); return true; }
      }

      // only create a filter for the Worker-Engine, calculation of result not available (eg.: postalcode not available) 
      m_ops.Push(GeneratePresent(AttrName));
      return true;
    }


    /// <summary>
    /// Approximate matching is decided locally as case-insensitive equality. Only the forwarded
    /// filter keeps the approximate assertion type.
    /// </summary>
    private static bool CalculateApproximate(string a_resultValue, string a_filterValue)
    { return CalculateEqual(a_resultValue, a_filterValue); }
    private static RfcFilter GenerateApproximate(string a_attrName, string a_attrValue)
    {
      RfcFilter filter = new RfcFilter();
      filter.addAttributeValueAssertion(Rfc2251AssertionType.LDAP_FILTER_APPROX, a_attrName, (new RfcLdapString(a_attrValue)).byteValue());
      return filter;
    }

    public bool AddApproximate(string AttrName, string AttrValue)
    {
      if (string.Compare(AttrName, "adapter", true) == 0)
      { m_ops.Push(CalculateApproximate(m_adapter.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "vdir", true) == 0)
      { m_ops.Push(CalculateApproximate(m_adapter.VirtualDirectory.Name, AttrValue)); return true; }
      if (string.Compare(AttrName, "distinguishedName", true) == 0)
      { m_ops.Push(CalculateApproximate(m_adapter.DN.stringValue(), AttrValue)); return true; }
      if (string.Compare(AttrName, "adapterClassification", true) == 0)
      { m_ops.Push(CalculateApproximate(m_adapter.Classification, AttrValue)); return true; }
      if (string.Compare(AttrName, "objectClass", true) == 0) { m_ops.Push(true); return true; }
      if (m_fieldmapping != null)
      {
        if (!ContainedInMappingAndSearchable(AttrName)) { m_ops.Push(false); return true; }
      }
      // only create a filter for the Worker-Engine, calculation of result not available (eg.: postalcode not available) 
      m_ops.Push(GenerateApproximate(AttrName, AttrValue));
      return true;
    }


    /// <summary>
    /// Translates the initial/any/final parts into an anchored, case-insensitive regex, with every
    /// part escaped. For example, "ab", ["c"], "d" gives ^ab.*c.*d$, and middle "c" alone gives
    /// .*c.*.
    /// </summary>
    private static bool CalculateSubstring(string a_resultValue, string a_initial, ArrayList a_middle, string a_final)
    {
      try
      {
        StringBuilder ex = new StringBuilder();
        if (a_initial != null && a_initial.Length != 0) ex.AppendFormat("^{0}.*", Regex.Escape(a_initial));

        foreach (string sub in a_middle)
        {
          if (sub != null && sub.Length != 0)
          {
            // Without an initial part, the leading .* lets the first middle part match anywhere.
            if (ex.Length == 0) ex.Append(".*"); // a_initial == null || a_initial.Length == 0
            ex.AppendFormat("{0}.*", Regex.Escape(sub));
          }
        }

        if (a_final != null && a_final.Length != 0)
        {
          // A final part on its own gives .*d$, so it must end the value but may follow anything.
          // If every part is empty, the pattern is empty and matches any value.
          if (ex.Length == 0) ex.Append(".*"); // a_initial and a_middle == null || a_initial.Length == 0 && a_middle.Length == 0
          ex.AppendFormat("{0}$", Regex.Escape(a_final));
        }

        Regex re = new Regex(ex.ToString(), RegexOptions.IgnoreCase);
        return re.IsMatch(a_resultValue);
      }
      catch
      {
        // A null value or a null middle list throws inside the try and counts as no match.
        return false;
      }
    }
    private static RfcFilter GenerateSubstring(string a_attrName, string a_initial, ArrayList a_middle, string a_final)
    {
      RfcFilter filter = new RfcFilter();
      filter.startSubstrings(a_attrName);

      // Empty initial and final parts are left out of the assertion. Every middle entry becomes an
      // Any element.
      if (!string.IsNullOrEmpty(a_initial))
      { filter.addSubstring(RfcFilter.SubstringType.Initial, new RfcLdapString(a_initial).byteValue()); }

      foreach (string sub in a_middle)
      { filter.addSubstring(RfcFilter.SubstringType.Any, new RfcLdapString(sub).byteValue()); }

      if (!string.IsNullOrEmpty(a_final))
      { filter.addSubstring(RfcFilter.SubstringType.Final, new RfcLdapString(a_final).byteValue()); }

      filter.endSubstrings();

      return filter;
    }
    /// <summary>
    /// Routes like AddEqual, deciding local attributes with the regex from CalculateSubstring and
    /// forwarding the rest as an LDAP substrings filter.
    /// </summary>
    public bool AddSubstring(string AttrName, string Initial, ArrayList Middle, string Final)
    {
      if (string.Compare(AttrName, "adapter", true) == 0)
      { m_ops.Push(CalculateSubstring(m_adapter.Name, Initial, Middle, Final)); return true; }
      if (string.Compare(AttrName, "vdir", true) == 0)
      { m_ops.Push(CalculateSubstring(m_adapter.VirtualDirectory.Name, Initial, Middle, Final)); return true; }
      if (string.Compare(AttrName, "distinguishedName", true) == 0)
      { m_ops.Push(CalculateSubstring(m_adapter.DN.stringValue(), Initial, Middle, Final)); return true; }
      if (string.Compare(AttrName, "adapterClassification", true) == 0)
      { m_ops.Push(CalculateSubstring(m_adapter.Classification, Initial, Middle, Final)); return true; }
      if (string.Compare(AttrName, "objectClass", true) == 0) { m_ops.Push(true); return true; }
      if (m_fieldmapping != null)
      {
        if (!ContainedInMappingAndSearchable(AttrName)) { m_ops.Push(false); return true; }
      }
      // only create a filter for the Worker-Engine, calculation of result not available (eg.: postalcode not available) 
      m_ops.Push(GenerateSubstring(AttrName, Initial, Middle, Final));
      return true;
    }


    /// <summary>
    /// Local attributes other than objectClass are false here, because extensible matching is not
    /// evaluated against adapter properties.
    /// </summary>
    public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
    {
      if (string.Compare(a_attrName, "adapter", true) == 0) { m_ops.Push(false); return true; }
      if (string.Compare(a_attrName, "vdir", true) == 0) { m_ops.Push(false); return true; }
      if (string.Compare(a_attrName, "distinguishedName", true) == 0) { m_ops.Push(false); return true; }
      if (string.Compare(a_attrName, "adapterClassification", true) == 0) { m_ops.Push(false); return true; }
      if (string.Compare(a_attrName, "objectClass", true) == 0) { m_ops.Push(true); return true; }	// ignore but always true
      // A null attribute name, a rule-only match, skips the check and is forwarded as is.
      if (a_attrName != null && m_fieldmapping != null)
      {
        // The term is false only when the attribute is neither mapped and indexed nor declared by
        // the schema to support the given matching rule.
        if (!ContainedInMappingAndSearchable(a_attrName) && !m_adapter.Schema.DoAttributeSupportMatchingRule(a_attrName, a_matchingRuleId))
        { m_ops.Push(false); return true; }
      }
      // only create a filter for the Worker-Engine, calculation of result not available (eg.: postalcode not available) 
      m_ops.Push(RfcFilter.CreateExtensibleMatchFilter(a_matchingRuleId, a_attrName, a_attrValue, a_useDNMatching));
      return true;
    }

    #endregion public methods IFilterGenerator methods


    /// <summary>
    /// True when any of the adapter's mappings has an entry for the attribute and the schema also
    /// reports it indexed. A mapped but unindexed attribute is therefore rejected.
    /// </summary>
    private bool ContainedInMappingAndSearchable(string a_attributeName)
    {
      bool ToReturn = false;

      foreach (VDMapping fieldmapping in m_fieldmapping.Values)
      {
        if (fieldmapping.ContainsMappingEntry(a_attributeName))
        {
          ToReturn = true;
          break;
        }
      }

      // Also check if the attribute is indexed and thus searchable
      return ToReturn && m_adapter.Schema.IsAttributeIndexed(a_attributeName);
    }

    /// <summary>
    /// After a complete walk the top of the stack holds the single value for the whole filter. An
    /// empty stack is read as false.
    /// </summary>
    private object Result()
    {
      return m_ops.Count == 0 ? false : m_ops.Peek();
    }


    /// <summary>
    /// The null from a false result tells the caller that the worker has nothing to search. Any
    /// exception while building returns the request unchanged.
    /// </summary>
    internal static RfcSearchRequest ModifyFilterForWorker(VDAdapterBase a_adapter, RfcSearchRequest a_request)
    {
      try
      {
        // IFilterGenerator = JobSearchFilterParser (member)
        JobSearchFilterParser JobSearchFilterParser = new JobSearchFilterParser(a_adapter);

        // starts first with the nested filter object this calls all other IFilterGenerator - methods!
        BasicFilter.Create(a_request.filter, JobSearchFilterParser);

        // first result is last added
        RfcFilter filter;
        // A bool means every term was decided locally, so the original filter carries nothing for
        // the worker.
        object result = JobSearchFilterParser.Result();
        if (result is bool)
        {
          // (objectClass = *) means --> return all elements
          if ((bool)result == true) filter = new RfcFilter("(objectClass=*)");
          else return null;
        }
        else
          filter = result as RfcFilter;

        // Every field of the incoming request is carried over except the filter. AddToCache and
        // MessageId are set on the new request after construction.
        return new RfcSearchRequest(a_request.baseObject, a_request.scope, a_request.derefAliases, a_request.sizeLimit, a_request.timeLimit, a_request.typesOnly, filter, a_request.attributesArray, a_request.Principal, a_request.DialParamGuid) { AddToCache = a_request.AddToCache, MessageId = a_request.MessageId };
      }
      catch (Exception) { return a_request; }
    }
  }
}
