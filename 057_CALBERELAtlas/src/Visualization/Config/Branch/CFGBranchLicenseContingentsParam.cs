/*
 * Serializable visual parameter that carries a contingent configuration DataSet and a product map
 * keyed by int. The constructor stores both references as given, and ToString returns a fixed type
 * name.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Branch
{
    [DataContract]
    public class CFGBranchLicenseContingentsParam : ATVisualParamObject
    {
        public CFGBranchLicenseContingentsParam(DataSet contingentConfiguration, Dictionary<int, string> products)
        {
            ContingentConfiguration = contingentConfiguration;
            Products = products;
        }

        [DataMember] public DataSet ContingentConfiguration { get; set; }
        [DataMember] public Dictionary<int, string> Products { get; private set; }

        public override string ToString()
        {
            return "CFGBranchLicenseContingentsParam";
        }
    }
}
