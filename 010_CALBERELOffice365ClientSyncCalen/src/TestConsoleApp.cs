/*
 * Console test application whose lifecycle hooks do nothing and report success; AllocConsole shows
 * the console window and prints how to stop the process.
 */
using CALBEREL.Office365.ClientSync.Calendar.Output;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    class TestConsoleApp : ConsoleEventApp
    {
        public override bool Initialize(string[] args)
        {
            return true;
        }

        public override bool Close()
        {
            return true;
        }

        static public void AllocConsole()
        {
            O365ConsoleHelper.ShowConsoleWindow();

            System.Console.WriteLine("Exit system with external CTRL-C, or process kill, or shutdown...");
            System.Console.WriteLine();
        }
    }
}
