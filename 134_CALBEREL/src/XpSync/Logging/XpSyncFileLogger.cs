/*
 * Writes log lines to a text file by handing a StreamWriter to the stream logger base, which does
 * all level filtering and formatting. Each constructor creates a new file in the default test
 * directory. If the path is empty or the file cannot be opened, the base receives null and every
 * later write is dropped without error. Close, Dispose and the finalizer all lead to the same
 * flush-and-close step, which swallows any exception.
 */
using CALBEREL.Atlas.Log;
using System.IO;

namespace CALBEREL.XpSync.Logging
{
    /// <summary>
    /// Logger that writes incremental logs into file.
    /// </summary>
    public class XpSyncFileLogger : XpSyncStreamLogger, IXpSyncLogEx
    {

        #region -- Ctor ---


        /// <summary>
        /// Ctor. Opens file with log level.
        /// </summary>
        public XpSyncFileLogger(ATLogLevel a_level)
            : base(CreateTextfile(), a_level)
        {

        }


        /// <summary>
        /// Ctor. Opens file.
        /// </summary>
        public XpSyncFileLogger()
            : base(CreateTextfile())
        {

        }

        ~XpSyncFileLogger()
        {
            // Collection without an explicit Dispose still runs the same Close path.
            Dispose();

        }


        #endregion

        #region -- Public methods ---


        /// <summary>
        /// Close.
        /// </summary>
        public void Dispose()
        {
            Close();
        }


        /// <summary>
        /// Close.
        /// </summary>
        public void Close()
        {
            try
            {
                if (OutStream != null)
                {
                    // Flush runs before Close so buffered text reaches the file; on a second call
                    // the writer is already closed, the call throws, and the empty catch absorbs
                    // it.
                    OutStream.Flush();
                    OutStream.Close();
                    OutStream.Dispose();
                }

            }
            catch
            {


            }

        }


        #endregion

        #region -- IXpSyncLogEx ---


        /// <see cref="IXpSyncLogEx.Clone"/>
        public IXpSyncLogEx Clone()
        {
            // Returning null means TryGetClone in XpSyncLogExtensions gives back null, not this
            // logger, for a file logger.
            return null;

        }

        /// <see cref="IXpSyncLogEx.WaitForFinish(string)"/>
        public void WaitForFinish(string a_msg)
        {

        }

        /// <see cref="IXpSyncLogEx.Open"/>
        public bool Open()
        {
            try
            {
                // Nothing is opened here; the file was already created during construction.
                return true;

            }
            catch
            {

            }
            return false;
        }


        #endregion

        #region -- Helper ---

        /// <summary>
        /// Flush logger.
        /// </summary>
        protected override bool Flush(TextWriter writer)
        {

            try
            {
                // Only a StreamWriter is flushed and any other writer is left alone; true is
                // returned even if the flush throws.
                var typedWriter = writer as StreamWriter;
                if (typedWriter != null)
                {
                    typedWriter.Flush();
                }
            }
            catch
            {


            }

            return true;
        }



        /// <summary>
        /// Creates file in the default test directory.
        /// </summary>
        protected static StreamWriter CreateTextfile()
        {
            // With counter 0 the name takes the form
            // EwsTest.ts<yyyy-MM-dd-HH-mm-ss><ms>.count0.xpsync.test.txt, placed under the temp
            // directory's test folder, or under ./ if that folder cannot be created.
            return CreateTextfile(XpSyncLogHelper.CreateTestFullpath("EwsTest"));
        }

        /// <summary>
        /// Creates file with given full path.
        /// </summary>
        protected static StreamWriter CreateTextfile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                // With append set to false, an existing file at the same path is truncated.
                return new StreamWriter(path: path, append: false);

            }
            catch
            {


            }

            return null;
        }



        #endregion
    }

}
