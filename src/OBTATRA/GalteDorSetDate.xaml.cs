/*
 * Sets the GalteDor device's date and time from the date picker D1 and the text T1, which start at
 * today and the current hours and minutes. PBOK joins day, month, four-digit year, hour and minute
 * into one string and sends it with "setDate". It then clears a display position and releases the
 * port.
 */
using System;
using System.Globalization;
using System.Windows;

namespace OBTATRA
{
    public partial class GalteDorSetDate : Window
    {
        public GalteDorSetDate()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string xCas = System.DateTime.Now.ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            
            this.D1.SelectedDate = System.DateTime.Today;
            // "HH:mm:ss" cut to five characters leaves "HH:mm", e.g. "14:07".
            this.T1.Text = xCas.Substring(0, 5);
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            int iPort, nErr;
            DateTime dD;
            string cT;
            string cEFDatum;
            
            if (this.D1.SelectedDate == null)
            {
                Functions.InfoBox("GalteDor dátum a čas", "Zadajte dátum.");
                return;
            }
            dD = this.D1.SelectedDate.Value;
            cT = this.T1.Text.Trim();
            
            iPort = Functions.GalteDorInitPort();
            if(iPort < 1)
            {
                return;
            }

            string cRok, cMesiac, cDen, cHod, cMin;

            cRok = dD.Year.ToString().Trim();
            cMesiac = Functions.Right("0" + dD.Month.ToString(), 2);
            cDen = Functions.Right("0" + dD.Day.ToString(), 2);
            // T1 must hold a two-digit hour in characters 0–1 and minutes in 3–4, as Window_Loaded
            // writes them; shorter text throws.
            cHod = cT.Substring(0, 2);
            cMin = cT.Substring(3, 2);

            // Day 5, month 3 and 14:07 give "05", "03", the year, "14", "07"; setDate then gets
            // "00" added for seconds.
            cEFDatum = cDen + cMesiac + cRok + cHod + cMin;

            nErr = GalteDor.SendCommand(iPort, "setDate", cEFDatum + "00");
            if(nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "setDate " + cEFDatum);
                // On a setDate error the window stays open.
                return;
            }

            nErr = GalteDor.SendCommand(iPort, "displayTextAt", "0" + '\t' + "0" + '\t' + string.Empty);
            // Only positive codes are shown here.
            if (nErr > 0)
            {
                Functions.GalteDorErrorBox(nErr, "displayTextAt");
            }

            GalteDor.Abort(iPort);
            Functions.GalteDorDisconnect(iPort);
            this.Close();
        }
    }
}
