/*
 * Lets the user type a value into ZLAVA or pick one from CBZL, and returns it through
 * Functions.gMessage when OK is pressed. gMessage is cleared on load, so closing the window any
 * other way leaves it empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for VstZlavaMan.xaml
    /// </summary>
    public partial class VstZlavaMan : Window
    {
        public VstZlavaMan()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This adds 91 entries, 5 to 95. Selecting index 0 fills ZLAVA with 5 through
            // CBZL_SelectionChanged.
            for (int i = 5; i<=95; i+=1)
            {
                CBZL.Items.Add(i.ToString());
            }
            CBZL.SelectedIndex = 0;

            Functions.gMessage = "";
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = ZLAVA.Text.Trim();
            Close();

        }

        /// <summary>
        /// Accepts a digit, or a "." only while the box has none yet, so at most one decimal point
        /// can be typed.
        /// </summary>
        private void ZLAVA_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool lBodka = false;
            if (e.Text == ".")
            {
                if (!((TextBox)sender).Text.Contains("."))
                    lBodka = true;
            }
            if (!(Char.IsDigit(e.Text, e.Text.Length-1) || lBodka))
                e.Handled = true;

        }

        private void CBZL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ZLAVA.Text= CBZL.SelectedValue.ToString();
        }
    }
}
