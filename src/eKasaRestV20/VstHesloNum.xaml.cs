/*
 * A password prompt with a numeric keypad. Digit buttons append their caption to the PWD box. The
 * result goes back through Functions.gMessage, which is cleared on load, so any close other than
 * OK gives an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eKasaRestV20
{
    /// <summary>
    /// Zadanie hesla ciselnou klavesnicou: OK necha heslo v gMessage, Escape alebo Zrušiť prazdny gMessage.
    /// </summary>
    public partial class VstHesloNum : Window
    {
        public VstHesloNum()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = "";
            PWD.Focus();
        }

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

        private void PBCI_Click(object sender, RoutedEventArgs e)
        {
            // All digit buttons share this handler, and the button's Content is the text appended,
            // so a button showing "7" adds "7".
            PWD.Password += ((Button)sender).Content.ToString();
        }

        private void PBCL_Click(object sender, RoutedEventArgs e)
        {
            PWD.Clear();
        }

        private void PBBS_Click(object sender, RoutedEventArgs e)
        {
            if (PWD.Password.Length > 0)
            {
                // Drops the last character, e.g. "1234" becomes "123". An empty password is left
                // unchanged.
                PWD.Password = PWD.Password.Substring(0, PWD.Password.Length - 1);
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
