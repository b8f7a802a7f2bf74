/*
 * Gives typed access to the strings in the resource table VDirClientAdapterMAPIEngine. Each key
 * has a member that returns text and a twin ending in Obj that returns an ATResourceString built
 * from the same table, key and arguments. Keys without arguments are exposed as properties, and
 * keys with arguments as methods that pass them, in order, as an object array. Nothing is cached:
 * every access calls ATResourceServices or creates a new ATResourceString.
 */
using System.Resources;

using CALBEREL.Atlas.Resource;

// Diese Datei wurde automatisch generiert. Unbedingt die txt-Datei öffnen und ggf. deutsch und englisch ändern !!!

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// All members are static and the class keeps no fields, so no state carries over between
	/// calls.
	/// </summary>
	internal sealed class ResX
	{
		// 'For quick access'

		public static string Ids_DescrLogCategory { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "ids_descrLogCategory" ); } }
		/// <summary>
		/// Unlike the property above, this returns an ATResourceString that names the table and key
		/// instead of text, and a new object is made on every get.
		/// </summary>
		public static ATResourceString Ids_DescrLogCategoryObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "ids_descrLogCategory"); } }

		// 'Dynamic access'

		public static string Log_InitializingStarted( object arg0 )
		{
			// arg0 becomes the only element of the argument array passed to Format, so the
			// resource text receives exactly one value.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_InitializingStarted", new object[]{ arg0 } );
		}

		public static ATResourceString Log_InitializingStartedObj( object arg0 )
		{
			// Pairs with Log_InitializingStarted: it uses the same key and argument, but the
			// result is an ATResourceString that holds them rather than the formatted string.
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_InitializingStarted", new object[]{ arg0 } );
		}

		public static string Log_Activate( object arg0 )
		{
			// Activate and Deactivate below follow the same one-argument pattern, each tied to its
			// own key in the same table.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_Activate", new object[]{ arg0 } );
		}

		public static ATResourceString Log_ActivateObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_Activate", new object[]{ arg0 } );
		}

		public static string Log_Deactivate( object arg0 )
		{
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_Deactivate", new object[]{ arg0 } );
		}

		public static ATResourceString Log_DeactivateObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_Deactivate", new object[]{ arg0 } );
		}

		public static string Log_DeinitializingDone( object arg0, object arg1 )
		{
			// The array keeps call order, arg0 then arg1, so swapping the arguments at a call site
			// swaps what each position in the text receives.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_DeinitializingDone", new object[]{ arg0, arg1 } );
		}

		public static ATResourceString Log_DeinitializingDoneObj( object arg0, object arg1 )
		{
			// Carries both arguments in the same order as the string form above, so the two forms
			// stay interchangeable for this key.
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_DeinitializingDone", new object[]{ arg0, arg1 } );
		}

		public static string Log_DeinitializingStarted( object arg0 )
		{
			// The deinitializing start message takes one argument and the done message takes two,
			// so the two are not built the same way.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_DeinitializingStarted", new object[]{ arg0 } );
		}

		public static ATResourceString Log_DeinitializingStartedObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_DeinitializingStarted", new object[]{ arg0 } );
		}

		public static string Log_InitializingDone( object arg0 )
		{
			// Single-argument form for the initialization completion key; its Obj twin follows.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_InitializingDone", new object[]{ arg0 } );
		}

		public static ATResourceString Log_InitializingDoneObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_InitializingDone", new object[]{ arg0 } );
		}

		public static string Log_CleanUp( object arg0 )
		{
			// Formats log_CleanUp with one value; like every string member here, the lookup runs
			// again on each call.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_CleanUp", new object[]{ arg0 } );
		}

		public static ATResourceString Log_CleanUpObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_CleanUp", new object[]{ arg0 } );
		}

		public static string Log_GenericDebug( object arg0 )
		{
			// The Debug, Error, Exception and Warning generic members each pass one value
			// unchanged to their own key; Info has the same shape further down.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_GenericDebug", new object[]{ arg0 } );
		}

		public static ATResourceString Log_GenericDebugObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_GenericDebug", new object[]{ arg0 } );
		}

		public static string Log_GenericError( object arg0 )
		{
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_GenericError", new object[]{ arg0 } );
		}

		public static ATResourceString Log_GenericErrorObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_GenericError", new object[]{ arg0 } );
		}

		public static string Log_GenericException( object arg0 )
		{
			// Takes object rather than Exception, so any value can be passed; the text that
			// results depends on how Format renders that value.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_GenericException", new object[]{ arg0 } );
		}

		public static ATResourceString Log_GenericExceptionObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_GenericException", new object[]{ arg0 } );
		}

		public static string Log_GenericWarning( object arg0 )
		{
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_GenericWarning", new object[]{ arg0 } );
		}

		public static ATResourceString Log_GenericWarningObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_GenericWarning", new object[]{ arg0 } );
		}

		public static string Log_InvalidConfigParam( object arg0 )
		{
			// One-argument formatter for log_InvalidConfigParam; the Obj variant below keeps the
			// same argument inside the returned object.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_InvalidConfigParam", new object[]{ arg0 } );
		}

		public static ATResourceString Log_InvalidConfigParamObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_InvalidConfigParam", new object[]{ arg0 } );
		}

		/// <summary>
		/// Keys without placeholders are exposed as properties and fetched with GetString, so no
		/// argument array is built.
		/// </summary>
		public static string Maex_ArgInvalid { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "maex_ArgInvalid" ); } }
		public static ATResourceString Maex_ArgInvalidObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "maex_ArgInvalid"); } }

		public static string Maex_Error( object arg0 )
		{
			// maex_Error takes one argument, unlike maex_ErrorUnknown below, which is a plain
			// property with none.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "maex_Error", new object[]{ arg0 } );
		}

		public static ATResourceString Maex_ErrorObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "maex_Error", new object[]{ arg0 } );
		}

		public static string Maex_ErrorUnknown { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "maex_ErrorUnknown" ); } }
		public static ATResourceString Maex_ErrorUnknownObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "maex_ErrorUnknown"); } }

		public static string Maex_NotFound { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "maex_NotFound" ); } }
		public static ATResourceString Maex_NotFoundObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "maex_NotFound"); } }

		/// <summary>
		/// Success, NotFound and ErrorUnknown are plain lookups, and each get fetches the text for
		/// its key again.
		/// </summary>
		public static string Maex_Success { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "maex_Success" ); } }
		public static ATResourceString Maex_SuccessObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "maex_Success"); } }

		public static string Maex_UnableToCreateProfile( object arg0 )
		{
			// The profile-related maex keys mix shapes: UnableToCreateProfile takes one value,
			// UnableToFindProfile none, and ProfileDirNotFound two.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "maex_UnableToCreateProfile", new object[]{ arg0 } );
		}

		public static ATResourceString Maex_UnableToCreateProfileObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "maex_UnableToCreateProfile", new object[]{ arg0 } );
		}

		public static string Maex_UnableToFindProfile { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "maex_UnableToFindProfile" ); } }
		public static ATResourceString Maex_UnableToFindProfileObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "maex_UnableToFindProfile"); } }

		/// <summary>
		/// Takes no arguments, like UnableToFindProfile above, so it is a pair of properties rather
		/// than a pair of methods.
		/// </summary>
		public static string Maex_SystemAccount { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "maex_SystemAccount" ); } }
		public static ATResourceString Maex_SystemAccountObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "maex_SystemAccount"); } }

		public static string Maex_ProfileDirKeyNotFound( object arg0 )
		{
			// ProfileDirKeyNotFound and ProfileDirNoAccess each pass a single value to Format.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "maex_ProfileDirKeyNotFound", new object[]{ arg0 } );
		}

		public static ATResourceString Maex_ProfileDirKeyNotFoundObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "maex_ProfileDirKeyNotFound", new object[]{ arg0 } );
		}

		public static string Maex_ProfileDirNoAccess( object arg0 )
		{
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "maex_ProfileDirNoAccess", new object[]{ arg0 } );
		}

		public static ATResourceString Maex_ProfileDirNoAccessObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "maex_ProfileDirNoAccess", new object[]{ arg0 } );
		}

		public static string Maex_ProfileDirNotFound( object arg0, object arg1 )
		{
			// arg0 and arg1 fill positions 0 and 1 of the array in that order, and the text for
			// maex_ProfileDirNotFound decides how both are used.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "maex_ProfileDirNotFound", new object[]{ arg0, arg1 } );
		}

		public static ATResourceString Maex_ProfileDirNotFoundObj( object arg0, object arg1 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "maex_ProfileDirNotFound", new object[]{ arg0, arg1 } );
		}

		public static string Log_GenericInfo( object arg0 )
		{
			// Completes the generic log family with Info, in the same single-argument shape as the
			// Debug, Error, Exception and Warning members.
			return ATResourceServices.Format( "VDirClientAdapterMAPIEngine", "log_GenericInfo", new object[]{ arg0 } );
		}

		public static ATResourceString Log_GenericInfoObj( object arg0 )
		{
			return new ATResourceString( "VDirClientAdapterMAPIEngine", "log_GenericInfo", new object[]{ arg0 } );
		}

		/// <summary>
		/// Last entry, and it takes no arguments: the property returns text and its Obj twin
		/// returns an ATResourceString for the same key.
		/// </summary>
		public static string Log_InvalidContainerClass { get { return ATResourceServices.GetString( "VDirClientAdapterMAPIEngine", "log_InvalidContainerClass" ); } }
		public static ATResourceString Log_InvalidContainerClassObj { get{ return new ATResourceString ("VDirClientAdapterMAPIEngine", "log_InvalidContainerClass"); } }
	}
}
