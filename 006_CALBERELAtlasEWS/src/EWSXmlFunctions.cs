/*
 * Writes simple one-element-per-line XML and 'name(value)' display text into a StringBuilder, and
 * reads typed values back from XPathNavigator nodes. Writing and reading are paired: ints and
 * bools are written in their default ToString form and DateTime as its Int64 tick count. The
 * GetValue overloads fetch a node's text and pass it through the matching Convert overload.
 * Readers do not throw; they return false and leave a default value for a missing node, empty text
 * or a bad format. PrintObject separately dumps an object graph by reflection for diagnostics.
 */
#region USING_DIRECTIVES
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;

using CALBEREL.Atlas.Log;
#endregion USING_DIRECTIVES


namespace CALBEREL.Atlas.EWS
{
    public class EWSXmlFunctions
    {
        #region protectedFunctions
        /// <summary>
        /// Element names are inserted unescaped; start and end tags sit on their own lines so
        /// nested content can be appended between them.
        /// </summary>
        protected static void AddStartNode(StringBuilder sb, string a_name)
        {
            string line = string.Format("<{0}>", a_name);
            sb.AppendLine(line);
        }

        protected static void AddEndNode(StringBuilder sb, string a_name)
        {
            string line = string.Format("</{0}>", a_name);
            sb.AppendLine(line);
        }

        protected static void AddNodeNormalized(StringBuilder sb, string a_name, string a_value)
        {
            // Replaces each markup-sensitive character with a space so free text cannot break the
            // element, e.g. 'A&B <x>' becomes 'A B  x '.
            string value = Regex.Replace(a_value??"", @"[<>&%]", " ");
            string line = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(line);
        }

        /// <summary>
        /// Writes a_value verbatim, so the caller must supply text that is already valid element
        /// content; null becomes an empty element.
        /// </summary>
        protected static void AddNode(StringBuilder sb, string a_name, string a_value)
        {
            string value = a_value??"";
            string line = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(line);
        }

        protected static void AddNode(StringBuilder sb, string a_name, ATGuid a_value)
        {
            string value = a_value.ToString();
            string line = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(line);
        }

        protected static void AddNode(StringBuilder sb, string a_name, int a_value)
        {
            int value = a_value;
            string line = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(line);
        }

        protected static void AddNode(StringBuilder sb, string a_name, DateTime a_value)
        {   // store as Int64 tick value 
            // Ticks keep full precision and are read back by GetValue(out DateTime);
            // DateTime.MinValue is written as 0.
            long value = a_value.Ticks;
            string line = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(line);
        }

        /// <summary>
        /// bool formats as 'True' or 'False'; the bool Convert compares without regard to case, so
        /// these read back correctly.
        /// </summary>
        protected static void AddNode(StringBuilder sb, string a_name, bool a_value)
        {
            bool value = a_value;
            string line = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(line);
        }

        /// <summary>
        /// Appends prebuilt XML as-is, without a line break; null is ignored.
        /// </summary>
        protected static void AddXml(StringBuilder sb, string a_xml)
        {
            if (a_xml == null) { return; }
            sb.Append(a_xml);
        }

        /// <summary>
        /// Returns the node's inner markup, or null for a null node, empty content or an exception.
        /// </summary>
        protected static string GetInnerXml(XPathNavigator xNode)
        {
            if (xNode == null) { return null; }

            try
            {
                string xml = xNode.InnerXml;
                if (!string.IsNullOrEmpty(xml)) { return xml; }
            }
            catch { }

            return null;
        }




        protected static bool GetValue(XPathNavigator xNode, out int nValue)
        {
            nValue = 0;

            string sValue = null;
            // Empty or missing text fails here, so an empty element reads as failure with nValue
            // 0, not as the value zero.
            if (!GetValue(xNode, out sValue)) { return false; }

            return Convert(sValue, out nValue);
        }

        protected static bool GetValue(XPathNavigator xNode, out bool bValue)
        {
            bValue = false;

            string sValue = null;
            if (!GetValue(xNode, out sValue)) { return false; }

            return Convert(sValue, out bValue);
        }

        protected static bool GetValue(XPathNavigator xNode, out ATGuid guidValue)
        {
            guidValue = default(ATGuid);

            string sValue = null;
            if (!GetValue(xNode, out sValue)) { return false; }

            return Convert(sValue, out guidValue);
        }

        protected static bool GetValue(XPathNavigator xNode, out DateTime dtValue)
        {
            dtValue = default(DateTime);

            string sValue = null;
            if (!GetValue(xNode, out sValue)) { return false; }


            long lValue;
            if (!Convert(sValue, out lValue)) { return false; }
            // DateTime's constructor throws for ticks outside its range, so values such as -1 are
            // rejected here instead.
            if (lValue < DateTime.MinValue.Ticks || lValue > DateTime.MaxValue.Ticks) { return false; }

            dtValue = new DateTime(lValue);
            return true;
        }

        /// <summary>
        /// Base reader for the other GetValue overloads; empty text is treated as absent and
        /// returns false.
        /// </summary>
        protected static bool GetValue(XPathNavigator xNode, out string sValue)
        {
            sValue = null;
            if (xNode == null) { return false; }

            bool b = false;
            try
            {
                sValue = xNode.Value;
                if (!string.IsNullOrEmpty(sValue)) { b = true; }
            }
            catch (Exception) { b = false; }
            return b;
        }


        protected static bool Convert(string sValue, out int nValue)
        {
            bool b = false;
            nValue = 0;
            if (string.IsNullOrEmpty(sValue)){ return false; }


            int fromBase = 10;
            // A '0x' prefix followed by at least one digit selects base 16, which Convert.ToInt32
            // accepts with the prefix kept: '0x1F' gives 31, while '0x' alone stays in base 10 and
            // fails. Base 16 reads the bits as two's complement, so '0xFFFFFFFF' gives -1.
            if (sValue.Length > 2 && sValue.StartsWith("0x")){ fromBase = 16; }

            try
            {
                nValue = System.Convert.ToInt32(sValue, fromBase);
                b = true;
            }
            catch
            {
                nValue = 0;
                b = false;
            }

            return b;
        }

        protected static bool Convert(string sValue, out long lValue)
        {
            bool b = false;
            lValue = 0;
            if (string.IsNullOrEmpty(sValue)){ return false; }


            int fromBase = 10;
            // Same prefix rule as the int overload, over the 64-bit range.
            if (sValue.Length > 2 && sValue.StartsWith("0x")){ fromBase = 16; }

            try
            {
                lValue = System.Convert.ToInt64(sValue, fromBase);
                b = true;
            }
            catch
            {
                lValue = 0;
                b = false;
            }

            return b;
        }

        protected static bool Convert(string sValue, out bool bValue)
        {
            bValue = false;
            if (string.IsNullOrEmpty(sValue)) { return false; }

            // Matching ignores case, so 'True', 'TRUE' and 'Yes' all give true.
            if (string.Compare(sValue, "true", true) == 0) { bValue = true; return true; }
            if (string.Compare(sValue, "yes", true) == 0) { bValue = true; }
            return true;
        }

        protected static bool Convert(string sValue, out ATGuid guidValue)
        {
            guidValue = default(ATGuid);
            if (string.IsNullOrEmpty(sValue)) { return false; }

            try
            {
                // ATGuid's constructor parses the text; any exception it throws yields false with
                // the default value.
                guidValue = new ATGuid(sValue);
                return true;
            }
            catch { }

            return false;
        }




        /// <summary>
        /// Display lines use 'name(value)' instead of XML; a null label alone prints 'n.a.'.
        /// </summary>
        protected static void AddDisplay(StringBuilder sb, string a_name)
        {
            string line = a_name??"n.a.";
            sb.AppendLine(line);
        }

        protected static void AddDisplay(StringBuilder sb, string a_name, string a_value)
        {
            string value = a_value??"";
            string line = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(line);
        }

        protected static void AddDisplay(StringBuilder sb, string a_name, ATGuid a_value)
        {
            string value = a_value.ToString();
            string line = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(line);
        }

        protected static void AddDisplay(StringBuilder sb, string a_name, int a_value)
        {
            int value = a_value;
            string line = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(line);
        }

        protected static void AddDisplay(StringBuilder sb, string a_name, DateTime a_value)
        {   // store as Int64 tick value 
            long value = a_value.Ticks;
            string line = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(line);
        }

        protected static void AddDisplay(StringBuilder sb, string a_name, bool a_value)
        {
            // Written in lowercase here, unlike AddNode, which uses bool.ToString
            // ('True'/'False').
            string value = a_value == true ? "true" : "false";
            string line = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(line);
        }


        /// <summary>
        /// Dumps a_item as an indented tree. Each line shows the value's ToString and its runtime
        /// type name. Collections then list their items, and other non-leaf objects list their
        /// public readable non-indexed properties, each one space deeper. a_type only labels a null
        /// value with its declared type.
        /// </summary>
        public static void PrintObject(StringBuilder a_sb, object a_item, Type a_type = null, string a_name = null, int a_indent = 0, int? a_maxDeph = 5)
        {
            // Depth counts down per level and printing stops below zero: with the default 5, the
            // calls receive 5, 4, 3, 2, 1 and 0, and the next level at -1 prints nothing, so six
            // levels appear. A null depth sets no limit.
            if (a_maxDeph.HasValue)
            {
                if (a_maxDeph.Value < 0) { return; }
                a_maxDeph = a_maxDeph.HasValue == false ? null : (int?)(a_maxDeph.Value - 1);
            }


            if (a_indent > 0) { a_sb.Append(new string(' ', a_indent)); }         
            if (a_name != null) { a_sb.Append(a_name + ": "); }

            if (a_item == null)                                                 
            {
                if (a_type != null) { a_sb.AppendLine("<null> (" + a_type.Name + ")"); return; }
                a_sb.AppendLine("<null>");
                return;
            }

            Type type = a_item.GetType();
            a_sb.AppendLine(string.Format("{0} ({1})", a_item, type.Name));

            // Strings are excluded so they print as one value rather than one line per character;
            // item labels pad the index to three places, e.g. 'Item   7'.
            if (a_item is System.Collections.IEnumerable && !(a_item is string))
            {
                int index = 0;
                foreach (var item in ((System.Collections.IEnumerable)a_item))
                {
                    PrintObject(a_sb, item, null, string.Format("Item {0,3}", index++), a_indent + 1, a_maxDeph);
                }
            }
            else if (!type.IsPrimitive && !type.IsEnum && type != typeof(string) && type != typeof(DateTime) && type != typeof(TimeSpan) && type != typeof(ATGuid))
            {
                // Leaf types (primitives, enums, string, DateTime, TimeSpan, ATGuid) are excluded
                // above, so they get only their ToString line.
                foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
                {
                    try
                    {
                        object value = pi.GetValue(a_item, null);
                        // Reference comparison catches only a property that returns the object
                        // itself; longer cycles are cut off only by the depth limit.
                        if (value != a_item)
                        {
                            PrintObject(a_sb, value, pi.PropertyType, pi.Name, a_indent + 1, a_maxDeph);
                        }
                        else
                        {
                            a_sb.AppendLine(new string(' ', a_indent + 1) + pi.Name + ": <this>");
                        }
                    }
                    catch (Exception e)
                    {
                        // A throwing getter is recorded inline so the rest of the dump continues.
                        a_sb.AppendLine(string.Format("{0}{1} EXCEPTION: {2}", new string(' ', a_indent + 1), pi.Name, e)); 
                    }
                }
            }
        }

        /// <summary>
        /// Enum.IsDefined throws when a_enumType is not an enum or the int does not match its
        /// underlying type; those cases report false.
        /// </summary>
        protected static bool IsEnumDefined(Type a_enumType, int a_value)
        {
            try
            {
                if (System.Enum.IsDefined(a_enumType, a_value))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        #endregion protectedFunctions

    }
}
