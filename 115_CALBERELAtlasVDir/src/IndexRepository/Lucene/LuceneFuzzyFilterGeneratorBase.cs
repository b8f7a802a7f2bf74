/*
 * Builds a fuzzy Lucene filter expression by dropping a leading part of a searched attribute value
 * and matching only the rest. Create picks one generator per process and keeps it in a static
 * field. Client processes and any failure get the default generator; otherwise the FuzzyMode
 * attribute of the FuzzySearchMode config node chooses Mode1, Mode2 or the default. Each generator
 * adds its expression to a caller-supplied LuceneIndexFilterGenerator through that object's
 * Open/Add/Close calls. The default generator puts each switchboard prefix in place of the dropped
 * characters and matches exactly; Mode1 uses '?' wildcards, Mode2 a leading '*', and both can AND
 * the result with a presence test on a hint attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Loader;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    abstract class LuceneFuzzyFilterGeneratorBase
    {
        /// <summary>
        /// Cached generator shared by every later Create call, so settings read on the first call
        /// stay in force for the life of the process.
        /// </summary>
        static LuceneFuzzyFilterGeneratorBase s_filterGenerator;

        /// <summary>
        /// Create the FilterGenerator depending on the underlying VD configuration
        /// </summary>
        public static LuceneFuzzyFilterGeneratorBase Create(IVDVirtualDirectory a_vd)
        {
            // The generator is created only once and reused afterwards
            if (s_filterGenerator != null)
                return s_filterGenerator;

            // Any exception, such as a missing or malformed config file or a non-numeric
            // FNSExtNrMin/FNSExtNrMax making Convert.ToInt32 throw in a Mode constructor, falls
            // back to the default generator.
            try
            {
                // Client processes always use the default fuzzy search
                if (ATProcessInfo.IsClientProcess)
                {
                    s_filterGenerator = new LuceneFuzzyFilterGeneratorDefault(a_vd);
                    return s_filterGenerator;
                }

                // Read the fuzzy search mode from the config file
                XPathDocument document = new XPathDocument(ATLoaderServices.ConfigFilePath);
                // The leading '//' lets the path match the node anywhere in the document, and the
                // first match is used; a missing node selects the default generator.
                XPathNavigator navigator = document.CreateNavigator().SelectSingleNode("//configuration/VDir/FuzzySearchMode");
                if (navigator != null)
                {
                    // GetAttribute returns an empty string when the attribute is absent, which
                    // matches neither mode and so selects the default.
                    string mode = navigator.GetAttribute("FuzzyMode", string.Empty);
                    // Both sides are lowered, so the match ignores case: "MODE1" or "mode1" both
                    // select Mode1.
                    if (mode.ToLower() == "Mode1".ToLower())
                        s_filterGenerator = new LuceneFuzzyFilterGeneratorMode1(navigator);
                    else if (mode.ToLower() == "Mode2".ToLower())
                        s_filterGenerator = new LuceneFuzzyFilterGeneratorMode2(navigator);
                    else
                        s_filterGenerator = new LuceneFuzzyFilterGeneratorDefault(a_vd);
                }
                else
                {
                    s_filterGenerator = new LuceneFuzzyFilterGeneratorDefault(a_vd);
                }
            }
            catch
            {
                s_filterGenerator = new LuceneFuzzyFilterGeneratorDefault(a_vd);
            }

            // On a later call this returns the cached instance even if a different a_vd is passed,
            // because a_vd is read only when the default is first built.
            return s_filterGenerator;
        }

        public abstract void AddFuzzyExpression(string a_columnName, string a_attrValue, LuceneIndexFilterGenerator a_filterGenerator);
    }

    class LuceneFuzzyFilterGeneratorDefault : LuceneFuzzyFilterGeneratorBase
    {
        /// <summary>
        /// Lowest and highest number of leading characters dropped from the value; the settings
        /// come from the directory configuration, not from the config file.
        /// </summary>
        private int FNSExtNrMin { get; }

        private int FNSExtNrMax { get; }

        /// <summary>
        /// Comma-separated prefixes, each of which replaces the dropped characters; empty entries
        /// are ignored by the split below.
        /// </summary>
        private string FNSExtSwitchBoard { get; }

        /// <summary>
        /// Reads the extension range and switchboard numbers from the directory configuration
        /// </summary>
        public LuceneFuzzyFilterGeneratorDefault(IVDVirtualDirectory a_vd)
        {
            VDDirectorySerial directoryConfig = a_vd.GetConfiguration();
            FNSExtNrMin = directoryConfig.FNSExtNrMin;
            FNSExtNrMax = directoryConfig.FNSExtNrMax;
            FNSExtSwitchBoard = directoryConfig.FNSExtSwitchBoard;
        }

        /// <summary>
        /// Add the specified exchange attribute to a attribute filter
        /// </summary>
        public override void AddFuzzyExpression(string a_columnName, string a_attrValue, LuceneIndexFilterGenerator a_filterGenerator)
        {
            // Filter empty queries
            if (string.IsNullOrEmpty(a_columnName) || string.IsNullOrEmpty(a_attrValue))
                return;

            // Filter invalid queries 
            if (FNSExtNrMin >= a_attrValue.Length || FNSExtNrMin > FNSExtNrMax)
                return;

            // The switchboard is mandatory
            if (string.IsNullOrEmpty(FNSExtSwitchBoard))
                return;
            // The split can leave no entries (e.g. ","), so the length check that follows ends the
            // method without adding anything.
            string[] swichboard = FNSExtSwitchBoard.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (swichboard.Length == 0)
                return;

            List<string> fuzzyQueries = new List<string>();
            // The switchboard loop is outside the range loop, so queries are grouped by prefix.
            // Example: switchboard "0,1", range 2..3, value "12345" gives "0345", "045", "1345",
            // "145".
            foreach (var item in swichboard)
            {
                for (int i = FNSExtNrMin; i <= FNSExtNrMax; i++)
                {
                    // Stops once dropping i characters would leave nothing, so the max may safely
                    // exceed the value length.
                    if (i >= a_attrValue.Length)
                        break;

                    string temp = item + a_attrValue.Substring(i, a_attrValue.Length - i);
                    if (!string.IsNullOrEmpty(temp))
                        fuzzyQueries.Add(temp);
                }
            }

            // Two or more candidates are wrapped in one OR group, each followed by AddOr as the
            // filter generator expects; a single candidate is added as a plain equality with no
            // group.
            if (fuzzyQueries.Count > 1)
            {
                a_filterGenerator.OpenOr();
                foreach (var item in fuzzyQueries)
                {
                    a_filterGenerator.AddEqualUsingColumn(a_columnName, item);
                    a_filterGenerator.AddOr();
                }
                a_filterGenerator.CloseOr();
            }
            else if (fuzzyQueries.Count == 1)
            {
                a_filterGenerator.AddEqualUsingColumn(a_columnName, fuzzyQueries.First());
            }
            else
            {
                a_filterGenerator.AddBooleanQueryToStack();
            }
        }
    }

    class LuceneFuzzyFilterGeneratorMode1 : LuceneFuzzyFilterGeneratorBase
    {
        private int FNSExtNrMin { get; }

        private int FNSExtNrMax { get; }

        private string HintAttribute { get; }

        /// <summary>
        /// Reads the drop range and optional hint attribute from the FuzzySearchMode config node; a
        /// missing or non-numeric range attribute throws, which Create catches.
        /// </summary>
        public LuceneFuzzyFilterGeneratorMode1(XPathNavigator a_node)
        {
            FNSExtNrMin = Convert.ToInt32(a_node.GetAttribute("FNSExtNrMin", string.Empty));
            FNSExtNrMax = Convert.ToInt32(a_node.GetAttribute("FNSExtNrMax", string.Empty));
            HintAttribute = a_node.GetAttribute("HintAttribute", string.Empty);
        }

        public override void AddFuzzyExpression(string a_columnName, string a_attrValue, LuceneIndexFilterGenerator a_filterGenerator)
        {
            // Filter empty queries
            if (string.IsNullOrEmpty(a_columnName) || string.IsNullOrEmpty(a_attrValue))
                return;

            // Filter invalid queries 
            if (FNSExtNrMin >= a_attrValue.Length || FNSExtNrMin > FNSExtNrMax)
                return;

            // With a hint attribute, the fuzzy part is ANDed with a presence test, so only entries
            // carrying that attribute can match; the group is closed at the end of the method.
            if (!string.IsNullOrEmpty(HintAttribute))
            {
                a_filterGenerator.OpenAnd();
                a_filterGenerator.AddPresent(HintAttribute);
                a_filterGenerator.AddAnd();
            }

            List<string> fuzzyQueries = new List<string>();
            for (int i = FNSExtNrMin; i <= FNSExtNrMax; i++)
            {
                if (i >= a_attrValue.Length)
                    break;

                string queryStart = string.Empty;
                // One '?' per dropped character keeps the pattern length equal to the value
                // length. Example: range 1..2, value "12345" gives "?2345" and "??345".
                for (int j = 0; j < i; j++)
                    queryStart += "?";

                string temp = queryStart + a_attrValue.Substring(i, a_attrValue.Length - i);
                if (!string.IsNullOrEmpty(temp))
                    fuzzyQueries.Add(temp);
            }

            if (fuzzyQueries.Count > 1)
            {
                a_filterGenerator.OpenOr();
                foreach (var item in fuzzyQueries)
                {
                    a_filterGenerator.AddWildcardUsingColumn(a_columnName, item);
                    a_filterGenerator.AddOr();
                }
                a_filterGenerator.CloseOr();
            }
            else if (fuzzyQueries.Count == 1)
            {
                a_filterGenerator.AddWildcardUsingColumn(a_columnName, fuzzyQueries.First());
            }
            else
            {
                a_filterGenerator.AddBooleanQueryToStack();
            }

            // Closes the AND group opened above, after adding the fuzzy expression as its second
            // operand.
            if (!string.IsNullOrEmpty(HintAttribute))
            {
                a_filterGenerator.AddAnd();
                a_filterGenerator.CloseAnd();
            }
        }
    }

    class LuceneFuzzyFilterGeneratorMode2 : LuceneFuzzyFilterGeneratorBase
    {
        private int FNSExtNrMax { get; }

        private string HintAttribute { get; }

        public LuceneFuzzyFilterGeneratorMode2(XPathNavigator a_node)
        {
            // Only the upper bound is read here, because this mode drops exactly FNSExtNrMax
            // characters.
            FNSExtNrMax = Convert.ToInt32(a_node.GetAttribute("FNSExtNrMax", string.Empty));
            HintAttribute = a_node.GetAttribute("HintAttribute", string.Empty);
        }

        public override void AddFuzzyExpression(string a_columnName, string a_attrValue, LuceneIndexFilterGenerator a_filterGenerator)
        {
            // Filter empty queries
            if (string.IsNullOrEmpty(a_columnName) || string.IsNullOrEmpty(a_attrValue))
                return;

            // Filter invalid queries 
            if (FNSExtNrMax >= a_attrValue.Length)
                return;

            if (!string.IsNullOrEmpty(HintAttribute))
            {
                a_filterGenerator.OpenAnd();
                a_filterGenerator.AddPresent(HintAttribute);
                a_filterGenerator.AddAnd();
            }

            // '*' stands for any number of leading characters, so the value is matched only by its
            // ending. Example: FNSExtNrMax 3, value "123456" gives "*456".
            string query = "*" + a_attrValue.Substring(FNSExtNrMax, a_attrValue.Length - FNSExtNrMax);
            a_filterGenerator.AddWildcardUsingColumn(a_columnName, query);

            if (!string.IsNullOrEmpty(HintAttribute))
            {
                a_filterGenerator.AddAnd();
                a_filterGenerator.CloseAnd();
            }
        }
    }
}
