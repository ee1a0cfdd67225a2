/*
 * Builds an on-screen keyboard at load, edits the TEXT box at its caret, and hands the result back
 * through Functions.gMessage. The incoming text is taken from gMessage, and gMessage is then
 * cleared, so any close other than OK leaves it empty. Every character key shares PBZN_Click,
 * which inserts the button's current caption, so switching case only has to change the captions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eKasaRestV20
{
    /// <summary>
    /// Klavesnica na obrazovke: otvori sa s textom z gMessage, OK v nom necha upraveny text,
    /// Escape alebo Zrušiť prazdny gMessage.
    /// </summary>
    public partial class VK : Window
    {
        /// <summary>
        /// False while the captions are upper case, as they are when built. PBAA_Click flips it.
        /// </summary>
        private bool lMale = false;

        public VK()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Riadky tlacidiel klavesnice
            foreach (string cRiadok in new string[] { "1234567890", "QWERTZUIOP", "ASDFGHJKL", "YXCVBNM,.-", "ÁÄČĎÉÍĽĹŇ", "ÓÔŔŠŤÚÝŽ/" })
            {
                StackPanel oRiadok = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
                foreach (char cZnak in cRiadok)
                {
                    // Not focusable, so clicking a key does not take keyboard focus away from
                    // TEXT.
                    Button oPB = new Button { Content = cZnak.ToString(), Width = 60, Height = 50, Margin = new Thickness(2), FontSize = 18, Focusable = false };
                    oPB.Click += PBZN_Click;
                    oRiadok.Children.Add(oPB);
                }
                KLAV.Children.Add(oRiadok);
            }
            TEXT.Text = Functions.gMessage;
            Functions.gMessage = "";
            TEXT.Focus();
            // Puts the caret at the end so typed characters append, e.g. "Pivo" gives caret 4.
            TEXT.CaretIndex = TEXT.Text.Length;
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

        private void Vloz(string cZnak)
        {
            int nPoz = TEXT.CaretIndex;
            // Inserts at the caret and moves the caret past the inserted text. For example, "ab"
            // with caret 1 plus "X" gives "aXb" with caret 2.
            TEXT.Text = TEXT.Text.Insert(nPoz, cZnak);
            TEXT.CaretIndex = nPoz + cZnak.Length;
        }

        private void PBZN_Click(object sender, RoutedEventArgs e)
        {
            Vloz(((Button)sender).Content.ToString());
        }

        private void PBSP_Click(object sender, RoutedEventArgs e)
        {
            Vloz(" ");
        }

        private void PBBS_Click(object sender, RoutedEventArgs e)
        {
            int nPoz = TEXT.CaretIndex;
            if (nPoz > 0)
            {
                // Deletes the character left of the caret. At position 0 nothing happens.
                TEXT.Text = TEXT.Text.Remove(nPoz - 1, 1);
                TEXT.CaretIndex = nPoz - 1;
            }
        }

        // Prepne velke a male pismena
        private void PBAA_Click(object sender, RoutedEventArgs e)
        {
            lMale = !lMale;
            foreach (StackPanel oRiadok in KLAV.Children)
            {
                foreach (Button oPB in oRiadok.Children)
                {
                    // Each caption is recomputed from its current text, so Á becomes á and back
                    // again. Characters without case, such as digits, ",", "." and "/", stay as
                    // they are.
                    oPB.Content = lMale ? oPB.Content.ToString().ToLower() : oPB.Content.ToString().ToUpper();
                }
            }
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = TEXT.Text;
            Close();
        }

        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = "";
            Close();
        }
    }
}
