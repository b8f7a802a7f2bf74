/*
 * Loads a GraphMailboxList from an XML file, optionally deleting the file after a successful read.
 * The instance Read takes a per-instance lock and calls the static Read. The static Read checks
 * that the file exists, reads its text, and parses it with GraphMailboxList.FromXml. Every failure
 * along the way becomes a false or null result rather than an exception.
 */
using System;
using System.IO;

namespace CALBEREL.XPGraphAPILibrary.Tracing
{
    public class GraphMailboxReader
    {
        readonly object m_lock = new Object();

        public GraphMailboxReader()
        {
        }

        /// <summary>
        /// The lock only serializes calls made through the same reader instance. The static Read
        /// and Delete can still touch the same file from elsewhere. The file is deleted only when
        /// parsing succeeded, and a failed delete is ignored.
        /// </summary>
        public GraphMailboxList Read(string a_fullPath, bool a_deleteAfterRead)
        {
            lock (m_lock)
            {
                GraphMailboxList data;
                if (Read(a_fullPath, out data))
                {
                    if (a_deleteAfterRead)
                        Delete(a_fullPath);
                    return data;
                }
            }
            return null;
        }

        public static bool Read(string a_fullPath, out GraphMailboxList a_data)
        {
            try
            {
                if (!File.Exists(a_fullPath))
                {
                    a_data = null;
                    return false;
                }

                if (readFile(a_fullPath, out a_data))
                {
                    return true;
                }
            }
            catch
            {
            }

            a_data = null;
            return false;
        }

        public static bool Delete(string a_fullPath)
        {
            try
            {
                File.Delete(a_fullPath);
                return true;
            }
            catch
            {
            }

            return false;
        }

        #region Privates
        private static bool readFile(string a_fullPath, out GraphMailboxList a_data)
        {
            a_data = null;
            try
            {
                string xml;
                if (!readFile(a_fullPath, out xml)) return false;

                GraphMailboxList data = GraphMailboxList.FromXml(xml);
                if (data == null) return false;

                a_data = data;
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// An empty file counts as failure, so a zero-length file gives a null list rather than an
        /// empty one.
        /// </summary>
        private static bool readFile(string a_fullPath, out string a_data)
        {
            a_data = null;
            try
            {
                StreamReader streamReader = File.OpenText(a_fullPath);
                string data = streamReader.ReadToEnd();
                streamReader.Close();

                if (!string.IsNullOrEmpty(data))
                {
                    a_data = data;
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
        #endregion
    }
}
