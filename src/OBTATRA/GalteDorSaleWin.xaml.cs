/*
 * Builds a receipt item by item, sends it to the GalteDor device as a cash or card sale or as a
 * refund, and logs the result. The item table oRec is mirrored in GalteDorSR.XML. Adding and
 * deleting change oRec, write it to the file and then call NacitajB1, which rebuilds oRec from
 * that file and rebinds the grid B1. PBSA and PBST pass the items to Functions helpers and read
 * the outcome from the shared Functions.gEKInfo and Functions.gSaleOK. On success, Save2RENVIREL
 * appends lines to the same monthly files that GalteDorCashIn writes, in the application directory
 * rather than the current one.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace OBTATRA
{
    public partial class GaltedorSaleWin : Window
    {
        /// <summary>
        /// Items of the open receipt. They are mirrored in GalteDorSR.XML in the current directory, so
        /// an unfinished receipt survives closing the window.
        /// </summary>
        protected DataTable oRec;

        public GaltedorSaleWin()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NacitajB1();
            this.RBHT.IsChecked = true;
        }

        /// <summary>
        /// Six columns; SPOLU stores each row's price times quantity so NacitajB1 can sum it.
        /// </summary>
        private void InitoRec()
        {
            oRec = new DataTable("ITEMS");
            oRec.Columns.Add(new DataColumn("NAZOV", typeof(string)));
            oRec.Columns.Add(new DataColumn("PREDAJ", typeof(decimal)));
            oRec.Columns.Add(new DataColumn("MNOZ", typeof(decimal)));
            oRec.Columns.Add(new DataColumn("DAKO", typeof(decimal)));        
            oRec.Columns.Add(new DataColumn("MJ", typeof(string)));
            oRec.Columns.Add(new DataColumn("SPOLU", typeof(decimal)));

        }

        private void PBRE_Click(object sender, RoutedEventArgs e)
        {
            string xSWR;
            xSWR = Directory.GetCurrentDirectory() + "\\GalteDorSR.XML";

            // Deleting the file first makes NacitajB1 find nothing, so the receipt is emptied both
            // on screen and on disk.
            if (File.Exists(xSWR))
            {
                File.Delete(xSWR);
            }

            InitoRec();
            NacitajB1();
        }

        /// <summary>
        /// Always rebuilds the table from GalteDorSR.XML, so any change must be written to the file
        /// before this runs.
        /// </summary>
        private void NacitajB1()
        {
            InitoRec();
            string xSWR;

            xSWR = Directory.GetCurrentDirectory() + "\\GalteDorSR.XML";
            if (File.Exists(xSWR))
            {
                oRec.ReadXml(xSWR);
            }

            B1.ItemsSource = oRec.DefaultView;
            B1.Columns[0].Header = " Nazov";
            B1.Columns[0].Width = 200;
            B1.Columns[1].Header = " Cena";
            B1.Columns[1].Width = 80;
            B1.Columns[2].Header = " Množ.";
            B1.Columns[2].Width = 80;
            B1.Columns[3].Header = " DPH";
            B1.Columns[3].Width = 60;
            B1.Columns[4].Header = " MJ";
            B1.Columns[4].Width = 60;

            if (B1.Items.Count > 0)
            {
                // The total is the sum of SPOLU, e.g. rows 2 × 1.50 and 1 × 3.00 give 6.00; F2
                // follows the current culture here.
                decimal xSUM = System.Convert.ToDecimal(oRec.Compute("SUM(SPOLU)", string.Empty));
                this.SUMA.Text = xSUM.ToString("F2");
            }
            else
            {
                this.SUMA.Text = "0.00";
            }
            Functions.DoEvents();
        }

        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            GalteDorSaleWinAD oAD = new GalteDorSaleWinAD();
            // ShowDialog blocks until the dialog closes; its cOK is "A" only after its OK button
            // was pressed.
            oAD.ShowDialog();
 
            if (oAD.cOK == "A")
            {
                // The boxes hold a dot and are parsed with the invariant culture; an empty box or
                // a lone dot adds no row.
                decimal nPredaj, nMnoz, nDako;
                if (!decimal.TryParse(oAD.PREDAJ.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out nPredaj) ||
                    !decimal.TryParse(oAD.MNOZ.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out nMnoz) ||
                    !decimal.TryParse(oAD.DAKO.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out nDako))
                {
                    Functions.InfoBox("Položka", "Zadajte cenu, množstvo a DPH.");
                    return;
                }
                DataRow oNew = oRec.NewRow();
                // DataTable falls back to a case-insensitive name match, so "Nazov" reaches NAZOV.
                oNew["Nazov"] = oAD.NAZOV.Text.Trim();
                oNew["Predaj"] = nPredaj;
                oNew["Mnoz"] = nMnoz;
                oNew["Dako"] = nDako;
                oNew["MJ"] = oAD.MJ.Text.Trim();
                // SPOLU is quantity times price, e.g. 3 × 1.20 = 3.60; DAKO does not enter it.
                oNew["SPOLU"] = System.Convert.ToDecimal(oNew["MNOZ"]) * System.Convert.ToDecimal(oNew["PREDAJ"]);
               
                oRec.Rows.Add(oNew);
                oRec.WriteXml(Directory.GetCurrentDirectory() + "\\GalteDorSR.XML");
                NacitajB1();
                Functions.DoEvents();
            }
        }

        private void PBDE_Click(object sender, RoutedEventArgs e)
        {
            string xNazov = Functions.BXSW(B1, "NAZOV"); 
            decimal xCena, xMnozstvo, xDako;
            Boolean lOK = false;

            // An empty name means no usable selection, so nothing is deleted.
            if (xNazov == string.Empty)
            {
                return;
            }
            // These values are compared with the stored decimals, so a row must match exactly to
            // be removed.
            xCena = System.Convert.ToDecimal(Functions.BXSW(B1, "PREDAJ"));
            xMnozstvo = System.Convert.ToDecimal(Functions.BXSW(B1, "MNOZ"));
            xDako = System.Convert.ToDecimal(Functions.BXSW(B1, "DAKO"));

            for (int i = 0; i <= (oRec.Rows.Count - 1); i++)
            {
                DataRow oERow = oRec.Rows[i];
                // A row is removed when its name, price, quantity and DAKO all equal the selected
                // values.
                if ((oERow["NAZOV"].ToString().Trim() == xNazov) &&
                     (System.Convert.ToDecimal(oERow["PREDAJ"]) == xCena) &&
                     (System.Convert.ToDecimal(oERow["MNOZ"]) == xMnozstvo) &&
                     (System.Convert.ToDecimal(oERow["DAKO"]) == xDako) 
                   )
                {
                    oERow.Delete();
                    lOK = true;
                }
            }
            // AcceptChanges commits the deletions before the table is written; when nothing
            // matched, the file is left as it was.
            oRec.AcceptChanges();
            if (lOK)
            {
                string xSWR = Directory.GetCurrentDirectory() + "\\GalteDorSR.XML";
                
                oRec.WriteXml(xSWR);
                NacitajB1();
                Functions.DoEvents();
            }
        }

        /// <summary>
        /// "H" means cash and "K" means card. A negative return from GalteDorReceipt ends here without
        /// logging. REGSTATUS 1 counts as success; any other status is left to eKasaStatusInfo.
        /// </summary>
        private void PBSA_Click(object sender, RoutedEventArgs e)
        {
            string xPay = "H";
            int nRet;

            // "K" is sent only when RBKA is checked; in every other case the sale is cash.
            if (RBKA.IsChecked == true)
            {
                xPay = "K";
            }
            nRet = Functions.GalteDorReceipt(oRec, xPay );
            if (nRet < 0)
            {
                return;
            }
            if (Functions.gEKInfo.REGSTATUS == 1)
            {
                Functions.gSaleOK = true;
            }
            else
            {
                Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);
            }

            if (Functions.gSaleOK)
            {
                // Logging uses oRec as it stands; the table and its file are not emptied here.
                Save2RENVIREL(oRec, xPay);
            }
        }

        private void PBST_Click(object sender, RoutedEventArgs e)
        {
            string xOldUID = this.OLDUID.Text.Trim();

            // With no items, nothing is refunded.
            if (B1.Items.Count == 0)
            {
                return;
            }
            if (xOldUID == string.Empty)
            {
                System.Windows.MessageBox.Show("Je potrebné zadať číslo alebo UID bločku, ktorého sa bude stornovať.");
                return;
            }

            // ToTable copies the rows the grid shows into a new table for GalteDorRefund.
            DataTable oStRow = ((DataView)B1.ItemsSource).ToTable();
  
            Functions.GalteDorRefund(oStRow,  xOldUID);
            // As in PBSA, the outcome is read from gEKInfo.REGSTATUS.
            if (Functions.gEKInfo.REGSTATUS == 1)
            {
                Functions.gSaleOK = true;
            }
            else
            {
                Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);
            }
            if (Functions.gSaleOK)
            {
                // "R" logs the amount negated in the cash field, e.g. 6.00 as "-6.00"; the UID box
                // is cleared only after success.
                Save2RENVIREL(oRec, "R");
                this.OLDUID.Text = "";
            }
        }


        /// <summary>
        /// The REC line has the same 13 fields as in GalteDorCashIn, with cash, card and storno in
        /// fields 5 to 7.
        /// </summary>
        private void Save2RENVIREL(DataTable oItems, string cPay)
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


            string cStm;
            string cTab = "\t";
            string cHotovost = "0";
            string cKarta = "0";
            string cStorno = "0";

            // "H" fills cash, "K" fills card and "R" fills cash negated; storno stays "0", and any
            // other code leaves both amounts at "0".
            if (cPay == "H")
            {
                cHotovost = cSuma;
            }
            if (cPay == "K")
            {
                cKarta = cSuma;
            }
            if (cPay == "R")
            {
                cHotovost =  "-" + cSuma;
            }

            cStm = dt1 + cTab + dt2 + cTab + cIDT + cTab + cSuma + cTab + cHotovost + cTab + cKarta + cTab + cStorno + cTab + UID + cTab + PKP + cTab + OKP + cTab + uDatum + cTab + uKasa + cTab + cDoklad + System.Environment.NewLine;
            Write2RENVIREL("REC", cStm);

            cStm = "";
            string cName;
            string cPredaj;
            string cMnoz;
            string cDPH;
            string cMJ;

            foreach(DataRow oRow in oItems.Rows)
            {
                cName = oRow["NAZOV"].ToString().Trim();
                // These values use the current culture's ToString, while cSuma always has a dot.
                cPredaj = oRow["PREDAJ"].ToString().Trim();
                cMnoz = oRow["MNOZ"].ToString().Trim();
                cDPH = oRow["DAKO"].ToString().Trim();
                cMJ = oRow["MJ"].ToString().Trim();

                // Each row adds one 10-field line and all lines go to the file in one append; an
                // empty table appends nothing but still creates the file.
                cStm = cStm + cIDT + cTab + cName + cTab + cPredaj + cTab + cMnoz + cTab + cDPH + cTab + cMJ + cTab + UID + cTab + OKP + cTab + uDatum + cTab + uKasa  + System.Environment.NewLine;
            }
            Write2RENVIREL("ITEMS", cStm);
        }

        /// <summary>
        /// Uses the same naming as GalteDorCashIn.Write2RENVIREL, so both windows append to the
        /// same pair of monthly files.
        /// </summary>
        private void Write2RENVIREL(string xTyp, string xStm)
        {
            string cPath;
            string cFile="";
            string cYear = System.DateTime.Today.Year.ToString().Trim();
            string cMonth = System.DateTime.Today.Month.ToString().Trim();

            if (cMonth.Length == 1)
            {
                cMonth = "0" + cMonth;
            }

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

        /// <summary>
        /// ShowRENVIREL may leave PRENOS.UID in gWD. Its content fills the UID field, and the file is
        /// deleted so it is used only once. The receipt is then reloaded, with cash selected.
        /// </summary>
        private void PBMDU_Click(object sender, RoutedEventArgs e)
        {
            new ShowRENVIREL().ShowDialog();

            if(System.IO.File.Exists(Functions.gWD + "PRENOS.UID"))
            {
                this.OLDUID.Text = System.IO.File.ReadAllText(Functions.gWD + "PRENOS.UID");
                System.IO.File.Delete(Functions.gWD + "PRENOS.UID");
                NacitajB1();
                this.RBHT.IsChecked = true;    
            }

        }
    }
}
