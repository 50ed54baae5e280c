/*
 * Starts the application only if no other copy holds the named mutex. For the first instance, Main
 * sets Program.isService when an argument is "-service" and runs MainForm until it closes. For a
 * later instance, Main shows a message and brings the running copy's window to the front.
 * SingleProgramInstance creates the mutex in its constructor and gives up ownership on Dispose or
 * finalization. ErrorCode lists numeric result codes.
 */
namespace VNCWindowApp
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    internal static class Program
    {
        public static bool isService = false;

        [STAThread]
        private static void Main(string[] arg)
        {
            // The using block keeps the mutex owned for as long as Application.Run runs and
            // releases it when Main returns.
            using (SingleProgramInstance instance = new SingleProgramInstance("sadf23424sdfsdf"))
            {
                if (instance.IsSingleInstance)
                {
                    // The match is exact and case-sensitive; any argument equal to "-service" sets
                    // the flag.
                    foreach (string argument in arg)
                    {
                        if (argument == "-service")
                        {
                            Program.isService = true;
                        }
                    }
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm());
                }
                else
                {
                    MessageBox.Show("Another instance of the program running");
                    instance.RaiseOtherProcess();
                }
            }
        }
    }

    public class SingleProgramInstance : IDisposable
    {
        private bool _owned = false;
        private Mutex _processSync;
        private const int SW_RESTORE = 9;

        public SingleProgramInstance()
        {
            // The mutex is named after the assembly; with initiallyOwned true, _owned becomes true
            // only if this call created it, which also makes this thread its owner.
            this._processSync = new Mutex(true, Assembly.GetExecutingAssembly().GetName().Name, out this._owned);
        }

        public SingleProgramInstance(string identifier)
        {
            // Appending the identifier lets copies with the same assembly name but a different
            // identifier run side by side.
            this._processSync = new Mutex(true, Assembly.GetExecutingAssembly().GetName().Name + identifier, out this._owned);
        }

        ~SingleProgramInstance()
        {
            this.Release();
        }

        public void Dispose()
        {
            this.Release();
            // Release has already run, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        public bool IsSingleInstance
        {
            get
            {
                return this._owned;
            }
        }

        [DllImport("user32.dll", EntryPoint="SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint="ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll", EntryPoint="IsIconic")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Clearing _owned after releasing makes later calls do nothing, so Dispose followed by the
        /// finalizer does not release twice.
        /// </summary>
        private void Release()
        {
            if (this._owned)
            {
                this._processSync.ReleaseMutex();
                this._owned = false;
            }
        }

        /// <summary>
        /// Looks for processes whose name equals the assembly name and acts only on the first one
        /// whose Id differs from this process. A minimized window is restored with SW_RESTORE
        /// before being brought forward. If no other process matches, nothing happens.
        /// </summary>
        public void RaiseOtherProcess()
        {
            Process currentProcess = Process.GetCurrentProcess();
            string name = Assembly.GetExecutingAssembly().GetName().Name;
            Process[] runningProcs = Process.GetProcessesByName(name);
            foreach (Process process in runningProcs)
            {
                if (currentProcess.Id != process.Id)
                {
                    IntPtr window = process.MainWindowHandle;

                    if (IsIconic(window))
                    {
                        ShowWindowAsync(window, SW_RESTORE);
                    }
                    SetForegroundWindow(window);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// ERROR_NONE is 0; the license error is numbered 100, apart from the run of 1 to 5.
    /// </summary>
    internal enum ErrorCode
    {
        ERROR_NONE = 0,
        ERROR_INVALID_VALUE = 1,
        ERROR_CONNECTION_FAILED = 2,
        ERROR_HTTP_TUNNEL_ERROR = 3,
        ERROR_REQUEST_PENDING = 4,
        ERROR_REQUEST_FAIL = 5,
        ERROR_LICENSE_ERROR = 100
    }
}
