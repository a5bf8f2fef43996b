/*
 * Decides whether this process is the first running copy by trying to create a named mutex, and
 * lets later copies wake the first one through a named auto-reset event. The first instance
 * creates that event and starts a background thread that waits on it, passing ActivateMainWindow
 * to the UI dispatcher. A later instance only sets the event and reports IsFirstInstance as false.
 * Dispose sets the disposed flag before signalling the event, so the waiting thread wakes up, sees
 * the flag and ends, and only then are the handles released.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace ElbeVo
{
    public sealed class SingleInstance : IDisposable
    {
        private readonly Mutex _mutex;
        private readonly EventWaitHandle _activate_event;
        private readonly Thread _event_thread;
        private bool _is_first_instance;
        private bool _is_disposed;

        private const int SW_RESTORE = 9;

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        private static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "BringWindowToTop")]
        private static extern bool BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// Check if another instance of this program is already running.
        /// If another instance is found it will send up that instance and then this instance will shut down.
        /// </summary>
        /// <param name="applicationId">ID that identifies this program</param>
        public SingleInstance(string applicationId)
        {
            // For "Obsanex.ElbeVo" this gives "Obsanex.ElbeVo.Mutex" and
            // "Obsanex.ElbeVo.Activate", so every copy must pass the same id.
            string mutex_name = applicationId + ".Mutex";
            string event_name = applicationId + ".Activate";

            // With initiallyOwned true, the out flag is true only when this call created the
            // mutex, and then the calling thread owns it.
            _mutex = new Mutex(true, mutex_name, out _is_first_instance);

            if (!_is_first_instance)
            {
                try
                {
                    // OpenExisting throws when the event does not exist yet or no longer exists;
                    // the catch swallows that, and no activation happens.
                    using (EventWaitHandle waitHandle = EventWaitHandle.OpenExisting(event_name))
                        waitHandle.Set();
                }
                catch
                {
                    // Do nothing if event is not found
                }
            }
            else
            {
                // Auto-reset means each Set releases one WaitOne and then clears, so each later
                // launch causes one activation.
                _activate_event = new EventWaitHandle(false, EventResetMode.AutoReset, event_name);

                _event_thread = new Thread(WaitForActivation);
                // A background thread does not keep the process alive after the UI closes.
                _event_thread.IsBackground = true;
                _event_thread.Start();
            }
        }

        /// <summary>
        /// True if we are the first instance of the application.
        /// </summary>
        public bool IsFirstInstance => _is_first_instance;

        private void WaitForActivation()
        {
            while (!_is_disposed)
            {
                try
                {
                    // WaitOne blocks with no timeout, and any exception from the wait ends the
                    // loop.
                    if (_activate_event.WaitOne() == true)
                    {
                        // Tells a shutdown wake-up from Dispose apart from a real activation
                        // request.
                        if (_is_disposed == true)
                            break;

                        // The window must be touched on the UI thread, and this code runs on the
                        // worker thread, so the call is queued to the dispatcher.
                        Application.Current.Dispatcher.BeginInvoke(new Action(ActivateMainWindow));
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Activate main window.
        /// </summary>
        private static void ActivateMainWindow()
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow == null)
                return;

            // The WPF state is restored first. The Win32 calls below then cover a native window
            // that is still iconic or sits behind another process.
            if (mainWindow.WindowState == WindowState.Minimized)
                mainWindow.WindowState = WindowState.Normal;
            mainWindow.Show();

            var hWnd = new WindowInteropHelper(mainWindow).Handle;

            // The handle is zero when no native window exists yet; then only the WPF Activate
            // runs.
            if (hWnd != IntPtr.Zero)
            {
                if (IsIconic(hWnd))
                    ShowWindow(hWnd, SW_RESTORE);

                BringWindowToTop(hWnd);
                SetForegroundWindow(hWnd);
            }
            mainWindow.Activate();
        }

        /// <summary>
        /// Dispose this object
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call does nothing.
            if (_is_disposed == true)
                return;

            _is_disposed = true;

            // Only the first instance created the event and owns the mutex. A later instance just
            // closes its mutex handle.
            if (_is_first_instance == true)
            {
                try
                {
                    // Wakes WaitForActivation so its loop can see the disposed flag and stop.
                    _activate_event.Set();
                }
                catch (Exception)
                {
                    // Sometimes fails.
                }
                _activate_event.Dispose();
                // ReleaseMutex needs the calling thread to own the mutex. App creates and disposes
                // this object in OnStartup and OnExit.
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }
    }
}
