namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Marks an object that hands contact data to a command drop-down (given as its context).
	/// </summary>
	public interface IXPContactDataProvider
	{
	}
}
