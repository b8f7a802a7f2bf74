using System;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Element of the central configuration (IUMSClientCentralConfig.GetConfig)
    /// </summary>
    [Serializable]
    public class UMSConfigItem
    {
        public enum EnItemType
        {
        }

        public enum EnStringItemType
        {
        }
    }
}
