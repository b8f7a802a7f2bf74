/*
 * Builds file paths inside the CALBEREL\Temp folder under the local application data folder and
 * creates that folder when needed. A name has the form "<prefix>_<id>.<extension>", so prefix
 * "abc", id 42 and "tiff" give "abc_42.tiff".
 */
using CALBEREL.XPhone.Model;
using System;
using System.IO;

namespace CALBEREL.XPhone.Classes
{
    public class UMFileStore
    {
        private CALBEREL.XPhone.Model.XPhoneClient m_xphoneClient;

        private const string SubDirProgram = "CALBEREL";
        private const string SubDirUm = "Temp";

        public UMFileStore(XPhoneClient a_xphoneClient)
        {
            this.m_xphoneClient = a_xphoneClient;
        }

        public string GetFullFilename(string a_prefix, long a_id, string a_fileExtension)
        {
            return Path.Combine(GetFullPathname(), $"{a_prefix}_{a_id}.{a_fileExtension}");
        }

        /// <summary>
        /// The existence check runs on every call, so a folder deleted between calls is created
        /// again.
        /// </summary>
        private string GetFullPathname()
        {
            var dirSpecial = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), SubDirProgram, SubDirUm);
            if(!System.IO.Directory.Exists(dirSpecial))
            {
                System.IO.Directory.CreateDirectory(dirSpecial);
            }
            return dirSpecial;            
        }
    }
}
