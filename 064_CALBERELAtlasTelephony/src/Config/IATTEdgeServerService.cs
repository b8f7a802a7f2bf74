using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// IATTEdgeServerService
//
// Interfaces the access to the EdgeServerService servlet
//----------------------------------------------------------------------------
public interface IATTEdgeServerService
{
	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

    // returns info about edgeserver version and capabilities
    ATTEdgeServerInfo CheckConnectionAndGetInfos(string a_servername, int a_port);
}
