/*
 * Holds the settings of one contact-folder adapter: its identity, store and folder ids, index
 * strategy, field mapping and thread limits, plus the adapter and message queue objects it works
 * with. Every constructor resets the fields through initDefault first and then sets the one value
 * it takes. SetDefaultFolders fills the folder and store fields from a folder description, and the
 * thread setters clamp their values into range. IsValid checks the fields in a fixed order and
 * leaves the first failure's text in m_error, which GetErrorDescription reads back, so IsValid
 * must run before the description means anything. Clone copies every field except the error text
 * onto another instance, and the log helpers prefix each message with the name returned by the
 * overridable getLogClass.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /** 
   * base configuration class
   */
  public class CLTMAPIConfigBase
  {
    /** name of class for logging */
    internal const string LogClass = "CLTMAPIConfigBase";

    /// <summary>
    /// isValidContainerClass compares against this value ignoring case, so "IPF.Contact" matches as
    /// well.
    /// </summary>
    public const string ContactContainerClass = "ipf.contact";

    /** error constants */
    protected const string ErrorInvalidServer = "server name is invalid";
    protected const string ErrorInvalidFolder = "folder id is invalid";
    protected const string ErrorInvalidStore = "store id is invalid";
    protected const string ErrorInvalidName = "name is invalid";
    protected const string ErrorInvalidProfile = "mapi profile is invalid";
    public const string ErrorInvalidMapping = "field mapping is invalid";
    public const string ErrorInvalidAccount = "system account cannot be used with mapi";
    public const string ErrorInvalidContainerClass = "container class is invalid - no contact folder";

    /** config guid */
    protected ATGuid m_guid;

    /** config name */
    protected string m_name;

    /** ldap search base */
    protected string m_adapterDN;

    /** directory connection dial parameter guid */
    protected ATGuid m_dialParamGuid;

    /** virtual directory name */
    protected string m_virtualDirectoryName;

    /** mapi profile name */
    protected string m_profileName;

    /** folder id */
    protected string m_folderId;

    /** folder name */
    protected string m_folderName;

    /** store id */
    protected string m_storeId;

    /** store name */
    protected string m_storeName;

    /** Contact container class - IPM.Contact */
    protected string m_containerClass;

    /**const char *("Appointment","Contact","Journal","Notes")*/
    protected eMapiDefaultFolders m_eDefaultFolders;

    /** index strategy */
    protected string m_indexStrategyType;

    /** schedule s strategy */
    protected VDIndexSchedule m_indexSchedule;

    /** mapi data mapping */
    protected MAPIFieldMapping m_mapping;

    /** error description */
    protected string m_error;

    /** adapter object */
    protected VDAdapterBase m_adapter;

    /** message queue */
    protected ICLTMAPIMessages m_messages;

    /** thread limit */
    protected int m_threadLimit;

    /** thread reduction timeout */
    protected int m_threadReductionTimeout;


    /**
     * default ctor
     */
    protected CLTMAPIConfigBase()
    {
      // Protected, so code outside the class hierarchy cannot build an empty instance this way;
      // Clone() uses it to create the blank target it copies into.
      initDefault();
    }

    /** 
     * initializing ctor
     */
    public CLTMAPIConfigBase(MAPIFieldMapping a_mapping)
    {
      initDefault();

      // initDefault does not touch m_mapping, so this assignment is the only place a constructor
      // sets it.
      m_mapping = a_mapping;
    }

    /** 
     * initializing ctor
     */
    public CLTMAPIConfigBase(Guid a_guid)
    {
      initDefault();

      // Wraps the System.Guid in an ATGuid and replaces the empty guid that initDefault just
      // stored.
      m_guid                = new ATGuid(a_guid);
    }

    /**
     * set default values
     */
    protected int initDefault()
    {
      // m_mapping, m_dialParamGuid, m_virtualDirectoryName, m_profileName and m_error are not
      // reset here, so they keep their values across Clear.
      m_guid                = ATGuid.EmptyGuid();
      m_name                = null;
      m_adapterDN           = null;
      m_folderId            = null;
      m_folderName          = null;
      m_storeId             = null;
      m_storeName           = null;
      m_containerClass      = null;
      m_eDefaultFolders     = eMapiDefaultFolders.None;
      m_indexStrategyType   = null;
      m_indexSchedule       = null;
      m_adapter             = null;
      m_messages            = null;
      m_threadLimit         = 0;
      m_threadReductionTimeout = 0;

      // Always returns 0, and the constructors and Clear ignore the result.
      return 0;
    }

    /** config guid */
    public ATGuid Guid
    {
      get
      {
        return m_guid;
      }
    }

    /** config name */
    public String Name
    {
      get
      {
        return m_name;
      }
    }

    /** dial param guid */
    public ATGuid DialParamGuid
    {
      get
      {
        return m_dialParamGuid;
      }
    }

    /** adapter type */
    public MAPIAdapterType AdapterType
    {
      get
      {
        // Fixed value, independent of every field of the instance.
        return MAPIAdapterType.ContactFolder;
      }
    }

    /** LDAP base DN for search */
    public String AdapterBaseDN
    {
      get
      {
        return m_adapterDN;
      }
      set
      {
        m_adapterDN = value;
      }
    }

    /** virtual directory name */
    public String VirtualDirectoryName
    {
      get
      {
        return m_virtualDirectoryName;
      }
      set
      {
        m_virtualDirectoryName = value;
      }
    }

    /** mapi profile name */
    public String ProfileName
    {
      get
      {
        return m_profileName;
      }
    }


    /** folder id */
    public String FolderId
    {
      get
      {
        return m_folderId;
      }
    }

    /** folder name */
    public String FolderName
    {
      get
      {
        return m_folderName;
      }
    }

    /** store id */
    public String StoreId
    {
      get
      {
        return m_storeId;
      }
    }

    /** store name */
    public String StoreName
    {
      get
      {
        return m_storeName;
      }
    }

    /** search type (planned, unplanned, scheduled) */
    public String IndexStrategyType
    {
      get
      {
        return m_indexStrategyType;
      }
    }

    /** schedule if type is "scheduled" */
    public VDIndexSchedule IndexSchedule
    {
      get
      {
        return m_indexSchedule;
      }
    }

    /** Contact container class - IPM.Contact */
    public String ContainerClass
    {
      get
      {
        return m_containerClass;
      }
    }

    public eMapiDefaultFolders DefaultFolders
    {
      get
      {
        return m_eDefaultFolders;
      }
    }

    /**
     * mapping
     */
    public MAPIFieldMapping Mapping
    {
      get
      {
        return m_mapping;
      }
      set
      {
        m_mapping = value;
      }
    }

    /**
     * set default folders
     */
    public UInt32 SetDefaultFolders(MAPIFolders a_folders)
    {
      // hr starts as the failure code, which is what the method returns when no folder description
      // is given.
      UInt32 hr = 0x80004005;
      if(a_folders == null)
      {
        return hr;
      }
      // Only these four fields are taken from the folder description; m_storeName and
      // m_eDefaultFolders stay as they were.
      m_folderName      = a_folders.DisplayName;
      m_containerClass  = a_folders.ContainerClass;
      m_folderId        = a_folders.FolderId;
      m_storeId         = a_folders.StoreId;
      // Success is reported as eMapiError.Success cast to the same unsigned type as the failure
      // code.
      hr                = (UInt32)eMapiError.Success;
      return hr;
    }

    /**
     * clear
     */
    public void Clear()
    {
      initDefault();
    }
  
    // EXPORT_METHOD
    public void Clone(CLTMAPIConfigBase clone)
    {
      // A null target makes the call a no-op.
      if(clone == null)
      {
        return;
      }
      // Clear resets the target, and every field it resets is overwritten below, while the
      // target's own m_error is left untouched.
      clone.Clear();

      clone.m_guid                = m_guid;
      clone.m_name                = m_name;
      clone.m_dialParamGuid       = m_dialParamGuid;
      clone.m_virtualDirectoryName = m_virtualDirectoryName;
      clone.m_profileName         = m_profileName;
      clone.m_storeId             = m_storeId;
      clone.m_storeName           = m_storeName;
      clone.m_folderId            = m_folderId;
      clone.m_folderName          = m_folderName;
      clone.m_indexStrategyType   = m_indexStrategyType;
      clone.m_indexSchedule       = m_indexSchedule;
      clone.m_adapterDN           = m_adapterDN;
      clone.m_mapping             = m_mapping;
      clone.m_adapter             = m_adapter;
      clone.m_messages            = m_messages;
      clone.m_containerClass      = m_containerClass;
      clone.m_eDefaultFolders     = m_eDefaultFolders;
      clone.m_threadLimit         = m_threadLimit;
      clone.m_threadReductionTimeout = m_threadReductionTimeout;
    }
  
    // EXPORT_METHOD
    public virtual CLTMAPIConfigBase Clone()
    {
      // Builds a plain CLTMAPIConfigBase, so a subclass that does not override this method gets a
      // base-type copy without its own fields.
      CLTMAPIConfigBase returnValue = new CLTMAPIConfigBase();
      Clone(returnValue);
      return returnValue;
    }

    /**
     * is valid
     */
    public bool IsValid()
    {
      isValidContainerClass(m_containerClass);
      // The null checks run before the length checks, so Length is never read on a null string.
      if(m_storeId == null)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidStore;
        return false;
      }

      if(m_folderId == null)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidFolder;
        return false;
      }

      if(m_name == null)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidName;
        return false;
      }

      // Ids shorter than ten characters fail with the same message as a null id; for example, a
      // 9-character store id sets ErrorInvalidStore.
      if(m_storeId.Length<10)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidStore;
        return false;
      }

      if(m_folderId.Length < 10)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidFolder;
        return false;
      }

      // Rejects an empty name; a null name was already caught above.
      if(m_name.Length < 1)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidName;
        return false;
      }

      // Checked before calling m_mapping.IsValid so that the call below never runs on null; both
      // cases report ErrorInvalidMapping.
      if(m_mapping == null)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidMapping;
        return false;
      }

      if(m_mapping.IsValid() == false)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidMapping;
        return false;
      }
      // Runs last, so the account check only decides the result when every field check has passed.
      if(isValidAccount() == false)
      {
        m_error = CLTMAPIConfigBase.ErrorInvalidAccount;
        return false;
      }

      // Clears the text of any earlier failed run, so GetErrorDescription returns an empty string
      // after a successful IsValid.
      m_error = null;
      return true;
    }

    /**
     * get error description
     */
    public String GetErrorDescription()
    {
      // Maps a null error to an empty string, so callers never receive null.
      if(m_error == null)
      {
        return "";
      }
      return m_error;
    }

    /** adapter object */
    public VDAdapterBase Adapter
    {
      get
      {
        return m_adapter;
      }
      set
      {
        m_adapter = value;
      }
    }

    /** mapi message queue */
    public ICLTMAPIMessages MessageQueue
    {
      get
      {
        return m_messages;
      }
      set
      {
        m_messages = value;
      }
    }

    /** mapi thread limit */
    public int ThreadLimit
    {
      get
      {
        return m_threadLimit;
      }
      set
      {
        // The value is clamped into 0..128; for example, 200 is stored as 128 and -5 as 0.
        m_threadLimit = value;
        if(m_threadLimit < 0)
        {
          m_threadLimit = 0;
        }
        if(m_threadLimit > 128)
        {
          m_threadLimit = 128;
        }
      }
    }

    /** mapi thread reduction timeout */
    public int ThreadReductionTimeout
    {
      get
      {
        return m_threadReductionTimeout;
      }
      set
      {
        m_threadReductionTimeout = value;
        // Only negative values are corrected, to 0; there is no upper bound.
        if(m_threadReductionTimeout < 0)
        {
          m_threadReductionTimeout = 0;
        }
      }
    }

    /**
     * checks if the account can be used within the adapter
     * This checks will be removed if the PST will be used.
     * Since special MAPI services per user are desired it is needed
     * to use a user account. With the system account no services can be added per user.
     */
    protected static bool isValidAccount()
    {
      // Static call that reads no configuration field, so the result depends only on
      // MAPIAccountInformation.
      return MAPIAccountInformation.IsValidAccount();
    }

    /**
     * validates a container class
     */
    protected static bool isValidContainerClass(String a_containerClass)
    {
      if(a_containerClass == null)
      {
        return false;
      }
      // The three-argument String.Compare ignores case under the current culture, and a result of
      // 0 means the strings are equal.
      if(String.Compare(a_containerClass, CLTMAPIConfigBase.ContactContainerClass, true) == 0)
      {
        return true;
      }
      return false;
    }

    /**
     * try to convert default folder setting 
     */
    protected static eMapiDefaultFolders tryConvertDefaultFolders(String sDefaultFolders)
    {
      eMapiDefaultFolders eDefaults = eMapiDefaultFolders.None; 
      if(sDefaultFolders == null)
      {
        return eDefaults;
      }

      int iValue = 0;
      int iMin = 1;
      int iMax = 4;
      // A numeric string is accepted only in 1..4 and cast directly to the enum; for example, "3"
      // becomes value 3, while "0" or "7" stay None.
      if(Int32.TryParse(sDefaultFolders, out iValue) == true)
      {
        if(iValue >= iMin && iValue <= iMax)
        {
          eDefaults = (eMapiDefaultFolders)iValue;
        }
      }
      else
      {
        // Any string that is not an integer falls through to the single-letter form.
        eDefaults = CLTMAPIConfigBase.tryConvertDefaultFolderLetter(sDefaultFolders);
      }
      return eDefaults;
    }

    /**
     * try to convert letter to default folder setting 
     */
    protected static eMapiDefaultFolders tryConvertDefaultFolderLetter(String sDefaultFolders)
    {
      eMapiDefaultFolders eDefaults = eMapiDefaultFolders.None; 
      if(sDefaultFolders == null)
      {
        return eDefaults;
      }

      //const char *("Appointment","Contact","Journal","Notes")
      if(sDefaultFolders.Length != 1)
      {
        // Anything other than exactly one character, such as "ab" or an empty string, yields None.
        return eDefaults;
      }

      char cDefaults = sDefaultFolders[0];
      // The match is case-sensitive and covers only 'a', 'c', 'j' and 'n'; "A" or any other letter
      // keeps None.
      switch(cDefaults)
      {
        case 'a': 
          eDefaults = eMapiDefaultFolders.Appointments;
          break;
        case 'c':
          eDefaults = eMapiDefaultFolders.Contacts;
          break;
        case 'j':
          eDefaults = eMapiDefaultFolders.Journal;
          break;
        case 'n':
          eDefaults = eMapiDefaultFolders.Notes;
          break;
      }
      return eDefaults;
    }

    /**
     * get name of incoming class for logging
     */
    protected virtual String getLogClass()
    {
      return LogClass;
    }

    /**
     * get log category
     */
    protected virtual IATLoggingEx getLogCategory()
    {
      // Subclasses can override this to send their messages to another category.
      return Log.CLTMAPI;
    }

    /**
     * log methods
     */
    protected void logd(String a_func, String a_msg)
    {
      // Builds the instance name as "<log class>.<function>", for example
      // "CLTMAPIConfigBase.IsValid", using the override of getLogClass when a subclass provides
      // one.
      String strInstance = String.Format("{0}.{1}", getLogClass(), a_func);
      getLogCategory().LOG_DEBUG(strInstance, ResX.Log_GenericDebugObj(a_msg));
    }

    protected void logi(String a_func, String a_msg)
    {
      String strInstance = String.Format("{0}.{1}", getLogClass(), a_func);
      getLogCategory().LOG_INFO(strInstance, ResX.Log_GenericInfoObj(a_msg));
    }

    protected void logw(String a_func, String a_msg)
    {
      String strInstance = String.Format("{0}.{1}", getLogClass(), a_func);
      getLogCategory().LOG_WARNING(strInstance, ResX.Log_GenericWarningObj(a_msg));
    }

    protected void loge(String a_func, String a_msg)
    {
      String strInstance = String.Format("{0}.{1}", getLogClass(), a_func);
      getLogCategory().LOG_ERROR(strInstance, ResX.Log_GenericErrorObj(a_msg));
    }

    protected void logex(String a_func, Exception x)
    {
      String strIndtance = String.Format("{0}.{1}", getLogClass(), a_func);
      // The StackTrace created here shows the call path to this logging call, which is logged
      // alongside the exception text carrying the exception's own trace.
      String strDetails = String.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
      getLogCategory().LOG_ERROR(strIndtance, ResX.Log_GenericExceptionObj(strDetails));
    }

    
  }
}
