/*
 * Lists the transactions of one day from the yearly UPATAB table and copies a chosen one back into
 * the table named by Functions.GetNazST for its STOL value. Window_Loaded sets today's date and
 * calls Functions.InitAccgSQL, ahead of the handlers that query Functions.gSQL. PBOK_Click groups
 * the day's item rows into one line per IDTRANSAC with time, table and total, shown in B1.
 * Selecting a line lists its items in B2, and PBRE_Click copies the selected transaction's rows
 * unless the target table already holds rows. The year of the selected date picks which UPATAB
 * table every query reads.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for RecoveryTab.xaml
    /// </summary>
    public partial class RecoveryTab : Window
    {
        public RecoveryTab()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.D1.SelectedDate = DateTime.Today;
            Functions.InitAccgSQL();
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            if (D1.SelectedDate == null)
            {
                MessageBox.Show("Zle zadaný dátum.");
                return;
            }
            string cDatum = Functions.DTOCW(D1.SelectedDate.Value);
            string cRok = D1.SelectedDate.Value.Year.ToString();
            // Ordering by IDTRANSAC keeps each transaction's rows next to each other, which the
            // grouping loop below depends on, since it closes a group whenever the ID changes.
            DataTable tab= Functions.gSQL.MSD("SELECT * FROM UPATAB" + cRok +
                " WHERE DATUM=DateValue('" + cDatum + "') ORDER BY DATUM,IDTRANSAC");
            string tid;
            string tcas;
            string tst;
            decimal tsum;
            DataTable tUcty=InitVTab();
            DataRow rd;
            if (tab == null || tab.Rows.Count==0)
            {
                // With no rows for the day, both grids are emptied, so no bill of an earlier date
                // is shown or restored under this date's year.
                B1.ItemsSource = tUcty.DefaultView;
                B2.ItemsSource = null;
                return;
            }
            // The running group is seeded from the first row, so the first pass of the loop
            // matches it and adds to the sum instead of emitting an empty line.
            tid = tab.Rows[0]["IDTRANSAC"].ToString().Trim();
            tcas = tab.Rows[0]["CAS"].ToString().Trim();
            tst = tab.Rows[0]["STOL"].ToString().Trim();
            tsum = 0;
            // Each row adds MNOZ*PREDAJ to its group. For example, IDs A, A, B with 2*1.50, 1*4
            // and 3*2 give A a SUMA of 7.00, while B's 6 waits for the flush after the loop.
            foreach (DataRow ri in tab.Rows)
            {
                if (ri["IDTRANSAC"].ToString().Trim()==tid)
                {
                    tsum = tsum + Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]);
                }
                else
                {
                    // On an ID change the finished group is written out, and the new group's sum
                    // starts from the current row's product rather than 0, so that row is counted.
                    rd = tUcty.NewRow();
                    rd["IDTRANSAC"] = tid;
                    rd["CAS"] = tcas;
                    rd["STOL"] = tst;
                    rd["SUMA"] = tsum;
                    tUcty.Rows.Add(rd);
                    tid = ri["IDTRANSAC"].ToString().Trim();
                    tcas = ri["CAS"].ToString().Trim();
                    tst = ri["STOL"].ToString().Trim();
                    tsum = Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]);
                }
            }
            // The last group is never followed by an ID change, so it is written here.
            rd = tUcty.NewRow();
            rd["IDTRANSAC"] = tid;
            rd["CAS"] = tcas;
            rd["STOL"] = tst;
            rd["SUMA"] = tsum;
            tUcty.Rows.Add(rd);
            B1.ItemsSource=tUcty.DefaultView;
        }

        private void PBRE_Click(object sender, RoutedEventArgs e)
        {
            string cStol = "";
            string cIDTRANSAC = "";
            string cNazST = "";
            if (D1.SelectedDate == null)
            {
                MessageBox.Show("Zle zadaný dátum.");
                return;
            }
            string cRok = D1.SelectedDate.Value.Year.ToString();
            // An empty IDTRANSAC from Functions.BXSW ends the handler before any table is checked
            // or changed.
            cIDTRANSAC = Functions.BXSW(B1, "IDTRANSAC");
            if (cIDTRANSAC== string.Empty)
            {
                return;
            }
            cStol = Functions.BXSW(B1, "STOL");
            cNazST = Functions.GetNazST(cStol);
            if (Functions.gSQL.IsTable(cNazST))
            {
                DataTable tStol = Functions.gSQL.MSD("SELECT ID FROM " + cNazST);
                if (tStol.Rows.Count>0)
                {
                    MessageBox.Show("Stol " + cStol + " je obsadeny. ");
                    return;
                }
                // An existing but empty table is dropped before ZalPredaj and the INSERT refill
                // it.
                Functions.gSQL.MSQ("DROP TABLE " + cNazST);
            }
            // Functions.ZalPredaj is called both when the table was just dropped and when it did
            // not exist.
            Functions.ZalPredaj(cNazST);
            // The INSERT has no column list: Access matches the selected columns to the table's
            // own columns by name.
            string cPRIKAZ = "INSERT INTO " + cNazST + " SELECT DATUM,CAS,TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO,STOL FROM " +
                "UPATAB" + cRok + " WHERE IDTRANSAC='" + cIDTRANSAC.Replace("'", "''") + "'";
            Functions.gSQL.MSQ(cPRIKAZ);
            MessageBox.Show("Obnovenie ukoncene.");
        }
        /// <summary>
        /// Builds the empty grid source for PBOK_Click; SUMA is decimal, so it keeps the summed
        /// money values exactly.
        /// </summary>
        private DataTable InitVTab()
        {
            DataTable tab= new DataTable();
            tab.Columns.Add(new DataColumn("IDTRANSAC", typeof(string)));
            tab.Columns.Add(new DataColumn("CAS", typeof(string)));
            tab.Columns.Add(new DataColumn("STOL", typeof(string)));
            tab.Columns.Add(new DataColumn("SUMA", typeof(decimal)));
            return tab;
        }

        private void B1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a date, the year falls back to the current one.
            string cRok = (D1.SelectedDate.HasValue ? D1.SelectedDate.Value : System.DateTime.Today).Year.ToString();
            string cIDTRANSAC = "";
            // SelectedIndex is -1 when nothing is selected, for example after B1 gets a new
            // ItemsSource.
            if (B1.SelectedIndex<0)
            {
                return;
            }
            cIDTRANSAC = Functions.BXSW(B1, "IDTRANSAC");
            if (cIDTRANSAC.Trim().Length == 0)
            {
                return;
            }
            B2.ItemsSource = Functions.gSQL.MSD("SELECT NAZOV,MNOZ,PREDAJ,DAKO FROM " +
                "UPATAB" + cRok + " WHERE IDTRANSAC='" + cIDTRANSAC.Replace("'", "''") + "'").DefaultView;
        }

        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
        }
    }
}
