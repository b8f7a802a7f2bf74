using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.Telephony.Model;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	///  ATT Extension methods.
	/// </summary>
	public static class ATTExtensionMethods
	{
		/// <summary>
		///  Is IATTLineInfo a FMC line.
		/// </summary>
		/// <param name="a_this">
		///  IATTLineInfo instance.
		/// </param>
		/// <returns>
		///  'true' if instance is FMC line, otherwise 'false'.
		/// </returns>
		public static bool IsFmcLine(this IATTLineInfo a_this)
		{
			// This is a prefix test, so "fs;fmc" followed by any further text also counts as FMC.
			// A null instance or a null ProviderInfo gives false.
			return a_this?.ProviderInfo?.StartsWith("fs;fmc") == true;
		}

		/// <summary>
		///  Is IATTLineInfo a confernce line.
		/// </summary>
		/// <param name="a_this">
		///  IATTLineInfo instance.
		/// </param>
		/// <returns>
		///  'true' if instance is confernce line, otherwise 'false'.
		/// </returns>
		public static bool IsConfernceLine(this IATTLineInfo a_this)
		{
			// This is a prefix test like the FMC check. A null instance or a null ProviderInfo
			// gives false.
			return a_this?.ProviderInfo?.StartsWith("fs;conference") == true;
		}

		/// <summary>
		///  Is IATTLineInfo a CTI line.
		/// </summary>
		/// <param name="a_this">
		///  IATTLineInfo instance.
		/// </param>
		/// <returns>
		///  'true' if instance is CTI line, otherwise 'false'.
		/// </returns>
		public static bool IsCTILine(this IATTLineInfo a_this)
		{
			if (a_this == null)
			{
				return false;
			}

			// Only "fs" as the first provider item marks a line as non-CTI here. A missing item is
			// not "fs", so the line counts as CTI.
			return a_this.GetProviderInfoItem(0) != "fs";
		}

		/// <summary>
		///  Is ATTCallSerial a FMC line.
		/// </summary>
		/// <param name="a_this">
		///  ATTCallSerial instance.
		/// </param>
		/// <returns>
		///  'true' if instance is FMC line, otherwise 'false'.
		/// </returns>
		public static bool IsFmcLine(this ATTCallSerial a_this)
		{
			return a_this?.ProviderInfo?.StartsWith("fs;fmc") == true;
		}

		/// <summary>
		///  Is ATTCallSerial a confernce line.
		/// </summary>
		/// <param name="a_this">
		///  ATTCallSerial instance.
		/// </param>
		/// <returns>
		///  'true' if instance is confernce line, otherwise 'false'.
		/// </returns>
		public static bool IsConfernceLine(this ATTCallSerial a_this)
		{
			return a_this?.ProviderInfo?.StartsWith("fs;conference") == true;
		}

		/// <summary>
		///  Is ATTCallSerial a CTI line.
		/// </summary>
		/// <param name="a_this">
		///  ATTCallSerial instance.
		/// </param>
		/// <returns>
		///  'true' if instance is CTI line, otherwise 'false'.
		/// </returns>
		public static bool IsCTILine(this ATTCallSerial a_this)
		{
			if (a_this == null)
			{
				return false;
			}

			var p = a_this.GetProviderInfoItem(0);
			// For calls, both "fs" and "cc" as the first provider item count as non-CTI. Any other
			// first item counts as CTI, and that includes an empty one when ProviderInfo is null
			// or empty.
			return p != "fs" && p != "cc";
		}

		/// <summary>
		///  Get ProviderInfoItem.
		/// </summary>
		/// <param name="a_this">
		///  ATTCallSerial instance.
		/// </param>
		/// <param name="a_item">
		///  Expected item.
		/// </param>
		/// <returns>
		///  Item from ProviderInfo.
		/// </returns>
		public static string GetProviderInfoItem(this ATTCallSerial a_this, int a_item)
		{
			if (a_this != null)
			{
				// The item index is zero-based over the parts separated by ';'. For example,
				// "fs;fmc;x" with index 1 gives "fmc".
				var items = a_this.ProviderInfo?.Split(new char[] { ';' });

				// An index past the last item, or a negative index, never reaches the array
				// access. It falls through and returns an empty string.
				if (items != null && items.Length > a_item)
				{
					return items[a_item];
				}
			}

			return string.Empty;
		}

		private static int m_cnoServiceCurrentStreamVersion = 0;

		/// <summary>
		///  Get CnoService key.
		/// </summary>
		/// <param name="a_this">
		///  Expected CnoService.
		/// </param>
		/// <returns>
		///  Calculated key.
		/// </returns>
		public static long CnoServiceKey(this CnoServiceClass a_this)
		{
			try
			{
				if (a_this != null)
				{
					var d = a_this.SpecialData1;
					long key = 0;

					if (!string.IsNullOrEmpty(d))
					{
						// Only a non-empty SpecialData1 contributes to the upper half of the key.
						// When it is null or empty, the upper 32 bits stay zero and the key is
						// just ModifyTime.
						key = d.GetHashCode();
					}

					// The hash moves into the upper 32 bits so that ModifyTime can fill the lower
					// 32 bits. For example, a hash of 0x00000005 becomes 0x0000000500000000.
					key <<= 32;
					// The cast to uint keeps a negative ModifyTime from sign-extending over the
					// hash bits. For example, a ModifyTime of -1 adds 0x00000000FFFFFFFF rather
					// than setting all 64 bits.
					key |= (uint)a_this.ModifyTime;

					return key;
				}
			}
			catch { }

			return 0;
		}

		/// <summary>
		///  Get CnoService Guid.
		/// </summary>
		/// <param name="a_this">
		///  CnoService instance.
		/// </param>
		/// <returns>
		///  Guid from CnoService.
		/// </returns>
		public static ATGuid CnoServiceGuid(this CnoServiceClass a_this)
		{
			try
			{
				if (a_this != null)
				{
					var guid = a_this.Guid;

					if (guid != System.Guid.Empty)
					{
						return new ATGuid(guid);
					}

					var sRequestGuid = a_this.SpecialData1;
					if (!string.IsNullOrEmpty(sRequestGuid))
					{
						return new ATGuid(sRequestGuid);
					}
				}
			}
			catch { }

			return ATGuid.Empty;
		}

		/// <summary>
		///  Get CnoService current stream version.
		/// </summary>
		/// <param name="a_this">
		///  CnoService instance (unused).
		/// </param>
		/// <returns>
		///  Current stream version.
		/// </returns>
		public static int CnoServiceCurrentStreamVersion(this CnoServiceClass a_this)
		{
			try
			{
				// Zero means "not read yet", so the cached value is used only when it is positive.
				// If the service reports 0, it is read again on every call.
				if (m_cnoServiceCurrentStreamVersion > 0)
				{
					return m_cnoServiceCurrentStreamVersion;
				}

				// The version comes from the shared service rather than from a_this, so every
				// instance gets the same value. Any exception falls through to return 0.
				var value = Services.CnoServiceRaw.DataVersion;
				m_cnoServiceCurrentStreamVersion = value;
				return value;
			}
			catch
			{
			}
			return 0;
		}

		/// <summary>
		///  Get CnoService stream version.
		/// </summary>
		/// <param name="a_this">
		///  CnoService instance.
		/// </param>
		/// <returns>
		///  Stream version.
		/// </returns>
		public static int CnoServiceStreamVersion(this CnoServiceClass a_this)
		{
			try
			{
				if (a_this != null)
				{
					return a_this.DataVersion;
				}
			}
			catch
			{
			}
			// This fallback runs when a_this is null or reading DataVersion throws. It hands back
			// the current service version instead of an instance version.
			return a_this.CnoServiceCurrentStreamVersion();
		}

		private static readonly enumCallStates m_activeState = enumCallStates.CS_SIGNALLING | enumCallStates.CS_CONNECTED | enumCallStates.CS_DIALING |
				enumCallStates.CS_ONHOLD | enumCallStates.CS_DIALING | enumCallStates.CS_NEW;

		/// <summary>
		///  Is active call state.
		/// </summary>
		/// <param name="a_state">
		///  Call state to check.
		/// </param>
		/// <returns>
		///  'true' if 'a_state' is one of 'offering', 'connected', 'dialed', 'hold', 'originated' or 'virtual',
		///  otherwise 'false'.
		/// </returns>
		public static bool IsActiveState(this enumCallStates a_state)
		{
			// The state passes if it shares any bit with the active set. A state value of zero is
			// never active.
			return (m_activeState & a_state) != 0;
		}

		/// <summary>
		///  Has active calls.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <returns>
		///  'true' if there are calls in one of the "active" states, 'false' otherwise.
		/// </returns>
		public static bool HasActiveCalls(this IATTLineBase a_this)
		{
			try
			{
				// Only ILineConnection tracks active calls. Other line types, and any exception,
				// give false.
				if (a_this is ILineConnection lc)
				{
					return lc.HasActiveCalls;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		///  Get CnoService Guid.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <returns>
		///  Guid from CnoService.
		/// </returns>
		public static ATGuid CnoServiceGuid(this IATTLineBase a_this)
		{
			try
			{
				if (a_this is ILineConnection lc)
				{
					return lc.CnoService.CnoServiceGuid();
				}
			}
			catch
			{
			}
			return ATGuid.Empty;
		}

		/// <summary>
		///  Has valid CnoService.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <returns>
		///  'true' if CnoService is valid, otherwise 'false'.
		/// </returns>
		public static bool HasValidCnoService(this IATTLineBase a_this)
		{
			try
			{
				if (a_this is ILineConnection lc)
				{
					var c = lc.CnoService;
					// A missing CnoService counts as invalid, and so does any exception.
					return c != null && c.HasValidData();
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		///  Get DialParam.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_throw">
		///  Controls exception handling.
		/// </param>
		/// <returns>
		///  DialParam string.
		/// </returns>
		public static string GetDialParam(this IATTLineBase a_this, bool a_throw = false)
		{
			if (a_this == null)
			{
				if (a_throw)
				{
					throw new ArgumentNullException(nameof(a_this), nameof(IATTLineBase));
				}
				return null;
			}

			if (!(a_this is ILineConnection lc))
			{
				if (a_throw)
				{
					throw new InvalidOperationException($"{nameof(IATTLineBase)} is not of type {nameof(ILineConnection)}");
				}
				return null;
			}

			try
			{
				var c = lc.CnoService;

				if (c != null)
				{
					// Once CnoService exists, its StringStream is returned as it is, even when it
					// is null or empty. The AddressNumber fallback is used only when CnoService is
					// null.
					return c.StringStream;
				}

				var s = a_this.AddressNumber;
				if (s != null && s.HasValidCnoService)
				{
					// The AddressNumber lookup inherits a_throw, so it can throw its own
					// exceptions, and the catch below rethrows them.
					return s.GetDialParam(a_throw);
				}

				// Execution reaches this point only when CnoService is null and the address number
				// gave nothing.
				if (c == null && a_throw)
				{
					throw new InvalidOperationException($"{nameof(ILineConnection)}.{nameof(ILineConnection.CnoService)}=null");
				}

			}
			catch
			{
				// With a_throw set, the original exception keeps its stack trace. Without it,
				// every failure yields null.
				if (a_throw) throw;
			}

			return null;
		}

		/// <summary>
		///  Get DialParam.
		/// </summary>
		/// <param name="a_this">
		///  ATTCallNumber instance.
		/// </param>
		/// <param name="a_throw">
		///  Controls exception handling.
		/// </param>
		/// <returns>
		///  DialParam string.
		/// </returns>
		public static string GetDialParam(this ATTCallNumber a_this, bool a_throw = false)
		{
			if (a_this == null)
			{
				if (a_throw)
				{
					throw new ArgumentNullException(nameof(a_this), nameof(ATTCallNumber));
				}
				return null;
			}

			try
			{
				var c = a_this.CnoService;

				// Both a valid flag and a non-null service are required before StringStream is
				// read.
				if (!a_this.HasValidCnoService || c == null)
				{
					if (a_throw)
					{
						throw new InvalidOperationException($"{nameof(ATTCallNumber)}.{nameof(ATTCallNumber.CnoService)}=null");
					}
					return null;
				}

				return c.StringStream;
			}
			catch
			{
				if (a_throw) throw;
			}

			return null;
		}

		/// <summary>
		///  Get Calling II Simple Forward Capabilites.
		/// </summary>
		/// <param name="a_this">
		///  IATTLine instance.
		/// </param>
		/// <returns>
		///  Simple Forward Capabilites.
		/// </returns>
		public static ATTSimpleForwardMode GetSimpleForwardCaps(this IATTLine a_this)
		{
			// Capabilities are ORed onto Unknown. A line with neither Forward plus Immediate nor
			// DND returns Unknown unchanged.
			ATTSimpleForwardMode result = ATTSimpleForwardMode.Unknown;

			if (a_this != null && a_this.Features.HasFlag(enumFeatures.FEATURE_FORWARD))
			{
				if (a_this.FeatureForwardFlags.HasFlag(enumFeatureForwardFlags.FWDMODE_UNCOND))
				{
					// simple forward is implemented as KEY_SIMPLE_FORWARD_TO_PARTY on user level
					result |= ATTSimpleForwardMode.Off | ATTSimpleForwardMode.Unconditional;

					if (a_this.FeatureForwardFlags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
					{
						// The internal and external variants are added only together with
						// Immediate, never on their own.
						result |= ATTSimpleForwardMode.UnconditionalInternal;
					}
					if (a_this.FeatureForwardFlags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
					{
						result |= ATTSimpleForwardMode.UnconditionalExternal;
					}
				}
			}
			if (a_this != null && a_this.Features.HasFlag(enumFeatures.FEATURE_BUSY))
			{
				// simple forward DND is possible if 'DND' is supported by the line
				result |= ATTSimpleForwardMode.Off | ATTSimpleForwardMode.DoNotDisturb;
			}

			return result;
		}

		/// <summary>
		///  Get supported commands.
		/// </summary>
		/// <param name="a_this">
		///  IATTLine instance.
		/// </param>
		/// <returns>
		///  List of supported commands, or 'null' if no CTI-Object.
		/// </returns>
		public static IReadOnlyList<ATCommand> GetCommands(this IATTLine a_this)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			// A line without the command extension gives null, which is distinct from an empty
			// list.
			var ext = a_this.Extensions.Find<ATTLineCommands>();
			return ext?.Commands;
		}

		/// <summary>
		///  Find command by id.
		/// </summary>
		/// <param name="a_this">
		///  IATTLine instance.
		/// </param>
		/// <param name="a_id">
		///  The command id that should be returned.
		/// </param>
		/// <returns>
		///  Specific command instance or 'null'.
		/// </returns>
		public static ATCommand FindCommand(this IATTLine a_this, ATCommandId a_id)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTLineCommands>();
			// A null result means either that there is no command extension or that no command has
			// this id.
			return ext?.Commands.FirstOrDefault(c => c.CommandId == a_id);
		}

		/// <summary>
		///  Get supported commands.
		/// </summary>
		/// <param name="a_this">
		///  IATTCall instance.
		/// </param>
		/// <returns>
		///  List of supported commands, or 'null' if no CTI-Object.
		/// </returns>
		public static IReadOnlyList<ATCommand> GetCommands(this IATTCall a_this)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTCallCommands>();
			return ext?.Commands;
		}

		/// <summary>
		///  Find command by id.
		/// </summary>
		/// <param name="a_this">
		///  IATTCall instance.
		/// </param>
		/// <param name="a_id">
		///  The command id that should be returned.
		/// </param>
		/// <returns>
		///  Specific command instance or 'null'.
		/// </returns>
		public static ATCommand FindCommand(this IATTCall a_this, ATCommandId a_id)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTCallCommands>();
			return ext?.Commands.FirstOrDefault(c => c.CommandId == a_id);
		}

		/// <summary>
		///  Get supported commands.
		/// </summary>
		/// <param name="a_this">
		///  IATTAgent instance.
		/// </param>
		/// <returns>
		///  List of supported commands, or 'null' if no CTI-Object.
		/// </returns>
		public static IReadOnlyList<ATCommand> GetCommands(this IATTAgent a_this)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTAgentCommands>();
			return ext?.Commands;
		}

		/// <summary>
		///  Find command by id.
		/// </summary>
		/// <param name="a_this">
		///  IATTAgent instance.
		/// </param>
		/// <param name="a_id">
		///  The command id that should be returned.
		/// </param>
		/// <returns>
		///  Specific command instance or 'null'.
		/// </returns>
		public static ATCommand FindCommand(this IATTAgent a_this, ATCommandId a_id)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTAgentCommands>();
			return ext?.Commands.FirstOrDefault(c => c.CommandId == a_id);
		}

		/// <summary>
		///  Has call state flag.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_flags">
		///  Flags to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Flags contains one of the input flags, 'false' otherwise.
		/// </returns>
		public static bool HasFlags(this IATTCall a_this, enumCallStateFlags a_flags)
		{
			if (a_this == null)
			{
				return false;
			}

			// Passing zero flags always gives false, because no bit can overlap.
			return (a_this.Flags & a_flags) != 0;
		}

		/// <summary>
		///  Has all of call state flags.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_flags">
		///  Flags to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Flags contains all input flags, 'false' otherwise.
		/// </returns>
		public static bool HasAllFlags(this IATTCall a_this, enumCallStateFlags a_flags)
		{
			if (a_this == null)
			{
				return false;
			}

			// Passing zero flags always gives true, because the masked value equals zero.
			return (a_this.Flags & a_flags) == a_flags;
		}

		/// <summary>
		///  Has call state flag.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_flags">
		///  Flags to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Flags contains one of the input flags, 'false' otherwise.
		/// </returns>
		public static bool HasFlags(this IATTCall a_this, enumCallStateFlags2 a_flags)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.Flags2 & a_flags) != 0;
		}

		/// <summary>
		///  Has all of call state flags.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_flags">
		///  Flags to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Flags contains all input flags, 'false' otherwise.
		/// </returns>
		public static bool HasAllFlags(this IATTCall a_this, enumCallStateFlags2 a_flags)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.Flags2 & a_flags) == a_flags;
		}

		/// <summary>
		///  Has call infos.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_infos">
		///  Infos to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Infos contains one of the input infos, 'false' otherwise.
		/// </returns>
		public static bool HasInfos(this IATTCall a_this, enumCallInfo a_infos)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.Infos & a_infos) != 0;
		}

		/// <summary>
		///  Has all of call infos.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_infos">
		///  Infos to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Infos contains all input infos, 'false' otherwise.
		/// </returns>
		public static bool HasAllInfos(this IATTCall a_this, enumCallInfo a_infos)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.Infos & a_infos) == a_infos;
		}

		/// <summary>
		///  Can transfers.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_modes">
		///  Transfer modes to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.TransferModes contains one of the input transfers, 'false' otherwise.
		/// </returns>
		public static bool CanTransfers(this IATTCall a_this, enumTransferModes a_modes)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.TransferModes & a_modes) != 0;
		}

		/// <summary>
		///  Can all of transfers.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_modes">
		///  Transfers to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.TransferModes contains all input transfers, 'false' otherwise.
		/// </returns>
		public static bool CanAllTransfers(this IATTCall a_this, enumTransferModes a_modes)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.TransferModes & a_modes) == a_modes;
		}

		/// <summary>
		///  Has line features.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_features">
		///  Features to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Features contains one of the input features, 'false' otherwise.
		/// </returns>
		public static bool HasFeatures(this IATTLine a_this, enumFeatures a_features)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.Features & a_features) != 0;
		}

		/// <summary>
		///  Has all of line features.
		/// </summary>
		/// <param name="a_this">
		///  ILineConnection instance.
		/// </param>
		/// <param name="a_features">
		///  Features to check.
		/// </param>
		/// <returns>
		///  'true' if ILineConnection.Features contains all input features, 'false' otherwise.
		/// </returns>
		public static bool HasAllFeatures(this IATTLine a_this, enumFeatures a_features)
		{
			if (a_this == null)
			{
				return false;
			}

			return (a_this.Features & a_features) == a_features;
		}

		/// <summary>
		///  Get feature state.
		/// </summary>
		/// <param name="a_this">
		///  IATTLine instance.
		/// </param>
		/// <param name="a_feature">
		///  Feature to check.
		/// </param>
		/// <returns>
		///  Feature state.
		/// </returns>
		public static enumFeatureStates GetFeatureState(this IATTLine a_this, enumFeatures a_feature)
		{
			if (a_this != null)
			{
				try
				{
					// GetFeature is only asked for features the line reports and only while it is
					// in service. Otherwise, or if the call throws, the result is Undefined.
					if (a_this.IsInService && (a_this.Features & a_feature) != 0)
					{
						// Normal line property check
						return a_this.GetFeature(a_feature);
					}
				}
				catch { }
			}
			return enumFeatureStates.FEATURESTATE_UNKNOWN;
		}

		/// <summary>
		///  Get feature state.
		/// </summary>
		/// <param name="a_this">
		///  IATTPhone instance.
		/// </param>
		/// <param name="a_feature">
		///  Feature to check.
		/// </param>
		/// <returns>
		///  Feature state.
		/// </returns>
		public static enumFeatureStates GetFeatureState(this IATTPhone a_this, enumFeatures a_feature)
		{
			if (a_this != null)
			{
				try
				{
					// The same in-service and supported-feature guard applies to phones.
					if (a_this.IsInService && (a_this.Features & a_feature) != 0)
					{
						// Normal line property check
						return a_this.GetFeature(a_feature);
					}
				}
				catch { }
			}
			return enumFeatureStates.FEATURESTATE_UNKNOWN;
		}

		/// <summary>
		///  Has phone features.
		/// </summary>
		/// <param name="a_this">
		///  IATTPhone instance.
		/// </param>
		/// <param name="a_features">
		///  Features to check.
		/// </param>
		/// <returns>
		///  'true' if IATTPhone.Features contains one of the input features, 'false' otherwise.
		/// </returns>
		public static bool HasFeatures(this IATTPhone a_this, enumFeatures a_features)
		{
			if (a_this == null)
			{
				return false;
			}

			return ((a_this.Features & a_features) != 0);
		}

		/// <summary>
		///  Has all of phone features.
		/// </summary>
		/// <param name="a_this">
		///  IATTPhone instance.
		/// </param>
		/// <param name="a_features">
		///  Features to check.
		/// </param>
		/// <returns>
		///  'true' if IATTPhone.Features contains all input features, 'false' otherwise.
		/// </returns>
		public static bool HasAllFeatures(this IATTPhone a_this, enumFeatures a_features)
		{
			if (a_this == null)
			{
				return false;
			}

			return ((a_this.Features & a_features) == a_features);
		}

		/// <summary>
		///  Any state.
		/// </summary>
		/// <param name="a_this">
		///  IATTCall instance.
		/// </param>
		/// <param name="a_states">
		///  States to check.
		/// </param>
		/// <returns>
		///  'true' if IATTCall.State contains one of the input states, 'false' otherwise.
		/// </returns>
		public static bool AnyState(this IATTCall a_this, params enumCallStates[] a_states)
		{
			// States are compared for exact equality, not as bit masks. A combined state only
			// matches an entry that has the same combination.
			if (a_this == null || a_states == null || a_states.Length == 0)
			{
				return false;
			}

			var cs = a_this.State;

			foreach (var s in a_states)
			{
				if (cs == s)
					return true;
			}

			return false;
		}

		/// <summary>
		///  Any state.
		/// </summary>
		/// <param name="a_this">
		///  IATTLineBase instance.
		/// </param>
		/// <param name="a_states">
		///  States to check.
		/// </param>
		/// <returns>
		///  'true' if IATTLineBase.State contains one of the input states, 'false' otherwise.
		/// </returns>
		public static bool AnyState(this IATTLineBase a_this, params enumLineStates[] a_states)
		{
			if (a_this == null || a_states == null || a_states.Length == 0)
			{
				return false;
			}

			var cs = a_this.State;

			foreach (var s in a_states)
			{
				if (cs == s)
					return true;
			}

			return false;
		}

		/// <summary>
		///  Save State.
		/// </summary>
		/// <param name="a_this">
		///  IATTCall instance.
		/// </param>
		/// <returns>
		///  State or none.
		/// </returns>
		public static enumCallStates SaveState(this IATTCall a_this)
		{
			if (a_this != null)
			{
				try
				{
					// The getter can throw, so any failure reads as None instead of escaping to
					// the caller.
					return a_this.State;
				}
				catch
				{
				}
			}

			return enumCallStates.CS_UNKNOWN;
		}

		/// <summary>
		///  Save Flags.
		/// </summary>
		/// <param name="a_this">
		///  IATTCall instance.
		/// </param>
		/// <returns>
		///  Flags or none.
		/// </returns>
		public static enumCallStateFlags SaveFlags(this IATTCall a_this)
		{
			if (a_this != null)
			{
				try
				{
					// Any failure reads as no flags.
					return a_this.Flags;
				}
				catch
				{
				}
			}

			return (enumCallStateFlags)0;
		}

		/// <summary>
		///  Save ExtendedCallState.
		/// </summary>
		/// <param name="a_this">
		///  IATTCall instance.
		/// </param>
		/// <returns>
		///  ExtendedCallState or none.
		/// </returns>
		public static enumCallStateFlags2 SaveFlags2(this IATTCall a_this)
		{
			if (a_this != null)
			{
				try
				{
					// Any failure reads as no flags.
					return a_this.Flags2;
				}
				catch
				{
				}
			}

			return (enumCallStateFlags2)0;
		}

		/// <summary>
		///  Can answer call.
		/// </summary>
		/// <param name="a_call">
		///  Call to check.
		/// </param>
		/// <returns>
		///  'true' if 'a_call' can be answered or 'false'.
		/// </returns>
		public static bool CanAnswer(this IATTCall a_call)
		{
			// Answering requires both the Offering state and CanPickup.
			return a_call != null &&
				a_call.State == enumCallStates.CS_SIGNALLING &&
				a_call.CanPickup;
		}

		/// <summary>
		///  Can unhold call.
		/// </summary>
		/// <param name="a_call">
		///  Call to check.
		/// </param>
		/// <returns>
		///  'true' if 'a_call' can be unholded or 'false'.
		/// </returns>
		public static bool CanUnHold(this IATTCall a_call)
		{
			// Unholding requires both the Hold state and CanPickup.
			return a_call != null &&
				a_call.State == enumCallStates.CS_ONHOLD &&
				a_call.CanPickup;
		}

		/// <summary>
		///  Can answer incoming softphone call.
		/// </summary>
		/// <param name="a_call">
		///  Call to check.
		/// </param>
		/// <param name="a_softphoneGuid">
		///  Expected Softphone Guid.
		/// </param>
		/// <returns>
		///  'true' if 'a_call' can be answered in a softphone or 'false'.
		/// </returns>
		public static bool? CanAnswerIncomingSoftphoneCall(this IATTCall a_call, ATGuid? a_softphoneGuid = null)
		{
			try
			{
				if (a_call != null &&
					a_call.State == enumCallStates.CS_SIGNALLING &&
					a_call.CanPickup &&
					a_call.Line.IsFmcLine())
				{
					ATTFmcData fmcData = a_call.Line.GetFeatureFmc();
					if (fmcData?.Softphone == true)
					{
						// When the softphone is enabled but no usable client Guid is given, the
						// answer is a definite false rather than null.
						if (!a_softphoneGuid.HasValue || a_softphoneGuid.Value.IsEmptyGuid)
						{
							return false;
						}
						// The call is answerable only when this client's Guid is registered among
						// the softphone identities.
						return fmcData.SoftphoneClientIdentities.ContainsKey(a_softphoneGuid.Value.Guid);
					}
				}
			}
			catch {}

			// if we cannot analyse the offered call successfully and decide in favor or
			// against the use of on APP softphone, we must leave the decision to the user
			return null;
		}

		/// <summary>
		///  Get supported commands.
		/// </summary>
		/// <param name="a_this">
		///  ATTConferenceRoom instance.
		/// </param>
		/// <returns>
		///  List of supported commands, or 'null' if no CTI-Object.
		/// </returns>
		public static IReadOnlyList<ATCommand> GetCommands(this ATTConferenceRoom a_this)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTConferenceRoomCommands>();
			return ext?.Commands;
		}

		/// <summary>
		///  Get supported commands.
		/// </summary>
		/// <param name="a_this">
		///  ATTConferenceMember instance.
		/// </param>
		/// <returns>
		///  List of supported commands, or 'null' if no CTI-Object.
		/// </returns>
		public static IReadOnlyList<ATCommand> GetCommands(this ATTConferenceMember a_this)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTConferenceMemberCommands>();
			return ext?.Commands;
		}

		/// <summary>
		///  Find command by id.
		/// </summary>
		/// <param name="a_this">
		///  ATTConferenceRoom instance.
		/// </param>
		/// <param name="a_id">
		///  The command id that should be returned.
		/// </param>
		/// <returns>
		///  Specific command instance or 'null'.
		/// </returns>
		public static ATCommand FindCommand(this ATTConferenceRoom a_this, ATCommandId a_id)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTConferenceRoomCommands>();
			return ext?.Commands.FirstOrDefault(c => c.CommandId == a_id);
		}

		/// <summary>
		///  Find command by id.
		/// </summary>
		/// <param name="a_this">
		///  ATTConferenceMember instance.
		/// </param>
		/// <param name="a_id">
		///  The command id that should be returned.
		/// </param>
		/// <returns>
		///  Specific command instance or 'null'.
		/// </returns>
		public static ATCommand FindCommand(this ATTConferenceMember a_this, ATCommandId a_id)
		{
			if (a_this == null || !a_this.HasExtensions)
			{
				return null;
			}

			var ext = a_this.Extensions.Find<ATTConferenceMemberCommands>();
			return ext?.Commands.FirstOrDefault(c => c.CommandId == a_id);
		}

		/// <summary>
		///  Get Phone Call Info.
		/// </summary>
		/// <param name="a_this">
		///  IPhoneSnapShot instance.
		/// </param>
		/// <param name="a_hCall">
		///  Call handle.
		/// </param>
		/// <param name="a_info">
		///  Call info.
		/// </param>
		/// <param name="a_defaultValue">
		///  Default return value.
		/// </param>
		/// <typeparam name="T">
		///  Template Type.
		/// </typeparam>
		/// <returns>
		///  Requested info or default info.
		/// </returns>
		public static T GetCallInfo<T>(this IPhoneSnapShot a_this, int a_hCall, enumCallInfo a_info, T a_defaultValue = default(T))
		{
			try
			{
				if (a_this != null)
				{
					var p = a_this.get_CallInfo(a_hCall, a_info);

					if (p != null)
					{
						// Unboxing needs the exact stored type, for example int rather than long.
						// A mismatch throws, and the default is returned.
						return (T)p;
					}
				}
			}
			catch
			{
			}
			return a_defaultValue;
		}

		/// <summary>
		///  Try to Get Phone Call Info.
		/// </summary>
		/// <param name="a_this">
		///  IPhoneSnapShot instance.
		/// </param>
		/// <param name="a_hCall">
		///  Call handle.
		/// </param>
		/// <param name="a_info">
		///  Call info.
		/// </param>
		/// <typeparam name="T">
		///  Template Type.
		/// </typeparam>
		/// <returns>
		///  Requested info or 'null'.
		/// </returns>
		public static T? TryGetCallInfo<T>(this IPhoneSnapShot a_this, int a_hCall, enumCallInfo a_info) where T : struct
		{
			try
			{
				if (a_this != null)
				{
					var p = a_this.get_CallInfo(a_hCall, a_info);

					if (p != null)
					{
						// A type mismatch or a missing value gives null, so "absent" stays
						// distinct from a zero value.
						return (T)p;
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		///  Get Phone Line Property.
		/// </summary>
		/// <param name="a_this">
		///  IPhoneSnapShot instance.
		/// </param>
		/// <param name="a_name">
		///  Property to check.
		/// </param>
		/// <param name="a_defaultValue">
		///  Default return value.
		/// </param>
		/// <typeparam name="T">
		///  Template Type.
		/// </typeparam>
		/// <returns>
		///  Requested property or default property.
		/// </returns>
		public static T GetLineProperty<T>(this IPhoneSnapShot a_this, string a_name, T a_defaultValue = default(T))
		{
			try
			{
				if (a_this != null)
				{
					var p = a_this.get_LineProperty(a_name);

					if (p != null)
					{
						// The cast applies to p.Value. A mismatch, or the lookup throwing, returns
						// a_defaultValue.
						return (T)p.Value;
					}
				}
			}
			catch
			{
			}
			return a_defaultValue;
		}

		/// <summary>
		/// These are the party numbers checked, in order. The order decides which duplicate is
		/// kept.
		/// </summary>
		private static readonly enumCallNumbers[] m_nonPartnerNumbers = { enumCallNumbers.CN_LINE, enumCallNumbers.CN_REDIRECTING, enumCallNumbers.CN_REDIRECTION };
		private static readonly ATTCallNumber[] m_emptyCallNumbers = new ATTCallNumber[0];

		/// <summary>
		///  Find different, non partner numbers.
		/// </summary>
		/// <param name="a_call">
		///  IATTCall instance.
		/// </param>
		/// <returns>
		///  List of Numbers.
		/// </returns>
		public static ATTCallNumber[] FindDifferentNonPartnerNumbers(this IATTCall a_call)
		{
			if (a_call == null)
			{
				// A null call gives null here, while the ATTCallSerial overload gives an empty
				// array.
				return null;
			}

			// Lazy delays creating the list until a number is actually kept. When nothing is kept,
			// the shared empty array is returned without allocating.
			var list = new Lazy<List<ATTCallNumber>>();
			var pn = a_call.CallNumber(enumCallNumbers.CN_PARTNER);

			foreach (var nn in m_nonPartnerNumbers)
			{
				var n = a_call.CallNumber(nn);
				if (!ATTCallNumber.IsNullOrEmpty(n))
				{
					// The A number is skipped only when it equals the line's own address number. B
					// and C numbers are always considered.
					if (nn != enumCallNumbers.CN_LINE || n != a_call.Line.AddressNumber)
					{
						// The partner number is excluded, and duplicates are removed by Equals.
						// For example, with A equal to B and C equal to the partner, only A is
						// returned.
						if (pn != n && !list.Value.Any(x => x.Equals(n)))
						{
							list.Value.Add(n);
						}
					}
				}
			}

			if (list.IsValueCreated)
			{
				return list.Value.ToArray();
			}

			// The same zero-length array instance is returned to every caller.
			return m_emptyCallNumbers;
		}

		/// <summary>
		///  Find different, non partner numbers.
		/// </summary>
		/// <param name="a_call">
		///  ATCallSerial instance.
		/// </param>
		/// <returns>
		///  List of Numbers.
		/// </returns>
		public static ATTCallNumber[] FindDifferentNonPartnerNumbers(this ATTCallSerial a_call)
		{
			if (a_call == null)
			{
				// A null serial gives the shared empty array rather than null.
				return m_emptyCallNumbers;
			}

			var list = new Lazy<List<ATTCallNumber>>();
			var pn = a_call.PartnerParty.Number;

			foreach (var x in a_call.GetCallPartyAll(enumCallNumbers.CN_LINE | enumCallNumbers.CN_REDIRECTING | enumCallNumbers.CN_REDIRECTION, true, true))
			{
				// The own-line A number is skipped here, mirroring the IATTCall overload.
				if (x.PartyType != enumCallNumbers.CN_LINE || x.Number != a_call.LineAddressNumber)
				{
					// The partner number is excluded and duplicates are removed, as in the
					// IATTCall overload.
					if (pn != x.Number && !list.Value.Any(y => y.Equals(x.Number)))
					{
						list.Value.Add(x.Number);
					}
				}
			}

			if (list.IsValueCreated)
			{
				return list.Value.ToArray();
			}

			return m_emptyCallNumbers;
		}

		/// <summary>
		///  Get conference room guid.
		/// </summary>
		/// <param name="a_call">
		///  IATTCall instance.
		/// </param>
		/// <returns>
		///  Room guid or 'null'.
		/// </returns>
		public static ATGuid? GetConfernceRoomGuid(this IATTCall a_call)
		{
			if (!(a_call is IntCall call))
			{
				return null;
			}

			// Only IntCall instances carry the FMC data string. Any other call type, or missing
			// data, gives null.
			if (!call.GetInfoT(enumCallInfo.CALLINFO_CALLDATA_PRIVATE, out string fmcData))
			{
				return null;
			}

			// The room is read as a named option from the FMC data, using the property name as the
			// key.
			var roomGuid = ATTCltRoot.GetOptionString(fmcData, "Room");

			if (roomGuid == null)
			{
				return null;
			}

			ATGuid roomGuidParsed = default(ATGuid);
			// Text that does not parse gives null rather than an empty Guid.
			if (!ATGuid.TryParse(roomGuid, ref roomGuidParsed))
			{
				return null;
			}

			return roomGuidParsed;
		}

		/// <summary>
		///  Get conference call start time.
		/// </summary>
		/// <param name="a_call">
		///  IATTCall instance.
		/// </param>
		/// <returns>
		///  Start time or 'null'.
		/// </returns>
		public static DateTime? GetConfernceStartTime(this IATTCall a_call)
		{
			if (!(a_call is IntCall call))
			{
				return null;
			}

			if (!call.GetInfoT(enumCallInfo.CALLINFO_CALLDATA_PRIVATE, out string fmcData))
			{
				return null;
			}

			var start = ATTCltRoot.GetOptionString(fmcData, "StartTime");

			if (start == null)
			{
				return null;
			}

			// The start time must be the 64-bit value produced by DateTime.ToBinary, written in
			// decimal.
			if (!long.TryParse(start, out long startValue))
			{
				return null;
			}

			try
			{
				// FromBinary restores the DateTimeKind as well as the ticks. An out-of-range value
				// throws, and that failure yields null.
				return DateTime.FromBinary(startValue);
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		///  Convert Atlas PBXType to AuthenticationProviderInfo.
		/// </summary>
		/// <param name="a_type">
		///  ATTPBXType instance.
		/// </param>
		/// <returns>
		///  AuthenticationProviderInfo string.
		/// </returns>
		public static string ToAuthenticationProviderInfo(this ATTPBXType a_type)
		{
			switch (a_type)
			{
				// This is the only PBX type with a provider string. Every other type gives null.
				case ATTPBXType.BroadsoftDLAN: return "bs;dlan";
			}
			return null;
		}

		/// <summary>
		///  Convert Atlas Authentication to PBXType.
		/// </summary>
		/// <param name="a_authentication">
		///  ATTAuthentication instance.
		/// </param>
		/// <returns>
		///  PBXType string.
		/// </returns>
		public static ATTPBXType ToPBXType(this ATTAuthentication a_authentication)
		{
			if (a_authentication == null)
			{
				return ATTPBXType.Unknown;
			}

			string pi = a_authentication.ProviderInfo;
			// This is the inverse of ToAuthenticationProviderInfo and uses an exact,
			// case-sensitive match. Anything else, including null, maps to Unknown.
			if (pi == "bs;dlan") return ATTPBXType.BroadsoftDLAN;
			return ATTPBXType.Unknown;
		}
	}
}
