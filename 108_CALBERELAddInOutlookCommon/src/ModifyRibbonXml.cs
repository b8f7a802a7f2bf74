/*
 * Rewrites ribbon XML so that tabs named by idMso get a fixed visibility instead of a callback.
 * The XML is split into lines, and lines that contain any given id have
 * getVisible="getVisible_Callback" replaced by visible="true" or "false". The lines are then
 * joined again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CALBEREL.AddIn.Outlook.Common
{
    public class ModifyRibbonXml
    {
        private const string LogPrefix = "ModifyRibbonXml - ";

        private readonly Regex _regex;

        public ModifyRibbonXml()
        {
            _regex = new Regex("[\x00]");
        }

        public string ReplaceGetVisibleWithVisible(string a_ribbonXML, List<string> a_ribbonTabsIdMso, bool a_isVisible)
        {
            // The split uses Environment.NewLine only; XML that uses other line endings stays one
            // "line", so any matching id there affects the whole document.
            string[] lines = a_ribbonXML.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (ContainsRibbon(line, a_ribbonTabsIdMso))
                {
                    lines[i] = ReplaceGetVisibleWithVisible(lines[i], a_isVisible);
                }
            }

            return CreateXml(lines);
        }

        private bool ContainsRibbon(string a_line, List<string> a_ribbonTabdsIdMso)
        {
            // Plain substring match: an id that is a prefix of another id also matches.
            return a_ribbonTabdsIdMso.Any(a_line.Contains);
        }

        private string ReplaceGetVisibleWithVisible(string a_line, bool a_isVisible)
        {
            // With a_isVisible true this writes visible="true"; the attribute text must match
            // exactly, spacing included, to be replaced.
            return a_line.Replace("getVisible=\"getVisible_Callback\"", "visible=\"" + a_isVisible.ToString().ToLower() + "\"");
        }

        private string CreateXml(string[] a_modifiedLines)
        {
            string xml = string.Empty;
            for (int i = 0; i < a_modifiedLines.Length; i++)
            {
                // Every line, the last included, gets a newline, so the output ends with one more
                // newline than the input.
                xml += a_modifiedLines[i] + Environment.NewLine;
            }
            return xml;
        }
    }

}
