/*
 * Serializable supervisor user type that adds nothing to its base.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    [DataContract]
    public class ATCallCenterSuperVisorDTO : ATCallCenterBaseUserDTO
    {
        public ATCallCenterSuperVisorDTO()
        {
        }
    }
}
