using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;


namespace CALBEREL.XpFaxShared.CoverPage
{
    /// <summary>
    ///   Fax cover page properties.
    /// </summary>
    public class CoverPageInfo : ICloneable
    {

        #region Members

        /// <summary>
        /// The property setters keep these fields non-null and trimmed, so getters never return
        /// null.
        /// </summary>
        string description;
        string fileName;
        string guid;
        string name;

        #endregion



        #region Construction

        /// <summary>
        ///   Initializes a new instance of the class.
        /// </summary>
        public CoverPageInfo()
        {
            this.Bitmap = null;
            this.Guid = null;
            this.Name = null;
            this.Description = null;
            this.FileName = null;
        }




        /// <summary>
        /// Arguments pass through the setters, so null becomes "" and surrounding spaces are
        /// removed.
        /// </summary>
        public CoverPageInfo(string guid, string name, string description, string fileName)
            : this()
        {
            this.Guid = guid;
            this.Name = name;
            this.Description = description;
            this.FileName = fileName;
        }

        #endregion



        #region  Properties

        /// <summary>
        ///  The bitmap that shows a preview image of the cover page.
        /// </summary>
        [XmlIgnoreAttribute]
        public Bitmap Bitmap
        {
            get;
            set;
        }


        /// <summary>
        ///   The description of the cover page.
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (value != null)
                    description = value.Trim();
                else
                    description = string.Empty;
            }
        }

        /// <summary>
        ///   The XpFax definition file (.cvr).
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                if (value != null)
                    fileName = value.Trim();
                else
                    fileName = string.Empty;
            }
        }


        /// <summary>
        ///   The extension of FileName
        /// </summary>
        [XmlIgnoreAttribute]
        public string FileExtension
        {
            // Includes the dot, e.g. "Standard.cvr" gives ".cvr", and is "" when FileName is
            // empty. XmlIgnore keeps this derived value out of the XML.
            get { return Path.GetExtension(this.FileName); }
        }

        /// <summary>
        ///   The unique identifier of the cover page.
        /// </summary>
        public string Guid
        {
            get { return guid; }
            set
            {
                if (value != null)
                    guid = value.Trim();
                else
                    guid = string.Empty;
            }
        }


        /// <summary>
        ///   The name of the cover page.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (value != null)
                    name = value.Trim();
                else
                    name = string.Empty;
            }
        }

        #endregion



        #region Methods (Static)

        /// <summary>
        /// Parses the contents of an XML file and creates an instance of th e <see cref="CoverPageInfo" /> class.
        /// </summary>
        /// <param name="inputUri">The input file.</param>
        /// <returns>An initialized instance of the class.</returns>
        public static CoverPageInfo ReadFromXmlFile(string inputUri)
        {
            // A missing file yields null rather than an exception, so callers must check for it.
            if (File.Exists(inputUri))
            {
                XmlSerializer serializerCpI = new XmlSerializer(typeof(CoverPageInfo));
                XmlReader r = XmlReader.Create(inputUri);
                // XmlSerializer assigns through the public setters, so values read from the file
                // are trimmed as well.
                CoverPageInfo coverPageInfo = serializerCpI.Deserialize(r) as CoverPageInfo;

                r.Close();

                return coverPageInfo;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Saves the specified CoverPageInfo to an xml file designated by the given file name.
        /// </summary>
        /// <param name="coverPageInfo">The info to save.</param>
        /// <param name="outputFileName">The file to write to.</param>
        public static void WriteToXmlFile(CoverPageInfo coverPageInfo, string outputFileName)
        {
            XmlSerializer serializerCpI = new XmlSerializer(typeof(CoverPageInfo));

            // remove
            if (File.Exists(outputFileName))
            {
                // A read-only file would make File.Delete throw, so its attributes are reset
                // first.
                File.SetAttributes(outputFileName, FileAttributes.Normal);
                File.Delete(outputFileName);
            }


            XmlWriter w = XmlWriter.Create(outputFileName);
            serializerCpI.Serialize(w, coverPageInfo);
            w.Close();
        }

        #endregion


        #region Methods

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Clone of the class.</returns>
        public object Clone()
        {
            // Built through the trimming constructor. Bitmap is not copied and is null in the
            // clone.
            return new CoverPageInfo(this.Guid, this.Name, this.Description, this.FileName);
        }

        /// <summary>
        ///  Returns the name of the cover page.
        /// </summary>
        /// <returns>
        ///   A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Never null, since the Name setter stores "" for null.
            return this.Name;
        }

        #endregion
    }
}
