using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ppcmpdc
{
    /// <summary>
    /// Launches the external player, then shows the parent form again after two seconds.
    /// </summary>
    class PlayerAppController
    {
        private static Process playerappProcess;
        private static Form parentForm;
        private static Timer timer;
        
        public static void startPlayerApp(Form parentForm) {
            PlayerAppController.parentForm = parentForm;
            // While the launched player still runs, later calls only replace the form to be shown.
            if(playerappProcess == null || playerappProcess.HasExited) {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = @"\Storage Card\Program Files\TCPMP\player.exe";
                psi.Arguments = @"\Storage Card\minta.mp3";
                psi.WorkingDirectory = Path.GetDirectoryName(@"\Storage Card\Program Files\TCPMP\player.exe");
                psi.UseShellExecute = false;
                playerappProcess = Process.Start(psi);
                timer = new Timer();
                timer.Interval = 2000;
                timer.Tick += new EventHandler(timer_Tick);
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// The reference is cleared even if CloseMainWindow throws (the player has exited already);
        /// afterwards startPlayerApp may launch a new process.
        /// </summary>
        public static void closePlayerApp() {
            if(playerappProcess != null) {
                try {
                    playerappProcess.CloseMainWindow();
                    playerappProcess = null;
                }
                catch {
                    playerappProcess = null;
                }
            }
        }
        
        /// <summary>
        /// The handler detaches itself, so the form is shown once per launch.
        /// </summary>
        private static void timer_Tick(object sender, EventArgs e) {
            parentForm.Show();
            timer.Tick -= new EventHandler(timer_Tick);
        }
    }
}
