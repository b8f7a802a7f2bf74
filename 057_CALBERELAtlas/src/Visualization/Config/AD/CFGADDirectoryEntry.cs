/*
 * Holds one directory entry with its child and parent items in a serializable form, and turns it
 * into a Telerik DirectoryItem for display. Children become bare file entries and parents become
 * empty directory entries.
 */
namespace CALBEREL.Atlas.Visualization.Config.AD
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.Serialization;
  using Telerik.Web.UI.Widgets;

  [DataContract]
  public class CFGADDirectoryEntry : CFGADDirectoryEntry_Item
  {
    /// <summary>
    /// Der Konstruktor für den Serializer
    /// </summary>
    public CFGADDirectoryEntry()
    {
      // Starting with empty lists lets ToDirectoryItem project them without null checks.
      Children = new List<CFGADDirectoryEntry_Item>();
      Parents = new List<CFGADDirectoryEntry_Item>();
    }

    public CFGADDirectoryEntry(string name, string path, List<CFGADDirectoryEntry_Item> parents, List<CFGADDirectoryEntry_Item> children)
      : base(name, path)
    {
      // The lists are stored as passed, not copied. Callers must pass non-null lists because
      // ToDirectoryItem enumerates both.
      Children = children;
      Parents = parents;
    }

    public DirectoryItem ToDirectoryItem()
    {
      // Path serves as both location and full path. Each child becomes a read-only FileItem with
      // only its name and size 0, and each parent becomes a read-only DirectoryItem with no
      // contents. Two children therefore yield two FileItems.
      var selectedDirEntry = new DirectoryItem(Name, Path, Path, string.Empty,
                             PathPermissions.Read,
                             Children.Select(c => new FileItem(c.Name, string.Empty, 0, string.Empty, string.Empty, string.Empty, PathPermissions.Read)).ToArray(),
                             Parents.Select(c => new DirectoryItem(c.Name, c.Path, c.Path, string.Empty, PathPermissions.Read, new FileItem[0], new DirectoryItem[0])).ToArray()
                             );
      return selectedDirEntry;
    }

    /// <summary>
    /// Liste der Unterobjekte des Objekts
    /// </summary>
    [DataMember]
    public List<CFGADDirectoryEntry_Item> Children { get; private set; }

    /// <summary>
    /// Liste der Oberobjekte des Objekts
    /// </summary>
    [DataMember]
    public List<CFGADDirectoryEntry_Item> Parents { get; private set; }
  }
}
