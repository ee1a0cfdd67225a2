/*
 * Asks the GalteDor device for printUnsentDataMsgReport over the range from D1 at 0000 to D2, then
 * polls its progress. The end time is the current hour and minute when D2 is today and 2359
 * otherwise. After the request, "oP" is sent once a second. The last three characters of each
 * reply fill the progress bar PB1 until they reach 100 or 30 polls have failed.
 */
using System.Windows;

namespace OBTATRA
{
    /// <summary>
    /// Interaction logic for PrintUnsend.xaml
    /// </summary>
    public partial class PrintUnsend : Window
    {
        public PrintUnsend()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            D1.SelectedDate = System.DateTime.Today;
            D2.SelectedDate = System.DateTime.Today;
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            int iPort;
            int nRet = 0;
            string cD1, cD2, cPOP = "";
            System.DateTime dD1, dD2, dToday;
            int nPercent = 0;
            string cTab = "\t";
            int nCounter = 0;
 
            iPort = Functions.GalteDorInitPort();
            if(iPort < 1)
            {
                System.Windows.MessageBox.Show("Connect failed  " + iPort, "eKasa");
                return;
            }
            PB1.Maximum = 100;
            PB1.Value =0;
            // Both pickers must hold a date; Value throws when one is cleared.
            dD1 = D1.SelectedDate.Value;
            cD1 = Functions.StrZero(dD1.Day, 2) + Functions.StrZero(dD1.Month, 2) + dD1.Year.ToString().Trim() + "0000";
            dD2 = D2.SelectedDate.Value;
            cD2 = Functions.StrZero(dD2.Day, 2) + Functions.StrZero(dD2.Month, 2) + dD2.Year.ToString().Trim();
            dToday = System.DateTime.Today;
            if (dD2  == dToday)
            {
                dD2 = System.DateTime.Now;
                cD2 = cD2 + Functions.StrZero(dD2.Hour, 2) + Functions.StrZero(dD2.Minute, 2);
            }
            else
            {
                cD2 = cD2 + "2359";
            }

            // The parameters are "1", "1", start and end, separated by tabs.
            nRet = GalteDor.SendCommand(iPort, "printUnsentDataMsgReport", "1" + cTab + "1" + cTab + cD1 + cTab + cD2 );
            if(nRet != 0)
            {
                Functions.GalteDorErrorBox(nRet, "printUnsentDataMsgReport");
                return;
            }

            // Failed polls count toward 30 and successful ones do not, so the loop runs as long as
            // progress stays below 100 and replies come back. Thread.Sleep blocks the window
            // between polls.
            while( nPercent < 100 && nCounter < 30)
            {
                nRet = GalteDor.SendCommand(iPort, "oP", "");
                if( nRet != 0)
                {
                    nCounter ++;
                    POP.Content = "Chyba " + nRet + "  " + nCounter;
                }
                else
                {
                    cPOP = Functions.GalteDorGetResponse(iPort);
                    POP.Content = cPOP;
                    try
                    {
                        // A reply ending in "100" ends the loop; an ending that does not parse
                        // keeps the previous percent.
                        nPercent = System.Convert.ToInt16(Functions.Right(cPOP, 3));
                    }
                    catch{}
                    PB1.Value = nPercent;
                    Functions.DoEvents();
                }
            System.Threading.Thread.Sleep(1000);
            }    //while

        } //PBOK_click
    }
}
