using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CALBEREL.Atlas
{
/// <summary>
///   Helper, um eine Mutex-Instanz zu erzeugen, welche von mehreren
///   Programmen (hier dem Service Manager und einem belibigen
///   Applikationsprogramm) benutzt werden kann.
/// </summary>
// ----------------------------------------------------------------------
public class ATCreatePublicMutex
{
	/// <summary> Mutex-Instanz erzeugen. </summary>
	/// <param name="bInitialOwner">
	/// 
	///   <see cref="Mutex.Mutex(bool,string)"
	///    >Mutex-Konstruktor der .NET API</see>
	/// 
	/// </param>
	/// <param name="strName">
	/// 
	///   <see cref="Mutex.Mutex(bool,string)"
	///    >Mutex-Konstruktor der .NET API</see>
	/// 
	/// </param>
	public
		static
		Mutex	Create		(	bool	bInitialOwner,
										string	strName		)
	{
		//
		// Mutex-Instanz erzeugen, modifizierbar für Everyone ;
		//

		MutexSecurity 
			securitySettings = new MutexSecurity();
		// Full control for the world SID lets processes under any account open and acquire this
		// named mutex.
		MutexAccessRule rule = 
				new MutexAccessRule(
						new SecurityIdentifier(
							WellKnownSidType.WorldSid, null
						),
						MutexRights.FullControl,
						AccessControlType.Allow);
		securitySettings.AddAccessRule(rule);
		bool result;
		// If the name already exists, the existing mutex is opened and bInitialOwner grants no
		// ownership. The created flag in result is discarded.
		return new Mutex(
								bInitialOwner,
								strName,
								out result,
								securitySettings
								);

	} // Create
} // ATCreatePublicMutex
} // namespace CALBEREL.Atlas
