using System.Windows;

namespace ElbeVo
{
    /// <summary>
    /// Interaction logic for Window1.xaml, the window shown when a countdown ends
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        public string Task_Name
        {
            get { return task_name_text.Text; }
            set { task_name_text.Text = value; }
        }
    }
}
