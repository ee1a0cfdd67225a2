/*
 * Lets the user pick an open personal account and returns it through Functions.gMessage. On load
 * it takes the caller's gMessage into Vyber, clears gMessage, ensures OSUCTYZ exists, refreshes
 * the sums and lists accounts with SUMAUCT=0. PBVY returns "NAZOV;NAZTAB", e.g. "Jan
 * Novak;Jan_Novak", and closes. PBNO opens NovyOU and reloads the list when that window leaves
 * "A".
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for VyberOU.xaml
    /// </summary>
    public partial class VyberOU : Window
    {
        /// <summary>
        /// Holds the gMessage value present when the window loaded.
        /// </summary>
        protected string Vyber;


        public VyberOU()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run first because OsUctInit and NacitajOU use Functions.gSQL.
            Functions.InitGSQL(); // inicializacia datab. struktury
            Vyber = Functions.gMessage; // prenesenie volby do ovej premennej
            // Cleared so that an earlier value is not mistaken for a selection.
            Functions.gMessage = ""; //// nulujem vstup
            OsUctInit();
            NacitajOU();
        }
        private void PBVY_Click(object sender, RoutedEventArgs e)
        {
            string sNaztab = Functions.BXSW(B1, "NAZTAB"); // nazov tabulky uctu
            string sNazov = Functions.BXSW(B1, "NAZOV"); // nazov uctu
            Functions.gMessage = "";  /// vynulovanie atributu vystupnej premennej
            // With gMessage already cleared, a row without NAZTAB returns "" and the window stays
            // open.
            if (sNaztab.Trim().Length == 0) return;
            // deklarovanie vystupu z vyberu 

            Functions.gMessage = sNazov + ";" + sNaztab;
            // prenesenie naztabulky, nazvu uctu do premennej pre Kasu

            this.Close();
        }


        private void PBNO_Click(object sender, RoutedEventArgs e)
        {
            // Cleared so that the reload happens only when NovyOU has written "A" on success.
            Functions.gMessage = "";  /// hodnota A znamena pridaj novy ucet
            NovyOU okno = new NovyOU();
            okno.ShowDialog();
            if (Functions.gMessage == "A") NacitajOU();
        }

        /// <summary>
        /// Same recalculation and listing as SpravaOU.NacitajOU: each account's SUMA is rewritten
        /// from SUM(MNOZ*PREDAJ) of its table, with 0 for a missing or empty table. Headers are set
        /// by the position of each column in the SELECT.
        /// </summary>
        private void NacitajOU()
        {
            DataTable oTabOU = Functions.gSQL.MSD("SELECT ID,NAZTAB FROM OSUCTYZ");
            DataTable oTab; // pomocna tabulka
            string sNAZTAB;
            decimal deSuma;

            foreach (DataRow odr in oTabOU.Rows)
            {
                sNAZTAB = odr["NAZTAB"].ToString().Trim();
                if (Functions.gSQL.IsTable(sNAZTAB))
                {
                    oTab = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + sNAZTAB);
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
                Functions.gSQL.MSQ("UPDATE OSUCTYZ SET SUMA=" + Functions.N2S(deSuma) + " WHERE NAZTAB='" + sNAZTAB + "'");
            }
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
        /// <summary>
        /// Same type-based column formats as in SpravaOU: day/month/year dates, F0 for Int32, and
        /// two decimals in 12 characters for double and decimal.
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
        /// Creates OSUCTYZ with the same nine-field layout as the other account windows, only when
        /// it is missing.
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
