/*
 * Collects a name and an optional maximum sum for a new personal account and inserts one row into
 * OSUCTYZ. Both keyboard buttons swap text with VK through the shared Functions.gMessage: they
 * store the field's text before ShowDialog and read the result back afterwards. PBOK validates the
 * name, derives the account's table name from it and stores that name in NAZTAB. On success it
 * sets gMessage to "A" and closes, and VyberOU.PBNO_Click reloads its list on that value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for NovyOU.xaml
    /// </summary>
    public partial class NovyOU : Window
    {
        public NovyOU()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NAZOV.Text = "";
            MAXS.Text = "";
        }

        private  void PBKL1_Click(object sender, RoutedEventArgs e)
        {
            string snazov = "";

            Functions.gMessage = NAZOV.Text.Trim();
            VK okno = new VK();
            okno.ShowDialog();
            if (Functions.gMessage.Trim().Length>0)
            {
                snazov = Functions.gMessage.Trim();
                // The name is cut to its first 15 characters, so "Novak Jan Stolik 4" (18
                // characters) becomes "Novak Jan Stoli".
                if (snazov.Trim().Length > 15) snazov = snazov.Substring(0, 15);
                NAZOV.Text = snazov;
            }
        }

        private void PBKL2_Click(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = MAXS.Text.Trim();
            VK okno = new VK();
            okno.ShowDialog();
            if (Functions.gMessage.Trim().Length > 0)
            {
                MAXS.Text = Functions.gMessage;
            }
            else
            {
                // An empty result writes "0", so MAXS is never left empty after this button.
                MAXS.Text = "0";
            }
        }
        /// <summary>
        /// Accepts input only when its last character is a digit, or when it is a dot and the box
        /// has no dot yet; any other input is swallowed by setting e.Handled. For example, with
        /// "12.5" in the box a second "." is blocked.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool lBodka = false;
            if (e.Text == ".")
            {
                if (!((TextBox)sender).Text.Contains("."))
                {
                    lBodka = true;
                }
            }
            if (!(Char.IsDigit(e.Text, e.Text.Length - 1) | lBodka))
                e.Handled = true;

        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string sdatum = Functions.DTOCW(DateTime.Today);
            string sMaxs = "";
            string sNaztab = "";
            if (NAZOV.Text.Trim().Length > 4)
            {
                sNaztab = NAZOV.Text.Trim();
                // Spaces, dots, commas and apostrophes become underscores, so "Jan Novak" gives
                // NAZTAB "Jan_Novak". Because every apostrophe is replaced, the table name can go
                // into the quoted literal unescaped.
                sNaztab = sNaztab.Replace(" ", "_");
                sNaztab = sNaztab.Replace(".", "_");
                sNaztab = sNaztab.Replace(",", "_");
                sNaztab = sNaztab.Replace("'", "_");
                if (MAXS.Text.Length == 0)
                {
                    sMaxs = "0";
                }
                else
                {
                    sMaxs = MAXS.Text.Trim();
                }
                decimal deMaxs;
                // Allows digits with one invariant decimal point only: "12.50" is kept as typed,
                // while "12,50" or "-5" fall back to "0". sMaxs is inserted as a bare numeric
                // literal, so it must have parsed.
                if (!decimal.TryParse(sMaxs, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out deMaxs))
                {
                    sMaxs = "0";
                }
                string sVet = "INSERT INTO OSUCTYZ (DATOTV,NAZOV,NAZTAB,SUMA,SUMAUCT,MAXSUMA) VALUES ('" +
                  sdatum + "','" + NAZOV.Text.Trim().Replace("'", "''") + "','" + sNaztab + "',0,0," + sMaxs + ")";
                Functions.gSQL.MSQ(sVet);
                // "A" is the value the calling window checks to decide whether to reload its
                // account list.
                Functions.gMessage = "A";
                this.Close();
            }
            else
            {
                // Names of four or fewer characters after trimming are rejected, and the window
                // stays open.
                MessageBox.Show("Nespravny nazov - nazov musi obsahovat minimalne 5 znakov.");
            }

        }



    }
}
