/*
 * Maintains the rows of table TSK, showing them in B1 and editing them through the KOD, NAZOV and
 * CBNADISP fields. Window_Loaded creates the table through Functions.gSQL.ZalTab when IsTable
 * reports it missing, lists the rows, then locks the form. Add or Edit unlock the form, and OK
 * then sends an INSERT or an UPDATE. Which one depends on whether ID is empty. Every change is
 * followed by NacitajTsk, so B1 always shows what the table now holds.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using System.Data;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for TovSkup.xaml
    /// </summary>
    public partial class TovSkup : Window
    {
        /// <summary>
        /// Suffix appended to every TSK table name in the SQL; Window_Loaded sets it to an empty
        /// string, so the statements address TSK itself.
        /// </summary>
        protected string xRok;

        public TovSkup()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            xRok = "";
            if (Functions.gSQL.IsTable("TSK") == false)
            {
                Functions.gSQL.ZalTab("TSK", Functions.StructTSK(), true);
            }
            // The list is loaded first, and then MDisable clears and locks the fields until Add or
            // Edit is pressed.
            NacitajTsk();

            MDisable();
        }

        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            // An empty ID is what makes PBOK_Click take its INSERT branch.
            ID.Text = "";
            Menable();
            KOD.Focus();
        }

        private void PBOP_Click(object sender, RoutedEventArgs e)
        {
            string xid = Functions.BXSW(B1, "ID");
           // When BXSW returns an empty ID there is nothing to edit, and the form stays locked.
           if (xid.Length == 0) return;

            Menable();

            // KOD is locked because the UPDATE in PBOK_Click changes only NAZOV and NADISP, keyed
            // by ID.
            KOD.IsEnabled = false;
            ID.Text = xid;
            KOD.Text = Functions.BXSW(B1, "KOD");
            NAZOV.Text = Functions.BXSW(B1, "NAZOV");

            // NADISP is stored as "A" or "N"; any other value shows as unchecked.
            if (Functions.BXSW(B1, "NADISP") == "A")
            {
                CBNADISP.IsChecked = true;
            }
            else
            {
                CBNADISP.IsChecked = false;
            }
            NAZOV.Focus();

        }

        private void PBDE_Click(object sender, RoutedEventArgs e)
        {
            string xid = Functions.BXSW(B1, "ID");
            string xsql = "";
            if (xid.Length == 0) return;

            if (Functions.TextBoxAN("Vyradenie..", "Skutočne chcete vyradiť skupinu " + Functions.BXSW(B1, "NAZOV") + "?") == "Ano")
            {
                // Rows with ID above 30 are deleted. Rows with ID 30 or below are kept, with the
                // name blanked and NADISP set to N. For example, ID 12 stays as an empty row,
                // while ID 45 disappears.
                if (Convert.ToInt16(xid) > 30)
                {
                    xsql = "DELETE FROM TSK" + xRok + " WHERE ID=" + xid;
                }
                else
                {
                    xsql = "UPDATE TSK" + xRok + " SET NAZOV='', NADISP='N' WHERE ID=" + xid;
                }
                Functions.gSQL.MSQ(xsql);
                NacitajTsk();
            }
        }

        private void PBST_Click(object sender, RoutedEventArgs e)
        {
            MDisable();
        }


        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string xsql = "";
            string xnadisp = "N";

            if (KOD.Text.Trim() == string.Empty)
            {
                MessageBox.Show("Nie je zadany KOD skupiny.");
                return;
            }
            // The trimmed KOD is compared with exactly "0" and "00".
            if (KOD.Text.Trim() == "0" || KOD.Text.Trim() == "00")
            {
                MessageBox.Show("KOD nemoze byt 0 albo 00.");
                return;
            }


            if (CBNADISP.IsChecked == true)
            {
                xnadisp = "A";
            }
            else
            {
                xnadisp = "N";
            }

            // For a new row, the code first checks that no row already has this KOD. Single quotes
            // are doubled so that the text fits inside the SQL string literal.
            if (ID.Text.Trim().Length == 0)
            {
                DataTable xtab = Functions.gSQL.MSD("SELECT KOD FROM TSK" + xRok + " WHERE KOD='" + KOD.Text.Trim().Replace("'", "''") + "'");
                if (xtab.Rows.Count > 0)
                {
                    MessageBox.Show("Kod " + KOD.Text.Trim() + " je uz zaradeny.");
                    return;
                }
                xsql = "INSERT INTO TSK" + xRok + " (KOD,NAZOV,NADISP) VALUES ('" + KOD.Text.Trim().Replace("'", "''") + "','" + NAZOV.Text.Trim().Replace("'", "''") + "','" + xnadisp + "')";
            }
            else
            {
                // An existing row is updated by ID, and its KOD is left as it was.
                xsql = "UPDATE TSK" + xRok + " SET NAZOV='" + NAZOV.Text.Trim().Replace("'", "''") + "', NADISP='" + xnadisp + "' WHERE ID=" + ID.Text.Trim();
            }

            Functions.gSQL.MSQ(xsql);

            NacitajTsk();
            MDisable();
        }

        private void NacitajTsk()
        {
            // Rebinds B1 to the DefaultView of the rows, sorted by KOD, then applies
            // Functions.SetHeader to it.
            B1.ItemsSource = Functions.gSQL.MSD("SELECT ID,KOD,NAZOV,NADISP FROM TSK" + xRok + " ORDER BY KOD").DefaultView;
            Functions.SetHeader(B1);
        }

        /// <summary>
        /// Clears and disables the fields. Menable re-enables them but leaves their text as it is,
        /// so callers fill or clear ID themselves.
        /// </summary>
        private void MDisable()
        {
            ID.Text = "";
            KOD.Text = "";
            NAZOV.Text = "";
            CBNADISP.IsChecked = false;
            KOD.IsEnabled = false;
            NAZOV.IsEnabled = false;
            CBNADISP.IsEnabled = false;
            PBST.IsEnabled = false;
            PBOK.IsEnabled = false;
        }

        private void Menable()
        {
            KOD.IsEnabled = true;
            NAZOV.IsEnabled = true;
            CBNADISP.IsEnabled = true;
            PBST.IsEnabled = true;
            PBOK.IsEnabled = true;
        }

        private void KOD_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Only the last character of the composed text is tested; if it is not a digit,
            // setting Handled cancels the input.
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        private void PBIM_Click(object sender, RoutedEventArgs e)
        {
            Import tImp = new Import();
            tImp.ShowDialog();
        }

    }
}
