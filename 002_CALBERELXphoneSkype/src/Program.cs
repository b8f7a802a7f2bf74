using System;
using System.Windows.Forms;

namespace CALBEREL.Xphone.Skype
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form receives the raw arguments and drives the lookup and selection.
            Application.Run(new SelectPhoneNumberForm(args));
        }
    }
}
