using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Telephony
{
    #region Services

    /// <summary>
    /// Defines non-public helpers for Telephony.
    /// </summary>
    internal static class Services
    {
        #region Localization

        /// <summary>
        /// Constructs an instance of the <see cref="ATResourceString"/> class from a format string without parameters.
        /// </summary>
        /// <param name="a_format">A composite format string.</param>
        /// <returns>
        /// An instance of the <see cref="ATResourceString"/> class that has only a format and no arguments.
        /// </returns>
        internal static ATResourceString CreateFormatString(string a_format)
        {
            return (ATResourceString.CreateFormatString(a_format));
        }

        /// <summary>
        /// Constructs an instance of the <see cref="ATResourceString"/> class from a format string with 0+ parameters.
        /// </summary>
        /// <param name="a_format">A format string to initialize the <see cref="ATFormatString"/>.</param>
        /// <param name="args">An array of arguments to be formatted.</param>
        /// <returns>
        /// An instance of the <see cref="ATResourceString"/> class that is initialized with the format message and arguments.
        /// </returns>
        internal static ATResourceString CreateFormatString(string a_format, params object[] args)
        {
            return ATResourceString.CreateFormatString(a_format, args);
        }


        /// <summary>
        /// Parses and localizes an <see cref="ATTCommonException"/>.
        /// </summary>
        /// <param name="a_code">Raw error code from the internal exception.</param>
        /// <param name="a_default">Raw error message from the internal exception.</param>
        /// <returns>
        /// <para>The method returns a </para>
        /// <para>- Item1 - Localized user error message, or the raw message if none is known.</para>
        /// <para>- Item2 - True, if the error message is localized, False if it is raw.</para>
        /// <para>- Item3 - Additional lines of the raw error message, may be null.</para>
        /// </returns>
        /// <remarks>
        /// This method splits a multi-line internal error message at the first line break: the first line
        /// (trimmed and ending with a period) is returned in Item1, the remaining lines in Item3.
        /// If a valid <see cref="enumTelErrors"/> code is known, the method returns a localized
        /// user error message in Item1 instead, but keeps the remaining lines in Item3.
        /// </remarks>
        internal static Tuple<string, bool, string> ParseAndLocalizeError(enumTelErrors a_code, string a_default)
        {
            string fromCode = null;

            switch (a_code)
            {
                case enumTelErrors.TEL_ERROR_NOTRUNK: fromCode = ResX.Ids_Err_NOTRUNK; break;

                case enumTelErrors.TEL_ERROR_ASSISTED_FAILED: fromCode = ResX.Ids_Err_ASSISTED_FAILED; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_VERIFY: fromCode = ResX.Ids_Err_ASSISTED_VERIFY; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_BUSY: fromCode = ResX.Ids_Err_ASSISTED_BUSY; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_FORWARD: fromCode = ResX.Ids_Err_ASSISTED_FORWARD; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_PICKUP: fromCode = ResX.Ids_Err_ASSISTED_PICKUP; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_DROP: fromCode = ResX.Ids_Err_ASSISTED_DROP; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_TIMOUT: fromCode = ResX.Ids_Err_ASSISTED_TIMOUT; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_DEST_FAILED: fromCode = ResX.Ids_Err_ASSISTED_DEST_FAILED; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_DEST_BUSY: fromCode = ResX.Ids_Err_ASSISTED_DEST_BUSY; break;
                case enumTelErrors.TEL_ERROR_ASSISTED_CONNECT_FAILED: fromCode = ResX.Ids_Err_ASSISTED_CONNECT_FAILED; break;

                case enumTelErrors.TEL_ERROR_OUTOFSERVICE: fromCode = ResX.Ids_Err_OUTOFSERVICE; break;
                case enumTelErrors.TEL_ERROR_INVALIDARG: fromCode = ResX.Ids_Err_INVALIDARG; break;

                case enumTelErrors.TEL_ERROR_LINECLOSE: fromCode = ResX.Ids_Err_LINECLOSE; break;

                // These codes share no localized text; listed so they fall through to the raw
                // message like any unlisted code.
                case enumTelErrors.TEL_ERROR_CREATEOBJECT:
                case enumTelErrors.TEL_ERROR_START:
                case enumTelErrors.TEL_ERROR_NOTIMPL:
                case enumTelErrors.TEL_ERROR_FAILED:
                case enumTelErrors.TEL_ERROR_CALLHANDLE:
                    break;
            }

            string data = null; // additional miscellaneous informations
            // Taken before the raw first line may fill fromCode, so Item2 is true only for texts
            // found by code.
            bool localized = (fromCode != null);

            // parse the default string assuming "Message\n[Line Info]"
            if (a_code != enumTelErrors.TEL_ERROR_NONE && !string.IsNullOrWhiteSpace(a_default))
            {
                int multilineSep = a_default.IndexOf("\n");

                // A message with no line break, or one that starts with it, is returned whole
                // below and leaves Item3 null.
                if (multilineSep > 0)
                {
                    // Only a line break after the first character counts; the first line is cut
                    // off from trailing spaces, periods, colons and the CR, and gets one period.
                    // Example: "Busy:\r\nline 3" gives Item1 "Busy." and Item3 "line 3".
                    if (fromCode == null) fromCode = a_default.Substring(0, multilineSep).TrimEnd(' ', '.', ':', '\r') + ".";
                    // Only set when text follows the break, so a message ending in "\n" leaves
                    // Item3 null.
                    if (a_default.Length > multilineSep + 1) data = a_default.Substring(multilineSep + 1).Trim();
                }
            }

            // A known code keeps its localized text; otherwise the raw message is used, which may
            // itself be null.
            if (fromCode == null) fromCode = a_default;
            return Tuple.Create(fromCode, localized, data);
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Determines whether only one bit is set in a value.
        /// </summary>
        /// <param name="a_value">The value.</param>
        /// <returns>True, if only one bit is set.</returns>
        internal static bool IsOnlyOneBitSet(int a_value)
        {
            // Clearing the lowest set bit with a_value - 1 leaves zero only for powers of two.
            // Example: 8 & 7 = 0, 12 & 11 = 8. For int.MinValue the subtraction wraps to
            // int.MaxValue and the result is true.
            return (a_value != 0) && ((a_value & (a_value - 1)) == 0);
        }
        #endregion

        #region App

        /// <summary>
        /// INTERNAL: Throws a localized copy of a not yet localized <see cref="ATTCommonException"/>; returns for all other exceptions.
        /// </summary>
        /// <param name="a_ex">The exception.</param>
        /// <exception cref="ATTCommonException">A localized exception.</exception>
        internal static void ThrowLocalizedException(Exception a_ex)
        {
            // An already localized exception, or any other exception type, makes this method
            // return without throwing, so callers must rethrow it themselves.
            if (a_ex is ATTCommonException ace && !ace.IsLocalized)
            {
                Tuple<string, bool, string> data = ParseAndLocalizeError(ace.Code, a_ex.Message);

                // Item1 is null only when the raw message was null and the code had no text; then
                // nothing is thrown.
                if (data.Item1 != null) throw new ATTCommonException(ace.Code,
                                                                     CreateFormatString(data.Item1),
                                                                     a_ex)
                {
                    IsLocalized = data.Item2,
                    MessageData = data.Item3 ?? ace.MessageData // to avoid losing original data for non standard errors
                };
            }
        } // END ThrowLocalizedException

        #endregion

        #region Profile

        /// <summary>
        /// The new line string, used in the profile strings.
        /// </summary>
        private const string m_newLine = "\r\n";

        private static readonly string[] m_splitLines = new string[] { m_newLine };

        /// <summary>
        /// Finds the a profile section in the specified string of lines.
        /// </summary>
        /// <param name="a_data">A data string containing linefeeds, arranged like a profile (ini-file) string.</param>
        /// <param name="a_section">The section name, without brackets.</param>
        /// <param name="a_start">Returns the start position of the section.</param>
        /// <param name="a_count">Returns the length of the section.</param>
        /// <returns>True, if the section was found, otherwise false.</returns>
        private static bool FindProfileSection(string a_data, string a_section, out int a_start, out int a_count)
        {
            a_start = 0; a_count = 0;
            if (string.IsNullOrEmpty(a_data)) return (false);

            int index;
            if (string.IsNullOrEmpty(a_section))
            {
                // Data starting with a section header has no unnamed section.
                if (a_data.StartsWith("[")) return (false);

                index = a_data.IndexOf("\r\n[");
                // The unnamed section ends before the first header; its count keeps the CRLF
                // before "[". Example: "a=1\r\n[S]" gives count 5.
                if (index < 0) a_count = a_data.Length;
                else a_count = index + 2;
                return (true);
            }

            string section = "[" + a_section + "]";
            // A header counts only at the start of data or right after a CRLF, so "[S]" inside a
            // value is not taken as a section.
            if (!a_data.StartsWith(section))
            {
                section = section.Insert(0, m_newLine);
                index = a_data.IndexOf(section);
                if (index < 0) return (false);
                // Skips the CRLF so the start points at "[".
                a_start = index + 2;
            }

            // Searching from the header start finds the next header, not this one; the count
            // includes the CRLF that ends the section.
            index = a_data.IndexOf("\r\n[", a_start);
            if (index < 0)
                a_count = a_data.Length - a_start;
            else
                a_count = index + 2 - a_start;

            return (true);
        }

        /// <summary>
        /// Returns the start position and length of a profile string.
        /// </summary>
        /// <param name="a_data">The whole profile string.</param>
        /// <param name="a_section">The name of the section (not including brackets).
        /// May be null for the section without name. Section names are case-sensitive.</param>
        /// <param name="a_name">The item name. If <b>null</b>, the complete section including data is located.
        /// Item names are case-sensitive.</param>
        /// <param name="a_start">Index of the location in the profile buffer of the beginning of the section or item, respectively.</param>
        /// <param name="a_startValue">Index of the location in the profile buffer of the first char of the item value.</param>
        /// <param name="a_count">Length of the section or the item including value, including the trailing Carriage Return Linefeed.</param>
        /// <returns>If not null, returns the value string of the item.</returns>
        private static string FindProfileString(string a_data, string a_section, string a_name, out int a_start, out int a_startValue, out int a_count)
        {
            a_start = 0; a_startValue = -1; a_count = 0;

            int posStart, countBuffer;
            if (!FindProfileSection(a_data, a_section, out posStart, out countBuffer)) return (null);
            if (string.IsNullOrEmpty(a_name))
            {
                a_start = posStart; a_count = countBuffer;
                return (null);
            }

            string name = a_name + "=";
            int index;
            // The item may sit at the very start only for a section beginning at position 0;
            // elsewhere it must follow a CRLF, so a name that only ends another name does not
            // match.
            if ((posStart != 0) || !a_data.StartsWith(name))
            {
                name = name.Insert(0, m_newLine);

                index = a_data.IndexOf(name, posStart);
                // A match past the section end belongs to a later section; the section bounds are
                // still returned so a new item can be added there.
                if ((index < 0) || (index > posStart + countBuffer))
                {
                    a_start = posStart; a_count = countBuffer;
                    return (null);
                }
                // Skips the CRLF so the start points at the item name.
                a_start = index + 2;
            }

            // Value begins after "name=". Example: item "k=v" at 10 gives value start 12.
            a_startValue = a_start + a_name.Length + 1;
            // An item at the section's end without value reads as empty, not missing.
            if (a_startValue >= posStart + countBuffer) return ("");

            index = a_data.IndexOf(m_newLine, a_startValue);
            // The last item in the data has no CRLF; its count runs to the end.
            if (index < 0)
            {
                a_count = a_data.Length - a_start;
                return (a_data.Substring(a_startValue));
            }

            // Count covers the item and its trailing CRLF, so removing it removes the whole line.
            a_count = index + 2 - a_start;
            return (a_data.Substring(a_startValue, index - a_startValue));
        }

        /// <summary>
        /// Returns a profile string.
        /// </summary>
        /// <param name="a_data">The whole profile string.</param>
        /// <param name="a_section">The name of the section (not including brackets).
        /// May be null for the section without name. Section names are case-sensitive.</param>
        /// <param name="a_name">The item name within the section. Item names are case-sensitive.</param>
        /// <param name="a_defaultvalue">The default value, that is given to the caller, if the specified
        /// item does not exist.</param>
        /// <returns>The value of the string. If the string does not exist, the default value is given.</returns>
        internal static string ReadProfileString(string a_data, string a_section, string a_name, string a_defaultvalue = null)
        {
            int posSection, posValue, countBuffer;
            string value = FindProfileString(a_data, a_section, a_name, out posSection, out posValue, out countBuffer);
            return (value ?? a_defaultvalue);
        }

        /// <summary>
        /// Returns whether a section exists in the profile data.
        /// </summary>
        /// <param name="a_data">The whole profile string.</param>
        /// <param name="a_section">The name of the section (not including brackets).
        /// May be null for the section without name. Section names are case-sensitive.</param>
        /// <returns><b>true</b> if the section contains at least one name-value pair.</returns>
        internal static bool HasProfileSection(string a_data, string a_section)
        {
            int start, lenAll;
            // A count of 2 or less is only a header or a bare CRLF, so the section holds no pair.
            return ((FindProfileSection(a_data, a_section, out start, out lenAll)) && (lenAll > 2));
        }

        /// <summary>
        /// Returns a set of keys of a named section within the profile data,
        /// or <b>null,</b> if the section is empty/nonexistent.
        /// </summary>
        /// <param name="a_data">The whole profile string.</param>
        /// <param name="a_section">The name of the section (not including brackets).
        /// May be null for the section without name. Section names are case-sensitive.</param>
        /// <returns>An instance of the <see cref="HashSet{String}"/> class that contains all keys of the
        /// name-value pairs in the section, and is <b>null</b> if the section cannot be found or if empty.</returns>
        /// <remarks>If necessary, you can compare the collection with the user setting names that are defined in code.</remarks>
        internal static HashSet<string> GetProfileSectionNames(string a_data, string a_section)
        {
            int start, countBuffer;
            if (!FindProfileSection(a_data, a_section, out start, out countBuffer) || (countBuffer <= 2)) return (null);

            // Splitting on CRLF and dropping empty lines ignores blank lines; header lines have no
            // "=" and are skipped below.
            string[] lines = a_data.Substring(start, countBuffer).Split(m_splitLines, StringSplitOptions.RemoveEmptyEntries);
            if ((lines == null) || (lines.Length == 0)) return (null);

            HashSet<string> range = null;
            foreach (string line in lines)
            {
                int posPair = line.IndexOf('=');
                // Lines starting with "=" give no name and are skipped; keys are trimmed,
                // duplicates kept once.
                if (posPair >= 1)
                {
                    string name = line.Substring(0, posPair).Trim();
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (range == null) range = new HashSet<string>();
                        range.Add(name);
                    }
                }
            }
            return (range);
        }//END GetProfileSectionNames

        /// <summary>
        /// Writes a profile string. This function can either add a new string,
        /// change the value of an old string, or remove an old string, inserting it into, changing by
        /// reference, or deleting it from the string.
        /// </summary>
        /// <param name="a_data">The whole profile string.</param>
        /// <param name="a_section">The name of the section (not including brackets).
        /// May be null for the section without name. Section names are case-sensitive.</param>
        /// <param name="a_name">The item name within the section. Item names are case-sensitive.</param>
        /// <param name="a_value">The (string) value to write or null to delete it.</param>
        /// <remarks>This reference-based method changes the <paramref name="a_data"/> string.</remarks>
        internal static void WriteProfileString(ref string a_data, string a_section, string a_name, string a_value)
        {
            int posSection, posValue, countBuffer;
            string curValue = FindProfileString(a_data, a_section, a_name, out posSection, out posValue, out countBuffer);

            if (curValue == null)
            {
                // With no item name the whole section is removed; a value is not used here.
                if (string.IsNullOrEmpty(a_name))
                {
                    if (countBuffer > 0)
                    {
                        a_data = a_data.Remove(posSection, countBuffer);
                        // Drops the CRLF left dangling when the last section is removed.
                        if (a_data.EndsWith(m_newLine))
                            a_data = a_data.Remove(a_data.Length - 2);
                    }
                    return;
                }

                // Deleting an item that does not exist leaves the data unchanged.
                if (a_value == null) return; // Item does not exist.
                string strAdd = a_name + "=" + a_value;

                if (countBuffer > 0)
                {
                    // Inserts at the section end so the new item stays inside it, adding a CRLF on
                    // whichever side is missing to keep one item per line.
                    if (a_data.Substring(posSection + countBuffer - m_newLine.Length, m_newLine.Length) == m_newLine)
                        a_data = a_data.Insert(posSection + countBuffer, strAdd + m_newLine);
                    else
                        a_data = a_data.Insert(posSection + countBuffer, m_newLine + strAdd);
                    return;
                }

                // The unnamed section has to come first, so a new one is put at the start.
                if (string.IsNullOrEmpty(a_section))
                {
                    if (string.IsNullOrEmpty(a_data)) a_data = strAdd;
                    else a_data = a_data.Insert(0, strAdd + m_newLine);
                    return;
                }

                // A missing named section is added with its header at the end of the data.
                strAdd = strAdd.Insert(0, "[" + a_section + "]\r\n");
                if (string.IsNullOrEmpty(a_data)) a_data = strAdd;
                else if (a_data.EndsWith(m_newLine))
                    a_data = a_data + strAdd;
                else
                    a_data = a_data + m_newLine + strAdd;
                return;
            }

            if (a_value == null)
            {
                // Removes the whole line including its CRLF; the value is not used.
                a_data = a_data.Remove(posSection, countBuffer);
                return;
            }

            if (a_value == curValue) return;

            // Only the value is replaced in place, so the name and line end stay put.
            if (curValue.Length > 0) a_data = a_data.Remove(posValue, curValue.Length);
            if (a_value.Length > 0) a_data = a_data.Insert(posValue, a_value);
        } // END WriteProfileString

        #endregion

        #region Virtual lines

        /// <summary>
        /// Sorts an <see cref="ArrayList"/> containing instances of the <see cref="IATTVirtualLine"/> by parent- and childIndex.
        /// </summary>
        /// <param name="a_list">The <see cref="ArrayList"/> to sort.</param>
        /// <param name="a_guidParent">An <see cref="ATGuid"/> of a parent line. Default is <see cref="ATGuid.Empty"/>.</param>
        /// <remarks>
        /// If <paramref name="a_guidParent"/> is empty, only children of the same parent will be sorted after childIndex,
        /// otherwise those children will sorted first.
        /// </remarks>
        internal static void SortVirtualLines(ArrayList a_list, ATGuid a_guidParent)
        {
            a_list.Sort(new CompareVirtualLine(a_guidParent));
        }//END SortVirtualLines

        /// <summary>
        /// Sorts an <see cref="ArrayList"/> containing instances of the <see cref="IATTVirtualLine"/> by parent- and childIndex.
        /// </summary>
        /// <param name="a_list">The <see cref="ArrayList"/> to sort.</param>
        internal static void SortVirtualLines(ArrayList a_list)
        {
            SortVirtualLines(a_list, ATGuid.Empty);
        }//END SortVirtualLines

        /// <summary>
        /// Sorts an <see cref="List&lt;T&gt;"/> containing instances of the <see cref="IATTVirtualLine"/> by parent- and childIndex.
        /// </summary>
        /// <param name="a_list">The <see cref="List&lt;IATTVirtualLine&gt;"/> to sort.</param>
        /// <param name="a_guidParent">An <see cref="ATGuid"/> of a parent line. Default is <see cref="ATGuid.Empty"/>.</param>
        /// <remarks>
        /// If <paramref name="a_guidParent"/> is empty, only children of the same parent will be sorted after childIndex,
        /// otherwise those children will sorted first.
        /// </remarks>
        internal static void SortVirtualLines(List<IATTVirtualLine> a_list, ATGuid a_guidParent)
        {
            a_list.Sort(new CompareVirtualLine(a_guidParent));
        }//END SortVirtualLines

        /// <summary>
        /// Sorts an <see cref="List&lt;T&gt;"/> containing instances of the <see cref="IATTVirtualLine"/> by parent- and childIndex.
        /// </summary>
        /// <param name="a_list">The <see cref="List&lt;IATTVirtualLine&gt;"/> to sort.</param>
        internal static void SortVirtualLines(List<IATTVirtualLine> a_list)
        {
            SortVirtualLines(a_list, ATGuid.Empty);
        }//END SortVirtualLines

        /// <summary>
        /// Helps sorting a collection containing instances of the <see cref="IATTVirtualLine"/> by parent and child index.
        /// </summary>
        /// <remarks>Implements the IComparer interface.</remarks>
        internal class CompareVirtualLine : IComparer, IComparer<IATTVirtualLine>
        {
            /// <summary>
            /// The parent GUID of a virtual line to compare childs first, or empty for compare only children of the same GUID of the parent.
            /// </summary>
            private ATGuid m_guidParent;


            /// <summary>
            /// Initializes a new instance of the <see cref="CompareVirtualLine"/> class.
            /// </summary>
            /// <param name="a_guidParent">The GUID of the <see cref="IATTVirtualLine">virtual line</see> parent or <see cref="ATGuid.Empty"/>.</param>
            public CompareVirtualLine(ATGuid a_guidParent)
            {
                m_guidParent = a_guidParent;
            }

            /// <summary>
            /// Compares two instances of the <see cref="IATTVirtualLine"/> class and returns an integer that indicates whether the first
            /// instance has to be ordered in the list before, after, or same position in relation to the second instance.
            /// </summary>
            /// <param name="vx">The <see cref="IATTVirtualLine"/> to compare.</param>
            /// <param name="vy">The <see cref="IATTVirtualLine"/> to compare with x.</param>
            /// <returns>-1 if x is before y, 1 if x is after y, otherwise the result of comparing the names.</returns>
            /// <exception cref="ArgumentException"><paramref name="vx"/> or <paramref name="vy"/> is null or not a valid instance of the <see cref="IATTVirtualLine"/> class.</exception>
            public int Compare(IATTVirtualLine vx, IATTVirtualLine vy)
            {
                if (vx == null || vy == null)
                    throw new ArgumentException("Services.CompareVirtualLine: value must be of type IntVirtualLine.", "x,y");

                // With a parent given, its children sort ahead of all other lines.
                if (!m_guidParent.IsEmptyGuid)
                {
                    if (vx.Parent == m_guidParent && vy.Parent != m_guidParent)
                        return -1;

                    if (vy.Parent == m_guidParent && vx.Parent != m_guidParent)
                        return 1;
                }

                // Lines of different parents are grouped by parent; siblings sort by child index,
                // and equal indexes fall back to the name.
                if (vx.Parent != vy.Parent)
                {
                    int byParent = String.CompareOrdinal(Convert.ToString(vx.Parent), Convert.ToString(vy.Parent));
                    if (byParent != 0)
                        return byParent;
                }
                else
                {
                    if (vx.ChildIndex < vy.ChildIndex)
                        return -1;

                    if (vy.ChildIndex < vx.ChildIndex)
                        return 1;
                }

                return String.Compare(vx.Name, vy.Name);
            }//END Compare

            #region IComparer Members


            public int Compare(object x, object y)
            {
                // Items that are not IntVirtualLine become null, so Compare throws
                // ArgumentException and the sort fails.
                return this.Compare((IATTVirtualLine)(x as IntVirtualLine), (IATTVirtualLine)(y as IntVirtualLine));
            }//END Compare

            #endregion
        }//END CompareVirtualLine
        #endregion

        #region CoInitialize

        /// <summary>
        /// Determines whether the thread is set to the MTA apartment state.
        /// If a UI thread was accidentally initialized to the STA apartment state it will be changed to MTA.
        /// </summary>
        /// <returns>True, if MTA is set.</returns>
        internal static bool VerifyCoInit()
        {
            // Setting the apartment fails once the thread has started, so the state is read back;
            // any exception gives false.
            try
            {
                // In .NET >4 there is no need to call CoInitialize explicitly anymore, because the threading library controls the apartment state.

                Thread.CurrentThread.TrySetApartmentState(ApartmentState.MTA);
                return (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA);
            }
            catch { }
            return (false);
        }

        /// <summary>
        /// Invokes a func on the MTA if the current thread is not an MTA thread.
        /// </summary>
        /// <typeparam name="TResult">The type of the return value.</typeparam>
        /// <param name="a_func">The func to invoke.</param>
        /// <returns>The return value from the func call.</returns>
        internal static TResult InvokeOnMTA<TResult>(Func<TResult> a_func)
        {
            Services.VerifyCoInit();
            // Off an MTA thread, a_func runs on a thread-pool thread, which is MTA, and the caller
            // blocks for the result; exceptions arrive wrapped in AggregateException.
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA ? a_func() : System.Threading.Tasks.Task.Run(a_func).Result;
        }
        #endregion

        #region CnoServ

        /// <summary>
        /// Gets the CnoService for CtiService.
        /// </summary>
        /// <value>The Client.</value>
        internal static CnoServiceClass CnoServiceRaw
        {
            get
            {
                try
                {
                    VerifyCoInit();
                    // The check is not locked, so two threads may each create an instance; the
                    // last one is stored.
                    if (m_cnoSrvRaw == null)
                    {
                        // Created on the MTA; registry storage is turned off before the object is
                        // shared.
                        var cnoSrv = InvokeOnMTA(() => new CnoServiceClass());
                        cnoSrv.DisableRegistryStorage = true;
                        m_cnoSrvRaw = cnoSrv;
                        return (cnoSrv);
                    }
                    return (m_cnoSrvRaw);
                }
                catch (Exception ex) { ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.Services.CnoServiceRaw", ex); }
                return (null);
            }
        }

        /// <summary>
        /// Gets the CnoService for Outlook and iTryNET (core) to avoid registry settings for different directories and to guarantee singleton instance.
        /// </summary>
        internal static CnoServiceClass GetCnoServiceDirect(string a_countryCode, string a_areaCode, string a_homeNumber, int a_internalCnoLength)
        {
            try
            {
                VerifyCoInit();

                // Check and add share one lock, so two callers never create an instance for one
                // key.
                lock (m_mapCnoServiceDirect.SyncRoot)
                {
                    // One instance per set of home number settings; the same settings always
                    // return the same object.
                    var key = $"{a_countryCode}|{a_areaCode}|{a_homeNumber}|{a_internalCnoLength}";

                    var cnoSrv = (CnoServiceClass)m_mapCnoServiceDirect[key];
                    if (cnoSrv == null)
                    {
                        cnoSrv = InvokeOnMTA(() => new CnoServiceClass());
                        cnoSrv.DisableRegistryStorage = true;
                        cnoSrv.CountryCode = a_countryCode;
                        cnoSrv.AreaCode = a_areaCode;
                        cnoSrv.HomeNumber = a_homeNumber;
                        // The short cast wraps lengths outside the short range.
                        cnoSrv.InternalCnoLength = (short)a_internalCnoLength;
                        m_mapCnoServiceDirect.Add(key, cnoSrv);
                    }
                    return (cnoSrv);
                }
            }
            catch (Exception ex) { ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.Services.GetCnoServiceDirect", ex); }
            return (null);
        }
        #endregion

        #region MedidasBridge

        /// <summary>
        /// Creates an instance of the class for referencing a snapshot of a phone.
        /// </summary>
        /// <returns>The phone snap shot class.</returns>
        internal static PhoneSnapShotClass CreatePhoneSnapShotClass()
        {
            PhoneSnapShotClass snapshot = new PhoneSnapShotClass();
            try
            {
                // A failing version setup is ignored and the snapshot still returned.
                snapshot.SerializeIn("InterfaceVersion=2", null);
            }
            catch { }

            return (snapshot);
        }
        #endregion

        #region State Descriptions

        /// <summary>
        /// INTERNAL: Returns the state in readable text.
        /// </summary>
        /// <param name="a_state">The state.</param>
        /// <returns>The state in readable text.</returns>
        internal static string StateDescription(ATTPBXState a_state)
        {
            lock (m_strPBXState.SyncRoot)
            {
                // Filled on first use under the lock; later calls only read.
                if (m_strPBXState.Count == 0)
                {
                    m_strPBXState.Add(ATTPBXState.Unknown, ResX.Ids_PBXState_Unknown);
                    m_strPBXState.Add(ATTPBXState.Disabled, ResX.Ids_PBXState_Disabled);
                    m_strPBXState.Add(ATTPBXState.Started, ResX.Ids_PBXState_Started);
                    m_strPBXState.Add(ATTPBXState.Started_WithLineErrors, ResX.Ids_PBXState_Started_WithLineErrors);
                    m_strPBXState.Add(ATTPBXState.Stopped, ResX.Ids_PBXState_Stopped);
                    m_strPBXState.Add(ATTPBXState.Stopped_Error, ResX.Ids_PBXState_Stopped_Error);
                    m_strPBXState.Add(ATTPBXState.Started_WithWarnings, ResX.Ids_PBXState_Started_WithWarnings);
                }
                string value = (string)m_strPBXState[a_state];

                // States without an entry give an empty string.
                if (value == null) return (string.Empty);
                return value;
            }
        }

        /// <summary>
        /// INTERNAL: Returns the line state in readable text.
        /// </summary>
        /// <param name="a_state">The state.</param>
        /// <returns>The state in readable text.</returns>
        internal static string StateDescription(ATTPBXLineState a_state)
        {
            lock (m_strPBXLineState.SyncRoot)
            {
                if (m_strPBXLineState.Count == 0)
                {
                    m_strPBXLineState.Add(ATTPBXLineState.Unknown, ResX.Ids_PBXLineState_UnknownObj);
                    m_strPBXLineState.Add(ATTPBXLineState.Disabled, ResX.Ids_PBXLineState_DisabledObj);
                    m_strPBXLineState.Add(ATTPBXLineState.Disabled_PBX, ResX.Ids_PBXLineState_Disabled_PBXObj);
                    m_strPBXLineState.Add(ATTPBXLineState.Open, ResX.Ids_PBXLineState_OpenObj);
                    m_strPBXLineState.Add(ATTPBXLineState.Closed, ResX.Ids_PBXLineState_ClosedObj);
                    m_strPBXLineState.Add(ATTPBXLineState.OutOfService, ResX.Ids_PBXLineState_OutOfServiceObj);
                    m_strPBXLineState.Add(ATTPBXLineState.Error, ResX.Ids_PBXLineState_ErrorObj);
                    m_strPBXLineState.Add(ATTPBXLineState.NoLicense, ResX.Ids_PBXLineState_NoLicenseObj);
                    m_strPBXLineState.Add(ATTPBXLineState.ClosedDynamic, ResX.Ids_PBXLineState_ClosedDynamicObj);
                    m_strPBXLineState.Add(ATTPBXLineState.OpenWithRestrictions, ResX.Ids_PBXLineState_OpenWithRestrictionsObj);
                    m_strPBXLineState.Add(ATTPBXLineState.ErrorOutOfService, ResX.Ids_PBXLineState_ErrorOutOfServiceObj);
                    m_strPBXLineState.Add(ATTPBXLineState.OpenPending, ResX.Ids_PBXLineState_OpenPendingObj);
                }
                ATResourceString value = (ATResourceString)m_strPBXLineState[a_state];

                if (value == null) return (string.Empty);
                // The line state texts are resource strings read through ATFormatString, unlike
                // the PBX state texts.
                return ((ATFormatString)value).Value;
            }
        }

        /// <summary>
        /// INTERNAL: Returns the service state in readable text.
        /// </summary>
        /// <param name="a_state">The state.</param>
        /// <returns>The state in readable text.</returns>
        internal static string StateDescription(ServiceControllerStatus a_state)
        {
            switch (a_state)
            {
                case ServiceControllerStatus.Running: return ("Running");
                case ServiceControllerStatus.Stopped: return ("Stopped");
                case ServiceControllerStatus.StartPending: return ("Start Pending");
                case ServiceControllerStatus.StopPending: return ("Stop Pending");
                case ServiceControllerStatus.PausePending: return ("Pause Pending");
                case ServiceControllerStatus.Paused: return ("Paused");
                case ServiceControllerStatus.ContinuePending: return ("Continue Pending");
            };
            // Also reached for values outside the enum.
            return ("Unknown");
        }

        /// <summary>
        /// Wraps an enum so its text is built only when ToString is called.
        /// </summary>
        internal class EnumTrace
        {
            private readonly object m_enum;

            private EnumTrace(object a_enum)
            {
                m_enum = a_enum;
            }

            public override string ToString()
            {
                return (ATTCltRoot.EnumToString(m_enum));
            }

            /// <summary>
            /// The struct constraint lets only value types in; the value is boxed once here.
            /// </summary>
            public static EnumTrace Create<T>(T a_enum) where T : struct
            {
                return (new EnumTrace(a_enum));
            }

        } // END EnumTrace

        #endregion

        #region PBX State 

        /// <summary> internal: Cache of the readable texts of the PBX states.</summary>
        private static Hashtable m_strPBXState = new Hashtable();

        /// <summary> internal: Cache of the readable texts of the PBX line states.</summary>
        private static Hashtable m_strPBXLineState = new Hashtable();
        #endregion

        #region CnoService

        /// <summary>
        /// The singleton of CnoServiceClass with DisableRegistryStorage = true for Atlas Outlook plugin and other programs that cannot determine the application directory.
        /// </summary>
        private static CnoServiceClass m_cnoSrvRaw = null;

        /// <summary>
        /// Keys are "country|area|home|length" strings, each mapped to one shared CnoServiceClass.
        /// </summary>
        private static Hashtable m_mapCnoServiceDirect = new Hashtable();
        #endregion
    } // END Services
    #endregion
} // END CALBEREL.Atlas.Telephony
