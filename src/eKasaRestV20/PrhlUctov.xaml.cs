/*
 * Code-behind for a window that only initializes its XAML components; its Loaded handler is empty,
 * so this code adds no behaviour on load.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for PrhlUctov.xaml
    /// </summary>
    public partial class PrhlUctov : Window
    {
        public PrhlUctov()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
          
        }
    }
}
