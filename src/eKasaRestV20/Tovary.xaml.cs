/*
 * Lists the products of table TOVAR for the product group chosen in TSK, and adds, edits, deletes
 * and re-prices them. TSK holds strings of the form "KOD NAZOV" read from table TSK, and the group
 * code is taken from their first two characters. If TSK is missing on load, the TovSkup window is
 * opened first; TOVAR is created through ZalTab whenever it is missing. OK validates the fields,
 * normalizes the numbers through TryCislo, and then inserts or updates a product. PBND and PBND1
 * overwrite DAKO for every product or for one group, using the value chosen with the R20, R10 and
 * R00 radio buttons.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Data;
using System.Globalization;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for Tovary.xaml
    /// </summary>
    public partial class Tovary : Window
    {
        /// <summary>
        /// Suffix appended to some TOVAR and TSK table names; Window_Loaded sets it to an empty
        /// string.
        /// </summary>
        protected string xRok;

        public Tovary()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            xRok = "";
            // Called before any Functions.gSQL query in this window.
            Functions.InitAccgSQL();

            // ak nien se vytvori a spusti tovarove skupiny
            if (Functions.gSQL.IsTable("TSK" + xRok) == false)
            {
                // TovSkup runs modally, and its own Window_Loaded creates TSK, so NacitajTSK can
                // query the table afterwards.
                MessageBox.Show("Nie sú vytvorené tovarové skupiny.");
                TovSkup tSkup = new TovSkup();
                tSkup.ShowDialog();
            }

            NacitajTSK();

        }

        private void NacitajTSK()
        {
            DataTable TabTsk = Functions.gSQL.MSD("SELECT KOD,NAZOV FROM TSK" + xRok + " ORDER BY KOD");
            TSK.Items.Clear();
            foreach (DataRow dRow in TabTsk.Rows)
            {
                // For example, a group with KOD "05" and NAZOV "Napoje" becomes "05 Napoje", and
                // Substring(0, 2) later gives back "05".
                TSK.Items.Add(dRow["KOD"].ToString() + " " + dRow["NAZOV"].ToString());
            }
            // Selecting the first group can raise TSK_SelectionChanged, which also loads that
            // group's products.
            TSK.SelectedIndex = 0;

            if (Functions.gSQL.IsTable("TOVAR" + xRok) == false)
            {
                Functions.gSQL.ZalTab("TOVAR" + xRok, Functions.StructTovar(), true);
            }
            NacitajTov();

            MDisable();
        }

        private void PBTSK_Click(object sender, RoutedEventArgs e)
        {
            TovSkup tSkup = new TovSkup();
            tSkup.ShowDialog();
            // Groups may have been edited in the dialog, so the list and the products are
            // reloaded.
            NacitajTSK();
        }

        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            TOSK.Text = TSK.SelectedValue.ToString().Substring(0, 2).Trim();
            // An empty ID makes PBOK_Click insert a new product.
            ID.Text = "";
            Menable();
            KOD.Focus();
        }

        private void PBOP_Click(object sender, RoutedEventArgs e)
        {
            string xid = Functions.BXSW(B1, "ID");
            if (xid.Length == 0) return;

            KOD.IsEnabled = false;
            ID.Text = xid;
            TOSK.Text = TSK.SelectedValue.ToString().Substring(0, 2);
            KOD.Text = Functions.BXSW(B1, "KOD");
            NAZOV.Text = Functions.BXSW(B1, "NAZOV");
            // Decimal commas are turned into points, because PREDAJ_PreviewTextInput lets a point
            // through but not a comma.
            PREDAJ.Text = Functions.BXSW(B1, "PREDAJ").Replace(",", ".");
            DAKO.Text = Functions.BXSW(B1, "DAKO").Replace(",", ".");

            if (Functions.BXSW(B1, "NADISP") == "A")
            {
                CBNADISP.IsChecked = true;
            }
            else
            {
                CBNADISP.IsChecked = false;
            }

            // ZLAVA "N" maps to a checked CBBZ; PBOK_Click writes "N" back when CBBZ is checked
            // and an empty string otherwise.
            if (Functions.BXSW(B1, "ZLAVA") == "N")
            {
                CBBZ.IsChecked = true;
            }
            else
            {
                CBBZ.IsChecked = false;
            }

            Menable();
            NAZOV.Focus();
        }

        private void PBDE_Click(object sender, RoutedEventArgs e)
        {
            string xid = "";

            xid = Functions.BXSW(B1, "ID");
            if (xid == string.Empty) return;

            if (Functions.TextBoxAN("Polozka...", "Skutočne schece vymazať položku " + Functions.BXSW(B1, "NAZOV").Trim() + " ?") == "Ano")
            {
                Functions.gSQL.MSQ("DELETE FROM TOVAR WHERE ID=" + xid);
                NacitajTov();
            }
        }

        private void PBST_Click(object sender, RoutedEventArgs e)
        {
            MDisable();
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string xid = ID.Text.Trim();
            string xsql = "";
            string xNadisp = "N";
            string xKOD = "";
            string xZLAVA = "";

            // An empty KOD or NAZOV just moves focus to that field, with no message.
            if (KOD.Text.Trim() == string.Empty) { KOD.Focus(); return; }
            if (NAZOV.Text.Trim() == string.Empty) { NAZOV.Focus(); return; }
            string xPredaj;
            string xDako;
            // Each number must parse; the normalized text is what goes into the SQL.
            if (!TryCislo(PREDAJ.Text, out xPredaj)) { PREDAJ.Focus(); return; }
            if (!TryCislo(DAKO.Text, out xDako)) { DAKO.Focus(); return; }
            DataTable Tabx;

            if (xid.Length == 0)
            {
                // "0" is prefixed to KOD and passed to Functions.Right with length 2. The result
                // is written back to KOD.Text, so the duplicate check and the INSERT both use it.
                xKOD = Functions.Right("0" + KOD.Text.Trim(), 2);
                KOD.Text = xKOD;

                // The duplicate check runs only for new products and matches both the group (TOSK)
                // and KOD. An edited product keeps its KOD because the field is disabled.
                xsql = "SELECT TOSK,KOD,NAZOV FROM TOVAR WHERE TOSK='" + TOSK.Text.Trim() + "' AND KOD='" + KOD.Text.Trim().Replace("'", "''") + "'";
                Tabx = Functions.gSQL.MSD(xsql);
                if (Tabx.Rows.Count > 0)
                {
                    MessageBox.Show("KOD " + KOD.Text.Trim() + " je už v skupine " + TOSK.Text.Trim() + " zaradený, zadajte iný.");
                    return;
                }
            }

            if (CBNADISP.IsChecked == true)
            {
                xNadisp = "A";
            }
            else
            {
                xNadisp = "N";
            }

            if (CBBZ.IsChecked == true)
            {
                xZLAVA = "N";
            }
            else
            {
                xZLAVA = "";
            }

            if (xid.Length > 0)
            {
            xsql = "UPDATE TOVAR" + xRok + " SET NAZOV='" + NAZOV.Text.Trim().Replace("'", "''") + "', PREDAJ=" + xPredaj + ",DAKO=" + xDako + ",NADISP='" + xNadisp + "',ZLAVA='" + xZLAVA + "'  WHERE ID=" + xid;
        }
            else
            {
            xsql = "INSERT INTO TOVAR (TOSK,KOD,NAZOV,PREDAJ,DAKO,NADISP,ZLAVA) VALUES ('" + TOSK.Text.Trim() + "','" + KOD.Text.Trim().Replace("'", "''") + "','" + NAZOV.Text.Trim().Replace("'", "''") + "'," + xPredaj + "," + xDako + ",'" + xNadisp + "','" + xZLAVA + "')";
        }
            Functions.gSQL.MSQ(xsql);
            NacitajTov();
            MDisable();
        }

        /// <summary>
        /// Turns commas into points and parses with the invariant culture, allowing one decimal
        /// point, a leading sign and surrounding spaces. Thousands separators are not allowed, so
        /// "1,234.5" becomes "1.234.5" and fails, and so does empty text. On success the decimal is
        /// returned in invariant form, keeping its scale: " 2,50" gives "2.50".
        /// </summary>
        private static bool TryCislo(string text, out string cislo)
        {
            decimal d;
            if (decimal.TryParse(text.Replace(",", "."), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out d))
            {
                cislo = d.ToString(CultureInfo.InvariantCulture);
                return true;
            }
            cislo = "";
            return false;
        }

        private void NacitajTov()
        {
            string xSkup = "";

            // With no groups, the method returns before Substring is called on a missing
            // selection.
            if (TSK.Items.Count == 0)
            {
                MessageBox.Show("Nie su vytvorene tovarove skupiny.");
                return;
            }

            // The first two characters are taken without Trim, unlike in PBAD_Click.
            xSkup = TSK.SelectedValue.ToString().Substring(0, 2);

            if (Functions.gSQL.IsTable("TOVAR" + xRok) == false)
            {
                Functions.gSQL.ZalTab("TOVAR" + xRok, Functions.StructTovar(), true);
            }
            B1.ItemsSource = Functions.gSQL.MSD("SELECT ID,KOD,NAZOV,PREDAJ,DAKO,NADISP,ZLAVA FROM TOVAR" + xRok + " WHERE TOSK='" + xSkup + "' ORDER BY KOD").DefaultView;

            Functions.SetHeader(B1);
            // These indexes follow the SELECT column order ID, KOD, NAZOV, PREDAJ, DAKO, NADISP,
            // ZLAVA. They override what SetHeader set, and ZLAVA (index 6) keeps SetHeader's
            // header.
            B1.Columns[0].Header = " Id";
            B1.Columns[0].Width = 40;
            B1.Columns[1].Header = " Kod";
            B1.Columns[1].Width = 40;
            B1.Columns[2].Header = " Nazov";
            B1.Columns[2].Width = 160;
            B1.Columns[3].Header = " Predaj";
            B1.Columns[3].Width = 70;
            B1.Columns[4].Header = " DaKo";
            B1.Columns[4].Width = 70;
            B1.Columns[5].Header = " D";
            B1.Columns[5].Width = 20;
        }

        private void TSK_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, for example by Items.Clear in
            // NacitajTSK, and then there is no item to read.
            if (TSK.SelectedIndex > -1)
            {
                NacitajTov();
                TOSK.Text = TSK.SelectedValue.ToString().Substring(0, 2).Trim();
                // Substring(2) keeps the space after the code. The name is cut to 20 characters
                // for the button label.
                string xnazov = TSK.SelectedValue.ToString().Substring(2);
                if (xnazov.Length > 20) xnazov = xnazov.Substring(0, 20);
                PBND1.Content = "Zapisat iba [" + xnazov + "]";
                Functions.DoEvents();
            }
        }

        private void MDisable()
        {
            ID.Text = "";
            TOSK.Text = "";
            KOD.Text = "";
            NAZOV.Text = "";
            // Default values shown while the form is locked: PREDAJ "1" and DAKO "1.0".
            PREDAJ.Text = "1";
            DAKO.Text = "1.0";

            CBNADISP.IsChecked = false;
            KOD.IsEnabled = false;
            NAZOV.IsEnabled = false;
            CBNADISP.IsEnabled = false;
            PREDAJ.IsEnabled = false;
            DAKO.IsEnabled = false;
            PBST.IsEnabled = false;
            PBOK.IsEnabled = false;
        }

        private void Menable()
        {
            KOD.IsEnabled = true;
            NAZOV.IsEnabled = true;
            CBNADISP.IsEnabled = true;
            PREDAJ.IsEnabled = true;
            DAKO.IsEnabled = true;
            PBST.IsEnabled = true;
            PBOK.IsEnabled = true;
        }

        private void PREDAJ_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            bool lBodka = false;
            // A point is accepted only if the TextBox has none yet, so "12.5" can be typed but a
            // second point is rejected. Any non-digit other than that point cancels the input.
            if (e.Text == ".")
            {
                if (!((TextBox)sender).Text.Contains("."))
                    lBodka = true;
            }
            if (!(char.IsDigit(e.Text, e.Text.Length - 1) || lBodka))
                e.Handled = true;
        }

        private void PBND_Click(object sender, RoutedEventArgs e)
        {
            string xdaKo = "";

            // The checks run in order, so if more than one were checked, the last match (R00)
            // would win. If none is checked, xdaKo stays empty and the message is shown.
            if (R20.IsChecked == true)
            {
                xdaKo = "1.2";
            }
            if (R10.IsChecked == true)
            {
                xdaKo = "1.1";
            }
            if (R00.IsChecked == true)
            {
                xdaKo = "1";
            }
            if (xdaKo != string.Empty)
            {
                // The UPDATE has no WHERE clause, so DAKO changes for every product in TOVAR. For
                // example, R10 sends "UPDATE TOVAR SET DAKO=1.1".
                Functions.gSQL.MSQ("UPDATE TOVAR SET DAKO=" + xdaKo);
                NacitajTov();
            }
            else
            {
                MessageBox.Show("Nie je vybrana DPH");
            }
        }

        private void PBND1_Click(object sender, RoutedEventArgs e)
        {
            // An empty B1 means the selected group has no products to re-price.
            if (B1.Items.Count == 0)
            {
                MessageBox.Show("Nie je vybarana tovarova skupina.");
                return;
            }

            string xdaKo = "";

            if (R20.IsChecked == true)
            {
                xdaKo = "1.2";
            }
            if (R10.IsChecked == true)
            {
                xdaKo = "1.1";
            }
            if (R00.IsChecked == true)
            {
                xdaKo = "1";
            }
            if (xdaKo != string.Empty)
            {
                string xskup = TSK.SelectedValue.ToString().Substring(0, 2);
                string xnazov = TSK.SelectedValue.ToString().Substring(2);

                // The change is limited to products whose TOSK equals the selected group code.
                Functions.gSQL.MSQ("UPDATE TOVAR SET DAKO=" + xdaKo + " WHERE TOSK='" + xskup + "'");
                MessageBox.Show("Zmena koeficientu DPH na " + xdaKo + " pre skupinu " + xnazov + " OK.");
                NacitajTov();
            }
            else
            {
                MessageBox.Show("Nie je vybrana DPH");
            }
        }

    }
}
