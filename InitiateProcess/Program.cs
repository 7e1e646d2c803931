using System;
using System.Windows.Forms;

using CRMON;
using crmON.crmsvc_welsatia;

namespace InitiateProcess
{
    /// <summary>
    /// Standalone entry point. STAThread is needed for Windows Forms and COM interop.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CRMForm());
        }
    }
}
