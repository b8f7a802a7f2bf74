using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// User record with the containers it belongs to and its licence flag.
    /// </summary>
    [DataContract]
    public class ATCallCenterUserDTO : ATCallCenterBaseUserDTO
    {
        /// <summary>
        /// Container list as sent; may be null when the sender did not fill it.
        /// </summary>
        [DataMember]
        public List<ATCallCenterContainerDTO> Container { get; set; }

        /// <summary>
        /// Set if user has a valid call center license
        /// </summary>
        [DataMember]
        public bool HasLicense { get; set; }
    }
}
