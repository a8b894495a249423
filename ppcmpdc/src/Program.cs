using System;
using System.Windows.Forms;

namespace ppcmpdc
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // A missing or unreadable settings file is ignored so the app still starts with the
            // default settings.
            try
            {
                Settings.readFromFile();
            }
            catch (Exception)
            {
            }
            Application.Run(new MainForm1());
        }
    }
}
