/*
 * Lets the user pick the ADMIN or ZLAVY account, type the new password twice and store it with
 * Functions.SetPWD. After a mismatch or a failed save the window stays open for another try, and
 * it closes only on success.
 */
using System;
using System.Windows;

namespace eKasaRestV20
{
    /// <summary>
    /// Zmena hesla ADMIN alebo ZLAVY v tabulke PWDS.
    /// </summary>
    public partial class ChangePWD : Window
    {
        public ChangePWD()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CBUS.Items.Add("ADMIN");
            CBUS.Items.Add("ZLAVY");
            CBUS.SelectedIndex = 0;
            PWD1.Focus();
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            // Window_Loaded selects the first entry, so an account is selected when the window
            // opens.
            string cUser = CBUS.SelectedItem.ToString();
            if (PWD1.Password != PWD2.Password)
            {
                MessageBox.Show("Heslá sa nezhodujú.");
            }
            else if (!Functions.SetPWD(cUser, PWD1.Password))
            {
                MessageBox.Show("Heslo sa nepodarilo uložiť (príliš dlhé heslo alebo chyba databázy).");
            }
            else
            {
                MessageBox.Show("Heslo " + cUser + " je zmenené.");
                Close();
            }
        }

        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
