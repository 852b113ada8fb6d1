/*
 * Runs a tray-only Windows Forms app that starts a bundled signer executable as a child process.
 * Main creates the tray icon and exit menu, starts the process, then blocks in the message loop.
 * When the loop ends, it hides the icon and kills the process kept in the shared static field.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace IxleNo
{
    static class Program
    {
        private static NotifyIcon _trayIcon;
        /// <summary>
        /// StartWebApi sets this, and Main reads it to kill the child process at shutdown.
        /// </summary>
        private static Process _apiProcess;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using var f = new Form() { ShowInTaskbar = false, WindowState = FormWindowState.Minimized };

            _trayIcon = new NotifyIcon()
            {
                Icon = new Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.ico")),
                Text = "Garrotia Solutions - Plugin Ký Văn Bản",
                Visible = true,
                ContextMenuStrip = BuildContextMenu()
            };

            // Khởi động WebAPI
            StartWebApi();

            // With no main form, this returns only when Application.Exit runs from the tray menu.
            Application.Run();
            // Hiding the icon first keeps a stale icon from lingering in the tray after exit.
            _trayIcon.Visible = false;

            // Dừng WebAPI khi thoát
            _apiProcess?.Kill();
        }

        private static ContextMenuStrip BuildContextMenu()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add("Thoát", null, (_, __) => Application.Exit());
            return menu;
        }

        private static void StartWebApi()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string signerPath = Path.Combine(baseDir, "SignerApp", "LocalAPISignerOnlineGarrotia.exe");
            _apiProcess = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = signerPath,
                    CreateNoWindow = true
                }
            };
            // If the executable is missing, this throws before the message loop starts.
            _apiProcess.Start();
        }
    }
}
