/*--------------------------------------------------------------------*/
using CALBEREL.Atlas;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using System;
using System.Reflection;

/*--------------------------------------------------------------------*/
namespace CALBEREL.XpNotesCOMClient
{
  /*------------------------------------------------------------------*/
  internal sealed class CConfiguration
  {
    /*----------------------------------------------------------------*/
    readonly ATPropertyInfo[] m_observedSections;

    /*----------------------------------------------------------------*/
    internal const int                      m_queueCollectionTimeMin=3000;
    /// <summary>
    /// Created once in the constructor with automatic reconnect; Init opens it and ToString reads
    /// its user name and state.
    /// </summary>
    internal ATClientConnector              ClientConnector { get; private set; }
    /// <summary>
    /// Set and cleared only under m_muxEventQueue by the public UpdateNotesProfileDocument, so only
    /// one profile update runs at a time.
    /// </summary>
    private bool                            m_updateNotesRunning;
    /// <summary>
    /// Becomes true after the first finished update attempt, including attempts that returned early
    /// or failed, and is only ever logged.
    /// </summary>
    private bool                            m_updateNotesDone;

    /*----------------------------------------------------------------*/
    internal CCUserSettings UserSettings { get; private set; }

    /*----------------------------------------------------------------*/
    private ATEventQueue<bool> EventQueue { get;  set; }
    /*----------------------------------------------------------------*/
    void EventQueue_OnDequeueEvents(System.Collections.Generic.List<bool> eventDatas)
    {
      // Receives the items that OnUserSectionsChanged enqueues, handed over together as a list,
      // and only logs the two update flags.
      Log.Common.TRACE("OBSOLETE OnDequeueEvent, UpdateNotesDone={0}, UpdateNotesRunning={1} -> exit",m_updateNotesDone,m_updateNotesRunning);
    }

    /*----------------------------------------------------------------*/
    private static CConfiguration           m_instance    = null;
    private static object                   m_muxInstance = new object();
    /*----------------------------------------------------------------*/
    public static CConfiguration Instance
    {
      // The first caller builds and initializes the instance; later callers get the same object.
      get
      {
        // The whole of Init runs inside this lock, including the blocking connector open, so
        // concurrent first callers wait until initialization has finished.
        lock (m_muxInstance)
        {
          if (m_instance != null)
             return m_instance;

          // The instance is stored before Init runs, so a call back into Instance on the same
          // thread during Init gets this partly initialized object, because the lock is reentrant.
          m_instance=new CConfiguration();
          m_instance.Init();
          // Uses ToString, which shows "unknown" for anything not yet available.
          Log.Common.TRACE("{0}", m_instance);
          return m_instance;
        }
      }
    }

    /*----------------------------------------------------------------*/
    private object                          m_muxEventQueue = new object();
    /*----------------------------------------------------------------*/
    CConfiguration()
    {
      try
      {
        Log.Common.TRACE("Create CConfiguration");
        // Same lock as Instance; re-entering it here does not block, because the constructor only
        // runs from inside that lock on the same thread.
        lock (m_muxInstance)
        {
          Log.Common.TRACE("Create EventQueue");
          EventQueue                 = new ATEventQueue<bool>();
          // Sets the queue's collection time to m_queueCollectionTimeMin.
          EventQueue.EventCollectionTime = m_queueCollectionTimeMin;
          EventQueue.OnDequeueEvents+= EventQueue_OnDequeueEvents;

          Log.Common.TRACE("Create UserSettings");
          // The nine sections that OnUserSectionsChanged reacts to; a change to any other section
          // is ignored.
          m_observedSections         = new ATPropertyInfo[]
          {
            CCUserSettings.MasterDataProperty,
            CCUserSettings.ClientTemplateProperty,
            CCUserSettings.VoicemailProperty,
            CCUserSettings.UmsProperty,
            CCUserSettings.FaxProperty,
            CCUserSettings.SmsProperty,
            CCUserSettings.WorkplaceProperty,
            CCUserSettings.LicenseProperty,
            CCUserSettings.CommonServerProperty
          };
          UserSettings               = new CCUserSettings();
          // Subscribed before Init starts the settings, so changes that arrive during start-up are
          // already seen.
          UserSettings.PropertiesChanged+=OnUserSectionsChanged;
          UserSettings.ActionCheckClientLicense  += OnCheckClientLicense;
          UserSettings.ActionCheckWorkplaceConfig+= OnCheckWorkplaceConfig;

          Log.Common.TRACE("Create ClientConnector");
          // Uses a connection dialog handler with no parent window.
          ClientConnector            = ATClientConnector.CreateWithUcSingleSignOn<IXPhoneContract>(ConnectionDialogHandler.CreateWithNoParent(), a_automaticReconnect:true);
        }
        Log.Common.TRACE("Successfully created");
      }
      catch (Exception e)
      {
        // A failure is only logged and the object is still returned, with any property not yet
        // assigned left null; the try blocks in Init then log their own follow-on failures.
        CNotesCOMClient.LogException_Error(Log.Common,e,"Cannot create CConfiguration");
      }
    }

    /*----------------------------------------------------------------*/
    #region Handle ClientLicense and WorkplaceConfig
    /*----------------------------------------------------------------*/
    void OnCheckWorkplaceConfig()
    {
      // Not implemented in Plugin
    }

    /*----------------------------------------------------------------*/
    void OnCheckClientLicense()
    {
      // Not implemented in Plugin
    }

    /*----------------------------------------------------------------*/
    #endregion

    /*----------------------------------------------------------------*/
    private void Init()
    {
      Log.Common.TRACE("CConfiguration.Init: Begin, UpdateNotesDone={0}",m_updateNotesDone);

      Log.Common.TRACE("Initialize UserSettings");
      try
      {
        // Initializes only the MasterData and CommonServer parts, which are what the profile
        // update reads.
        UserSettings.Init(ClientConnector.Unity, CCUserSettings.InitFlag.MasterData | CCUserSettings.InitFlag.CommonServer);
        // Start is called only after Init has succeeded, because both calls share one try block.
        UserSettings.Start();
      }
      catch (Exception e)
      {
        CNotesCOMClient.LogException_Error(Log.Common,e,"Cannot initialize UserSettings");
      }

      // Open ClientConnector is mandatory, to get the client config data automatically from server!
      try
      {
        Log.Common.TRACE("Initialize ClientConnector");
        // Wait blocks the calling thread until the open finishes; a failed open surfaces here as
        // an exception from the task and is only logged.
        ClientConnector.OpenAsync().Wait();
      }
      catch (Exception e)
      {
        CNotesCOMClient.LogException_Error(Log.Common,e,"Cannot initialize ClientConnector");
      }
      // Runs even if the open failed; if the master data GUID is still empty at that point, the
      // update returns early but is still counted as done.
      UpdateNotesProfileDocument("CConfiguration.Init");
      Log.Common.TRACE("CConfiguration.Init: End {0}",this);
    }

/*--------------------------------------------------------------------*/
void OnUserSectionsChanged(object a_sender, PropertiesChangedEventArgs a_propertiesChangedEventArgs)
{
  // ContainsAny matches if at least one changed property is in m_observedSections.
  if (a_propertiesChangedEventArgs.ContainsAny(m_observedSections))
  {
    Log.Common.TRACE("New settings arrived: {0}",UserSettings);
    // Only a change notice is queued; the queued value carries no data.
    EventQueue.Enqueue(true);
  }
}

/*--------------------------------------------------------------------*/
internal void UpdateNotesProfileDocument(string a_src)
{
  Log.Common.TRACE("Source='{0}'",a_src);
  // The check and the set of the flag happen together under the lock, so two threads cannot both
  // start an update.
  lock (m_muxEventQueue)
  {
    // Is called from different threads. Called the first time if CConfiguration is created.
    if(m_updateNotesRunning)
    {
      // A concurrent request is dropped rather than queued, so an update from one thread is
      // skipped if another is still running.
      Log.Common.WARNING("UpdateNotesProfileDocument is running -> exit");
      return;
    }
    m_updateNotesRunning=true;
  }
  Log.Common.TRACE("Update now: Source={0}, {1}",a_src,UserSettings);
  // Runs outside the lock, so the slow COM calls do not block other callers, which only wait for
  // the flag check.
  UpdateNotesProfileDocument();
  lock (m_muxEventQueue)
  {
    // Set unconditionally, because the private overload catches its own exceptions and always
    // returns here.
    m_updateNotesDone        =true;
    m_updateNotesRunning     =false;
  }
}

/*--------------------------------------------------------------------*/
private void UpdateNotesProfileDocument()
{
  Log.Common.TRACE("Begin: UpdateNotesDone={0}, {1}",m_updateNotesDone,UserSettings);
  // Declared outside the try, so the finally block can release whichever COM objects were obtained
  // before a failure.
  object session	        = null;
  object database         = null;
  object mailDatabase     = null;
  object profileDocument  = null;
 
  try
  {
    // Reads the property once, so every write below uses the same settings object.
    CCUserSettings userSettings = UserSettings;
    Log.Common.TRACE("User settings {0}",userSettings);

    // Returns before any Notes session is opened, so finally only receives nulls.
    if(userSettings.MasterData.Guid.IsEmptyGuid)
    {
      Log.Common.TRACE("Empty user guid -> exit");
      return;
    }

    session                 = CNotesCOMClient.CreateNotesSession();
    // A missing session ends the update quietly without the error log; finally still runs.
    if(session == null)
      return;
    // All Notes objects are late-bound and reached only through InvokeMember on their runtime
    // type.
    Log.Common.TRACE("Notes user="+Convert.ToString(session.GetType().InvokeMember("CommonUserName",BindingFlags.GetProperty,null,session,null)));

    Log.Common.TRACE("Get mail matabase");
    database                = session.GetType().InvokeMember("GetDbDirectory",   BindingFlags.InvokeMethod,null,session,new object[]{""});
    // Each missing object throws, so the catch logs the failure and finally releases what was
    // obtained so far.
    if(database==null)
      throw new Exception("Cannot get database directory -> exit");

    mailDatabase            = database.GetType().InvokeMember("GetFirstDatabase", BindingFlags.InvokeMethod,null,database,new object[]{1247});
    if(mailDatabase == null)
      throw new Exception("Cannot get mail database -> exit");

    Log.Common.TRACE("Open mail database");
    // Opens the database returned by GetFirstDatabase; success is checked through IsOpen below
    // rather than through a return value.
    mailDatabase.GetType().InvokeMember("openmail", BindingFlags.InvokeMethod,null,mailDatabase,new object[] {1247});
    Log.Common.TRACE("Mail database is "     +Convert.ToString(mailDatabase.GetType().InvokeMember("FilePath",BindingFlags.GetProperty,null,mailDatabase,null)) +
                     " on server "           +Convert.ToString(mailDatabase.GetType().InvokeMember("Server",  BindingFlags.GetProperty,null,mailDatabase,null)));
    // Convert.ToBoolean turns the late-bound property result into a bool.
    if(!Convert.ToBoolean(mailDatabase.GetType().InvokeMember("IsOpen",  BindingFlags.GetProperty,null,mailDatabase,null)))
      throw new Exception("Mail database is not opened -> exit");

    Log.Common.TRACE("Get or create profile document 'XPhoneConnectSettings'");
    // Looks up the profile document by the fixed name XPhoneConnectSettings; a null result aborts
    // the update.
    profileDocument         = mailDatabase.GetType().InvokeMember("getprofiledocument",   BindingFlags.InvokeMethod,null,mailDatabase,new object[]{"XPhoneConnectSettings"});
    if(profileDocument==null)
      throw new Exception("Cannot get or create profile document 'XPhoneConnectSettings' -> exit");

    Log.Common.TRACE("Replace settings in profile document 'XPhoneConnectSettings' for {0}, {1} / {2}"
                             ,userSettings.MasterData.Guid.ToString()
                             ,(userSettings.MasterData.FirstName + " " + userSettings.MasterData.LastName).Trim()
                             ,userSettings.MasterData.AccountName);
    // Each call writes one master data value under a fixed item name. Some item names differ from
    // the property names, for example TelephoneNumber is stored as Phonenumber, so renaming a
    // property does not change the stored item.
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Guid",        userSettings.MasterData.Guid.ToString()});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"FirstName",   userSettings.MasterData.FirstName});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"LastName",    userSettings.MasterData.LastName});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Company",     userSettings.MasterData.Company});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Department",  userSettings.MasterData.Department});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Salutation",  userSettings.MasterData.Salutation});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Title",       userSettings.MasterData.Title});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Email",       userSettings.MasterData.Email}); // The primary email address
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"XmppAddress", userSettings.MasterData.XmppAddress});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"AccountName", userSettings.MasterData.AccountName});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Phonenumber", userSettings.MasterData.TelephoneNumber});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Homenumber",  userSettings.MasterData.HomePhoneNumber});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Mobilenumber",userSettings.MasterData.MobileTelephoneNumber});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Faxnumber",   userSettings.MasterData.FaxNumber});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Language",    userSettings.MasterData.Language});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"PostalCode",  userSettings.MasterData.PostalCode});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"City",        userSettings.MasterData.City});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Street",      userSettings.MasterData.Street});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Country",     userSettings.MasterData.Country});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Position",    userSettings.MasterData.Position});
    profileDocument.GetType().InvokeMember("replaceitemvalue",BindingFlags.InvokeMethod,null,profileDocument,new object[]{"Roomnumber",  userSettings.MasterData.RoomNumber});

    Log.Common.TRACE("Save profile document 'XPhoneConnectSettings'");
    // Nothing is stored in the database until this call.
    profileDocument.GetType().InvokeMember("Save",BindingFlags.InvokeMethod,null,profileDocument,new object[]{true,true}); // Force / CreateResponse 

    Log.Common.TRACE("Profile document 'XPhoneConnectSettings' successfully updated -> End");
    return;
  }
  catch (Exception e)
  {
    // Any failure in the steps above is logged here and is not passed on to the caller.
    CNotesCOMClient.LogException_Error(Log.Common,e,"Cannot UpdateNotesProfileDocument");
    return;
  }
  finally
  {
    // Objects are released in reverse order of acquisition: profile document, mail database,
    // directory, and then session. Entries that were never obtained are still null.
    CNotesCOMClient.ReleaseComObject(new object[] {profileDocument,mailDatabase,database,session});
  }
}

    /*----------------------------------------------------------------*/
    public override string ToString()
    {
      // The connector part reads "user/state", for example "name/Open", and shows "unknown" when
      // the connector or its user name is null.
      return string.Format("CConfiguration(Connector={0}, Settings={1})",(ClientConnector==null || ClientConnector.UcUsername==null?"unknown": ClientConnector.UcUsername+"/"+ClientConnector.State.ToString()),(UserSettings==null?"unknown":UserSettings.ToString()));
    }
  }
}
/*--------------------------------------------------------------------*/
