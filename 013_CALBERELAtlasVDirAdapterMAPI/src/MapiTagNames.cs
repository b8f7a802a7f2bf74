namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// MAPI property tags by name; a tag without a name here prints as its number.
	/// </summary>
	public enum MapiTagNames : uint
	{
		PR_NULL = MapiTags.NULL,
	}
}
