using System.Security.Cryptography;
using System.Management;

namespace idvrapide2026
{
    static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();

            


            // Form1's constructor checks the licence and may end the process before the window is
            // shown.
            Application.Run(new Form1());
        }

    }
}
