/*
 * A countdown display control whose elements come from XAML: a timer text, its background, a ghost
 * element and labels for hours, minutes and seconds. Callers set the text with timer_set_time and
 * switch the look with one of four state methods: normal, active, paused or finishing. Each state
 * method sets the Style of the same six elements from named resources, so a switch fully replaces
 * the look of the previous state. TrayMenuItemStyleSelector is the container style selector used
 * by the tray menu. It gives the menu item wrapping a TimerScreen a derived style with no
 * interaction and no spacing, and gives every other item the shared tray_menu_item style.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElbeVo
{
    /// <summary>
    /// Interaction logic for TimerScreen.xaml
    /// </summary>
    public partial class TimerScreen : UserControl
    {
        public TimerScreen()
        {
            // Loads the XAML and assigns the named element fields; it must run before any
            // timer_set_* call.
            InitializeComponent();
        }

        public void timer_set_time(string time)
        {
            // The string is shown as given, so the caller does all formatting.
            countdown_timer.Text = time;
        }

        public void timer_set_normal()
        {
            // FindResource throws if a key is missing, so every key used here must exist in the
            // reachable resources.
            countdown_timer.Style = (Style) FindResource("countdown_timer");
            countdown_timer_background.Style = (Style) FindResource("countdown_timer_background");
            countdown_label_hours.Style = (Style) FindResource("countdown_label");
            countdown_label_minutes.Style = (Style) FindResource("countdown_label");
            countdown_label_seconds.Style = (Style) FindResource("countdown_label");
            countdown_timer_ghost.Style = (Style) FindResource("countdown_timer_ghost");
        }

        public void timer_set_active()
        {
            // The key names take an _active suffix; the background key uses the short bg form, and
            // all three labels share one style.
            countdown_timer.Style = (Style) FindResource("countdown_timer_active");
            countdown_timer_background.Style = (Style) FindResource("countdown_timer_bg_active");
            countdown_label_hours.Style = (Style) FindResource("countdown_label_active");
            countdown_label_minutes.Style = (Style) FindResource("countdown_label_active");
            countdown_label_seconds.Style = (Style) FindResource("countdown_label_active");
            countdown_timer_ghost.Style = (Style) FindResource("countdown_timer_ghost_active");
        }

        public void timer_set_paused()
        {
            // The same layout of keys as the active state, with a _paused suffix.
            countdown_timer.Style = (Style) FindResource("countdown_timer_paused");
            countdown_timer_background.Style = (Style) FindResource("countdown_timer_bg_paused");
            countdown_label_hours.Style = (Style) FindResource("countdown_label_paused");
            countdown_label_minutes.Style = (Style) FindResource("countdown_label_paused");
            countdown_label_seconds.Style = (Style) FindResource("countdown_label_paused");
            countdown_timer_ghost.Style = (Style) FindResource("countdown_timer_ghost_paused");
        }

        public void timer_set_finishing()
        {
            // The same layout of keys again, with a _finishing suffix.
            countdown_timer.Style = (Style) FindResource("countdown_timer_finishing");
            countdown_timer_background.Style = (Style) FindResource("countdown_timer_bg_finishing");
            countdown_label_hours.Style = (Style) FindResource("countdown_label_finishing");
            countdown_label_minutes.Style = (Style) FindResource("countdown_label_finishing");
            countdown_label_seconds.Style = (Style) FindResource("countdown_label_finishing");
            countdown_timer_ghost.Style = (Style) FindResource("countdown_timer_ghost_finishing");
        }
    }

    /// <summary>
    /// Allows assigning a different style to menu items whose Header contains a TimerScreen object.
    /// </summary>
    public class TrayMenuItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            // A Menu wraps any item that is not a MenuItem or Separator in a generated MenuItem,
            // so this styles the wrapper whose Header is the TimerScreen.
            if (item is TimerScreen)
            {
                // Style to make it so that this item does not grow when a menu item is selected
                return new Style(typeof(MenuItem), System.Windows.Application.Current.FindResource("tray_menu_item") as Style)
                {
                    Setters =
                    {
                        // Must not be able to interact with the TimerScreen
                        new Setter(System.Windows.UIElement.IsHitTestVisibleProperty, false),
                        new Setter(System.Windows.UIElement.FocusableProperty, false),
                        // Removes the margin and padding from the menu item
                        new Setter(System.Windows.Controls.Control.PaddingProperty, new Thickness(0)),
                        new Setter(System.Windows.FrameworkElement.MarginProperty, new Thickness(0)),
                        // Removes what would remain from the background and border of a menu item
                        new Setter(System.Windows.Controls.Control.BackgroundProperty, System.Windows.Media.Brushes.Transparent),
                        new Setter(System.Windows.Controls.Control.BorderBrushProperty, System.Windows.Media.Brushes.Transparent),
                    }
                };
            }
            else
            {
                // Throws if the resource is missing, or if it is not a Style.
                return (Style) System.Windows.Application.Current.FindResource("tray_menu_item");
            }
        }
    }
}
