/*
 * Pairs a licensed feature with whether a template needs it as a base or an optional feature, and
 * lists the product codes that carry it. CFGTemplateBase counts and lists these products.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas.License;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [DataContract]
    public class CFGTemplateBaseFeature : IExtensibleDataObject
    {
        #region Constructor

        public CFGTemplateBaseFeature(ATFeature feature, CFGTemplateBaseFeatureTypes featureType, List<ATProductCode> products)
        {
            Feature = feature;
            FeatureType = featureType;

            // A null product list is replaced by an empty one, so Products can be counted and
            // enumerated without a null check.
            if (products == null)
            {
                Products = new List<ATProductCode>();
                return;
            }

            Products = products;
        }

        #endregion

        #region Properties

        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember]
        public ATFeature Feature { get; private set; }
        [DataMember]
        public CFGTemplateBaseFeatureTypes FeatureType { get; private set; }
        [DataMember]
        public List<ATProductCode> Products { get; private set; }

        #endregion
    }
}
