using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.EWS.Logging
{
    /// <summary>
    /// Log that can be copied and closed (e.g. a file log).
    /// </summary>
    public interface IEWSLogEx : IATLog
    {
        IEWSLogEx Clone();

        void Close();
    }
}
