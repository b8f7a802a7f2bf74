/*
 * Downloads the stored message of a journal entry to a local file and returns that file's path.
 * The file is named after the entry's Guid and ImapId and gets a .pdf or .tiff extension according
 * to its first bytes. StartDownloadAsync cancels any earlier run, installs a fresh
 * CancellationTokenSource shared with DownloadFile and Cancel, and clears it afterwards.
 * DownloadFile reuses an already present .tiff or .pdf file; otherwise it streams into a .tmp file
 * and renames it once the content type is known. Failures end up in ErrorMessage and an empty
 * return value rather than an exception.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Classes
{
    public class UMFaxDownload : ATPropertyChangedBase
    {
        public static readonly ATPropertyInfo ErrorMessageProperty = ATPropertyInfo.Create<UMFaxDownload>(a_c => a_c.ErrorMessage, true);

        public const string FileExtensionTiff = "tiff";
        public const string FileExtensionPdf = "pdf";
        public const string FileExtensionTmp = "tmp";

        #region Variables

        #region readonly

        private readonly XPhoneClient m_root;
        private readonly XPJournalEntry m_journalEntry;

        #endregion //readonly

        /// <summary>
        /// Token source of the download in progress, or null between downloads. Each
        /// StartDownloadAsync call replaces it, and DownloadFile and Cancel read it.
        /// </summary>
        private CancellationTokenSource m_cancelTokenSource;

        #endregion Variables

        #region Properties

        [ATSupportPropertyChanged(true)]
        public string ErrorMessage
        {
            get => this.AutoGet<string>();
            private set => this.AutoSet(value);
        }

        #endregion Properties

        #region Constructor

        public UMFaxDownload(XPhoneClient a_root, XPJournalEntry a_journalEntry)
        {
            this.m_root = a_root;
            m_journalEntry = a_journalEntry;
        }

        #endregion //Constructor

        #region Methods

        /// <summary>
        /// A second call while one is running cancels and disposes the first one's token source.
        /// The first call's finally then sees that the field no longer holds its own source and
        /// leaves the new one alone. Only the call whose source is still current disposes it and
        /// resets the field.
        /// </summary>
        public async Task<string> StartDownloadAsync()
        {
            CancellationTokenSource cancelTokenSource = null;
            try
            {
                if(m_cancelTokenSource != null)
                {
                    m_cancelTokenSource.Cancel();
                    m_cancelTokenSource.SafeDispose();
                }

                cancelTokenSource = new CancellationTokenSource();
                m_cancelTokenSource = cancelTokenSource;
                return await DownloadFile();
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
            }
            finally
            {
                if (ReferenceEquals(m_cancelTokenSource, cancelTokenSource))
                {
                    m_cancelTokenSource.SafeDispose();
                    m_cancelTokenSource = null; // Setting token source to null since there are two ways to call "Cancel", one with null check, second one without 
                }
            }
           
            return string.Empty;
        }        

        /// <summary>
        /// Does nothing when no download is running; any exception from Cancel is swallowed, so
        /// this method does not throw.
        /// </summary>
        public void Cancel()
        {
            try
            {
                this.m_cancelTokenSource?.Cancel();
            }
            catch (Exception)
            {
                /*swallow*/
            }
        }

        private async Task<string> DownloadFile()
        {
            string filenameFax;
            string filenameFaxPdf;
            string filenameFaxTiff;
            string filenameTemp;

            try
            {
                var storage = new UMFileStore(this.m_root);

                // Without an ImapId no file name can be built, so no download is attempted and the
                // caller gets an empty path.
                if(m_journalEntry.BaseEntry.ImapId.HasValue == false)
                {
                    return string.Empty;
                }

                filenameFax = storage.GetFullFilename(m_journalEntry.BaseEntry.Guid.ToString(), m_journalEntry.BaseEntry.ImapId.Value, FileExtensionTiff);
                filenameFaxTiff = filenameFax;
                filenameFaxPdf = Path.ChangeExtension(filenameFaxTiff, FileExtensionPdf);

                // A file left by an earlier download is reused. A .tiff file whose bytes pass
                // IsPdf is renamed to .pdf, so later calls find it in the .pdf branch.
                if (File.Exists(filenameFaxTiff))
                {
                    if (this.IsPdf(filenameFaxTiff))
                    {
                        System.IO.File.Move(filenameFaxTiff, filenameFaxPdf);
                        filenameFax = filenameFaxPdf;
                    }
                    return filenameFax;
                }
                else if (File.Exists(filenameFaxPdf))
                {
                    if (this.IsPdf(filenameFaxPdf))
                    {
                        filenameFax = filenameFaxPdf;
                    }
                    return filenameFax;
                }

                // The stream is first written under a .tmp name. The .tiff and .pdf names appear
                // only after the content has been checked, so an interrupted or cancelled download
                // does not leave a file that the reuse checks above would pick up.
                filenameTemp = storage.GetFullFilename(m_journalEntry.BaseEntry.Guid.ToString(), m_journalEntry.BaseEntry.ImapId.Value, FileExtensionTmp);                
                await ATStreamHelper.SaveStreamToFileAsync(this.m_root.GetComponent<XPComponentJournal>().GetUmMessageStream(m_journalEntry),
                    filenameTemp, this.m_cancelTokenSource.Token).ContinueWithThreadPool(false);

                if (this.m_cancelTokenSource.IsCancellationRequested == false)
                {
                    FileInfo fileInfo = new FileInfo(filenameTemp);
                    // An empty download is turned into an error, so the caller gets an empty path
                    // and ErrorMessage instead of a zero-length file.
                    if (fileInfo.Length == 0)
                    {
                        throw new Exception(Resource.Um_DownloadedFaxIsEmpty);
                    }

                    if (this.IsPdf(filenameTemp))
                    {
                        filenameFax = filenameFaxPdf;
                    }
                    else
                    {
                        filenameFax = filenameFaxTiff;
                    }
                    // This move is reached only when neither target name existed at the reuse
                    // checks above.
                    System.IO.File.Move(filenameTemp, filenameFax);
                }
            }
            catch (Exception ex)
            {
                this.ErrorMessage = ex.Message;
                filenameFax = string.Empty;
            }
            
            return filenameFax;
        }

        /// <summary>
        /// Compares the first four bytes, each formatted as a two-digit uppercase hex string, with
        /// a fixed four-byte signature; a file shorter than four bytes yields false. Read errors
        /// set ErrorMessage and yield false, but errors opening the file propagate to the caller.
        /// FileShare.ReadWrite lets the check open a file that another handle holds open for
        /// writing.
        /// </summary>
        private bool IsPdf(string a_filename)
        {
            if (string.IsNullOrEmpty(a_filename))
            {
                return false;
            }
            bool blnMagicValue = false;
            using (FileStream fsFaxFile =  new FileStream(a_filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                try
                {
                    int intByte;
                    var arrFirstBytes = new ATArrayList();
                    while ((intByte = fsFaxFile.ReadByte()) != -1)
                    {
                        arrFirstBytes.Add(intByte.ToString("X2"));
                        if (arrFirstBytes.Count >= 4)
                        {
                            break;
                        }
                    }

                    if (arrFirstBytes.Count >= 4 && arrFirstBytes[0].Equals("25") && arrFirstBytes[1].Equals("50") && arrFirstBytes[2].Equals("44") && arrFirstBytes[3].Equals("46"))
                    {
                        blnMagicValue = true;
                    }
                }
                catch (Exception e)
                {
                    this.ErrorMessage = e.Message;
                }
                finally
                {
                    fsFaxFile.Close();
                }
            }
            return blnMagicValue;
        }

        #endregion
    }
}
