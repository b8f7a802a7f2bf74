namespace CALBEREL.Atlas.Telephony.Config
{
    using System;

    /// <summary>
    /// Description of the variable configuration of an object, as the server returns it.
    /// </summary>
    [Serializable]
    public class ATTVarConfigInfo
    {
    }
}
