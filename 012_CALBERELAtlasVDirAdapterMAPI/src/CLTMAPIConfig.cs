using System;


using CALBEREL.Atlas.Log;
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    class CLTMAPIConfig : CLTMAPIConfigBase
     {
         // parameterlos => nicht erlaubt !
         private CLTMAPIConfig()
         {
         }

         internal CLTMAPIConfig(MAPIFieldMapping a_mapping)
             : base(a_mapping)
         {
         }

         internal CLTMAPIConfig(Guid a_guid)
             : base(a_guid)
         {
         }

         internal CLTMAPIConfig(CLTMAPIConfigurationSerial a_mcs)
         {
             init(a_mcs);
         }

         private int init(CLTMAPIConfigurationSerial a_mcs)
         {
            // alle Postionen auf Standardwerte setzen,
             // die nicht eine spezielle Behandlung brauchen setzt CDOConfigBase::initBase später
             // selber auf Default, siehe dort
             if (a_mcs == null)
             {
                 this.initDefault();
                 return -1;
             }

             // CLTBaseConfig
             m_guid = a_mcs.Guid;
             m_name = a_mcs.Name;
             // The adapter DN is never taken from the serial form and is always reset to null
             // here.
             m_adapterDN = null;
             m_dialParamGuid = a_mcs.DialParamGuid; // Gammel : kann man nicht ändern, lokale Einstellungen werden ignoriert !

             m_profileName = a_mcs.ProfileName;
             m_folderId = a_mcs.FolderId;
             m_folderName = a_mcs.FolderName;
             m_storeId = a_mcs.StoreId;
             m_storeName = a_mcs.StoreName;
             m_indexStrategyType = a_mcs.IndexStrategyType;
             m_indexSchedule = a_mcs.IndexSchedule;

             // The mapping is wrapped in a new MAPIFieldMapping, so this config does not share a
             // MAPIFieldMapping instance with a_mcs.
             m_mapping =  new MAPIFieldMapping(a_mcs.Mapping);
             m_containerClass = a_mcs.ContainerClass;
             // DefaultContainer is a string such as "2" for contacts, and tryConvertDefaultFolders
             // turns it into the folder enum.
             m_eDefaultFolders = tryConvertDefaultFolders(a_mcs.DefaultContainer);

            // MapiThreadLimit / MapiThreadReductionTimeout
             base.ThreadLimit = 0;
             int iValue;

             string sThreadLimit = a_mcs.GetMapiThreadLimit();
             // GetMapiThreadLimit returns null when the key is absent or reading it throws, and
             // then the value 0 set above is kept.
             if (sThreadLimit != null)
             {
                 try
                 {
                     // Convert.ToInt32 throws on text like "abc" or on values beyond Int32, and
                     // the catch then leaves ThreadLimit at 0. Example: "8" gives 8.
                     iValue = Convert.ToInt32(sThreadLimit);
                     base.ThreadLimit = iValue;
                 }
                 catch
                 {
                     iValue = 0;
                 }
             }

             iValue = 0;
             // ThreadReductionTimeout has no reset before this block, so a missing or unparsable
             // value leaves whatever the base already holds.
             string sThreadReductionTimeout = a_mcs.GetMapiThreadReductionTimeout();
             if (sThreadReductionTimeout != null)
             {
                 try
                 {
                     iValue = Convert.ToInt32(sThreadReductionTimeout);
                     base.ThreadReductionTimeout = iValue;
                 }
                 catch
                 {
                     iValue = 0;
                 }
             }

             return 0; 
         }

         /////////////////////////////////////////////////////////////
         #region abstrakte Methoden

         /// <summary>
         /// gibt eine Kopie von sich selbst zurück
         /// </summary>
         /// <returns></returns>
         public override CLTMAPIConfigBase Clone()
         {
             // The private parameterless constructor lets Clone build an empty instance, and
             // Clone(rc) then copies the fields into it.
             CLTMAPIConfig rc = new CLTMAPIConfig();
             this.Clone(rc);
             return rc;
         }

         /// <summary>
         /// Gibt den Namen der Klasse, inklusive Namespace, als String zurück.
         /// Dieser wird im Logging verwendet.
         /// </summary>
         /// <returns></returns>
         protected override string getLogClass()
         {
             return "CLTMAPIConfig";
         }

         /// <summary>
         /// Gibt die Logging Kategorie aus, in denen das Logging veröffentlicht
         /// wird.
         /// </summary>
         /// <returns></returns>
         protected override IATLoggingEx getLogCategory()
         {
             return Log.CLTMAPI;
         }


         #endregion
     }
 }
