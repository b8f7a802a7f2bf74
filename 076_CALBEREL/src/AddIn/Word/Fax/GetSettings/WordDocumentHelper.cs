/*
 * Works with a running Word instance through COM interop. It lists the mail-merge field names of
 * the active document and finds local fax cover page templates. Cover page files are collected
 * from the registry-configured user directory, and each one is opened hidden in Word. A file
 * qualifies when its built-in Category property contains both marker words; its Title property
 * supplies the display name. COM objects are released in finally blocks, and failures are reported
 * through the LogError event instead of being thrown. Dispose releases the Word reference passed
 * to the constructor, so the helper must not be used after Dispose.
 */
using CALBEREL.AddIn.Common;
using CALBEREL.Component.contracts.Fax;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using Office = Microsoft.Office.Core;

namespace CALBEREL.AddIn.Word.Fax.GetSettings
{
  internal class WordDocumentHelper : IUseLogger, IDisposable
  {
    /// <summary>
    /// A document counts as a cover page only if its Category contains both of these substrings,
    /// matched case-sensitively and in any order.
    /// </summary>
    private const string Category_XPhone = "XPHONE";
    private const string Category_FaxCover = "FAXCOVER";

    private _Application m_word;

    public WordDocumentHelper(_Application a_word)
    {
      if (a_word == null)
        throw new ArgumentNullException("a_word");

      m_word = a_word;
    }

    #region Helper

    /// <summary>
    /// Closes without saving and ignores null. Exceptions are swallowed so this can run inside
    /// finally blocks without masking the original error.
    /// </summary>
    public static void CloseDocument(Microsoft.Office.Interop.Word.Document a_wordDocument)
    {
      if (a_wordDocument == null)
        return;

      try
      {
        object l_save = WdSaveOptions.wdDoNotSaveChanges;
        object l_objectMissing = System.Type.Missing;
        ((_Document)a_wordDocument).Close(ref l_save, ref l_objectMissing, ref l_objectMissing);
      }
      catch (Exception)
      { }
    }

    #endregion

    #region Document - Format HTML

    /// <summary>
    /// Returns field names in the data source's collection order. On any COM failure, such as no
    /// open document, the error is logged and the names gathered so far are returned, which may be
    /// an empty array.
    /// </summary>
    public string[] GetMergeFieldNames()
    {
      var l_retVal = new System.Collections.Generic.List<string>();

      Microsoft.Office.Interop.Word.Document l_doc = null;
      Microsoft.Office.Interop.Word.MailMerge l_mailMarge = null;
      Microsoft.Office.Interop.Word.MailMergeDataSource l_dataSource = null;
      Microsoft.Office.Interop.Word.MailMergeFieldNames l_fieldNames = null;
      try
      {
        l_doc = m_word.ActiveDocument;
        l_mailMarge = l_doc.MailMerge;
        l_dataSource = l_mailMarge.DataSource;
        l_fieldNames = l_dataSource.FieldNames;

        foreach (Microsoft.Office.Interop.Word.MailMergeFieldName l_fieldName in l_fieldNames)
        {
          l_retVal.Add(l_fieldName.Name);

          // Each enumerated field-name object is released as soon as its Name has been copied,
          // instead of waiting until the loop ends.
          ReleaseComObjectSafe.Execute(l_fieldName);
        }
      }
      catch (Exception e)
      {
        WriteLogError("GetMergeFieldNames: " + e.ToFullString());
      }
      finally
      {
        // Releases from the innermost object outward, in the reverse order of acquisition.
        ReleaseComObjectSafe.Execute(l_fieldNames, l_dataSource, l_mailMarge, l_doc);
      }
      return l_retVal.ToArray();
    }

    #endregion Document - Format HTML

    #region LocalCoverPage

    /// <summary>
    /// Does nothing when no handler is attached; WriteLogError behaves the same way.
    /// </summary>
    private void WriteLogDebug(string a_message)
    {
      if (LogDebug != null)
      {
        LogDebug.Invoke(this, new UseLoggerArgs(a_message));
      }
    }

    private void WriteLogError(string a_message)
    {
      if (LogError != null)
      {
        LogError.Invoke(this, new UseLoggerArgs(a_message));
      }
    }

    public event EventHandler<UseLoggerArgs> LogDebug;

    public event EventHandler<UseLoggerArgs> LogError;

    /// <summary>
    /// Returns true only when the Category property contains both markers. The Title is read only
    /// for a match, and a match with no title yields an empty string.
    /// </summary>
    private bool IsFaxCoverPage(Microsoft.Office.Interop.Word.Document a_wordDocument, out string a_title)
    {
      bool l_return = false;

      Office.DocumentProperties l_properties = null;
      Office.DocumentProperty l_property = null;
      object l_propertyValue = null;
      a_title = string.Empty;

      try
      {
        // use the Docments BuiltInDocumentProperties to determine document category:
        l_properties = (Office.DocumentProperties)((_Document)a_wordDocument).BuiltInDocumentProperties;

        if (l_properties == null)
          return false;	// cannot read properties

        l_property = l_properties[WdBuiltInProperty.wdPropertyCategory];
        l_propertyValue = l_property.Value;
        String cat = null;

        if (l_propertyValue != null)
        {
          cat = l_propertyValue.ToString();
          if (cat.Contains(Category_FaxCover) && cat.Contains(Category_XPhone))
          {
            l_return = true;
          }
        }

        // The category objects are released here because the same variables are reused for the
        // Title lookup. The finally block then releases whatever they hold last.
        ReleaseComObjectSafe.Execute(l_propertyValue, l_property);

        // A separate try keeps a failed Title read from turning a confirmed cover page into a
        // false result.
        try
        {
          if (l_return == true)
          {
            l_property = l_properties[WdBuiltInProperty.wdPropertyTitle];
            l_propertyValue = l_property.Value;

            if (l_propertyValue != null)
            {
              a_title = l_propertyValue.ToString();
            }
          }
        }
        catch
        {
          // ignore exception thrown because of empty cust property values within the fax cover page document
        }
        return l_return;
      }
      finally
      {
        ReleaseComObjectSafe.Execute(l_propertyValue, l_property, l_properties);
      }
    }

    /// <summary>
    /// Opens the file in Word and checks it. The false flag is passed as both AddToRecentFiles and
    /// Visible, so the file stays out of the recent list and opens hidden. Any open failure counts
    /// as "not a cover page", and the document is always closed unsaved and released.
    /// </summary>
    private bool IsFaxCoverPage(string a_filename, out string a_title)
    {
      bool l_return = false;
      a_title = string.Empty;
      Microsoft.Office.Interop.Word.Document l_wordDocument = null;
      Microsoft.Office.Interop.Word.Documents l_documents = null;
      try
      {
        object l_filename = a_filename;
        object l_isReadOnly = false;
        object l_objectMissing = System.Type.Missing;

        l_documents = m_word.Documents;
        l_wordDocument = l_documents.Open(
          ref l_filename, //object FileName,
          ref l_objectMissing, //object ConfirmConversions,
          ref l_objectMissing, //object ReadOnly,
          ref l_isReadOnly, //object AddToRecentFiles,
          ref l_objectMissing,    //object PasswordDocument,
          ref l_objectMissing,    //object PasswordTemplate,
          ref l_objectMissing,    //object Revert,
          ref l_objectMissing,    //object WritePasswordDocument,
          ref l_objectMissing,    //object WritePasswordTemplate,
          ref l_objectMissing,    //object Format,
          ref l_objectMissing,    //object Encoding,
          ref l_isReadOnly,    //object Visible,
          ref l_objectMissing,    //object OpenAndRepair,
          ref l_objectMissing,    //object DocumentDirection,
          ref l_objectMissing,    //object NoEncodingDialog,
          ref l_objectMissing     //object XMLTransform
          );

        l_return = IsFaxCoverPage(l_wordDocument, out a_title);
      }
      catch (Exception)
      {
        l_return = false;
      }
      finally
      {
        CloseDocument(l_wordDocument);
        ReleaseComObjectSafe.Execute(l_wordDocument);
        ReleaseComObjectSafe.Execute(l_documents);
      }
      return l_return;
    }

    /// <summary>
    /// Returns full paths sorted by string order. With .NET's three-letter extension matching,
    /// "*.doc" and "*.dot" also list .docx and .dotx files. An empty UserDir value makes GetFiles
    /// throw; GetFaxCoverPagesLocal catches and logs that exception.
    /// </summary>
    private static System.Collections.Generic.List<string> GetAllDocAndDotFilesForCoverPage()
    {
      var l_retValFiles = new System.Collections.Generic.List<string>();
      string l_userDir = RegistryHelper.GetUserDir();

      l_retValFiles.AddRange(System.IO.Directory.GetFiles(l_userDir, "*.dot"));
      l_retValFiles.AddRange(System.IO.Directory.GetFiles(l_userDir, "*.doc"));
      l_retValFiles.AddRange(System.IO.Directory.GetFiles(l_userDir, "*.rtf"));
      l_retValFiles.Sort();
      return l_retValFiles;
    }

    /// <summary>
    /// ID holds the full path and Description the file name. Name joins title and path with two
    /// spaces. For example, title "Standard" and file "C:\Covers\a.dot" give "Standard
    /// (C:\Covers\a.dot)". An empty title uses the file name, giving "a.dot  (C:\Covers\a.dot)". If
    /// an exception stops the scan, the pages already found are still returned.
    /// </summary>
    internal System.Collections.Generic.List<FaxCoverPage> GetFaxCoverPagesLocal()
    {
      var l_fccpList = new System.Collections.Generic.List<FaxCoverPage>();
      try
      {
        foreach (string l_file in GetAllDocAndDotFilesForCoverPage())
        {
          string l_title = string.Empty;
          if (IsFaxCoverPage(l_file, out l_title))
          {
            var l_fccp = new FaxCoverPage() { Description = System.IO.Path.GetFileName(l_file), ID = l_file };
            l_fccp.Name = string.Format("{0}  ({1})", string.IsNullOrEmpty(l_title) ? System.IO.Path.GetFileName(l_file) : l_title, l_file);

            l_fccpList.Add(l_fccp);
          }
        }
      }
      catch (Exception e)
      {
        WriteLogError("WordDocumentHelper.GetFaxCoverPagesLocal:" + e.Message + e.StackTrace);
      }
      return l_fccpList;
    }

    #endregion LocalCoverPage

    #region IDisposable

    /// <summary>
    /// Releases the Word application reference passed to the constructor; m_word is not reset, so
    /// later calls would use a released object.
    /// </summary>
    public void Dispose()
    {
      ReleaseComObjectSafe.Execute(m_word);
    }

    #endregion
  }
}
