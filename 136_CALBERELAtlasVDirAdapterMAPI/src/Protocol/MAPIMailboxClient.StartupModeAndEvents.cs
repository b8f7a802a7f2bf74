using ProtoBuf;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// Types of MapiClient startup
    /// </summary>
    public enum MAPIMailboxStartupMode
    {
        /// <summary/>
        Default,
        /// <summary/>
        AdminOnly
    }

    /// <summary/>
    public interface IMAPIMailboxClientEvents
    {
        /// <summary/>
        uint OnSearchEntries(MAPIMessageSearchResultSet result, int nState);

        /// <summary/>
        uint OnSearchIndex(MAPIMessageSearchResultSet results, int nState);
    }
}
