/*
 * Signals configuration-management errors of the telephony service, so callers can catch these
 * failures by type; every constructor only forwards to ATTException.
 */
using CALBEREL.Atlas;
using System.Diagnostics.Contracts;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony.Config {
/// <summary>
/// Ausnahmesituation im Zusammenhang mit der Konfigurationsverwaltung Telefonie-Service
/// </summary>
[Serializable]
public class ATTConfigException : ATTException
{
	public ATTConfigException() {
	}
    public ATTConfigException(Exception a_innerException) : base(a_innerException)
    {
    }
	public ATTConfigException(Resource.ATResourceString a_message) : base(a_message)
	{
	}
	public ATTConfigException(Resource.ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
	{
	}
	/// <summary>
	/// Lets the serializable exception be rebuilt from serialized data.
	/// </summary>
	protected ATTConfigException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
	{
	}
}

}
