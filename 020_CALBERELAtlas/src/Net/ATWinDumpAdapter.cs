/*
 * Holds an index, name, description and loopback flag. The constructor normalizes its input:
 * negative indexes become -1, blank names become "empty", and blank descriptions become empty
 * strings. ToString lists the four values as semicolon-separated pairs.
 */
namespace CALBEREL.Atlas.Net {
  public class ATWinDumpAdapter {

    public int Index { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }
    public bool IsLoopback { get; private set; }

    public ATWinDumpAdapter(int a_index, string a_name, string a_description, bool a_isLoopback) {
      Index = a_index < 0 ? -1 : a_index;
      Name = string.IsNullOrWhiteSpace(a_name) ? "empty" : a_name;
      Description = string.IsNullOrWhiteSpace(a_description) ? "" : a_description;
      IsLoopback = a_isLoopback;
    }

    public override string ToString() => $"Index:{Index}; IsLoopback:{IsLoopback}; Name:{Name}; Description:{Description}";
  }
}
