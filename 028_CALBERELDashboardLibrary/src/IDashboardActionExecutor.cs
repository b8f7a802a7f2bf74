/*
 * Runs an action string, optionally with data; only the timed overload returns a
 * DashboardActionExecutorResult.
 */
namespace CALBEREL.DashboardLibrary;

public interface IDashboardActionExecutor
{
    string ApplicationID { get; }
    string ActionID { get;}
    void Execute(string actionString);
    void Execute(string actionString, string data);
    DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds);
}
