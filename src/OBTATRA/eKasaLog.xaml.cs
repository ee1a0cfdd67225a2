/*
 * Reads the device log into the grid B1 when OK is clicked, one record per request. NacitajLog
 * opens a port and sends getNextLogRecord, starting from ID "0". It turns each tab-separated
 * response into a four-column string row, and the ID field of each response becomes the argument
 * of the next request. Rows are collected in a DataTable and bound only after the loop, so records
 * read before an error or the end marker are still shown.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace OBTATRA
{
    /// <summary>
    /// Interakční logika pro eKasaLog.xaml
    /// </summary>
    public partial class eKasaLog : Window
    {
        public eKasaLog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            NacitajLog();
        }
        private void NacitajLog()
        {
            int nHan = Functions.GalteDorInitPort();
            string[] cR;
            int nErr = 0;
            bool bFlag = true;
            DataTable dtLog = new DataTable();
            string cID = "0";
            string cRow;
            DataRow dR;
            int k = 0;

            // All four columns are strings, so the grid shows the trimmed response fields as text
            // without conversion.
            dtLog.Columns.Add(new DataColumn("nexRecID", typeof(System.String)));
            dtLog.Columns.Add(new DataColumn("RecData", typeof(System.String)));
            dtLog.Columns.Add(new DataColumn("RecDT", typeof(System.String)));
            dtLog.Columns.Add(new DataColumn("RecTick", typeof(System.String)));
            // The loop ends on a command error, on a response with fewer than four fields, or
            // when the returned ID is "-1" or "-2".
            while (bFlag)
            {
                nErr = GalteDor.SendCommand(nHan, "getNextLogRecord", cID);
                if (nErr != 0)
                {
                    Functions.GalteDorErrorBox(nErr, "getNextLogRecord");
                    bFlag = false;
                }
                else
                {
                    cRow = Functions.GalteDorGetResponse(nHan);
                    cR = cRow.Split('\t');

                    // A response with fewer than four tab-separated fields adds no row and ends the
                    // loop, since asking again with the same cID would get the same answer.
                    if (cR.Length > 3)
                    {
                        dR = dtLog.NewRow();
                        // Fields are read at positions k-1 to k+2, counted from the index
                        // ArrayHelper.FirstIndex returns for cR; the first of them is the ID
                        // field.
                        k = ArrayHelper.FirstIndex(cR);
                        dR["nexRecID"] = cR[k - 1].ToString().Trim();
                        dR["RecData"] = cR[k + 1 - 1].ToString().Trim();
                        dR["RecDT"] = cR[k + 2 - 1].ToString().Trim();
                        dR["RecTick"] = cR[k + 3 - 1].ToString().Trim();
                        dtLog.Rows.Add(dR);
                        // The end markers "-1" and "-2" are checked after the row is added, so the
                        // last record still appears in the grid. Any other ID is sent in the next
                        // request and shown in POP together with the date field.
                        if (cR[k - 1].ToString() == "-1" || cR[k - 1].ToString() == "-2")
                        {
                            bFlag = false;
                        }
                        else
                        {
                            cID = cR[k - 1].ToString().Trim();
                            POP.Content = "ID - " + cID + "    " + cR[k + 2 - 1].ToString().Trim();
                        }
                    }
                    else
                    {
                        bFlag = false;
                    }

                }
            }
            B1.ItemsSource = dtLog.DefaultView;
        }
    }
}
