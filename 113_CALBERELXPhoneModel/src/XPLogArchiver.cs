/*
 * Gathers recent log files from the per-user local application data log folder into a zip archive.
 * CreateZipFileAsync computes date strings for the last few workdays and empties a staging folder
 * under the log directory. It then copies each matching log file into that folder and adds the
 * copy to the archive. ClearZipFileAndDestinationDir removes the staging folder and the archive
 * afterwards. Source files are opened with shared read/write access, so logs that are still being
 * written can be collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Model
{
    public static class XPLogArchiver
    {
        public const string LogDirectory = @"CALBEREL\Log";

        private static string ApplicationPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public static string LogPath => Path.Combine(ApplicationPath, LogDirectory);

        public static string DestinationPath => Path.Combine( LogPath, "LogfileCollection" );

        /// <summary>
        /// Collect log files & create zip archive
        /// </summary>
        public static async Task<string> CreateZipFileAsync( int a_workDays = 3 )
        {
            var logFileDates = GetLogFileDates( a_workDays );
            // The archive name uses the first date in the list, which is always today's. A
            // repeated call on the same day therefore reuses the same path, and the old archive is
            // deleted first.
            string zipFilePath = DestinationPath + "_" + logFileDates[ 0 ] + ".zip";

            if ( File.Exists( zipFilePath ) )
            { 
                File.Delete(zipFilePath);
            }

            if ( !Directory.Exists( DestinationPath ) )
            {
                Directory.CreateDirectory( DestinationPath );
            }

            // Empties the staging folder so copies from an earlier run do not stay there next to
            // the new ones.
            ClearFolder( DestinationPath );

            using ( ZipArchive zip = ZipFile.Open( zipFilePath, ZipArchiveMode.Create ) )
            {
                await AddLogFilesToZip( logFileDates, zip );
            }

            return zipFilePath;
        }

        /// <summary>
        /// Clear zip archive & log files
        /// </summary>
        public static void ClearZipFileAndDestinationDir( string a_zipFilePath )
        {
            ClearFolder( DestinationPath );

            DirectoryInfo directoryInfo = new DirectoryInfo( DestinationPath );
            if ( directoryInfo.Exists )
            {
                directoryInfo.Delete();
            }

            if ( File.Exists( a_zipFilePath ) )
            {
                File.Delete( a_zipFilePath );
            }
        }

        private static async Task AddLogFilesToZip( List<string> a_logFileDates, ZipArchive a_zip )
        {
            foreach ( string filePath in Directory.EnumerateFiles( LogPath ) )
            {
                // The archive itself sits in the log folder, because DestinationPath plus the
                // suffix resolves inside LogPath. Skipping .zip files keeps it and older archives
                // out. A file is picked when its full path contains any of the date strings.
                if ( !filePath.EndsWith( ".zip" ) &&
                     a_logFileDates.Any( m => filePath.Contains( m ) ) )
                {
                    await AddLogFileToZip( a_zip, filePath );
                }
            }
        }

        private static async Task AddLogFileToZip( ZipArchive a_zip, string a_filePath )
        {
            string fileName = Path.GetFileName( a_filePath );
            string fileDestinationPath = Path.Combine( DestinationPath, fileName );
            await CopyFileToDestinationPathAsync( a_filePath, fileDestinationPath );

            try
            {
                // The staged copy is added rather than the live log. A failure is logged and that
                // file is left out, so the rest of the archive is still written.
                a_zip.CreateEntryFromFile( fileDestinationPath, fileName );
            }
            catch (Exception e)
            {
                XPLog.Main.ERROR(e);
            }
        }

        private static async Task CopyFileToDestinationPathAsync( string a_filePath, string a_fileDestinationPath )
        {
            using ( FileStream inputFile = new FileStream( a_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
            {
                using ( FileStream outputFile = new FileStream( a_fileDestinationPath, FileMode.Create ) )
                {
                    await inputFile.CopyToAsync( outputFile );
                }
            }
        }

        private static List<String> GetLogFileDates( int a_workDays )
        {
            DateTime today = DateTime.Now;
            List<string> fileDates = new List<string>();
            // The day counter drops only when the day reached after stepping back is a weekday, so
            // weekend days end up in the list. With 3 on a Monday, the list holds Monday, Sunday,
            // Saturday, Friday and Thursday, and then the counter reaches zero.
            while ( a_workDays > 0 )
            {
                fileDates.Add( $"{today.Year}_{today.Month:00}_{today.Day:00}" );
                today = today - TimeSpan.FromDays( 1 );

                if ( today.DayOfWeek != DayOfWeek.Saturday && today.DayOfWeek != DayOfWeek.Sunday )
                {
                    a_workDays--;
                }
            }

            return fileDates;
        }

        private static void ClearFolder( String a_folderPath )
        {
            DirectoryInfo fileDir = new DirectoryInfo( a_folderPath );
            foreach ( FileInfo file in fileDir.GetFiles() )
            {
                // FileInfo.Delete fails on read-only files, so the flag is cleared first.
                file.IsReadOnly = false;
                file.Delete();
            }
            foreach ( DirectoryInfo subdir in fileDir.GetDirectories() )
            {
                // Each subfolder is emptied first, because Delete without the recursive flag only
                // removes empty directories.
                ClearFolder( subdir.FullName );
                subdir.Delete();
            }
        }
    }
}
