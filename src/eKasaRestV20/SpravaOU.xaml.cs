/*
 * Manages open personal accounts. On load it makes sure OSUCTYZ exists, recalculates each
 * account's SUMA from its item table, and lists the accounts with SUMAUCT=0 in B1. Selecting an
 * account loads its items into B2. PBUC opens UkazUcet for that account, and PBNO deletes the
 * selected item after confirmation and writes the new total back. Grid headers are set by column
 * index, so they depend on the order of columns in each SELECT.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for SpravaOU.xaml
    /// </summary>
    public partial class SpravaOU : Window
    {


        public SpravaOU()
        {
            InitializeComponent();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // OsUctInit must run first because NacitajOU queries OSUCTYZ.
            OsUctInit();
            NacitajOU();
        }
        /// <summary>
        /// For each account it sums MNOZ*PREDAJ over its item table, e.g. items 2×1.50 and 1×3.20
        /// give 6.20. A missing table gives 0. Every OSUCTYZ row is updated, but only rows with
        /// SUMAUCT=0 are then shown.
        /// </summary>
        private void NacitajOU()
        {
            DataTable oTabOU = Functions.gSQL.MSD("SELECT ID,NAZTAB FROM OSUCTYZ");
            DataTable oTab;
            string sNAZTAB;
            decimal deSuma;

            foreach (DataRow odr in oTabOU.Rows)
            {
                sNAZTAB = odr["NAZTAB"].ToString().Trim();
                if (Functions.gSQL.IsTable(sNAZTAB))
                {
                    oTab = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + sNAZTAB);
                    // SUM over no rows returns a database null, whose ToString is "", so an empty
                    // table yields 0.
                    if (oTab.Rows[0][0].ToString().Length > 0)
                    {
                        deSuma = Convert.ToDecimal(oTab.Rows[0][0]);
                    }
                    else
                    {
                        deSuma = 0;
                    }
                }
                else
                {
                    deSuma = 0;
                };
                // Matches on the trimmed NAZTAB, so all rows sharing that name receive the same
                // sum.
                Functions.gSQL.MSQ("UPDATE OSUCTYZ SET SUMA=" + Functions.N2S(deSuma) + " WHERE NAZTAB='" + sNAZTAB + "'");
            }
            // Indices 0 to 5 follow the SELECT order ID, NAZOV, SUMA, NAZTAB, DATOTV, MAXSUMA;
            // reordering the query requires changing these lines too.
            B1.ItemsSource = Functions.gSQL.MSD("SELECT ID,NAZOV,SUMA,NAZTAB,DATOTV,MAXSUMA FROM OSUCTYZ WHERE SUMAUCT=0 ORDER BY ID").DefaultView;
            B1.Columns[0].Header = "ID";
            B1.Columns[0].Width = 40;
            B1.Columns[1].Header = "Nazov";
            B1.Columns[1].Width = 140;
            B1.Columns[2].Header = "Suma";
            B1.Columns[2].Width = 70;
            B1.Columns[3].Header = "Ucet";
            B1.Columns[3].Width = 80;
            B1.Columns[4].Header = "Datum";
            B1.Columns[4].Width = 80;
            B1.Columns[5].Header = " Max.suma";
            B1.Columns[5].Width = 70;

        }

        private void PBUC_Click(object sender, RoutedEventArgs e)
        {
            string sNaztab = ""; // nazov tabulky uctu
            // Returns silently when no row is selected or NAZTAB is blank.
            if (B1.SelectedIndex < 0) return; // nieje vybr. ziaden riadok
            sNaztab = Functions.BXSW(B1, "NAZTAB");
            if (sNaztab.Length == 0) return; // nazov tabulky nie je definovany
            UkazUcet okno = new UkazUcet();
            // PripravUcet runs with the table name before the window is shown, and gMessage is set
            // after it, so "VOU" is the value in place when UkazUcet is created.
            Functions.PripravUcet(sNaztab);
            Functions.gMessage = "VOU"; // vstupujem z menu UCTY/OSOBNE UCTY

            try
            {
                okno = new UkazUcet();
                okno.Title = sNaztab;
                okno.ShowDialog();

            }
            catch
            {
                // Any exception from creating or showing the window ends up here with one generic
                // message.
                MessageBox.Show("Chyba pri vytvarani uctu.");
            }

        }

        /// <summary>
        /// Needs a B1 account whose table exists and a B2 row ID. It deletes only after TextBoxAN
        /// returns "Ano", then reloads B2. The total is recalculated and written back even when the
        /// user declines.
        /// </summary>
        private void PBNO_Click(object sender, RoutedEventArgs e)
        {
            string sNaztab = Functions.BXSW(B1, "NAZTAB"); // nazov tabulky uctu
            DataTable oTab = new DataTable();
            decimal dSumNew;
            dSumNew = 0;
            string sId = "";
            if (sNaztab.Trim().Length == 0) return;
            if (!Functions.gSQL.IsTable(sNaztab))
            {
                MessageBox.Show("Osobny ucet " + sNaztab + " sa nepodarilo nacitat.");
                return;
            }
            sId = Functions.BXSW(B2, "ID"); // ID zaznamu na zrusenie
            if (sId == string.Empty)
            {
                MessageBox.Show("Nie je vybrany zaznam na zrusenie.");
            }
            else
            {
                // prebehne skutocne zrusenie zaznamu
                if (Functions.TextBoxAN("", "Skutocne chcete vymazat oznaceny zaznam?") == "Ano")
                {
                    try
                    {
                        Functions.gSQL.MSQ("Delete FROM " + sNaztab + " WHERE ID=" + sId);
                        B2.ItemsSource = Functions.gSQL.MSD("SELECT ID,DATUM,CAS,NAZOV,MNOZ,PREDAJ,TOSK,KOD,DAKO FROM " + sNaztab).DefaultView;
                        UprCol(B2);
                    }

                    catch (Exception ex)
                    {
                        MessageBox.Show("Chyba " + ex.ToString());

                    }
                }
                oTab = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + sNaztab); // prepocitam novu sumu zaznamov na PU
                try
                {
                    // An empty table sums to DBNull, which is taken as 0. A failed conversion sets
                    // decimal.MinValue as a marker, and SUMA is then left unchanged.
                    dSumNew = oTab.Rows[0][0] == DBNull.Value ? 0 : Convert.ToDecimal(oTab.Rows[0][0]);
                }
                catch
                {
                    dSumNew = decimal.MinValue;
                }
                if (dSumNew > decimal.MinValue)
                {
                    sId = Functions.BXSW(B1, "ID"); // id PU
                    // F2 with commas turned into dots gives a SQL literal such as "6.20" even
                    // under a comma culture.
                    Functions.gSQL.MSQ("UPDATE OSUCTYZ SET SUMA=" + dSumNew.ToString("F2").Replace(",", ".") + " WHERE ID=" + sId);
                    // Reloading recalculates every account and rebinds B1.
                    NacitajOU();
                }
            }

        }

        private void B1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string sNaztab = ""; // nazov tabulky uctu
            // Only checks that B1 has rows; BXSW is left to handle a missing selection.
            if (B1.Items.Count == 0) return;
            sNaztab = Functions.BXSW(B1, "NAZTAB");
            if (sNaztab.Trim().Length == 0) return;
            if (!Functions.gSQL.IsTable(sNaztab))
            {/// zalozenie tabulky pre odberatela, nakolko neexistuje
                // Creates a missing item table so the SELECT below has a table to read.
                Functions.ZalPredaj(sNaztab);
            }
            B2.ItemsSource = Functions.gSQL.MSD("SELECT ID,DATUM,CAS,NAZOV,MNOZ,PREDAJ,TOSK,KOD,DAKO FROM " + sNaztab).DefaultView;
            UprCol(B2);
        }
        /// <summary>
        /// Headers and widths are set by index 0 to 8 to match the nine-column item SELECT used by
        /// both callers; a grid with fewer columns throws ArgumentOutOfRangeException.
        /// </summary>
        public void UprCol(DataGrid oDg)
        {
            oDg.Columns[0].Header = "Id";
            oDg.Columns[0].Width = 40;
            oDg.Columns[1].Header = " Datum";
            oDg.Columns[1].Width = 70;
            oDg.Columns[2].Header = " Cas";
            oDg.Columns[2].Width = 50;
            oDg.Columns[3].Header = "Nazov";
            oDg.Columns[3].Width = 200;
            oDg.Columns[4].Header = "Mnoz";
            oDg.Columns[4].Width = 50;
            oDg.Columns[5].Header = "Cena";
            oDg.Columns[5].Width = 50;
            oDg.Columns[6].Header = "Skup";
            oDg.Columns[6].Width = 40;
            oDg.Columns[7].Header = "Kod";
            oDg.Columns[7].Width = 50;
            oDg.Columns[8].Header = "DAKO";
            oDg.Columns[8].Width = 50;
        }

        /// <summary>
        /// Formats generated columns by data type. Dates use day/month/year and Int32 values use
        /// F0. Double and decimal values are right-aligned in 12 characters with two decimals, so
        /// 6.2 shows as "        6.20". Only double columns also get the centered header from
        /// Functions.SetHeader2Center.
        /// </summary>
        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn dc = new DataGridTextColumn();
            if (e.PropertyType == typeof(System.DateTime))
            {
                dc = e.Column as DataGridTextColumn;
                if (dc != null)
                {
                    dc.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
            if (e.PropertyType == typeof(Int32))
            {
                dc = e.Column as DataGridTextColumn;
                if (dc != null)
                {
                    dc.Binding.StringFormat = "F0";
                }
            }
            if (e.PropertyType == typeof(double))
            {
                dc = e.Column as DataGridTextColumn;

                if (dc != null)
                {
                    dc.Binding.StringFormat = "{0,12:F2}";
                    dc.HeaderStyle = Functions.SetHeader2Center();
                }
            }
            if (e.PropertyType == typeof(decimal))
            {
                dc = e.Column as DataGridTextColumn;
                if (dc != null)
                {
                    dc.Binding.StringFormat = "{0,12:F2}";
                }
            }
        }


        /// <summary>
        /// Same layout as OSUCImport.OsUctInit; the two must stay in step because either window may
        /// create the table.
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

        /// <summary>
        /// Applies the same type-based formats as B1_AutoGeneratingColumn to the item grid.
        /// </summary>
        private void B2_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn dc = new DataGridTextColumn();
            if (e.PropertyType == typeof(DateTime))
            {
                dc = e.Column as DataGridTextColumn;
                if (dc != null)
                {
                    dc.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
            if (e.PropertyType == typeof(Int32))
            {
                dc = e.Column as DataGridTextColumn;
                if (dc != null)
                {
                    dc.Binding.StringFormat = "F0";
                }
            }
            if (e.PropertyType == typeof(Double))
            {
                dc = e.Column as DataGridTextColumn;

                if (dc != null)
                {
                    dc.Binding.StringFormat = "{0,12:F2}";
                    dc.HeaderStyle = Functions.SetHeader2Center();
                }
            }
            if (e.PropertyType == typeof(decimal))
            {
                dc = e.Column as DataGridTextColumn;
                if (dc != null)
                {
                    dc.Binding.StringFormat = "{0,12:F2}";
                }
            }
        }
    }
}
