/*
 * Imports personal accounts from an Access MDB or ACCDB file into the program's database. PBHL
 * puts the chosen file path in DBNAME. PBOK loads that file's OSUCTYZ rows into B1 as a preview.
 * PBIM then copies each previewed row into the target OSUCTYZ and copies the item table named in
 * that row's NAZTAB. PBIM reads the rows back from B1's ItemsSource and reopens the file from
 * DBNAME, so PBOK must run first. Strings are written with apostrophes doubled, numbers go through
 * SqlCislo and dates through Functions.DTOCW.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for OSUCImport.xaml
    /// </summary>
    public partial class OSUCImport : Window
    {
        protected object oSQL;

        public OSUCImport()
        {
            InitializeComponent();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void PBHL_Click(object sender, RoutedEventArgs e)
        {
            bool? result;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "MDB File (.MDB)|*.MDB|ACCDB File (.ACCDB)|*.ACCDB"; // Filter files by extension
                                                                              // Show open file dialog box
            result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                DBNAME.Text = dlg.FileName;
            }
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string cesta = DBNAME.Text;
            if (cesta == String.Empty) return; // nieje nevybrany subor
            // The extension is uppercased, so ".mdb" and ".Accdb" are accepted; any other
            // extension does nothing and shows no message.
            string sPripona = System.IO.Path.GetExtension(cesta).ToUpperInvariant();
            if (sPripona == ".MDB" || sPripona == ".ACCDB")
            {
                MDBServer oMDB = new MDBServer(cesta);
                if (oMDB.IsTable("OSUCTYZ"))
                {
                    // DefaultView is bound here because PBIM casts ItemsSource back to DataView to
                    // get the rows.
                    B1.ItemsSource = oMDB.MSD("SELECT ID,NAZOV,DATOTV,SUMA,DATUCT,SUMAUCT,NAZTAB,POZ FROM OSUCTYZ ORDER BY ID").DefaultView;
                }
                else {
                    MessageBox.Show("Databaze neobsahuje osobne ucty.");
                }
            }
        }

        private void PBIM_Click(object sender, RoutedEventArgs e)
        {
            string sDsql;
            DataTable oTab1;
            if (B1.Items.Count == 0) return;
            // Called before any Functions.gSQL use in this method.
            Functions.InitAccgSQL();

            DataTable oTabMDB;
            MDBServer oMDB = new MDBServer(DBNAME.Text.Trim());
            if (!Functions.gSQL.IsTable("OSUCTYZ"))
            {
                OsUctInit();
            }

            // ToTable copies the rows in the view's current order.
            oTab1 = ((DataView)B1.ItemsSource).ToTable();
            foreach (DataRow odr in oTab1.Rows)
            {
                // Dots are removed only from the table name: "Jan.Novak" becomes table JanNovak,
                // while the NAZTAB column still receives "Jan.Novak".
                string sTabNam = odr["NAZTAB"].ToString().Trim().Replace(".", "");
                // Rows that fail the check are skipped entirely, including their OSUCTYZ row.
                if (!JeNazovTabulky(sTabNam)) continue; // nazov tabulky nie je platny identifikator
                // ID, DATUCT and MAXSUMA are not copied.
                sDsql = "INSERT INTO OSUCTYZ (NAZOV,DATOTV,SUMA,SUMAUCT,NAZTAB,POZ) VALUES ('" +
                    odr["NAZOV"].ToString().Trim().Replace("'", "''") + "','" + Functions.DTOCW(Convert.ToDateTime(odr["DATOTV"])) + "'," +
                    SqlCislo(odr["SUMA"]) + "," +
                    SqlCislo(odr["SUMAUCT"]) + ",'" +
                     odr["NAZTAB"].ToString().Trim().Replace("'", "''") + "','" + odr["POZ"].ToString().Trim().Replace("'", "''") + "')";
                Functions.gSQL.MSQ(sDsql);
                // The target item table is created even when the source file has no such table, so
                // each imported account gets a table.
                if (!Functions.gSQL.IsTable(sTabNam))
                {
                    Functions.gSQL.ZalTab(sTabNam, Functions.StructPredaj(), true);
                }
                // When the source has no item table, only the account row is imported.
                if (oMDB.IsTable(sTabNam))
                {
                    oTabMDB = oMDB.MSD("SELECT DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,PREDAJ,STOL,DAKO,EAN FROM " + sTabNam + " ORDER BY DATUM,CAS");
                    if (!Functions.gSQL.IsTable(sTabNam))
                    {
                        Functions.gSQL.ZalTab(sTabNam, Functions.StructPredaj(), true); // vytvorem strukturu v cielovej databaze
                    }
                    if (oTabMDB.Rows.Count > 0)
                    {
                        // PB1's range is set to the row count of the table being copied.
                        PB1.Maximum = oTabMDB.Rows.Count;
                        foreach (DataRow dr in oTabMDB.Rows)
                        {
                            // The column list puts DAKO before STOL, unlike the SELECT, and the
                            // values below are concatenated in that same DAKO, STOL order.
                            sDsql = "INSERT INTO " + sTabNam + " (DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,STOL,EAN) VALUES ('" +
                              Functions.DTOCW(Convert.ToDateTime(dr["DATUM"])) + "','" + dr["CAS"].ToString().Trim().Replace("'", "''") + "','" + dr["TOSK"].ToString().Trim().Replace("'", "''") + "','" +
                              dr["KOD"].ToString().Trim().Replace("'", "''") + "','" + dr["NAZOV"].ToString().Trim().Replace("'", "''") + "'," + SqlCislo(dr["MNOZ"]) + "," +
                              SqlCislo(dr["PREDAJ"]) + "," + SqlCislo(dr["DAKO"]) + ",'" + dr["STOL"].ToString().Trim().Replace("'", "''") + "','" +
                              dr["EAN"].ToString().Trim().Replace("'", "''") + "')";
                            Functions.gSQL.MSQ(sDsql);
                            PB1.Value = PB1.Value + 1;
                            // Runs after each row, inside the click handler on the UI thread.
                            Functions.DoEvents();

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for a non-empty name made of letters, digits and underscores:
        /// "Jan_Novak" passes, while "Jan Novak" and "" fail. char.IsLetterOrDigit also accepts
        /// non-ASCII letters such as "č".
        /// </summary>
        private static bool JeNazovTabulky(string sNazov)
        {
            if (sNazov.Length == 0) return false;
            foreach (char c in sNazov)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_')) return false;
            }
            return true;
        }

        /// <summary>
        /// null or DBNull becomes the SQL keyword NULL. Other values are converted with the current
        /// culture and written with the invariant one, so 12.5m becomes "12.5" whatever the
        /// machine's decimal separator.
        /// </summary>
        private static string SqlCislo(object hodnota)
        {
            if (hodnota == null || hodnota == DBNull.Value) return "NULL";
            return Convert.ToDecimal(hodnota, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds the nine-field OSUCTYZ layout and creates the table only when it is missing.
        /// SpravaOU and VyberOU create it with the same layout, and whichever runs first makes the
        /// table.
        /// </summary>
        private void OsUctInit()
        {
            DataTable oTab1 = Functions.GetStructTable();
            if (!Functions.gSQL.IsTable("OSUCTYZ"))
            {
                Functions.Faadd(oTab1, "ID", "N", 6, 0);
                Functions.Faadd(oTab1, "NAZOV", "C", 25, 0);
                Functions.Faadd(oTab1, "DATOTV", "D", 8, 0);
                Functions.Faadd(oTab1, "SUMA", "N", 12, 2);
                Functions.Faadd(oTab1, "DATUCT", "D", 8, 0);
                Functions.Faadd(oTab1, "SUMAUCT", "N", 12, 2);
                Functions.Faadd(oTab1, "NAZTAB", "C", 25, 0);
                Functions.Faadd(oTab1, "MAXSUMA", "N", 12, 2);
                Functions.Faadd(oTab1, "POZ", "C", 80, 0);

                Functions.gSQL.ZalTab("OSUCTYZ", oTab1, true);
            }
        }

    }
}
