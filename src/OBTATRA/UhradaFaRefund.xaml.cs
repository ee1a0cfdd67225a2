/*
 * A window that records the storno (refund) of an invoice payment. PBNA opens the ShowRENVIREL
 * dialog, which hands a tab-separated record back through Functions.gMessage to fill the amount,
 * ID and description fields. PBST parses the amount, fetches an invoice ID and calls
 * GalteDorRefundInvoice. On success it appends one REC line and one ITEMS line to month-named
 * files beside the executable. SUMA_PreviewTextInput limits typing in the amount box to digits and
 * a single dot.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace OBTATRA
{
    /// <summary>
    /// Interaction logic for UhradaFaRefund.xaml
    /// </summary>
    public partial class UhradaFaRefund : Window
    {
        public UhradaFaRefund()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void PBNA_Click(object sender, RoutedEventArgs e)
        {
            // gMessage is cleared first so text left from an earlier call is not read. The dialog
            // is modal, so the check below runs only after it closes.
            Functions.gMessage = "";
            new OBTATRA.ShowRENVIREL().ShowDialog();
            // Text of 10 characters or fewer after trimming leaves the fields unchanged.
            if (Functions.gMessage.Trim().Length > 10)
            {
                string[] xarr = Functions.gMessage.Split('\t');
                int nFirst = ArrayHelper.FirstIndex(xarr);
                  // The fields at nFirst - 1, nFirst and nFirst + 1 fill amount, ID and
                  // description. Commas become dots so PBST's invariant-culture parse accepts the
                  // amount.
                  SUMA.Text = xarr[nFirst - 1].Replace(",", ".");

                    XUID.Text = xarr[nFirst + 1 - 1];
                    POPIS.Text = "STORNO - " + xarr[nFirst + 2 - 1];
                    Functions.DoEvents();
                
            }
        }

        private void PBST_Click(object sender, RoutedEventArgs e)
        {
            // The amount holds a dot and is parsed with the invariant culture. Empty text or a
            // lone dot asks for the amount.
            decimal nSuma;
            if (!decimal.TryParse(SUMA.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out nSuma))
            {
                Functions.InfoBox("Storno úhrady faktúry", "Zadajte sumu.");
                return;
            }
            // The ID is taken before the refund call and later written to the ITEMS line.
            var xTaxID = Functions.GalteDorGetInvoiceID();
            var ret = Functions.GalteDorRefundInvoice(POPIS.Text.Trim(), nSuma, XUID.Text.Trim());
            // A negative result stops here, with nothing written and the window left open.
            if (ret < 0)
                return;

            // Status 1 counts as success at once; any other status is handed to eKasaStatusInfo,
            // whose result decides gSaleOK.
            if (Functions.gEKInfo.REGSTATUS == 1)
                Functions.gSaleOK = true;
            else
                Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);

            if (Functions.gSaleOK == true)
            {
                // The negated amount fills ZAL and the first zero HHMO in Save2RENVIREL; the last
                // zero is not read.
                string cPay = "-" + SUMA.Text + "\t0\t0";
                Save2RENVIREL(cPay, xTaxID, "");
                Close();
            }
        }



        /// <summary>
        /// Reads gEKInfo as the refund call left it, so it must run after GalteDorRefundInvoice.
        /// </summary>
        private void Save2RENVIREL(string cPay, int xTaxID, string xVS)
        {
            var xIDTRANSAC = Functions.gEKInfo.IDTRANSAC;
            var xDOKLAD = Functions.gEKInfo.DOKLAD.ToString();

            var xRECUID = Functions.gEKInfo.RECUID.Trim();
            var xPKP = Functions.gEKInfo.PKP.Trim();
            var xOKP = Functions.gEKInfo.OKP.Trim();
            var xFISDAT = Functions.gEKInfo.DATUM.Trim();
            var xRegStatus = Functions.gEKInfo.REGSTATUS.ToString();


            var xDTOS = Functions.DTOCW(DateTime.Today);
            var xCas = Functions.Time();
            // Two decimals with a dot separator, so 12,5 becomes "12.50".
            var xSUMAVat = Functions.gEKInfo.SUMA.ToString("F2").Replace(",", ".");


            var xCHEQU = "";

            string xEND = "\t";
            string ZAL = "0";
            string HHMO = "0";
            string xOTHER = "0";
            string[] arr = cPay.Split('\t');
            ZAL = arr[ArrayHelper.FirstIndex(arr) - 1];
            // With a single field in cPay, HHMO keeps "0".
            if (arr.Length > 1)
                HHMO = arr[ArrayHelper.FirstIndex(arr) + 1 - 1];

            // For cPay "R", ZAL becomes the negated fiscal sum, e.g. "-12.50".
            if (cPay == "R")
                ZAL = "-" + xSUMAVat;

                // The REC line has 13 tab-separated columns ending in a newline. The date and time
                // come first and the receipt number comes last.
                xCHEQU = xDTOS + xEND + xCas + xEND + xIDTRANSAC + xEND + xSUMAVat + xEND + ZAL + xEND + HHMO + xEND + xOTHER 
                    + xEND + xRECUID
                    + xEND + xPKP+ xEND + xOKP + xEND + xFISDAT + xEND + xRegStatus + xEND + xDOKLAD + Environment.NewLine;  


            
            Write2RENVIREL("REC", xCHEQU);
            // The ITEMS line is built by appending to xCHEQU, so the REC text must be cleared
            // first.
            xCHEQU = "";

            var NAZ = "Uhrada fak. " + xVS;
            var xPREDAJ = xSUMAVat;
            var POC = "1"; 
            var xDAKO = xTaxID.ToString();
            var xMJ = "";
            
            // This is 10 tab-separated columns. Quantity is always 1, and xDAKO carries the invoice
            // ID fetched before the refund.
            xCHEQU = xCHEQU + xIDTRANSAC + xEND + NAZ + xEND + xPREDAJ + xEND + POC + xEND + xDAKO + xEND + xMJ + xEND + xRECUID + xEND + xOKP + xEND + xFISDAT + xEND + xRegStatus
                                                                                                                                              + Environment.NewLine;
            
            Write2RENVIREL("ITEMS", xCHEQU);

        }

        private void Write2RENVIREL(string xTyp, string xStm)
        {
            string cRENVIREL = "";
            string xYYYY = DateTime.Today.Year.ToString().Trim();
            string xMM = DateTime.Today.Month.ToString().Trim();
            // Months are zero-padded so names sort correctly, e.g. month 3 gives MDUREC + year +
            // "03".
            if (xMM.Length == 1)
                xMM = "0" + xMM;

            if (xTyp == "REC")
                cRENVIREL = "MDUREC" + xYYYY + xMM + ".RENVIREL";
            if (xTyp == "ITEMS")
                cRENVIREL = "MDUITEMS" + xYYYY + xMM + ".RENVIREL";

            string cPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, cRENVIREL);
            // AppendAllText creates the file when it is missing and otherwise adds to its end.
            System.IO.File.AppendAllText(cPath, xStm);
      
        
        }

        private void SUMA_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool isDecInput = false;
            bool IsAlreadyDec = false;
            if (e.Text == ".")
            {
                isDecInput = true;
                if (((TextBox)sender).Text.Contains("."))
                    IsAlreadyDec = true;
            }


            // The input is refused unless it ends in a digit or is the first dot in the box, so
            // typing "." into "12.5" is blocked.
            if (!(Char.IsDigit(e.Text, e.Text.Length - 1) | isDecInput) | IsAlreadyDec)
            {
                e.Handled = true;
            }  


        }

    }
}
