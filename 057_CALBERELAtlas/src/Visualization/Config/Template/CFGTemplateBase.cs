/*
 * Base for the configuration templates. It keeps the name, description, two identifiers, a
 * flag-valued function and the list of licensed features with their required products. Name and
 * Description are trimmed and never stored as null, and a null feature list becomes an empty one.
 * The product helpers filter Features by feature type, then either count the products or pass
 * their sorted names to the Concat extension with strong tags. FunctionMasked hides the
 * ConfigGroupDefaultInactive bit of Function when read and keeps that bit when written.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CALBEREL.Atlas.ExtensionMethods.String;
using CALBEREL.Atlas.License;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [DataContract]
    public class CFGTemplateBase : ATVisualParamObject
    {
        #region Constructor

        protected CFGTemplateBase()
        {
            Description = null;
            Features = null;
            Function = FunctionTypes.Unknown;
            Guid = ATGuid.EmptyGuid();
            GuidTemplateContainer = ATGuid.EmptyGuid();
            IsDefaultConfigGroup = false;
            Name = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Counts products across every Base feature through SelectMany, so a product required by
        /// two Base features is counted twice.
        /// </summary>
        public int GetRequiredProductsCountForBaseFeatures()
        {
            return Features.Where(f => f.FeatureType == CFGTemplateBaseFeatureTypes.Base).SelectMany(f => f.Products).Count();
        }

        /// <summary>
        /// Looks only at the first entry that matches both the given feature and the Optional type;
        /// returns 0 when none matches.
        /// </summary>
        public int GetRequiredProductsCountForOptionalFeature(ATFeature feature)
        {
            var baseFeature = Features.FirstOrDefault(f => f.Feature == feature && f.FeatureType == CFGTemplateBaseFeatureTypes.Optional);
            if (baseFeature != null)
            {
                return baseFeature.Products.Count;
            }
            return 0;
        }

        /// <summary>
        /// Product names from all Base features are sorted by name and passed as an array to the
        /// Concat string extension, with the strong tags as its two extra arguments.
        /// </summary>
        public string GetRequiredProductsForBaseFeatures()
        {
            return Features.Where(f => f.FeatureType == CFGTemplateBaseFeatureTypes.Base).SelectMany(f => f.Products).OrderBy(p => p.Name).Select(p => p.Name).ToArray().Concat("<strong>", "</strong>");
        }

        /// <summary>
        /// Same lookup as GetRequiredProductsCountForOptionalFeature; returns an empty string when
        /// no Optional entry matches.
        /// </summary>
        public string GetRequiredProductsForOptionalFeature(ATFeature feature)
        {
            var baseFeature = Features.FirstOrDefault(f => f.Feature == feature && f.FeatureType == CFGTemplateBaseFeatureTypes.Optional);
            if (baseFeature != null)
            {
                return baseFeature.Products.OrderBy(code => code.Name).Select(code => code.Name).ToArray().Concat("<strong>", "</strong>");
            }
            return string.Empty;
        }

        public override string ToString()
        {
            return "CFGTemplateBase";
        }

        #endregion

        #region Enum

        /// <summary>
        /// BranchInactive is zero and Unknown is -1, which has every bit set, so the FunctionMasked
        /// setter handles both apart from the other flags.
        /// </summary>
        [DataContract]
        [Flags]
        public enum FunctionTypes
        {
            [EnumMember]
            Unknown = -1,

            [EnumMember]
            BranchInactive = 0,
            [EnumMember]
            BranchActive = 1,
            [EnumMember]
            ConfigGroupDefaultInactive = 2,
            [EnumMember]
            ConfigGroupInactive = 4,
            [EnumMember]
            ConfigGroupIndividual = 8,
            [EnumMember]
            ConfigGroupInherit = 16,
        }

        #endregion

        #region Fields

        public const string ParamFunction = "Function";
        public const string ParamFunctionMasked = "FunctionMasked";

        public const string ParamDescription = "Description";
        public const string ParamName = "Name";

        private System.Collections.Generic.List<CFGTemplateBaseFeature> features;
        private string description;
        private string name;

        #endregion

        #region Properties

        [DataMember]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                // Null becomes an empty string and any other value is trimmed; Name follows the
                // same rule.
                if (value == null)
                {
                    description = string.Empty;
                    return;
                }

                description = value.Trim();
            }
        }
        [DataMember]
        public System.Collections.Generic.List<CFGTemplateBaseFeature> Features
        {
            get
            {
                return features;
            }
            set
            {
                if (value == null)
                {
                    features = new System.Collections.Generic.List<CFGTemplateBaseFeature>();
                    return;
                }

                features = value;
            }
        }
        [DataMember]
        public FunctionTypes Function { get; set; }
        public FunctionTypes FunctionMasked
        {
            get
            {
                // Clears the ConfigGroupDefaultInactive bit: a Function of
                // ConfigGroupDefaultInactive | ConfigGroupInactive (6) reads as
                // ConfigGroupInactive (4).
                return Function & ~FunctionTypes.ConfigGroupDefaultInactive;
            }
            set
            {
                // Zero and Unknown replace Function outright and drop any
                // ConfigGroupDefaultInactive bit. Any other value keeps the bit already in
                // Function, so writing ConfigGroupIndividual (8) over 6 stores 10.
                if (value == 0 || value == FunctionTypes.Unknown)
                {
                    Function = value;
                    return;
                }

                Function = value | (Function & FunctionTypes.ConfigGroupDefaultInactive);
            }
        }
        [DataMember]
        public ATGuid Guid { get; set; }
        [DataMember]
        public ATGuid GuidTemplateContainer { get; set; }
        [DataMember]
        public bool IsDefaultConfigGroup { get; set; }
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (value == null)
                {
                    name = string.Empty;
                    return;
                }

                name = value.Trim();
            }
        }

        #endregion
    }
}
