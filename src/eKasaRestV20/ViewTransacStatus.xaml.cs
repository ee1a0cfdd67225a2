/*
 * For the chosen day, reads the current year's UCTY rows and asks the payment device on the
 * GalteDor port for the status of each transaction ID. It then shows the rows in B1 with an added
 * STATUS text. Requests are sent one row at a time, and the progress bar advances after each row.
 */
using System;
using System.Windows;
using System.Data;
using OBTATRA;

namespace eKasaRestV20
{
    public partial class ViewTransacStatus : Window
    {
        public ViewTransacStatus()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            D1.SelectedDate = DateTime.Today;
        }
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            int nPort;
            int nERR;
            if (D1.SelectedDate == null)
            {
                MessageBox.Show("Zle zadaný dátum.");
                return;
            }
            // The port is obtained once and reused for every getTransactionStatus command in the
            // loop.
            nPort = Functions.GalteDorInitPort();
            nERR = 0;

            string cAktDATUM = Functions.DTOCW(D1.SelectedDate.Value);
            DataTable rs;
            rs = Functions.gSQL.MSD("SELECT ID,DATUM,CAS,IDTRANSAC,SUMA,FISUID FROM UCTY"+Functions.gRok+" WHERE DATUM=DateValue('" + cAktDATUM + "') ORDER BY ID");
            // STATUS exists only in memory. It stays empty for rows whose request fails or whose
            // reply has no tab.
            rs.Columns.Add(new DataColumn("STATUS", typeof(string)));

            PB1.Maximum = rs.Rows.Count;
            PB1.Value = 0;

            string cIDTRANSAC = "";
            string cRET = "";
            string[] cRETDAT;

            foreach (DataRow td in rs.Rows)
            {
                cIDTRANSAC = td["IDTRANSAC"].ToString().Trim();
                nERR = GalteDor.SendCommand(nPort, "getTransactionStatus", cIDTRANSAC);
                // A failed command shows an error for that row, and the loop goes on to the next
                // transaction.
                if (nERR != 0)
                {
                    Functions.GalteDorErrorBox(nERR,"getTransactionStatus");
                }
                else
                {
                    cRET = Functions.GalteDorGetResponse(nPort);
                    // The reply is split at tabs. The element at the index from
                    // ArrayHelper.FirstIndex is parsed as Int16 and turned into text by GetStatus.
                    cRETDAT = cRET.Split('\t');
                    if (cRETDAT.Length>1)
                    {
                        int nRet;
                        nRet = ArrayHelper.FirstIndex(cRETDAT);
                    // read status
                        td["STATUS"]=GetStatus(Convert.ToInt16(cRETDAT[nRet]));
                    }
                }

                PB1.Value = PB1.Value + 1;
                Functions.DoEvents();
            }
            B1.ItemsSource = rs.DefaultView;
        }

        /// <summary>
        /// Codes 2 to 6 map to named states. Code 1 and any other number give the UNKNOWN text.
        /// </summary>
        private string GetStatus(int nStat)
        {
            string cStat = "";

            switch (nStat)
            {
                case 1: cStat = "UNKNOWN - Neznamy status"; break;
                case 2: cStat = "DONE  - uspesna transakcia"; break;
                case 3: cStat = "ABORTED - zrusena transakcia"; break;
                case 4: cStat = "VOIDED - stornovana transakcia"; break;
                case 5: cStat = "FAILED - neuspesna transakcia"; break;
                case 6: cStat = "STARTED - prave prebieha"; break;
                default: cStat = "UNKNOWN - Neznamy status"; break;
            }
            return cStat;
        }

    }
}
