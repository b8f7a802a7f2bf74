/*
 * Holds no enumerations; the class declares no members at all.
 */
namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	public class Enumerations
	{

}
}
