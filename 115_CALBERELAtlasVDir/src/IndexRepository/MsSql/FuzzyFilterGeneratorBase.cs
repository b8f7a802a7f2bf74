/*
 * Builds the SQL filter fragment for fuzzy, suffix-based matching of an attribute value, such as
 * an extension number reached through different switchboard prefixes. Create reads the
 * FuzzySearchMode node from the loader config and picks one generator, which it caches in a static
 * field and returns on every later call. Each generator's AddFuzzyExpression writes into the
 * MsSqlIndexFilterGenerator it is given, either as a raw "in (...)" list with SqlParameters or
 * through its AND/OR/LIKE helpers. Mode1 drops a varying number of leading characters and matches
 * each with "_" wildcards. Mode2 uses one leading "%". The default mode prepends each configured
 * switchboard to each suffix.
 */
using System;
using System.Xml.XPath;
using System.Text;
using System.Data.SqlClient;

using CALBEREL.Atlas.Loader;

namespace CALBEREL.Atlas.VDir.IndexRepository.MsSql
{
    abstract class FuzzyFilterGeneratorBase
    {
        private static FuzzyFilterGeneratorBase s_filterGenerator = null;

        public static FuzzyFilterGeneratorBase Create(IVDVirtualDirectory a_vd)
        {
            // Once a generator is cached, a_vd is ignored, so the first caller's directory decides
            // the default generator's settings.
            if (s_filterGenerator != null) return s_filterGenerator;

            try
            {
                XPathDocument xPathDocument = new XPathDocument(ATLoaderServices.ConfigFilePath);
                XPathNavigator node = xPathDocument.CreateNavigator().SelectSingleNode(@"//configuration/VDir/FuzzySearchMode");
                if (node != null)
                {
                    string fuzzyMode = node.GetAttribute("FuzzyMode", string.Empty);
                    // The mode is compared case-insensitively, so "mode1" or "MODE1" also select
                    // Mode1.
                    if (fuzzyMode.ToLower() == "Mode1".ToLower())
                    {
                        s_filterGenerator = new FuzzyFilterGeneratorMode1(node);
                    }
                    else if (fuzzyMode.ToLower() == "Mode2".ToLower())
                    {
                        s_filterGenerator = new FuzzyFilterGeneratorMode2(node);
                    }
                    else        // "Mode3"  as well as default case !!!
                    {
                        s_filterGenerator = new FuzzyFilterGeneratorDefault(a_vd);
                    }
                }
                else
                {
                    s_filterGenerator = new FuzzyFilterGeneratorDefault(a_vd);
                }
            }
            catch
            {
                // Any failure falls back to the default generator, for example a missing config
                // file or a non-numeric FNSExtNrMin that makes the Mode1 or Mode2 constructor
                // throw.
                s_filterGenerator = new FuzzyFilterGeneratorDefault(a_vd);
            }

            return s_filterGenerator;
        }

        #region Abstract Methods

        public abstract void AddFuzzyExpression(string a_attrName, string a_attrValue, MsSqlIndexFilterGenerator a_filterGenerator);

        #endregion
    }

    class FuzzyFilterGeneratorDefault : FuzzyFilterGeneratorBase
    {
        /// <summary>
        /// The default generator takes its range and switchboard list from the directory
        /// configuration rather than from the config node.
        /// </summary>
        public FuzzyFilterGeneratorDefault(IVDVirtualDirectory a_vd)
        {
            VDDirectorySerial dirSerial = a_vd.GetConfiguration();
            FNSExtNrMin = dirSerial.FNSExtNrMin;
            FNSExtNrMax = dirSerial.FNSExtNrMax;
            FNSExtSwitchBoard = dirSerial.FNSExtSwitchBoard;
        }

        int FNSExtNrMin { get; }
        int FNSExtNrMax { get; }
        string FNSExtSwitchBoard { get; }

        #region DefaultMode

        public override void AddFuzzyExpression(string a_attrName, string a_attrValue, MsSqlIndexFilterGenerator a_filterGenerator)
        {
            // input param
            if (string.IsNullOrEmpty(a_attrName) ||
                string.IsNullOrEmpty(a_attrValue)
               )
            {
                return;
            }

            // FNSExt
            if (FNSExtNrMin >= a_attrValue.Length ||
                FNSExtNrMin > FNSExtNrMax)
            {
                return;
            }

            // Phone-Switchboards
            string[] switchBoards = FNSExtSwitchBoard.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Empty entries are dropped, so an empty switchboard setting adds no expression.
            if (switchBoards.Length == 0)
            {
                return;
            }

            // Example: FNSExtNrMin=2, FNSExtNrMax=3, value "12345", switchboards "07,08" produce
            // the suffixes "345" and "45", the values "07345", "0745", "08345" and "0845", and "
            // attr in (@a,@b,@c,@d)".
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(" ");
            stringBuilder.Append(a_attrName);
            stringBuilder.Append(" in (");

            bool first = true;

            foreach (string switchBoard in switchBoards)
            {
                // FNSExtNrMin is the first number of leading characters to cut off and FNSExtNrMax
                // the last. The earlier check makes FNSExtNrMin smaller than the value length, so
                // each switchboard adds at least one parameter.
                for (int i = FNSExtNrMin; i <= FNSExtNrMax; i++)
                {
                    if (i >= a_attrValue.Length)
                    {
                        break;
                    }

                    string tg = switchBoard + a_attrValue.Substring(i, a_attrValue.Length - i);
                    if (!string.IsNullOrEmpty(tg))
                    {
                        SqlParameter param = new SqlParameter();
                        // Each value is passed as a SqlParameter named by the shared generator, so
                        // the value never appears in the SQL text itself.
                        param.ParameterName = "@" + a_filterGenerator.CreateParamName(a_attrName);
                        param.Value = tg;

                        a_filterGenerator.Parameters.Add(param);

                        if (first == true)
                        {
                            first = false;
                        }
                        else
                        {
                            stringBuilder.Append(",");
                        }

                        stringBuilder.Append(param.ParameterName);
                    }
                }
            }

            stringBuilder.Append(")");
            // The finished "in (...)" clause goes to the shared generator as one expression.
            a_filterGenerator.Push(stringBuilder);
        }

        #endregion
    }

    class FuzzyFilterGeneratorMode1 : FuzzyFilterGeneratorBase
    {
        public FuzzyFilterGeneratorMode1(XPathNavigator a_node)
        {
            FNSExtNrMin = Convert.ToInt32(a_node.GetAttribute("FNSExtNrMin", string.Empty));
            FNSExtNrMax = Convert.ToInt32(a_node.GetAttribute("FNSExtNrMax", string.Empty));
            HintAttribute = a_node.GetAttribute("HintAttribute", string.Empty);
        }

        int FNSExtNrMin { get; }
        int FNSExtNrMax { get; }             // up to which position the filters will be generated
        string HintAttribute { get; }

        public override void AddFuzzyExpression(string a_attrName, string a_attrValue, MsSqlIndexFilterGenerator a_filterGenerator)
        {
            // input param
            if (string.IsNullOrEmpty(a_attrName) ||
                string.IsNullOrEmpty(a_attrValue)
               )
            {
                return;
            }

            // FNSExt
            if (FNSExtNrMin >= a_attrValue.Length ||
                FNSExtNrMin > FNSExtNrMax)
            {
                return;
            }

            // Hint-Attributes
            if (!string.IsNullOrEmpty(HintAttribute))
            {
                // With a hint attribute the result becomes (hint present AND <fuzzy part>), so
                // only entries carrying the hint attribute can match.
                a_filterGenerator.OpenAnd();
                a_filterGenerator.AddPresent(HintAttribute);
                a_filterGenerator.AddAnd();
            }

            // More than 1 loop
            bool addOrBrace = Math.Min(FNSExtNrMax, a_attrValue.Length - 1) - FNSExtNrMin > 0;
            // An OR group is opened only when at least two LIKE expressions follow. With Min=1,
            // Max=3 and "1234", Min(3,3)-1=2 gives three expressions. With "12", Min(3,1)-1=0
            // gives one expression and no OR group.
            if (addOrBrace)
            {
                a_filterGenerator.OpenOr();
            }

            for (int i = FNSExtNrMin; i <= FNSExtNrMax; i++)
            {
                if (i >= a_attrValue.Length)
                {
                    break;
                }

                // Each cut-off character becomes one "_" wildcard, which matches exactly one
                // character. For "1234" and i=2 this gives "__34", so only values of the same
                // length that end in "34" match.
                string replaceSign = string.Empty;
                for (int j = 0; j < i; j++)
                {
                    replaceSign = replaceSign + "_";
                }
                string sqlExpr = replaceSign + a_attrValue.Substring(i, a_attrValue.Length - i);

                a_filterGenerator.AddExpression(a_attrName, sqlExpr, " LIKE ");
            } // Ende for

            if (addOrBrace)
            {
                a_filterGenerator.CloseOr();
            }

            // Hint-Attributes
            if (!string.IsNullOrEmpty(HintAttribute))
            {
                // Closes the AND group opened with the hint check, keeping the OpenAnd/CloseAnd
                // calls balanced.
                a_filterGenerator.CloseAnd();
            }
        }

    }

    class FuzzyFilterGeneratorMode2 : FuzzyFilterGeneratorBase
    {
        public FuzzyFilterGeneratorMode2(XPathNavigator a_node)
        {
            // Mode2 reads only FNSExtNrMax, the count of leading characters replaced by "%".
            FNSExtNrMax = Convert.ToInt32(a_node.GetAttribute("FNSExtNrMax", string.Empty));
            HintAttribute = a_node.GetAttribute("HintAttribute", string.Empty);
        }

        int FNSExtNrMax { get; }
        string HintAttribute { get; }

        public override void AddFuzzyExpression(string a_attrName, string a_attrValue, MsSqlIndexFilterGenerator a_filterGenerator)
        {
            // input param
            if (string.IsNullOrEmpty(a_attrName) ||
                string.IsNullOrEmpty(a_attrValue)
               )
            {
                return;
            }

            // FNSExt
            if (FNSExtNrMax >= a_attrValue.Length)
            {
                // If the value is no longer than FNSExtNrMax, nothing would remain after the cut,
                // so no expression is added.
                return;
            }

            // Hint-Attributes
            if (!string.IsNullOrEmpty(HintAttribute))
            {
                a_filterGenerator.OpenAnd();
                a_filterGenerator.AddPresent(HintAttribute);
                a_filterGenerator.AddAnd();
            }

            // With FNSExtNrMax=2 and "12345" the pattern is "%345", which matches any value of any
            // length that ends in "345".
            string sqlExpr = "%" + a_attrValue.Substring(FNSExtNrMax, a_attrValue.Length - FNSExtNrMax);
            a_filterGenerator.AddExpression(a_attrName, sqlExpr, " LIKE ");

            // Hint-Attributes
            if (!string.IsNullOrEmpty(HintAttribute))
            {
                a_filterGenerator.CloseAnd();
            }

        }
    }
}
