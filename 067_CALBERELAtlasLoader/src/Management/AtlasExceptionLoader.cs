/*
 * Defines the loader management exception hierarchy on top of ATException. The two derived
 * exceptions build their localized message through a static Format helper from a resource string
 * that carries the module file as its parameter. Their ModuleFile property reads that parameter
 * back out. Each type has a protected serialization constructor so the formatter can rebuild it on
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Loader.Management
{
  #region -- exceptions ---------------------------------------------------------------------------------------------------
  [Serializable]
  public class LDMLoaderManagementException : ATException
  {
    public LDMLoaderManagementException()
    {}

    public LDMLoaderManagementException(ATResourceString a_message)
      : base(a_message)
    { }

    public LDMLoaderManagementException(ATResourceString a_message, Exception a_innerException)
      : base(a_message, a_innerException)
    { }

    /// <summary>
    /// Invoked by the serialization formatter, not by callers, to restore state saved by the base
    /// class.
    /// </summary>
    protected LDMLoaderManagementException(SerializationInfo a_info, StreamingContext a_context)
      : base(a_info, a_context)
    { }
  }

  [Serializable]
  public class LDMCantLoadModuleException : LDMLoaderManagementException
  {
    protected LDMCantLoadModuleException(SerializationInfo a_info, StreamingContext a_context)
      : base(a_info, a_context)
    { }

    public LDMCantLoadModuleException(string a_modulefile)
      : base(Format(a_modulefile))
    { }

    public LDMCantLoadModuleException(string a_modulefile, Exception a_exception)
      : base(Format(a_modulefile), a_exception)
    { }

    /// <summary>
    /// Must be static because it runs inside the base-constructor call, before the instance exists.
    /// </summary>
    private static ATResourceString Format(string a_modulefile)
    {
      return ResX.Ids_ExceptionCantLoadFileObj(a_modulefile);
    }

    public string ModuleFile
    {
      // Returns the first entry of the inherited m_rs.Params, which is the file name given to
      // Format. This works only while that resource string keeps the file as parameter zero.
      get { return ((object[])m_rs.Params)[0].ToString(); }
    }
  }

  [Serializable]
  public class LDMIATModuleInfoNotFoundException : LDMLoaderManagementException
  {
    protected LDMIATModuleInfoNotFoundException(SerializationInfo a_info, StreamingContext a_context)
      : base(a_info, a_context)
    { }
    public LDMIATModuleInfoNotFoundException(string a_modulefile)
      : base(Format(a_modulefile))
    { }

    public LDMIATModuleInfoNotFoundException(string a_modulefile, Exception a_exception)
      : base(Format(a_modulefile), a_exception)
    { }

    private static ATResourceString Format(string a_modulefile)
    {
      // Uses a different resource id than LDMCantLoadModuleException but the same single-parameter
      // layout that ModuleFile depends on.
      return ResX.Ids_ExceptionFileNoValidServerModuleObj(a_modulefile);
    }

    public string ModuleFile
    {
      get { return ((object[])m_rs.Params)[0].ToString(); }
    }
  }
  #endregion // exceptions ---------------------------------------------------------------------------------------------------
}
