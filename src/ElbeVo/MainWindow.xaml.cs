/*
 * Runs a borderless countdown-timer window whose remaining seconds are mirrored onto two displays:
 * the main_timer_screen in this window and a TimerScreen passed in by the caller. The add-time
 * buttons build up countdown_seconds and enable Start. Start then disables editing, collapses the
 * add-time area, and runs an async loop on the UI thread that counts down once per awaited second.
 * Pause, Resume and Stop do their work between those awaits by changing is_paused or
 * countdown_seconds, which the loop reads. When the loop ends, an ending dialog is shown, and the
 * layout, buttons and display styles are restored.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Effects;

namespace ElbeVo
{
    public partial class MainWindow : Window
    {
        bool is_running = false;
        /// <summary>
        /// Set by Pause and cleared by Resume; the countdown loop reads it before and after each
        /// one-second wait.
        /// </summary>
        bool is_paused = false;
        double timer_addtime_buttons_height;
        /// <summary>
        /// Window height recorded on load, with the add-time buttons visible; expand_section
        /// animates back to it.
        /// </summary>
        double expanded_window_height;

        /// <summary>
        /// Text box contents captured when Start is clicked and passed to the ending dialog.
        /// </summary>
        string task_name;
        /// <summary>
        /// Remaining seconds. It is shared by the add buttons, Reset, Stop and the countdown loop,
        /// which runs while this is above zero.
        /// </summary>
        int countdown_seconds = 0;

        /// <summary>
        /// Second display that gets the same time text, visibility and style calls as
        /// main_timer_screen.
        /// </summary>
        TimerScreen tray_timer_screen;

        /// <summary>
        /// Win32 index for a window class's style bits, and the class style flag that asks the
        /// system to draw a drop shadow.
        /// </summary>
        const int GCL_STYLE = -26;
        const int CS_DROPSHADOW = 0x00020000;
        [DllImport("user32.dll")]
        static extern int SetClassLong(IntPtr hwnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        static extern int GetClassLong(IntPtr hwnd, int nIndex);

        public MainWindow(TimerScreen _tray_timer_screen)
        {
            // The named XAML elements used below exist only after InitializeComponent, so
            // main_border can only be styled after this call.
            InitializeComponent();

            tray_timer_screen = _tray_timer_screen;

            var dropShadowEffect = new DropShadowEffect();
            dropShadowEffect.ShadowDepth = 15;
            dropShadowEffect.Direction = 240;
            dropShadowEffect.Opacity = 1;
            dropShadowEffect.BlurRadius = 15;
            dropShadowEffect.Color = Colors.Red;
            this.main_border.Effect = dropShadowEffect;

            // Heights are read in Loaded because ActualHeight stays zero until layout has run.
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.timer_addtime_buttons_height = this.MainWindow_Section_AddTime_Buttons.ActualHeight;
            // Kept as the target height for expand_section, so the window returns to its first
            // laid-out size.
            this.expanded_window_height = this.ActualHeight;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native handle exists from SourceInitialized on, which is why the class style is
            // changed here and not in the constructor.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            int classStyle = GetClassLong(hwnd, GCL_STYLE);
            // OR-ing into the current style keeps the class's other style bits and only adds the
            // shadow flag; the flag belongs to the window class, not to this single window.
            SetClassLong(hwnd, GCL_STYLE, classStyle | CS_DROPSHADOW);
        }

        private void collapse_section()
        {
            double addtime_buttons_height = MainWindow_Section_AddTime_Buttons.ActualHeight;
            double current_window_height = this.ActualHeight;
            // Example: a 400-pixel window with 120-pixel add-time buttons shrinks to 280 while the
            // controls below slide up by 120 pixels into the space the fading buttons leave.
            double target_window_height = current_window_height - addtime_buttons_height;

            Duration animationDuration = new Duration(TimeSpan.FromMilliseconds(500));

            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = animationDuration
            };
            // All three animations share one 500 ms duration, so the fade, the slide and the
            // shrink finish together.
            MainWindow_Section_AddTime_Buttons.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);

            DoubleAnimation moveUpAnimation = new DoubleAnimation
            {
                From = 0,
                To = -addtime_buttons_height,
                Duration = animationDuration
            };
            // The negative Y offset moves the controls up by exactly the button height, matching
            // the height lost by the window.
            MainWindow_Section_Controls_Transform.BeginAnimation(TranslateTransform.YProperty, moveUpAnimation);

            DoubleAnimation heightAnimation = new DoubleAnimation
            {
                From = current_window_height,
                To = target_window_height,
                Duration = animationDuration
            };
            this.BeginAnimation(Window.HeightProperty, heightAnimation);
        }

        private void expand_section()
        {
            Duration animationDuration = new Duration(TimeSpan.FromMilliseconds(500));
            // The offset starts at minus the current button height, which undoes the shift left by
            // collapse_section.
            double addtime_buttons_height = MainWindow_Section_AddTime_Buttons.ActualHeight;

            DoubleAnimation heightAnimation = new DoubleAnimation
            {
                From = this.ActualHeight,
                To = this.expanded_window_height,
                Duration = animationDuration
            };
            this.BeginAnimation(Window.HeightProperty, heightAnimation);

            DoubleAnimation moveDownAnimation = new DoubleAnimation
            {
                From = -addtime_buttons_height,
                To = 0,
                Duration = animationDuration
            };
            MainWindow_Section_Controls_Transform.BeginAnimation(TranslateTransform.YProperty, moveDownAnimation);

            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = animationDuration
            };
            MainWindow_Section_AddTime_Buttons.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);

            DoubleAnimation finalHeightAnimation = new DoubleAnimation
            {
                From = this.ActualHeight,
                To = this.expanded_window_height,
                Duration = animationDuration
            };
            // Starts a height animation toward expanded_window_height, the value recorded in
            // MainWindow_Loaded.
            this.BeginAnimation(Window.HeightProperty, finalHeightAnimation);
        }


        //title bar buttions
        private void btn_tb_min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btn_tb_close_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps the application's main window object alive; it does not close it.
            System.Windows.Application.Current.MainWindow.Hide();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are filtered out
            // here.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        //timer buttions
        private void update_countdown_timer()
        {
            TimeSpan time_span = TimeSpan.FromSeconds(countdown_seconds);
            // The hours are the total hours, at least two digits, so whole days are kept: 25 hours,
            // or 90000 s, shows as 25:00:00, and 3725 s as 01:02:05.
            string formatted_time = ((int) time_span.TotalHours).ToString("00") + time_span.ToString(@"\:mm\:ss");
            main_timer_screen.timer_set_time(formatted_time);
            // Both displays get the same string, so they always show the same remaining time.
            tray_timer_screen.timer_set_time(formatted_time);
        }

        /// <summary>
        /// Int16 is enough for every caller: the largest step, five hours, is 18000 seconds.
        /// Repeated clicks add up with no cap, and the hour field in update_countdown_timer grows
        /// past 24.
        /// </summary>
        private void btn_add_n_sec(Int16 seconds)
        {
            this.countdown_seconds += seconds;

            main_timer_screen.countdown_timer.Visibility = Visibility.Visible;
            // Makes the countdown text visible on both displays again, since Reset, Stop and the
            // end of a run hide it.
            tray_timer_screen.countdown_timer.Visibility = Visibility.Visible;
            update_countdown_timer();

            btn_start.IsEnabled = true;
            // Any added time makes Start usable, even after a Reset disabled it.
            btn_start.Style = (System.Windows.Style)FindResource("btn_start");
        }

        private void btn_add_1sec_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(1);
        }

        private void btn_add_5sec_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(5);
        }

        private void btn_add_10sec_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(10);
        }

        private void btn_add_30sec_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(30);
        }

        private void btn_add_1min_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(60);
        }

        private void btn_add_5min_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(60 * 5);
        }

        private void btn_add_10min_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(60 * 10);
        }

        private void btn_add_30min_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(60 * 30);
        }

        private void btn_add_1hr_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(60 * 60 * 1);
        }

        private void btn_add_2hrs_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(60 * 60 * 2);
        }

        private void btn_add_5hrs_Click(object sender, RoutedEventArgs e)
        {
            btn_add_n_sec(60 * 60 * 5);
        }

        private void btn_reset_Click(object sender, RoutedEventArgs e)
        {
            // Clearing to zero and hiding both countdown texts returns the displays to the state
            // they have before any time is added.
            this.countdown_seconds = 0;

            main_timer_screen.countdown_timer.Visibility = Visibility.Hidden;
            tray_timer_screen.countdown_timer.Visibility = Visibility.Hidden;
            update_countdown_timer();

            btn_start.IsEnabled = false;
            btn_start.Style = (System.Windows.Style)FindResource("btn_disabled");

            // Stop is also disabled, so Reset leaves only the add-time buttons usable.
            btn_stop.IsEnabled = false;
            btn_stop.Style = (System.Windows.Style)FindResource("btn_disabled");
        }

        private void task_textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            // When the box has focus, the placeholder text is removed so typing starts from an
            // empty box. Any other text stays as typed.
            if (task_textbox.IsFocused)
            {
                if (task_textbox.Text.Contains("Type the name of the task (optional)"))
                    task_textbox.Text = null;

                task_textbox.Style = (System.Windows.Style)FindResource("task_textbox_focused");
                return;
            }

            // Reached only if the event fires while the box is not focused; the placeholder and
            // its unfocused style are put back.
            task_textbox.Text = "Type the name of the task (optional)";
            task_textbox.Style = (System.Windows.Style)FindResource("task_textbox");
        }

        private void task_textbox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an empty box gets the placeholder back; typed text is kept when focus leaves.
            if (task_textbox.Text == "")
            {
                task_textbox.Text = "Type the name of the task (optional)";
                task_textbox.Style = (System.Windows.Style)FindResource("task_textbox");
            }
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown tunnels from the window first, so any click clears keyboard focus.
            // This makes the text box raise LostFocus and restore its placeholder if empty.
            Keyboard.ClearFocus();
        }

        //playback buttons

        private async void btn_start_Click(object sender, RoutedEventArgs e)
        {
            // Start is disabled further down before the first await, so a second click cannot
            // start a second loop while this one is waiting.
            if (!is_running)
            {
                // disable add time buttons
                btn_add_1sec.IsEnabled=false;
                btn_add_1sec.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_5sec.IsEnabled = false;
                btn_add_5sec.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_10sec.IsEnabled = false;
                btn_add_10sec.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_30sec.IsEnabled = false;
                btn_add_30sec.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_1min.IsEnabled = false;
                btn_add_1min.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_5min.IsEnabled = false;
                btn_add_5min.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_10min.IsEnabled = false;
                btn_add_10min.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_30min.IsEnabled = false;
                btn_add_30min.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_1hr.IsEnabled = false;
                btn_add_1hr.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_2hrs.IsEnabled = false;
                btn_add_2hrs.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_add_5hrs.IsEnabled = false;
                btn_add_5hrs.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_reset.IsEnabled = false;
                btn_reset.Style = (System.Windows.Style)FindResource("btn_disabled");

                task_textbox.IsEnabled= false;
                task_textbox.Style = (System.Windows.Style)FindResource("task_textbox_disabled");

                btn_start.IsEnabled = false;
                btn_start.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_resume.IsEnabled = false;
                btn_resume.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_pause.IsEnabled = true;
                btn_pause.Style = (System.Windows.Style)FindResource("btn_pause");

                btn_stop.IsEnabled = true;
                btn_stop.Style = (System.Windows.Style)FindResource("btn_stop");

                // Captured now because the text box is disabled until the run ends; the
                // placeholder check at the end reads the same text.
                task_name = task_textbox.Text;

                // Collapse
                collapse_section();

                // Change timer color
                main_timer_screen.timer_set_active();
                tray_timer_screen.timer_set_active();

                // Refreshes both displays with the starting value before the first one-second
                // wait.
                update_countdown_timer();

                while (countdown_seconds > 0)
                {
                    // While paused, the loop keeps waiting in one-second steps without counting
                    // down. It ends only once countdown_seconds is no longer above zero.
                    if (is_paused)
                    {
                        // Wait without decrementing
                        await Task.Delay(1000);
                    }
                    else
                    {
                        // The style is set on every tick, so a resume after timer_set_paused gets
                        // the right colour back. At 10 seconds or fewer the finishing style is
                        // used, above that the active one.
                        if (countdown_seconds <= 10)
                        {
                            main_timer_screen.timer_set_finishing();
                            tray_timer_screen.timer_set_finishing();
                        }
                        else
                        {
                            main_timer_screen.timer_set_active();
                            tray_timer_screen.timer_set_active();
                        }

                        // The await gives control back to the UI thread, so Pause, Resume and Stop
                        // clicks are handled during this wait.
                        await Task.Delay(1000);

                        if (!is_paused) // check again just in case user paused during delay
                        {
                            // A pause that lands during the wait skips this decrement, so that
                            // second is not counted.
                            countdown_seconds--;
                            update_countdown_timer();
                        }
                    }
                }
                Window1 timer_ended_window = new Window1();
                // If the box still holds the placeholder, no task name was typed and a fixed
                // message is shown instead.
                if (task_textbox.Text.Contains("Type the name of the task (optional)"))
                {
                    timer_ended_window.Task_Name = "Task name was not specified.";
                }
                else
                {
                    timer_ended_window.Task_Name = task_name;
                }
                // ShowDialog blocks until the ending window is closed, so the restore steps below
                // run only after it is dismissed.
                timer_ended_window.ShowDialog();

                // Sets the count to zero so the next added time starts from nothing.
                countdown_seconds = 0;
                // Restore
                expand_section();

                main_timer_screen.timer_set_normal();
                tray_timer_screen.timer_set_normal();

                task_textbox.IsEnabled = true;
                task_textbox.Style = (System.Windows.Style)FindResource("task_textbox");

                btn_stop.IsEnabled = false;
                btn_stop.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_pause.IsEnabled = false;
                btn_pause.Style = (System.Windows.Style)FindResource("btn_disabled");

                btn_resume.Visibility = Visibility.Collapsed;
                // Start replaces Resume in the same spot, since Pause may have swapped them.
                btn_start.Visibility = Visibility.Visible;

                main_timer_screen.countdown_timer.Visibility = Visibility.Hidden;
                tray_timer_screen.countdown_timer.Visibility = Visibility.Hidden;

                btn_add_1sec.IsEnabled = true;
                btn_add_1sec.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_5sec.IsEnabled = true;
                btn_add_5sec.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_10sec.IsEnabled = true;
                btn_add_10sec.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_30sec.IsEnabled = true;
                btn_add_30sec.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_1min.IsEnabled = true;
                btn_add_1min.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_5min.IsEnabled = true;
                btn_add_5min.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_10min.IsEnabled = true;
                btn_add_10min.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_30min.IsEnabled = true;
                btn_add_30min.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_1hr.IsEnabled = true;
                btn_add_1hr.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_2hrs.IsEnabled = true;
                btn_add_2hrs.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_add_5hrs.IsEnabled = true;
                btn_add_5hrs.Style = (System.Windows.Style)FindResource("btn_add_time");

                btn_reset.IsEnabled = true;
                // From here on the window is back in its editing state: add buttons, Reset and the
                // text box are usable, and Start waits for added time.
                btn_reset.Style = (System.Windows.Style)FindResource("btn_reset_time");
            }
        }

        private void btn_resume_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the flag lets the running loop count down again from its next tick.
            is_paused = false;


            main_timer_screen.flashing_text.Text = "";
            tray_timer_screen.flashing_text.Text = "";
            // The text is cleared before the storyboard is stopped, so no PAUSED label stays
            // behind on either display.
            stop_flashing();

            btn_resume.IsEnabled = false;
            btn_resume.Style = (System.Windows.Style)FindResource("btn_disabled");

            btn_pause.IsEnabled = true;
            btn_pause.Style = (System.Windows.Style)FindResource("btn_pause");

            btn_stop.IsEnabled = true;
            // Stop is enabled again; it was disabled while paused.
            btn_stop.Style = (System.Windows.Style)FindResource("btn_stop");
        }

        private void btn_stop_Click(object sender, RoutedEventArgs e)
        {
            // Setting the count to zero makes the loop in btn_start_Click end after its current
            // one-second wait. It then goes on to its end-of-timer steps, which show the ending
            // dialog and restore the layout.
            countdown_seconds = 0;

            main_timer_screen.countdown_timer.Visibility = Visibility.Hidden;
            tray_timer_screen.countdown_timer.Visibility = Visibility.Hidden;

            btn_stop.IsEnabled = false;
            btn_stop.Style = (System.Windows.Style)FindResource("btn_disabled");

            btn_pause.IsEnabled = false;
            btn_pause.Style = (System.Windows.Style)FindResource("btn_disabled");

            btn_resume.Visibility=Visibility.Collapsed;
            // Start is shown again in place of Resume, which Pause may have made visible.
            btn_start.Visibility=Visibility.Visible;

            main_timer_screen.timer_set_normal();
            tray_timer_screen.timer_set_normal();
        }

        private void btn_pause_Click(object sender, RoutedEventArgs e)
        {
            // The running loop sees this flag and stops counting down, but keeps waiting.
            is_paused = true;

            main_timer_screen.flashing_text.Text="PAUSED";
            tray_timer_screen.flashing_text.Text = "PAUSED";
            start_flashing();

            btn_resume.Visibility=Visibility.Visible;
            // Resume takes Start's place and uses Start's style, so the same spot restarts the
            // countdown.
            btn_start.Visibility = Visibility.Collapsed;

            btn_resume.IsEnabled = true;
            btn_resume.Style = (System.Windows.Style)FindResource("btn_start");

            btn_pause.IsEnabled = false;
            btn_pause.Style = (System.Windows.Style)FindResource("btn_disabled");

            // Stop is disabled while paused, so a run can only be stopped while it is counting.
            btn_stop.IsEnabled = false;
            btn_stop.Style = (System.Windows.Style)FindResource("btn_disabled");

            main_timer_screen.timer_set_paused();
            tray_timer_screen.timer_set_paused();
        }

        private void start_flashing()
        {
            // The storyboard is a resource, and the same instance is begun on both text blocks so
            // they flash together.
            var storyboard = (Storyboard)FindResource("flashing_text");

            main_timer_screen.flashing_text.Visibility = Visibility.Visible;
            tray_timer_screen.flashing_text.Visibility = Visibility.Visible;

            main_timer_screen.flashing_text.BeginStoryboard(storyboard);

            tray_timer_screen.flashing_text.BeginStoryboard(storyboard);
        }

        private void stop_flashing()
        {
            var storyboard = (Storyboard)FindResource("flashing_text");

            main_timer_screen.flashing_text.Visibility = Visibility.Collapsed;
            tray_timer_screen.flashing_text.Visibility = Visibility.Collapsed;

            // Stops the storyboard taken from the resources; the texts were collapsed just before.
            storyboard.Stop();
        }

        private void btn_about_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow about_window = new AboutWindow();
            // Manual startup location lets the Left and Top values set in the Loaded handler take
            // effect.
            about_window.WindowStartupLocation = WindowStartupLocation.Manual;
            about_window.Loaded += (s, eventArgs) =>
            {
                // Free space between this window's right edge and the work area's right edge;
                // ActualWidth of the about window is known only after it has loaded, hence the
                // handler.
                var distanceRight = SystemParameters.WorkArea.Right - (this.Left + this.ActualWidth);
                var distanceLeft = this.Left - SystemParameters.WorkArea.Left;

                // Right side if it fits, else left, else centred on this window. Example: work
                // area right edge 1920, this window at Left 1000 with width 400, and an about
                // window 300 wide: the right gap is 520, so Left becomes 1410, which leaves a
                // 10-pixel gap.
                if (distanceRight >= about_window.ActualWidth)
                {
                    about_window.Left = this.Left + this.ActualWidth + 10;
                }
                else if (distanceLeft >= about_window.ActualWidth)
                {
                    about_window.Left = this.Left - about_window.ActualWidth - 10;
                }
                else
                {
                    // Neither side has room, so the about window is centred horizontally over this
                    // window and overlaps it.
                    about_window.Left = this.Left + (this.ActualWidth - about_window.ActualWidth) / 2;
                }

                // Align vertically with MainWindow
                about_window.Top = this.Top;
            };
            // ShowDialog blocks input to this window until the about window is closed.
            about_window.ShowDialog();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
