/*
 * Recomputes the stored total of every ST entry in ZOZGS from that entry's own item table, then
 * closes itself. A DispatcherTimer with a zero interval puts off the work until after loading, so
 * the window can appear before SumaST starts.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Threading;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for RefreshStolov.xaml
    /// </summary>
    public partial class RefreshStolov : Window
    {
        protected DispatcherTimer mTimer;
        public RefreshStolov()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mTimer = new DispatcherTimer();
            mTimer.Tick += new EventHandler(MTimer_Tick);
            // A zero interval fires on the first dispatcher pass. The tick stops the timer, so
            // SumaST runs only once.
            mTimer.Interval = new TimeSpan(0,0,0);
            mTimer.Start();
        }

        private void MTimer_Tick(object sender, EventArgs e)
        {
            mTimer.Stop();
            SumaST();
        }

        private void SumaST()
        {
            DataTable DTZO = null;
            DataTable DT;
            string cST="";
            decimal nSuma;
            nSuma = 0;
            DTZO = Functions.gSQL.MSD("SELECT ID,NAZCHAR,NAZNUM,DRUH,SUMA FROM ZOZGS");
            // When ZOZGS has no rows there is nothing to recompute, so the window closes at once.
            if (DTZO.Rows.Count == 0)
            {
                this.Close();
                return;
            } else
            {
                PB1.Maximum = DTZO.Rows.Count;
                foreach (DataRow DRX in DTZO.Rows)
                {
                    if (DRX["DRUH"].ToString().Trim() == "ST")
                    {
                        nSuma = 0;
                        // The table name comes from GetNazST applied to NAZCHAR joined with the
                        // StrZero form of NAZNUM. POP shows this name while the entry is
                        // processed.
                        cST = Functions.GetNazST(DRX["NAZCHAR"].ToString().Trim() + Functions.StrZero(Convert.ToInt16(DRX["NAZNUM"]), 2));
                        POP.Content = cST;
                        if (Functions.gSQL.IsTable(cST))
                        {
                            DT = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + cST);
                            try
                            {
                                // An empty table gives a null SUM, which Convert.ToDecimal
                                // rejects, so the catch sets the total to 0. A missing table also
                                // gives 0.
                                nSuma = Convert.ToDecimal(DT.Rows[0][0]);
                            } catch
                            {
                                nSuma = 0;
                            }
                        }
                        else
                        {
                            nSuma = 0;
                        }
                        // A row is written only when its stored SUMA differs from the new total.
                        if (Convert.ToDecimal(DRX["SUMA"]) !=  nSuma)
                        {
                            // F2 gives two decimals, and swapping the comma keeps a dot as the
                            // separator in the SQL. For example, 12.5 formats as "12,50" under a
                            // comma culture and is sent as 12.50.
                            Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=" + nSuma.ToString("F2").Replace(",", ".") + " WHERE ID=" + Functions.N2S(DRX["ID"]));
                        }
                    }
                    // PB1 advances for every ZOZGS row, not only ST rows, so it ends at its
                    // maximum.
                    PB1.Value = PB1.Value + 1;
                    Functions.DoEvents();
                }
                this.Close();

            }
        }
    }
}
