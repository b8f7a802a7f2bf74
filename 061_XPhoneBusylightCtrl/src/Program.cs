using System;
using System.Windows.Forms;
using XPhoneBusylightCtrl.Properties;
using System.Threading;
using Busylight;

namespace XPhoneBusylightCtrl
{
    static class Program
    {
        static Mutex _m = default(Mutex);
        static bool IsSingleInstance()
        {
            bool bIsFirst = false;
            try
            {
                //try to access the named mutex, at most 1 milisec
                _m = new System.Threading.Mutex(true, "XPHONEBL");
                bIsFirst = _m.WaitOne(1, false);
            }
            catch (AbandonedMutexException)
            {
                // The former owner ended without releasing it; this process now owns the mutex.
                bIsFirst = true;
            }
            return bIsFirst;
        }
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool bFirstInstance = IsSingleInstance();
            string cmdLine = "";
            if (args.Length == 0)
            {
                // prepare initial lamp state
                cmdLine = "BUSYLIGHT=check";
            }
            foreach (var arg in args)
            {
                // Args "BUSYLIGHT=red" and "SND=Funky" become "BUSYLIGHT=red;SND=Funky;".
                cmdLine += arg + ";";
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            BusylightControlForm form= new BusylightControlForm(bFirstInstance,cmdLine);
            try
            {
                Application.Run(form);
            }
            finally
            {
                //this will be last statement before exiting. Release the mutex. Not critical (GC will do it anyway) but here for clarity reasons.
                try
                {
                    // Later instances never own the mutex, so this throws and is ignored.
                    _m.ReleaseMutex();
                }
                catch (Exception)
                {
                }
            }
        }
  
    }
}
