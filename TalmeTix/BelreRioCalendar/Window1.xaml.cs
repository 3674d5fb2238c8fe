/*
 * A window whose constructor builds its XAML-defined content and attaches an empty Loaded handler.
 */
using System.Windows;

namespace BelreRioCalendar
{
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(Window1_Loaded);
        }
        void Window1_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
