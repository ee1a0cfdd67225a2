/*
 * Dialog for one receipt item. cOK is set to "N" on load and to "A" only by PBOK, so closing the
 * window any other way leaves "N" and GaltedorSaleWin adds no row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBTATRA
{
    public partial class GalteDorSaleWinAD : Window
    {
        public string cOK;
        public GalteDorSaleWinAD()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.NAZOV.Focus();
            cOK = "N";
        }
        private void PREDAJ_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool isDecimalDot = false;

            if (e.Text == ".")
            {
                if (!((TextBox)sender).Text.Contains("."))
                {
                    isDecimalDot = true;
                }
            }
            // Only the last character of the input is tested: a digit passes, and so does a dot
            // when the box holds none yet.
            if (!(char.IsDigit(e.Text, e.Text.Length - 1) || isDecimalDot))
            {
                e.Handled = true;
            }
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            cOK = "A";
            this.Close();
        }
    }
}
