/*
 * The caller reads Functions.gMessage after the window closes. Because load clears it, closing
 * from the title bar also leaves it empty. An empty password confirmed with OK gives the same
 * empty result.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace eKasaRestV20
{
    /// <summary>
    /// Zadanie hesla: OK necha heslo v gMessage, Escape alebo Zrušiť prazdny gMessage.
    /// </summary>
    public partial class PWDInput : Window
    {
        public PWDInput()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = "";
            PWD.Focus();
        }

        /// <summary>
        /// PreviewKeyDown sees Enter and Escape before the password box handles them, so both keys
        /// work while the box has focus.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                PBOK_Click(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                PBEX_Click(sender, e);
            }
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = PWD.Password;
            Close();
        }

        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = "";
            Close();
        }
    }
}
