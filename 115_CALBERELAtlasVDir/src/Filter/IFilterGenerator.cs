/*
 * Builder for a search filter, emitted step by step: And, Or and Not groups are opened, added to
 * and closed around leaf tests for equality, greater-or-equal, less-or-equal, presence,
 * approximate, substring and extensible matches. Each step returns a bool.
 */
using System.Collections;


namespace CALBEREL.Atlas.VDir.Filter
{
    public interface IFilterGenerator
    {
        bool OpenAnd();
        bool AddAnd();
        bool CloseAnd();
        bool OpenOr();
        bool AddOr();
        bool CloseOr();
        bool OpenNot();
        bool CloseNot();
        bool AddEqual(string a_attrName, string a_attrValue);
        bool AddGreaterOrEqual(string a_attrName, string a_attrValue);
        bool AddLessOrEqual(string a_attrName, string a_attrValue);
        bool AddPresent(string a_attrName);
        bool AddApproximate(string a_attrName, string a_attrValue);
        bool AddSubstring(string a_attrName, string a_initial, ArrayList a_middle, string a_final);
        bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching);
    }
}
