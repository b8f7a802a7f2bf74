/*
 * Read-only outcome of a timed execution: a StateKind of Ok, TimeOut or Error, plus response text,
 * both set by the constructor.
 */
namespace CALBEREL.DashboardLibrary; 

public class DashboardActionExecutorResult
{
    public enum StateKind
    {
        Ok = 0,
        TimeOut = 1,
        Error = 2,
    }

    public StateKind State { get; private set; }
    public string Response { get; private set; }

    public DashboardActionExecutorResult(StateKind state, string response)
    {
        this.State = state;
        this.Response = response;
    }
}
