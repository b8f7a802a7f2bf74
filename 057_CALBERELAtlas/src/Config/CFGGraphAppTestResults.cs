/*
 * Collects the results of graph app tests and renders them as one line per result.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGGraphAppTestResults : ATVisualParamObject
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public CFGGraphAppTestResults()
        {
        }

        /// <summary>
        /// The initializer means a freshly constructed object has an empty list, not null.
        /// </summary>
        [DataMember]
        public List<CFGGraphAppTestResultBase> Results { get; set; } = new List<CFGGraphAppTestResultBase>();

        public override string ToString()
        {
            // Each element's own ToString is joined with the platform newline, so two results
            // produce two lines, and an empty list gives an empty string.
            return String.Join(Environment.NewLine, Results);
        }
    }
}
