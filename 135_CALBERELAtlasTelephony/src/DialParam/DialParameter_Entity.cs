/*
 * Declares the identity and naming members shared by dial parameter configuration objects, plus an
 * internal extension that converts them to and from ATTDialParamObjectSerial and updates their
 * guid, modification time and dirty state.
 */
using System;
using System.Collections.Immutable;
using System.Linq.Expressions;
using Unity;


using CSScriptLibrary;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Telephony.DialParam {
	public interface IATTDPConfigBase {
		ATGuid Guid { get; }
		DateTime LastModified { get; }
		bool IsReadonly { get; }
		string Name { get; set; }
	}

	interface IATTDPConfigInternal : IATTDPConfigBase {
		ATTDialParamObjectSerial ToConfig(ATTDialParamObjectSerial a_config = null);
		void FromConfig(ATTDialParamObjectSerial a_config);

		void UpdateConfig(ATGuid a_guid, DateTime a_lastModified);
		void SetDirty( bool a_dirty);
}
}
