using CALBEREL.Atlas.DirectoryConnector;


namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Resource description holding only its type.
	/// </summary>
	public class DCResourceWS
	{
		///Type of Resorce
		public string Type;

		/// <summary>
		/// A parameterless constructor, so serializers can create instances.
		/// </summary>
		public DCResourceWS()
		{
		} //DCResourceWS
	} //DCResourceWS
} //Namespace
