// Stand-in for Telerik UI for ASP.NET AJAX (web control library, not served): the file-explorer items that
// 057's CFGFileSystemDirectory and CFGADDirectoryEntry build, holding what they are given.
using System;

namespace Telerik.Web.UI.Widgets
{
    [Flags]
    public enum PathPermissions { Read = 1 }

    public class FileItem
    {
        public FileItem(string a_name, string a_extension, long a_length, string a_location, string a_url, string a_tag, PathPermissions a_permissions)
        {
            Name = a_name;
            Extension = a_extension;
            Length = a_length;
            Location = a_location;
            Url = a_url;
            Tag = a_tag;
            Permissions = a_permissions;
        }

        public string Name { get; }
        public string Extension { get; }
        public long Length { get; }
        public string Location { get; }
        public string Url { get; }
        public string Tag { get; }
        public PathPermissions Permissions { get; }
    }

    public class DirectoryItem
    {
        public DirectoryItem(string a_name, string a_location, string a_fullPath, string a_tag, PathPermissions a_permissions, FileItem[] a_files, DirectoryItem[] a_directories)
        {
            Name = a_name;
            Location = a_location;
            FullPath = a_fullPath;
            Tag = a_tag;
            Permissions = a_permissions;
            Files = a_files;
            Directories = a_directories;
        }

        public string Name { get; }
        public string Location { get; }
        public string FullPath { get; }
        public string Tag { get; }
        public PathPermissions Permissions { get; }
        public FileItem[] Files { get; }
        public DirectoryItem[] Directories { get; }
    }
}
