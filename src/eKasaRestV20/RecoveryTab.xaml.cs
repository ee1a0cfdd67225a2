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
            // Sets up the database access before any query in this window runs.
            Functions.InitAccgSQL();
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            if (D1.SelectedDate == null)
            {
                MessageBox.Show("Zle zadaný dátum.");
                return;
            }
            string d = Functions.DTOCW(D1.SelectedDate.Value);
            string r = D1.SelectedDate.Value.Year.ToString();
            // Bills are stored in one table per year. Ordering by IDTRANSAC keeps all rows of one
            // bill together, which the grouping below relies on.
            DataTable tab= Functions.gSQL.MSD("SELECT * FROM UPATAB" + r +
                " WHERE DATUM=DateValue('" + d + "') ORDER BY DATUM,IDTRANSAC");
            string tid;
            string tcas;
            string tst;
            decimal tsum;
            DataTable pda=InitVTab();
            DataRow rd;
            if (tab == null || tab.Rows.Count==0)
            {
                // With no rows for the day, both grids are emptied, so no bill of an earlier date
                // is shown or restored under this date's year.
                B1.ItemsSource = pda.DefaultView;
                B2.ItemsSource = null;
                return;
            }
            tid = tab.Rows[0]["IDTRANSAC"].ToString().Trim();
            tcas = tab.Rows[0]["CAS"].ToString().Trim();
            tst = tab.Rows[0]["STOL"].ToString().Trim();
            tsum = 0;
            // Consecutive rows with the same IDTRANSAC are summed into one bill row. For example,
            // T1 2×1.50 and T1 1×3.00, then T2 4×0.50, give T1 6.00 and T2 2.00.
            foreach (DataRow ri in tab.Rows)
            {
                if (ri["IDTRANSAC"].ToString().Trim()==tid)
                {
                    tsum = tsum + Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]);
                }
                else
                {
                    rd = pda.NewRow();
                    rd["IDTRANSAC"] = tid;
                    rd["CAS"] = tcas;
                    rd["STOL"] = tst;
                    rd["SUMA"] = tsum;
                    pda.Rows.Add(rd);
                    tid = ri["IDTRANSAC"].ToString().Trim();
                    tcas = ri["CAS"].ToString().Trim();
                    tst = ri["STOL"].ToString().Trim();
                    tsum = Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]);
                }
            }
            // The last bill is only flushed here, after the loop.
            rd = pda.NewRow();
            rd["IDTRANSAC"] = tid;
            rd["CAS"] = tcas;
            rd["STOL"] = tst;
            rd["SUMA"] = tsum;
            pda.Rows.Add(rd);
            B1.ItemsSource=pda.DefaultView;
        }

        /// <summary>
        /// Puts the selected bill back onto its table. The table's data table must be absent or
        /// empty.
        /// </summary>
        private void PBRE_Click(object sender, RoutedEventArgs e)
        {
            string st = "";
            string cIDTRANSAC = "";
            string ts = "";
            if (D1.SelectedDate == null)
            {
                MessageBox.Show("Zle zadaný dátum.");
                return;
            }
            string r = D1.SelectedDate.Value.Year.ToString();
            cIDTRANSAC = Functions.BXSW(B1, "IDTRANSAC");
            if (cIDTRANSAC== string.Empty)
            {
                return;
            }
            st = Functions.BXSW(B1, "STOL");
            ts = Functions.GetNazST(st);
            if (Functions.gSQL.IsTable(ts))
            {
                DataTable pda = Functions.gSQL.MSD("SELECT ID FROM " + ts);
                if (pda.Rows.Count>0)
                {
                    MessageBox.Show("Stol " + st + " je obsadeny. ");
                    return;
                }
                // An existing but empty table is dropped before ZalPredaj and the INSERT refill
                // it.
                Functions.gSQL.MSQ("DROP TABLE " + ts);
            }
            Functions.ZalPredaj(ts);
            // The INSERT has no column list: Access matches the selected columns to the table's
            // own columns by name.
            string cPRIKAZ = "INSERT INTO " + ts + " SELECT DATUM,CAS,TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO,STOL FROM " +
                "UPATAB" + r + " WHERE IDTRANSAC='" + cIDTRANSAC.Replace("'", "''") + "'";
            Functions.gSQL.MSQ(cPRIKAZ);
            MessageBox.Show("Obnovenie ukoncene.");
        }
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
            // Falls back to today's year when no date is picked, so the year table can still be
            // named.
            string r = (D1.SelectedDate.HasValue ? D1.SelectedDate.Value : System.DateTime.Today).Year.ToString();
            string cIDTRANSAC = "";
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
                "UPATAB" + r + " WHERE IDTRANSAC='" + cIDTRANSAC.Replace("'", "''") + "'").DefaultView;
        }

        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
        }
    }
}
