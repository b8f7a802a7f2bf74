/*
 * This is the abstract contract that ATTConfigManager obtains through ATLoaderServices. KeepAlive
 * decides whether a cached instance is reused, RegisterEvent and UnregisterEvent attach its change
 * callback per object type, and GetConfigManager supplies the sub-managers.
 */
using System;

namespace CALBEREL.Atlas.Telephony.Config
{

	abstract public class IntConfigManager
	{
		abstract public void RegisterEvent(ATTConfigObject a_type, Action<ATTConfigObject, ATGuid, ATTConfigChangeReason, ATTConfigObjectChange, ATTConfigObjectSerial> a_delegate, bool a_ownEventQueue);
		abstract public void UnregisterEvent(ATTConfigObject a_type, Action<ATTConfigObject, ATGuid, ATTConfigChangeReason, ATTConfigObjectChange, ATTConfigObjectSerial> a_delegate);
		abstract public bool KeepAlive();

		abstract public IATTConfigManager GetConfigManager { get; }

		/// <summary>
		/// The directory-connector line manager in ATTConfigManager routes both Create and Modify
		/// to this method.
		/// </summary>
		abstract public void ExecuteDirectoryConnectorLineCreate(ref ATTPBXLineObjectSerial a_line);
		abstract public void ExecuteDirectoryConnectorLineDelete(ATGuid a_guid);

		public IntConfigManager()
		{
		}
	}
}
