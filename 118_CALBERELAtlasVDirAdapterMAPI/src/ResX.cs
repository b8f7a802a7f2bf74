using System;
using System.Text;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.Log;

//------------------------------------------------------------------------------
// <generierter Code>
//     Dieser Code wurde von einem Tool generiert.
//
//     Änderungen an dieser Datei können fehlerhaftes Verhalten verursachen und gehen verloren, wenn
//     der Code erneut generiert wird.
// </generierter Code>
//------------------------------------------------------------------------------

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Mit der stark typisierten Ressourcenklasse können Sie Strings usw. nachschlagen.
    /// </summary>
    internal sealed class ResX
    {
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die auch als Beschreibung für diese Assembly-Protokollkategorie dient.
		/// </summary>
		public static string Ids_DescrLogCategory
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "ids_descrLogCategory");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die auch als Beschreibung für diese Assembly-Protokollkategorie dient.
		/// (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Ids_DescrLogCategoryObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "ids_descrLogCategory");
			}
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Beginne ...
		/// </summary>
		public static string Log_InitializingStarted(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_InitializingStarted", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Beginne ...  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_InitializingStartedObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_InitializingStarted", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0} ist aktiviert.
		/// </summary>
		public static string Log_Activate(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_Activate", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0} ist aktiviert.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_ActivateObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_Activate", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0} ist deaktiviert.
		/// </summary>
		public static string Log_Deactivate(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_Deactivate", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0} ist deaktiviert.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_DeactivateObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_Deactivate", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Beendigung erledigt. (Zeit: {1}).
		/// </summary>
		public static string Log_DeinitializingDone(object arg0, object arg1)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_DeinitializingDone", new object[]{arg0, arg1});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Beendigung erledigt. (Zeit: {1}).  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_DeinitializingDoneObj(object arg0, object arg1)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_DeinitializingDone", new object[]{arg0, arg1});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0} stoppt nun...
		/// </summary>
		public static string Log_DeinitializingStarted(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_DeinitializingStarted", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0} stoppt nun...  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_DeinitializingStartedObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_DeinitializingStarted", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Initialisierung erledigt.
		/// </summary>
		public static string Log_InitializingDone(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_InitializingDone", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Initialisierung erledigt.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_InitializingDoneObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_InitializingDone", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Entferne alle Daten, die von diesem Adapter stammen.
		/// </summary>
		public static string Log_CleanUp(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_CleanUp", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Entferne alle Daten, die von diesem Adapter stammen.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_CleanUpObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_CleanUp", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Debugging: Adapter {0}: {1}.
		/// </summary>
		public static string Log_GenericDebug(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_GenericDebug", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Debugging: Adapter {0}: {1}.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_GenericDebugObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_GenericDebug", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Fehler: Adapter {0}: {1}.
		/// </summary>
		public static string Log_GenericError(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_GenericError", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Fehler: Adapter {0}: {1}.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_GenericErrorObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_GenericError", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Exception: Adapter {0}: {1}.
		/// </summary>
		public static string Log_GenericException(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_GenericException", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Exception: Adapter {0}: {1}.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_GenericExceptionObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_GenericException", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Warnung: Adapter {0}: {1}.
		/// </summary>
		public static string Log_GenericWarning(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_GenericWarning", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Warnung: Adapter {0}: {1}.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_GenericWarningObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_GenericWarning", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Ungültiger Parameter in Konfigurationsdatei.
		/// </summary>
		public static string Log_InvalidConfigParam(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_InvalidConfigParam", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: Ungültiger Parameter in Konfigurationsdatei.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_InvalidConfigParamObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_InvalidConfigParam", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Funktionsargument ist ungültig.
		/// </summary>
		public static string Maex_ArgInvalid
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "maex_ArgInvalid");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Funktionsargument ist ungültig.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_ArgInvalidObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_ArgInvalid");
			}
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: MAPI-Fehler: {0}.
		/// </summary>
		public static string Maex_Error(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "maex_Error", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: MAPI-Fehler: {0}.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_ErrorObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_Error", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Ungültiger Rückgabecode.
		/// </summary>
		public static string Maex_ErrorUnknown
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "maex_ErrorUnknown");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Ungültiger Rückgabecode.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_ErrorUnknownObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_ErrorUnknown");
			}
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Nicht gefunden.
		/// </summary>
		public static string Maex_NotFound
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "maex_NotFound");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Nicht gefunden.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_NotFoundObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_NotFound");
			}
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Erfolg.
		/// </summary>
		public static string Maex_Success
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "maex_Success");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Erfolg.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_SuccessObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_Success");
			}
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das MAPI-Profil {0} kann nicht erstellt werden.
		/// </summary>
		public static string Maex_UnableToCreateProfile(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "maex_UnableToCreateProfile", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das MAPI-Profil {0} kann nicht erstellt werden.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_UnableToCreateProfileObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_UnableToCreateProfile", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das angegebene MAPI-Profil kann nicht gefunden werden.
		/// </summary>
		public static string Maex_UnableToFindProfile
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "maex_UnableToFindProfile");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das angegebene MAPI-Profil kann nicht gefunden werden.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_UnableToFindProfileObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_UnableToFindProfile");
			}
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Wird nicht unterstützt, wenn als Systemkonto ausgeführt.
		/// </summary>
		public static string Maex_SystemAccount
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "maex_SystemAccount");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Wird nicht unterstützt, wenn als Systemkonto ausgeführt.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_SystemAccountObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_SystemAccount");
			}
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Der Profilverzeichnisschlüssel für den Benutzer {0} wurde nicht gefunden.
		/// </summary>
		public static string Maex_ProfileDirKeyNotFound(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "maex_ProfileDirKeyNotFound", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Der Profilverzeichnisschlüssel für den Benutzer {0} wurde nicht gefunden.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_ProfileDirKeyNotFoundObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_ProfileDirKeyNotFound", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das Profilverzeichnis für den Benutzer {0} ist nicht erreichbar.
		/// </summary>
		public static string Maex_ProfileDirNoAccess(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "maex_ProfileDirNoAccess", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das Profilverzeichnis für den Benutzer {0} ist nicht erreichbar.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_ProfileDirNoAccessObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_ProfileDirNoAccess", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das Profilverzeichnis für den Benutzer {0} am Speicherort {1} wurde nicht gefunden.
		/// </summary>
		public static string Maex_ProfileDirNotFound(object arg0, object arg1)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "maex_ProfileDirNotFound", new object[]{arg0, arg1});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Das Profilverzeichnis für den Benutzer {0} am Speicherort {1} wurde nicht gefunden.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Maex_ProfileDirNotFoundObj(object arg0, object arg1)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "maex_ProfileDirNotFound", new object[]{arg0, arg1});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: {1}.
		/// </summary>
		public static string Log_GenericInfo(object arg0)
		{
			string message = ATResourceServices.Format("VDirClientAdapterMAPIContactsEngine", "log_GenericInfo", new object[]{arg0});
			return message;
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Info: Adapter {0}: {1}.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_GenericInfoObj(object arg0)
		{
			ATResourceString message = new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_GenericInfo", new object[]{arg0});
			return message;
		}

		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Ungültige Containerklasse. Klassen, die mit IPM. oder REMOTECONTACT beginnen, sind nicht gültig.
		/// </summary>
		public static string Log_InvalidContainerClass
		{
			get
			{
				return ATResourceServices.GetString("VDirClientAdapterMAPIContactsEngine", "log_InvalidContainerClass");
			}
		}
		/// <summary>
		/// Sucht eine lokalisierte Zeichenfolge, die Folgendes ähnelt: Ungültige Containerklasse. Klassen, die mit IPM. oder REMOTECONTACT beginnen, sind nicht gültig.  (ressourcengestützte Zeichenkette)
		/// </summary>
		public static ATResourceString Log_InvalidContainerClassObj
		{
			get
			{
				return new ATResourceString("VDirClientAdapterMAPIContactsEngine", "log_InvalidContainerClass");
			}
		}
	}
}
