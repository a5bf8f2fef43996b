// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon, which NuGet does not serve here. It hands
// all the work on to H.NotifyIcon.Wpf's TaskbarIcon, the served fork with the same members.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        public TaskbarIcon()
        {
            // H.NotifyIcon creates the tray icon by itself only for a control in a visual tree,
            // and App creates this one in code. False leaves efficiency mode off, which would
            // hide the app.
            ForceCreate(false);
        }
    }
}
