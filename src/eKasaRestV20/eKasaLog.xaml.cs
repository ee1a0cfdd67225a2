/*
 * Browses the monthly log files in the current directory. The user picks a year and month.
 * PBOK_Click then reads eKasaLRI<year><month>.LOG into a receipt table for grid BREC, and
 * eKasaPRI<year><month>.RENVIREL into oItems. Selecting a receipt filters oItems by its IDTRANSAC
 * into grid BITEMS. Both files hold one tab-separated record per line, and fields are found by
 * offsets from the index returned by ArrayHelper.FirstIndex.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Data;
using System.Globalization;

namespace eKasaRestV20
{
    public partial class eKasaLog : Window
    {
        /// <summary>
        /// Filled by NacitajItems and read by BREC_SelectionChanged. NacitajMDUREC fills it before
        /// binding BREC, so it is set before any receipt can be selected.
        /// </summary>
        protected DataTable oItems;

        public eKasaLog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The year maps to a CBROK index counted from 2019, so 2024 gives 5, and the month
            // maps to a CBMES index from 0 to 11.
            int nMesiac = DateTime.Today.Month;
            int nRok = DateTime.Today.Year;
            InitMonth();
            CBROK.SelectedIndex = nRok - 2019;
            CBMES.SelectedIndex = nMesiac - 1;
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            // CBROK items are plain year strings. The first two characters of a CBMES item are the
            // month number, so "03 Marec" in 2024 gives the file eKasaLRI202403.LOG.
            string cRok = CBROK.SelectedValue.ToString().Trim();
            string cMes = CBMES.SelectedValue.ToString().Substring(0,2);

            // Only the receipt log is checked here. A missing items file is handled silently in
            // NacitajItems.
            if (!File.Exists(Directory.GetCurrentDirectory() + "\\" + "eKasaLRI" + cRok + cMes + ".LOG"))
            {
                MessageBox.Show("Mesiac "+cMes+" v roku "+cRok+" neobsahuje záznamy.");
                return;
            }
            NacitajMDUREC(Directory.GetCurrentDirectory() + "\\" + "eKasaLRI" + cRok + cMes + ".LOG");
        }
        private void NacitajMDUREC(string cPath)
        {
            StreamReader s;
            string riadok = "";
            string[] pole;

            //tabulka pre dativa
            DataTable tbREC = Functions.InitMDUREC();
            //zaciatok loop
            s = new StreamReader(cPath);
            // Peek returns -1 at end of file, which ends the loop.
            while (s.Peek() > 0)
            {
                DataRow nRow=tbREC.NewRow();

                riadok = s.ReadLine();
                pole = riadok.Split('\t');

                int nPole;
                // Each line must hold twelve fields, from index nPole-1 to nPole+10: date, time,
                // transaction ID, four amounts, then five text fields. A shorter line throws.
                nPole = ArrayHelper.FirstIndex(pole);

                // Convert.ToDateTime parses the date with the current culture, unlike the amounts
                // below.
                nRow["DATUM"] = Convert.ToDateTime(pole[nPole-1]);
                nRow["CAS"] = pole[nPole+1-1];

                nRow["IDTRANSAC"] = pole[nPole+2-1];

                // The amounts are written with a decimal point (a comma is turned into one) and
                // parsed with the invariant culture, so "12.50" is 12.50 on any machine.
                nRow["SUMA"] = Convert.ToDecimal(pole[nPole+3-1].Replace(",", "."), CultureInfo.InvariantCulture);
                nRow["HOTOVOST"] = Convert.ToDecimal(pole[nPole+4-1].Replace(",", "."), CultureInfo.InvariantCulture);
                nRow["KREDIT"] = Convert.ToDecimal(pole[nPole+5-1].Replace(",", "."), CultureInfo.InvariantCulture);
                nRow["SEK"] = Convert.ToDecimal(pole[nPole+6-1].Replace(",", "."), CultureInfo.InvariantCulture);


                // The remaining fields are stored as read, without parsing.
                nRow["FISUID"] = pole[nPole+7-1];
                nRow["PKP"] = pole[nPole+8-1];
                nRow["FISOKP"] = pole[nPole+9-1];
                nRow["FISDAT"] = pole[nPole+10-1];
                nRow["REGSTATUS"] = pole[nPole+11-1];
                tbREC.Rows.Add(nRow);

            }//end loop s.peek
            s.Close();
            // Items are loaded before BREC is bound, so the selection handler has oItems ready.
            NacitajItems();
            BREC.ItemsSource = tbREC.DefaultView;
        }
        private DataTable InitPRI()
        {
            DataTable tbITEMS = new DataTable("ITEMS");

            tbITEMS.Columns.Add(new DataColumn("IDTRANSAC", typeof(string)));
            tbITEMS.Columns.Add(new DataColumn("COMMAND", typeof(string)));
            tbITEMS.Columns.Add(new DataColumn("NAZOV", typeof(string)));
            tbITEMS.Columns.Add(new DataColumn("PREDAJ", typeof(decimal)));
            tbITEMS.Columns.Add(new DataColumn("MNOZ", typeof(decimal)));
            tbITEMS.Columns.Add(new DataColumn("DAKO", typeof(string)));

            return tbITEMS;
        }
        private void NacitajItems()
        {
            string cRok = CBROK.SelectedValue.ToString().Trim();
            string cMes = CBMES.SelectedValue.ToString().Substring(0, 2);

            oItems = InitPRI();
            // The old items grid is cleared first. If the file is missing, oItems stays empty and
            // selecting a receipt shows nothing new.
            BITEMS.ItemsSource = null;

            if (!File.Exists(Directory.GetCurrentDirectory() + "\\eKasaPRI" + cRok + cMes + ".RENVIREL"))
            {
                return;
            }
            
            StreamReader s = new StreamReader(Directory.GetCurrentDirectory() + "\\eKasaPRI" + cRok + cMes + ".RENVIREL");
            //zaciatok loop
            while (s.Peek() > 0)
            {
                DataRow nRow = oItems.NewRow();

                string riadok = s.ReadLine();
                string[] pole = riadok.Split('\t');

                int nPole;
                nPole = ArrayHelper.FirstIndex(pole);

                // Fields are read at offsets 0 to 4 and 6 from nPole-1, so the field at offset 5
                // is skipped. For example, nPole 1 reads indexes 0, 1, 2, 3, 4 and 6.
                nRow["IDTRANSAC"] = pole[nPole-1];
                nRow["COMMAND"] = pole[nPole+1-1];
                nRow["NAZOV"] = pole[nPole+2-1];
                nRow["PREDAJ"] = Convert.ToDecimal(pole[nPole+3-1].Replace(",", "."), CultureInfo.InvariantCulture);
                nRow["MNOZ"] = Convert.ToDecimal(pole[nPole+4-1].Replace(",", "."), CultureInfo.InvariantCulture);
                nRow["DAKO"] = Convert.ToDecimal(pole[nPole+6-1].Replace(",", "."), CultureInfo.InvariantCulture);
                oItems.Rows.Add(nRow);
            }//end loop s.peek
            s.Close();
        }
        private void InitMonth()
        {
            // Twelve years, 2019 to 2030, in order, matching the index nRok-2019 set in
            // Window_Loaded. Months are added in order, so a month's index is its number minus
            // one.
            int n = 2019;
            while (n <= 2030)
            {
                CBROK.Items.Add(n.ToString());
                n++;
            }
            CBMES.Items.Add("01 Január");
            CBMES.Items.Add("02 Február");
            CBMES.Items.Add("03 Marec");
            CBMES.Items.Add("04 Apríl");
            CBMES.Items.Add("05 Máj");
            CBMES.Items.Add("06 Jun");
            CBMES.Items.Add("07 Jul");
            CBMES.Items.Add("08 August");
            CBMES.Items.Add("09 September");
            CBMES.Items.Add("10 Oktober");
            CBMES.Items.Add("11 November");
            CBMES.Items.Add("12 December");
        }

        private void BREC_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Same as the other grids: the placeholder is replaced for DateTime columns, whose
            // binding then shows day/month/year.
            DataGridTextColumn dataGridTextColumn = new DataGridTextColumn();

            if (e.PropertyType == typeof(System.DateTime))
            {
                dataGridTextColumn = e.Column as DataGridTextColumn;
                if (dataGridTextColumn != null)
                {
                    dataGridTextColumn.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
        }

        private void BREC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //switch to detail
            if (oItems.Rows.Count > 0)
            {
                string cIDTRANSAC;
                if (BREC.Items.Count > 0)
                {
                    cIDTRANSAC = Functions.BXSW(BREC,"IDTRANSAC");
                    // Single quotes are doubled so the filter literal stays valid. For example,
                    // A'B becomes 'A''B'.
                    DataRow[] dr = oItems.Select("IDTRANSAC='" + cIDTRANSAC.Replace("'", "''") + "'");
                    // CopyToDataTable throws when given no rows, so an empty clone with the same
                    // columns is bound instead.
                    DataTable tbItems = dr.Length > 0 ? dr.CopyToDataTable() : oItems.Clone();

                    BITEMS.ItemsSource = tbItems.DefaultView;
   
                }
            }
        }
    }
}
