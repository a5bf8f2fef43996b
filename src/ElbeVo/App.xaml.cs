/*
 * Starts the WPF application only when this process owns the single-instance mutex; otherwise the
 * SingleInstance constructor has already signalled the running process, and this one shuts down at
 * once. The first instance builds a tray icon whose context menu holds a half-scale TimerScreen,
 * then Open, a separator and Exit. It hands that same TimerScreen object to the MainWindow
 * constructor. Double-clicking the icon and choosing Open both lead to show_main_window, and
 * OnExit disposes the single-instance object and the tray icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElbeVo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private SingleInstance _single_instance;

        private Hardcodet.Wpf.TaskbarNotification.TaskbarIcon _tray_icon;
        private TimerScreen _tray_timer_screen;

        protected override void OnStartup(StartupEventArgs e)
        {
            // If there's no more than one instance of the application, open it, if not
            // tell the other instance to open, and close itself
            _single_instance = new SingleInstance("Obsanex.ElbeVo");
            // A later launch returns before base.OnStartup, so it never creates a tray icon or a
            // window of its own.
            if (!_single_instance.IsFirstInstance)
            {
                Shutdown();
                return;
            }

            base.OnStartup(e);
            _tray_icon = new Hardcodet.Wpf.TaskbarNotification.TaskbarIcon()
            {
                IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/icon.ico")),
                ToolTipText = "ElbeVo",
            };
            _tray_icon.TrayMouseDoubleClick += TrayIcon_TrayMouseDoubleClick;

            // The style selector lets the container that wraps the TimerScreen get a different
            // style from the plain menu items.
            ContextMenu cm = new ContextMenu()
            {
                Style = (Style) FindResource("DefaultContextMenuStyle"),
                ItemContainerStyleSelector = new TrayMenuItemStyleSelector(),
            };

            // Scaled to half size, with hit testing and focus off, so it acts only as a display
            // inside the tray menu.
            _tray_timer_screen = new TimerScreen()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                IsHitTestVisible = false,
                Focusable = false,
                LayoutTransform = new System.Windows.Media.ScaleTransform(0.5, 0.5),
            };

            // Open the main window
            MainWindow = new MainWindow(_tray_timer_screen);
            MainWindow.Show();

            // Add menu items
            var menu_open = new MenuItem()
            {
                Header = "Open",
                Style = (Style) FindResource("tray_menu_item"),
            };
            menu_open.Click += (d, _) =>
            {
                show_main_window();
            };

            var menu_exit = new MenuItem()
            {
                Header = "Exit",
                Style = (Style) FindResource("tray_menu_item"),
            };
            menu_exit.Click += (d, _) =>
            {
                Shutdown();
            };

            var separator = new Separator()
            {
                Style = (Style) FindResource("separator"),
            };

            // The order of adding sets the menu order: timer display on top, then Open, separator
            // and Exit.
            cm.Items.Add(_tray_timer_screen);
            cm.Items.Add(menu_open);
            cm.Items.Add(separator);
            cm.Items.Add(menu_exit);

            _tray_icon.ContextMenu = cm;
        }

        private void TrayIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            show_main_window();
        }

        private void show_main_window()
        {
            // Returns silently if no main window is set.
            if (MainWindow == null)
                return;
            
            // Show makes a hidden window visible, then a minimized one is restored, and Activate
            // brings it to the front.
            MainWindow.Show();
            MainWindow.WindowState = WindowState.Normal;
            MainWindow.Activate();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Free up any resources that might be in use
            if (_single_instance != null)
            {
                // Disposing releases the mutex, so a later launch can again become the first
                // instance.
                _single_instance.Dispose();
                _single_instance = null;
            }

            if (_tray_icon != null)
            {
                // Each field is set to null after disposal, so a second pass through OnExit skips
                // it.
                _tray_icon.Dispose();
                _tray_icon = null;
            }

            base.OnExit(e);
        }
    }
}
