/*
 * Two write-only sinks, one for error text and one for debug text.
 */
namespace CALBEREL.Component.contracts.Logger
{
	public interface ILogger
	{
		void In_Error(string msg);
		void In_Debug(string msg);
	}
}
