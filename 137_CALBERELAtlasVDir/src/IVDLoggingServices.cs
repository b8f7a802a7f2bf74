/*
 * Declares a session-bound WCF contract for switching logging on and off and for reading and
 * replacing the logging categories. Categories travel as an untyped Hashtable, so Hashtable and
 * VDLogCategoryInfo are registered as known types for the serializer.
 */
using System.Collections;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.VDir
{
	[ServiceContract(SessionMode = SessionMode.Required)]
	[ATContract( typeof(IVDLoggingServices) )]
	[ServiceKnownType(typeof(Hashtable))]
	[ServiceKnownType(typeof(VDLogCategoryInfo))]
	[ATWcfShieldExceptions(true, true)]
	public interface IVDLoggingServices
	{
		[OperationContract(Name="IVDLoggingServices.IsLoggingEnabled")]
		bool IsLoggingEnabled();

		[OperationContract(Name="IVDLoggingServices.EnableLogging")]
		void EnableLogging(bool a_enable);

		[OperationContract(Name="IVDLoggingServices.GetLoggingCategories")]
		Hashtable GetLoggingCategories();

		[OperationContract(Name="IVDLoggingServices.SetLoggingCategories")]
		void SetLoggingCategories(Hashtable a_loggingCategories);
	}
}
