using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace CALBEREL.Atlas.MessageStore
{
  namespace MailTemplates
  {
    /// <summary>
    /// Hilfsklasse für MailTemplate-Handling
    /// </summary>
    public class MailTemplateLoader
    {
      private const string XML_MailSubject = @"Subject";
      private const string XML_MailMessage = @"Message";
      private const string XML_MailLanguage = @"Language";
      private const string XML_MailMessageType = @"MessageType";
      private const string XML_MailMessageValueFileType = @"File";

      private string m_baseFileName;
      private Dictionary<string, MailTemplate> MailTemplates { get; set; }
      private readonly object m_sync = new object();
      static private IATLog Log;
      /// <summary>
      /// Ordner für Template-Dateien des Systems
      /// </summary>
      public static string SystemTemplateDirectory 
      {         
        get 
        {
        
          // Lazy init with double-checked locking. It shares its lock with UserTemplateDirectory,
          // which it reads while already holding that lock; this works because C# locks are
          // re-entrant.
          if (string.IsNullOrEmpty(m_systemTemplateDirectory))
          {
            lock (m_userTemplateDirectoryLock)
            {
              if (string.IsNullOrEmpty(m_systemTemplateDirectory))
                m_systemTemplateDirectory = Path.Combine(UserTemplateDirectory, @"System");
            }
          }
          return m_systemTemplateDirectory;
        }
      }

      /// <summary>
      /// Ordner für vom Benutzer angelegte Template-Dateien
      /// </summary>
      public static string UserTemplateDirectory
      {         
        get
        {
        
          if (string.IsNullOrEmpty(m_userTemplateDirectory))
          {
            lock (m_userTemplateDirectoryLock)
            {
              if (string.IsNullOrEmpty(m_userTemplateDirectory))
                m_userTemplateDirectory = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"MailTemplates");
            }
          }
          return m_userTemplateDirectory;
        }
      }

      /// <summary>
      /// Initialisiert den MailTemplateLoader.
      /// Beim Laden werden system-Templates zuerst geladen, danach die vom User angelegten Templates
      /// </summary>
      /// <param name="a_baseFilename">Angepasster Dateiname, der auch einen Sprachcode enthalten kann wie z.B.
      /// CallNotificationMailConfig.de.xml oder MissedCallMailConfig.en.xml oder MissedCallMailConfig.?.xml</param>
      public MailTemplateLoader( string a_baseFilename )
      {
        // Log is static, so each new instance replaces the logger all instances share.
        Log = ATLogFactory.GetOrCreateClientLog("MessageStoreCltExport.MailTemplateLoader", ATLogLevelCategory.Unqualified);

        m_baseFileName = a_baseFilename;

        // The test lower-cases the name, but the suffix it appends is the literal "*.xml".
        // "MissedCallMailConfig" becomes the search pattern "MissedCallMailConfig*.xml", which
        // matches files such as "MissedCallMailConfig.de.xml".
        if ( !m_baseFileName.ToLower().EndsWith( @".xml" ) )
        {             
          m_baseFileName += @"*.xml";
        }
      }

      /// <summary>
      /// liefert den Inhalt des XML-Attribut a_attribut_Name
      /// </summary>
      /// <param name="a_root">der anzuwendende XMLNode</param>
      /// <param name="a_attribut_Name">Der Name des Attributs</param>
      /// <param name="a_standardValue">Standardrückgabeeintrag bei Fehler</param>
      /// <returns>Inhalt des XML-Attribut a_attribut_Name</returns>
      private static string ReadXMLAttribute( XmlNode a_root, string a_attribut_Name, string a_standardValue )
      {
        try
        {
          // Extract Attribute Mode of Root
          XmlNode node = a_root.Attributes.GetNamedItem( a_attribut_Name );

          if ( node != null )
          {
            if ( node.Value != null )
            {
              return node.Value;
            }
          }
        }
        catch ( Exception )
        {
        }
        return a_standardValue;
      }

      /// <summary>
      /// liefert den Textinhalt des XMLNode a_root, optional nur von Childelementen
      /// des Typs a_tagName
      /// </summary>
      /// <param name="a_root">Der zu untersuchende XMLNode</param>
      /// <param name="a_tagName">Optionaler Tagname. Wenn != null, werden nur Childelemente mit dem Tag
      /// der Suche zugrunde gelegt</param>
      /// <returns>Textwert, ggf. nur eines spezifischen Childelements</returns>
      private static string ReadElementValue( XmlNode a_root, string a_tagName )
      {
        try
        {
          if ( a_root.HasChildNodes )
          {
            XmlNode node = a_root.SelectSingleNode( a_tagName );

            if ( node != null )
            {
              // InnerXml is returned, not InnerText, so markup inside the element (for example an
              // HTML body) is kept as-is.
              return node.InnerXml;
            }
          }
        }
        catch ( Exception )
        {
        }
        return null;
      }

      /// <summary>
      /// liest den Dateiinhalt der Datei a_filename ein
      /// </summary>
      /// <param name="a_filename">der zu lesende Dateiname. Wird der Pfad nicht vollständig angegeben,
      /// wird das App-Verzeichnis zugrunde gelegt.</param>
      /// <returns>Dateiinhalt oder String.Empty</returns>
      private string ReadFile(string a_filename)
      {
        // Wenn keine Datei gefunden wird: String Empty liefern
        string ret = string.Empty; 
        try
        {
          string dataContent = string.Empty;
          // Relativen Dateinamen auf das App-Verzeichnis beziehen
          string fullfilename = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, a_filename);

          using (StreamReader reader = new StreamReader(fullfilename))
          {
            dataContent = reader.ReadToEnd();
          }
          return dataContent;
        }
        catch (System.Exception)
        {
        }
        return ret;
      }

      /// <summary>
      /// liest aus dem Dateinamen a_filename den zweistelligen Suffix für die Sprache aus
      /// (wird im Template als Language angezeigt)
      /// </summary>
      /// <param name="a_filename">Der zu lesende Dateiname</param>
      /// <returns>zweistelliger Sprachcode oder String.Empty</returns>
      static private string ExtractLanguageFromFilename(string a_filename)
      {
        string result = string.Empty;
        try
        {
          // Extract directory and filename
          a_filename = System.IO.Path.GetFileName(a_filename);

          // try to find second dot
          int lastIndex = a_filename.LastIndexOf('.');
          if (lastIndex > 0)
          {
            // Dot is at position x, so language is at x-2 to x-1
            int languageIndex = a_filename.LastIndexOf('.', lastIndex - 1);
            if (languageIndex > 0 && lastIndex > 0)
            {
              result = a_filename.Substring(languageIndex + 1, lastIndex - languageIndex - 1);

              // Ignore culture and use only 2 letters of locale
              if (result.Length > 2)
              {
                result = result.Substring(0, 2);
              }

              // Convert to lower
              result = result.ToLower();
            }

          }
        }
        catch
        {
        }

        return result;
      }

      /// <summary>
      /// versucht, Template-Informationen zu extrahieren und dem a_result-Dictionary unter Mappingkey a_filename
      /// anzuhängen.
      /// </summary>
      /// <param name="a_result">Zusammenzustellendes Template-Mapping vom Sprache/Template </param>
      /// <param name="a_filename">Dateiname des auszuwertenden Templates</param>
      /// <returns>a_result, erweitert um das neue Template-Information</returns>
      private Dictionary<string, MailTemplate> ReadMailTemplateAndAdd(Dictionary<string, MailTemplate> a_result, string a_filename)
      {
        try
        {
          XmlDocument templateFile = new XmlDocument();
          templateFile.Load(a_filename);

          XmlNode rootNode = templateFile.SelectSingleNode(@"//MailTemplate");
          string subject = ReadElementValue(rootNode, XML_MailSubject);
          string message = ReadElementValue(rootNode, XML_MailMessage);
          string language = ExtractLanguageFromFilename(a_filename);

          // MessageType="File" (case-insensitive) means the Message element holds a file name, not
          // the text; the file's content then becomes the body.
          if (String.Compare(ReadXMLAttribute(rootNode, XML_MailMessageType, string.Empty), XML_MailMessageValueFileType, true) == 0)
          {
            message = ReadFile(message);
          }

          if (string.IsNullOrEmpty(subject))
            subject = string.Empty;

          if (string.IsNullOrEmpty(message))
          {
            Log.WARNING($@"Message text is missing in e-mail template {a_filename}.");
          }
          else
          {
            var template = new MailTemplate(message, subject);

            // The last file loaded for a language wins. User files come after system files, so
            // they override system templates of the same language.
            if (a_result.ContainsKey(language))
              a_result[language] = template;
            else
              a_result.Add(language, template);
          }
        }
        catch (Exception ex)
        {
          Log.WARNING($@"While loading e-mail template {a_filename} the following error occurred: {ex.Message} Details: {ex.StackTrace}");
        }

        return a_result;
      }

      /// <summary>
      /// Locking-Objekt für die Template-Verzeichnisse
      /// </summary>
      private static object m_userTemplateDirectoryLock = new object();

      /// <summary>
      /// Interner Speicher für SystemTemplateDirectory-Property
      /// </summary>
      private static string m_systemTemplateDirectory;

      /// <summary>
      /// Interner Speicher für UserTemplateDirectory-Property
      /// </summary>
      private static string m_userTemplateDirectory;

      /// <summary>
      /// liest den Inhalt der übergebenen Verzeichnisse aus und legt sie in
      /// der übergebenen Dateiliste a_filelist 
      /// </summary>
      /// <param name="a_filelist">Zu füllende Liste von Dateinnamen</param>
      /// <param name="a_directory">Verzeichnis, das nach m_baseFileName durchsucht werden soll</param>
      private void AddFilesToList(List<FileInfo> a_filelist, string a_directory )
      {
        try
        {
          DirectoryInfo info = new DirectoryInfo(a_directory);
          a_filelist.AddRange(info.GetFiles(m_baseFileName));
        }
        catch ( Exception ex )
        {
          Log.WARNING($@"While reading E-mail directory {a_directory} the following error occurred: {ex.Message} Details: {ex.StackTrace}");
        }
      }
      
      /// <summary>
      /// Sammelt die Dateinamen für Templates aus allen Template-Ordnern (System- / UserTemplateDirectory)
      /// </summary>
      /// <returns>Dateinamen</returns>
      private FileInfo[] GetTemplateFileNames()
      {
        List<FileInfo> templateNames = new List<FileInfo>();

        // Order matters: system folder first, then user folder, so user templates override system
        // templates of the same language (see ReadMailTemplateAndAdd).
        AddFilesToList(templateNames, SystemTemplateDirectory);
        AddFilesToList(templateNames, UserTemplateDirectory);

        return templateNames.ToArray();
      }

      /// <summary>
      /// Lädt die Templates
      /// </summary>
      private void Load()
      {
        try
        {
          var templates = new Dictionary<string, MailTemplate>();

          var filenames = GetTemplateFileNames();

          foreach (var filename in filenames)
          {
            ReadMailTemplateAndAdd(templates, filename.FullName);
          }

          if (templates.Count == 0)
          {
            Log.WARNING($@"No mail templates found for template name {m_baseFileName}.");
          }
          // The new dictionary is swapped in whole, and only after all files are read; if loading
          // throws, the old templates stay in place.
          this.MailTemplates = templates;
        }
        catch (Exception ex)
        {
          Log.WARNING($@"While loading e-mail template {m_baseFileName} the following error occurred: {ex.Message} Details: {ex.StackTrace}");
        }
      }

      /// <summary>
      /// Reloads the templates. May be called repeatedly.
      /// </summary>
      public void Reload()
      {
        // Load does not take m_sync; the dictionary is only replaced by reference, never changed
        // after it is published.
        Load();
      }

      /// <summary>
      /// liefert das MailTemplate anhand der Sprache
      /// Wenn für eine Sprache kein explizites Template geliefert wird, wird auf
      /// das nicht-definierte Sprachtemplates zurückgegriffen.
      /// </summary>
      /// <param name="a_language">zweistellen Sprachcode</param>
      /// <returns>null (bei nicht gefunden) oder das Template</returns>
      public MailTemplate GetTemplate(string a_language)
      {
        // MailTemplates stays null until Load or Reload has run, so calling this first throws. A
        // null a_language also throws at the length check.
        lock (m_sync)
        {

          // Limit language string to 2
          if (a_language.Length > 2)
          {
            a_language = a_language.Substring(0, 2);
          }

          if (!string.IsNullOrEmpty(a_language))
          {
            a_language = a_language.ToLower();
          }
          else
          {
            // Empty = all
            a_language = string.Empty;
          }

          // Check if we have anything in the dictionary
          if (this.MailTemplates.ContainsKey(a_language))
          {
            // Return specific language
            return this.MailTemplates[a_language];
          }
          else if (this.MailTemplates.ContainsKey(string.Empty))
          {
            // Return generic language
            return this.MailTemplates[string.Empty];
          }
          else if (this.MailTemplates.Count > 0)
          {
            // Return any first language
            return this.MailTemplates.First().Value;
          }

          return null;
        }
      }
      
    }//class
  }//MailTemplates
}
