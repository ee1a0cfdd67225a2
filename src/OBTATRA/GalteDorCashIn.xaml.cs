/*
 * Records a cash movement on the GalteDor device as either VKLAD or VYBER and logs it to monthly
 * files. The constructor fixes the kind. For VYBER, the PBSP button fills SUMA with a total read
 * from the device. PBOK checks the amount and calls Vklad, which opens a receipt, sends the
 * amount, ends the receipt and reads the result into the shared Functions.gEKInfo and
 * Functions.gSaleOK. Save2RENVIREL runs only when gSaleOK is true, and it reads gEKInfo, so it
 * depends on Vklad having filled that first.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBTATRA
{
    public partial class GalteDorCashIn : Window
    {
        /// <summary>
        /// After the constructor this holds only "VYBER" or "VKLAD"; any other text, such as "x",
        /// becomes "VKLAD".
        /// </summary>
        protected string cDruh;

        public GalteDorCashIn(string xDruh)
        {
            InitializeComponent();
            // Trim and ToUpper let " vyber" match "VYBER"; a null argument throws here.
            cDruh = xDruh.Trim().ToUpper();
            if (cDruh == "VYBER")
            {
                this.POP.Content = "Výber:";
                this.Title = "GalteDor výber..";
            }
            else
            {
                cDruh = "VKLAD";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Hiding and disabling PBSP leaves the device total reachable only for VYBER.
            if (cDruh == "VKLAD")
            {
                this.PBSP.IsEnabled = false;
                this.PBSP.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void PBSP_Click(object sender, RoutedEventArgs e)
        {
            int iPort;
            GalteDorDataInfo oData;
 
            iPort = Functions.GalteDorInitPort();
            // A port below 1 means no connection, so the window closes without reading anything.
            if(iPort < 1)
            {
                this.Close();
                return;
            }
            oData = Functions.GalteDorGetDataInfo(iPort);
            // PaymentTotal1 + CashInTotal − CashOutTotal − RefundTotal, e.g. 100 + 20 − 5 − 10 =
            // 105, shows as "105.00"; replacing a comma keeps the dot that PBOK's invariant parse
            // needs.
            this.SUMA.Text = (oData.PaymentTotal1 + oData.CashInTotal - oData.CashOutTotal - oData.RefundTotal).ToString("F2").Replace(",", ".");
            GalteDor.Disconnect(iPort);
            
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            decimal n1;
            // The field holds a dot, so it is parsed with the invariant culture. Empty text or a
            // lone dot gives 0 and the prompt.
            decimal.TryParse(this.SUMA.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out n1);
            if (n1 <= 0)
            {
                Functions.InfoBox("Vklad...", "Zadajte sumu vkladu.");  return;
            }
            // The window closes after Vklad whether it succeeded or returned early.
            Vklad();
            this.Close();
        }

        private void SUMA_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool isDecimalDot = false;

            if (e.Text == ".")
            {
                if (!((TextBox)sender).Text.Contains("."))
                {
                    isDecimalDot = true;
                }
            }
            // Only the last character of e.Text is tested, so a digit or the first dot passes and
            // anything else, including a second dot, is blocked.
            if (!(char.IsDigit(e.Text, e.Text.Length - 1) || isDecimalDot))
            {
                e.Handled = true;
            }
        }

        private void Vklad()
        {
            int iPort, nErr;
            string cSuma, cIDT;
            Boolean lClose = false;
            string cTab = "\t";

            iPort = Functions.GalteDorInitPort();
            if (iPort < 1)
            {
                return;
            }
 
            // A fresh instance means an early return below leaves empty info rather than the
            // previous receipt's.
            Functions.gEKInfo = new GalteDorLRInfo();
            // A comma becomes a dot, e.g. "12,50" is sent as "12.50".
            cSuma = this.SUMA.Text.Trim().Replace(",", ".");
           
            cIDT = Functions.GetCTID(); 

            // BeginReceipt gets 4 for VYBER and 3 for VKLAD, together with the transaction id cIDT
            // that the log lines also carry.
            if(cDruh == "VYBER")
            {
                nErr = GalteDor.BeginReceipt(iPort, 4, 1, cIDT);
            }
            else
            {
                nErr = GalteDor.BeginReceipt(iPort, 3, 1, cIDT);
            }
            // If the receipt cannot be opened, the device is aborted and released and nothing is
            // logged.
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "CashIn/Out Open Receipt");
                GalteDor.Abort(iPort);
                Functions.GalteDorDisconnect(iPort);
                return;
            }
            
            // The amount and "1" are joined by a tab, e.g. "12.50\t1". Errors here and when ending
            // the receipt are only shown; success is decided later by REGSTATUS.
            nErr = GalteDor.SendCommand(iPort, "printRecCash", cSuma + cTab + "1" );
            if(nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "printRecCash " + cSuma);
            }

            nErr = GalteDor.EndFiscalReceipt(iPort, true);
            if (nErr != 0)
            {
                Functions.GalteDorErrorBox(nErr, "End CashIN/Out");
            }
            Functions.GalteDorLastTStatus(iPort);
            Functions.gEKInfo = Functions.GalteDorLastRecInfo(iPort);
            // SUMA is taken from the field text with the invariant culture; PBOK has already
            // rejected text that does not parse to a positive number.
            Functions.gEKInfo.SUMA = System.Convert.ToDecimal(this.SUMA.Text.Trim(), CultureInfo.InvariantCulture);
            Functions.gEKInfo.IDTRANSAC = cIDT;
 
            // REGSTATUS 1 counts as success; any other value is left to eKasaStatusInfo.
            if(Functions.gEKInfo.REGSTATUS == 1)
            {
                Functions.gSaleOK = true;
            }
            else
            {
                Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);
            }

            if (Functions.gSaleOK)
            {
                Save2RENVIREL();
                lClose = true;
            }

            // Abort and disconnect run on both outcomes, and the window closes only after the port
            // is released.
            GalteDor.Abort(iPort);
            Functions.GalteDorDisconnect(iPort);

            if (lClose)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Appends one REC line of 13 tab-separated fields and one ITEMS line of 10 fields, both
        /// keyed by the transaction id.
        /// </summary>
        private void Save2RENVIREL()
        {
            string cIDT = Functions.gEKInfo.IDTRANSAC;
            string cDoklad = Functions.gEKInfo.DOKLAD.ToString();
            string UID = Functions.gEKInfo.RECUID.Trim();
            string PKP = Functions.gEKInfo.PKP.Trim();
            string OKP = Functions.gEKInfo.OKP.Trim();
            string uDatum = Functions.gEKInfo.DATUM.Trim();
            string uKasa = Functions.gEKInfo.REGSTATUS.ToString();
            string dt1 = Functions.DTOCW(System.DateTime.Today);
            string dt2 = Functions.Time();
            string cSuma = Functions.gEKInfo.SUMA.ToString("F2").Replace(",", ".");
            string csStm = "";
            string cTab =  "\t";
            string cVklad = "0";
            string cVybery = "0";
            string cStorno = "0";

            // VKLAD puts the amount in the fifth field and VYBER puts it there negated, e.g.
            // "50.00" versus "-50.00"; the sixth and seventh fields stay "0".
            if (cDruh == "VKLAD")
            {
                cVklad = cSuma;
            }
            else
            {
                cVklad = "-" +  cSuma;
            }

            csStm = dt1 + cTab + dt2 + cTab + cIDT + cTab + cSuma + cTab + cVklad + cTab + cVybery + cTab + cStorno + cTab + UID + cTab + PKP + cTab + OKP + cTab + uDatum + cTab + uKasa + cTab + cDoklad + System.Environment.NewLine;
            Write2RENVIREL("REC", csStm);

            // The item is named by the kind itself, with quantity 1, DPH "0" and an empty MJ.
            string cName = cDruh;
            string cPredaj = cSuma;
            string cMnoz = "1";
            string cDPH = "0";
            string cMJ = "";
    
            csStm =  cIDT + cTab + cName + cTab + cPredaj + cTab + cMnoz + cTab + cDPH + cTab + cMJ + cTab + UID + cTab + OKP + cTab + uDatum + cTab + uKasa  + System.Environment.NewLine;
            Write2RENVIREL("ITEMS", csStm);
        }

        /// <summary>
        /// Appends to a monthly file in the application directory, which AppendAllText creates if
        /// it is missing. Month 3 becomes "03", so names take the form MDUREC&lt;year&gt;03.RENVIREL.
        /// </summary>
        private void Write2RENVIREL(string xTyp, string xStm)
        {
            string cPath;
            string cFile = "";
            string cYear = System.DateTime.Today.Year.ToString().Trim();
            string cMonth = System.DateTime.Today.Month.ToString().Trim();

            if (cMonth.Length == 1)
            {
                cMonth = "0" + cMonth;
            }

            // Only "REC" and "ITEMS" choose a file name; callers here pass only these.
            if (xTyp == "REC")
            {
                cFile = "MDUREC" + cYear + cMonth + ".RENVIREL";
            }
            if (xTyp == "ITEMS")
            {
                cFile = "MDUITEMS" + cYear + cMonth + ".RENVIREL";
            }

            cPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, cFile);
            System.IO.File.AppendAllText(cPath, xStm);
        }
    }
}
