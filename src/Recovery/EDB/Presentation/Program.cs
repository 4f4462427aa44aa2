/*
 * Entry point for the Windows Forms front end: it enables visual styles, then shows an alert and
 * exits if another process with the same name is running, and otherwise runs the Frmain form until
 * it closes.
 */
using System;
using System.Diagnostics;

namespace PrinoVex.Recovery.EDB.Presentation
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Any exception that reaches Main is swallowed, so the process ends without a message.
            try
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                if (CheckIfAppRunning())
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Message.PRODUCT_NAME, Message.ANOTHER_APP_RUNNING);
                }
                else
                {
                    System.Windows.Forms.Application.Run(new Frmain());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks whether another instance of the application is already running
        /// </summary>
        /// <returns></returns>
        private static bool CheckIfAppRunning()
        {
            try
            {
                // The list of same-named processes includes this one, so a count above one means
                // another copy is running. If enumeration fails, the method returns false and this
                // copy starts.
                string l_strProcessName = Process.GetCurrentProcess().ProcessName;
                Process[] l_arrProcesses = Process.GetProcessesByName(l_strProcessName);
                if (l_arrProcesses.Length > 1)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
