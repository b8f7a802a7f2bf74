/*
 * Static helpers that a derived class uses to write values as one-line XML elements into a
 * StringBuilder, read them back from XPathNavigator nodes, and write plain Name(value) display
 * lines. The addNode and getValue overloads form matched pairs: each type is written in a text
 * form that the matching getValue or convert parses, such as DateTime as a tick count and bool as
 * true or false. Every typed getValue first goes through the string overload, so a missing node,
 * an unreadable value or an empty value all fail the same way before any conversion is tried.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using CALBEREL.Atlas;

namespace CALBEREL.XPGraphAPILibrary.Graph
{
    public class GraphHelperFunctions : GraphResourceDefines
    {
        /// <summary>
        /// Returns true when the nullable token holds a value; the token's own cancellation state
        /// is not looked at.
        /// </summary>
        public static bool UseCancelToken(System.Threading.CancellationToken? a_cancelToken)
        {
            bool bRet = false;
            if (a_cancelToken.HasValue && a_cancelToken.HasValue)
                bRet = true;
            return bRet;
        }

        public static bool IsMeQuery(string a_mailOrUserId)
        {
            return GraphResourceDefines.IsMeAccount(a_mailOrUserId);
        }
        // ----------------------------------------------------------------------------------------------------

        protected static void addStartNode(StringBuilder sb, string a_name)
        {
            // Writes only the opening tag on its own line; the caller must later call addEndNode
            // with the same name so the elements written in between nest inside it. The name is
            // not escaped, so it must already be a valid element name.
            string node = string.Format("<{0}>", a_name);
            sb.AppendLine(node);
        }

        protected static void addEndNode(StringBuilder sb, string a_name)
        {
            string node = string.Format("</{0}>", a_name);
            sb.AppendLine(node);
        }

        protected static void addNodeNormalized(StringBuilder sb, string a_name, string a_value)
        {
            // Markup characters are lost here rather than escaped: each of < > & % becomes a
            // space, so "a<b&c" is written as "a b c" and reads back that way. Null is written as
            // an empty element.
            string value = Regex.Replace(
                    a_value ?? "", // a_value could be null.
                    @"[<>&%]",
                    " "
                );
            string node = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(node);
        }

        /// <summary>
        /// Writes the value XML-escaped, so a value holding markup characters is read back as
        /// written.
        /// </summary>
        protected static void addNode(StringBuilder sb, string a_name, string a_value)
        {
            // For example "a<b" is written as a&lt;b, which XPathNavigator.Value later returns as
            // a<b.
            string value = System.Security.SecurityElement.Escape(a_value ?? ""); // a_value could be null.
            string node = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(node);
        }

        protected static void addNode(StringBuilder sb, string a_name, ATGuid a_value)
        {
            string value = a_value.ToString();
            string node = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(node);
        }

        protected static void addNode(StringBuilder sb, string a_name, int a_value)
        {
            int value = a_value;
            string node = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(node);
        }

        /// <summary>
        /// Written as a long tick count; reading it back with getValue(out DateTime) parses it as a
        /// long.
        /// </summary>
        protected static void addNode(StringBuilder sb, string a_name, DateTime a_value)
        {
            // Only the tick count is stored and the DateTimeKind is dropped, so a value read back
            // has Kind Unspecified.
            long value = a_value.Ticks;
            string node = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(node);
        }

        protected static void addNode(StringBuilder sb, string a_name, bool a_value)
        {
            string value = a_value ? "true" : "false";
            string node = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(node);
        }

        // ----------------------------------------------------------------------------------------------------

        protected static bool getValue(XPathNavigator xNode, out string sValue)
        {
            // sValue is null when the node is missing or reading it throws, but holds the empty
            // string when the node exists and is empty; false is returned in both cases.
            sValue = null;
            if (xNode == null)
                return false;

            bool bRet = false;
            try
            {
                sValue = xNode.Value;
                // An empty value counts as failure, so an element written from a null or empty
                // string reads back as no value.
                if (!string.IsNullOrEmpty(sValue))
                    bRet = true;
            }
            catch (Exception)
            {
                bRet = false; // failed: no access to value or null etc.
            }

            return bRet;
        }

        protected static bool getValue(XPathNavigator xNode, out int nValue)
        {
            nValue = 0;

            string sValue = null;
            if (!getValue(xNode, out sValue))
                return false;

            return convert(sValue, out nValue);
        }

        protected static bool getValue(XPathNavigator xNode, out bool bValue)
        {
            bValue = false;

            string sValue = null;
            if (!getValue(xNode, out sValue))
                return false;

            return convert(sValue, out bValue);
        }

        protected static bool getValue(XPathNavigator xNode, out ATGuid guidValue)
        {
            guidValue = default(ATGuid);

            string sValue = null;
            if (!getValue(xNode, out sValue))
                return false;

            return convert(sValue, out guidValue);
        }

        protected static bool getValue(XPathNavigator xNode, out DateTime dtValue)
        {
            dtValue = default(DateTime);

            string sValue = null;
            if (!getValue(xNode, out sValue))
                return false;

            // Ticks are parsed as a long, matching how addNode writes them.
            long ticks = 0;
            // Non-numeric text fails here and leaves dtValue at default(DateTime).
            if (!long.TryParse(sValue, out ticks))
                return false;

            dtValue = new DateTime(ticks);
            return true;
        }

        protected static bool convert(string sValue, out int nValue)
        {
            bool bRet = false;
            nValue = 0;

            if (string.IsNullOrEmpty(sValue))
                return false;

            int fromBase = 10; // to decimal
            // A lowercase 0x prefix selects base 16, e.g. "0x1F" gives 31, since Convert.ToInt32
            // with base 16 accepts that prefix. "0x" alone has length 2, stays base 10 and fails;
            // uppercase "0X" also stays base 10 and fails.
            if (sValue.Length > 2 && sValue.StartsWith("0x"))
                fromBase = 16; // to decimal

            try
            {
                // Out-of-range text such as "3000000000" throws OverflowException and bad digits
                // throw FormatException; both are caught below and give false with nValue 0.
                nValue = Convert.ToInt32(sValue, fromBase);
                bRet = true;
            }
            catch
            {
                nValue = 0;
                bRet = false;
            }

            return bRet;
        }

        protected static bool convert(string sValue, out bool bValue)
        {
            bValue = false;
            if (string.IsNullOrEmpty(sValue))
                return false;

            // Any non-empty text is accepted: "true" and "yes" in any case give true, every other
            // value such as "false", "no" or "1" gives false, and the method still returns true.
            if (string.Compare(sValue, "true", ignoreCase: true) == 0)
            {
                bValue = true;
                return true;
            }
            if (string.Compare(sValue, "yes", ignoreCase: true) == 0)
                bValue = true;

            return true;
        }

        protected static bool convert(string sValue, out ATGuid guidValue)
        {
            guidValue = default(ATGuid);

            if (string.IsNullOrEmpty(sValue))
                return false;

            try
            {
                // Parsing is left to the ATGuid constructor; any exception it throws becomes a
                // false return with guidValue left at default.
                guidValue = new ATGuid(sValue);
                return true;
            }
            catch
            {
                // failed
            }

            return false;
        }

        // ----------------------------------------------------------------------------------------------------

        protected static void addDisplay(StringBuilder sb, string a_name)
        {
            // A null name prints as n.a.; this overload writes the name alone on its line.
            string name = a_name ?? "n.a.";

            sb.AppendLine(name);
        }

        protected static void addDisplay(StringBuilder sb, string a_name, string a_value)
        {
            string value = a_value ?? ""; // a_value could be null.
            // Produces lines such as DisplayName(value); a null value prints as empty parentheses.
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }

        protected static void addDisplay(StringBuilder sb, string a_name, ATGuid a_value)
        {
            string value = a_value.ToString();
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }

        protected static void addDisplay(StringBuilder sb, string a_name, int a_value)
        {
            int value = a_value;
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }

        protected static void addDisplay(StringBuilder sb, string a_name, DateTime a_value)
        {
            // Shown as the raw tick count, the same form addNode writes, not as a formatted date.
            long ticks = a_value.Ticks;
            string element = string.Format("{0}({1})", a_name, ticks);
            sb.AppendLine(element);
        }

        protected static void addDisplay(StringBuilder sb, string a_name, bool a_value)
        {
            string value = a_value ? "true" : "false";
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }
    }
}
