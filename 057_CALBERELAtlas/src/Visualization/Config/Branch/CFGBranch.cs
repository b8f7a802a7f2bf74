/*
 * Serializable branch object whose two constructors either leave all values at their defaults or
 * pass id, name and description to the base class.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.Visualization.Config.ConfigGroup;

namespace CALBEREL.Atlas.Visualization.Config.Branch
{
    [DataContract]
    public class CFGBranch : CFGBranchConfigGroupBase
    {
        public CFGBranch()
        {
        }

        public CFGBranch(string id, string name, string description) : base(id, name, description)
        {
        }
    }
}
