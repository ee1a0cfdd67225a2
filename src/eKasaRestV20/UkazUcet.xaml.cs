/*
 * Shows the items of the current bill held in the PUCET table, lets the user apply a discount, and
 * settles the bill. The window Title carries the table name or "PP", and Window_Loaded uses it
 * together with the global Functions settings to hide or disable buttons before NacitajPUCET fills
 * the grid and the totals. A discount from the combo box or from PBZK recomputes PUCET and reloads
 * it, and the total before the discount is kept in PREDZLAVOU so that Zlava2ucet and Zlava2PDBucet
 * can later work out the discount amount. The cash and card handlers send a receipt through
 * GalteDorReceipt, read the result from Functions.gEKInfo, archive the sale with UlozPredajArchiv
 * and close the window, while PredbeznyUcet prints a non-fiscal bill to a port instead. Many steps
 * share state through Functions globals such as gSaleOK, gMessage, gEKInfo and gTL.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.IO.Ports;
using OBTATRA;
using System.Windows.Markup;

namespace eKasaRestV20
{
    public partial class UkazUcet : Window
    {
        /// <summary>
        /// Set to "PUCET" once Window_Loaded has confirmed that the table exists.
        /// </summary>
        protected string cNazTab;
        /// <summary>
        /// Starts as the trimmed window Title and is replaced by "H" or "K" when a cash or card
        /// payment is attempted.
        /// </summary>
        protected string xSPUHR;
        /// <summary>
        /// Code of the discount card found in PBZK_Click; it is passed to every archive call, and
        /// it stays empty when no card was used or the lookup failed.
        /// </summary>
        protected string xBarCode;
        protected string xStol;

        public UkazUcet()
        {
            this.InitializeComponent();
        }

        //********************************************************************
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // no sale yet: a flag left from an earlier bill must not clear this order
            Functions.gSaleOK = false;
            // Counter used to fill the discount combo box with whole percentages.
            Int32 i = 0;
            // Upper limit of the discount list, read from MAXZLAVA in the MAIN section of the ini
            // file; the value 30 is used when that entry is missing or does not convert.
            Int32 maxdisc = 30;
            // Until a payment button sets it to "H" or "K", the payment type holds the table name
            // from the window Title.
            xSPUHR = Title.Trim();
            PBRE.Visibility = Visibility.Hidden;
            PBRE.IsEnabled = false;
            // With gPBDUcet equal to "A" the preliminary bill button stays usable and the NDD
            // toggle is disabled; otherwise the preliminary bill button is hidden.
            if (Functions.gPBDUcet != "A")
            {
                PBPU.IsEnabled = false;
                PBPU.Visibility = Visibility.Hidden;
            }
            else
            {
                NDD.IsEnabled = false;
            }
            // Shows the status text of the receipt service so the operator can see it before
            // paying.
            INFOEKASA.Content = Functions.GalteDorNetStatus();
            // Every query in this window reads PUCET, so without that table the window reports the
            // problem and closes before any other setup.
            if (Functions.gSQL.IsTable("PUCET"))
            {
                cNazTab = "PUCET";
            }
            else
            {
                MessageBox.Show("Nebol vytvoreny subor PUCET s polozkami uctu.");
                Close();
                return;
            }
            
            Functions.gTypUctu = Functions.gMessage;
            // A bill opened with the Title "PP" is typed "PP", and any table bill is typed "ST".
            if (Title == "PP")
            {
                Functions.gTypUctu = "PP";
            }
            else
            {
                Functions.gTypUctu = "ST";
            }
            Functions.geKasaOK = false;
            xBarCode = "";

            // When gMessage is "VOU", the personal account button is hidden for this bill.
            if (Functions.gMessage == "VOU")
            {
                PBOS.IsEnabled = false;
                PBOS.Visibility = Visibility.Hidden;
            }

            try
            {
                // A value that does not convert, or that lies outside the Int16 range, lands in
                // the catch and leaves the limit at 30.
                maxdisc = Convert.ToInt16(Functions.oIni.GetString("MAIN", "MAXZLAVA", "30"));
            }
            catch
            {
                maxdisc = 30;
            }
            
            Functions.gKodk = "";
            // With discounts on, gZlavKar equal to "A" means discounts come only through PBZK
            // (card or password), so the combo box is disabled; otherwise the combo box offers the
            // percentages and PBZK is hidden.
            if (Functions.gZlavy == "A")
            {
                if (Functions.gZlavKar == "A")
                {
                    CBZL.IsEnabled = false;
                }
                else
                {
                    PBZK.IsEnabled = false;
                    PBZK.Visibility = Visibility.Hidden;
                    i = 0;
                    // The loop runs from 0 to maxdisc inclusive, so with maxdisc 30 the list holds
                    // 31 entries, "0" to "30", and index 0 means no discount.
                    while (i <= maxdisc)
                    {
                        CBZL.Items.Add(i.ToString().Trim());
                        i += 1;
                    }
                    // Selecting index 0 fires CBZL_SelectionChanged with 0, which only clears
                    // PREDZLAVOU and does not recompute the bill.
                    CBZL.SelectedIndex = 0;
                }
            }
            else
            {
                // Discounts are off, so every discount control and label is hidden.
                CBZL.IsEnabled = false;
                CBZL.Visibility = Visibility.Hidden;
                TZ1.Visibility = Visibility.Hidden;
                TZ2.Visibility = Visibility.Hidden;
                PREDZLAVOU.Visibility = Visibility.Hidden;
                PBZK.IsEnabled = false;
                PBZK.Visibility = Visibility.Hidden;
            }
            if (Functions.gPlatidla != "A")
            {
                PBKA.IsEnabled = false;
                PBKA.Visibility = Visibility.Hidden;
            }
            if (Functions.gOsobUcty != "A")
            {
                PBOS.IsEnabled = false;
                PBOS.Visibility = Visibility.Hidden;
            }
            NDD.Content = "";
            // Loads the grid and totals last, after all buttons have been set up.
            NacitajPUCET();
        }

        //********************************************************************
        private void NacitajPUCET()
        {
            DataTable oTable;
            decimal ksuma = 0M;
            decimal csuma = 0M;

            // SUM returns NULL when PUCET has no rows, which gives an empty string here, so the
            // label shows "0" instead of a failed conversion.
            oTable = Functions.gSQL.MSD("SELECT SUM(MNOZ * PREDAJ) FROM  PUCET");
            if (oTable.Rows[0][0].ToString().Trim().Length > 0)
            {
                csuma = Convert.ToDecimal(oTable.Rows[0][0]);
                CSUMA.Content = csuma.ToString("N2");
            }
            else
            {
                CSUMA.Content = "0";
            }
            // Only the first six of the seven selected columns get a header and width below; STOL
            // keeps the generated one.
            oTable = Functions.gSQL.MSD("SELECT TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,STOL FROM PUCET");
            B1.ItemsSource = oTable.DefaultView;
            Functions.SetHeader(B1);
            B1.Columns[0].Header = " Tosk"; B1.Columns[0].Width = 40;
            B1.Columns[1].Header = " Kod"; B1.Columns[1].Width = 40;
            B1.Columns[2].Header = " Nazov"; B1.Columns[2].Width = 190;
            B1.Columns[3].Header = " Mnoz"; B1.Columns[3].Width = 70;
            B1.Columns[4].Header = " Predaj"; B1.Columns[4].Width = 70;
            B1.Columns[5].Header = " DaKo"; B1.Columns[5].Width = 70;

            // KSUMA is summed again row by row in decimal, separately from the SQL SUM that fills
            // CSUMA.
            foreach (DataRow oRow in oTable.Rows)
            {
                decimal mnoz = Convert.ToDecimal(oRow["MNOZ"]);
                decimal predaj = Convert.ToDecimal(oRow["PREDAJ"]);
                ksuma = ksuma + (mnoz * predaj);
            }
            KSUMA.Content = ksuma.ToString("N2");
            // ZLAVA is reset on every reload, so callers that apply a discount write ZLAVA.Text
            // only after calling this method.
            ZLAVA.Text = "0";
        }

        //********************************************************************
        private void MDisable()
        {
            PBHT.IsEnabled = false;
            PBKA.IsEnabled = false;
            PBPU.IsEnabled = false;
            PBOS.IsEnabled = false;
            PBEX.IsEnabled = false;
        }

        //********************************************************************
        private void MEnable()
        {
            PBHT.IsEnabled = true;
            PBKA.IsEnabled = true;
            PBPU.IsEnabled = true;
            PBOS.IsEnabled = true;
            PBEX.IsEnabled = true;
        }

        //********************************************************************
        private List<string> Zlava2ucet(decimal xZlava)
        {
            decimal csuma = 0M;
            List<string> tl = new List<string>();

            if(Functions.oIni.GetString("ZLAVA","NAUCET","N") != "A")
            {
                return tl;
            }

            if(xZlava > 0)
            {
                try
                {
                    // The discount amount is the total before the discount minus the current
                    // total; for example 40,00 in PREDZLAVOU and 36,00 in CSUMA give 4,00. Dots
                    // are replaced by commas before the conversion, and an empty PREDZLAVOU ends
                    // up in the catch with 0.
                    csuma = Convert.ToDecimal(PREDZLAVOU.Text.Replace(".", ",")) - Convert.ToDecimal(CSUMA.Content.ToString().Replace(".", ","));
                }
                catch
                {
                    csuma = 0M;
                }
                if(csuma > 0)
                {
                    // The lines are built only when the amount is positive, so a discount that
                    // changed nothing adds no lines.
                    tl = Functions.SetZlava2Tl(csuma, xZlava);
                }
            }
            return tl;
        }

        //********************************************************************
        private void PBHT_Click(object sender, RoutedEventArgs e)
        {
            DataTable oTable = Functions.gSQL.MSD("SELECT NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM PUCET");
            string cTypUctu = "H";
            decimal xZlavHf;
            string cXstol = Title.Trim();
            Int32 xPlAll = 0;
            string cTID = "";
            List<string> tl;
            // The cash handler first checks that the bill total is already rounded, because a cash
            // payment with an unrounded total is allowed only when gRoundType is "3".
            decimal csuma = Convert.ToDecimal(CSUMA.Content.ToString().Replace(".", ","));
            decimal zsuma = Functions.NetEkasaRound(csuma);

            if (zsuma != csuma)
            {
                if(Functions.gRoundType != "3")
                {
                    MessageBox.Show("Výsledná suma účtu " + csuma.ToString("F2") +" nie je zaokrúhlená a funkciu zaokrúhlovanie nie je aktivovaná. Platba HOTOVOSTOU nie je možná","Zaokruhlovanie");
                    return;
                }
            }
            try
            {
                // Text that is not a number counts as no discount.
                xZlavHf = Convert.ToDecimal(ZLAVA.Text.Replace(".", ","));
            }
            catch
            {
                xZlavHf = 0;
            }

            // A discount of 100 % settles the bill without a fiscal receipt: Zlava100p runs, the
            // sale is archived with type "X" under a new transaction id, and the window closes.
            if (xZlavHf > 99.99M)
            {
                Functions.Zlava100p();
                cTID = Functions.GetCTID();
                Functions.UlozPredajArchiv100P(cXstol, xZlavHf, "X", cTID, xBarCode);
                Close();
                return;
            }

            // When the NDD toggle shows "*", the cash button prints the preliminary bill instead
            // of sending a receipt.
            if (NDD.Content.ToString().Trim() == "*")
            {
                PredbeznyUcet();
                return;
            }

            MDisable();
            
            // Bills opened as "PP" skip UlozPUA; for table bills it runs before the receipt is
            // sent.
            if(Title != "PP")
            {
                Functions.UlozPUA(Title.Trim());
            }

            // With no discount the receipt uses the default lines in gTL; with a discount they are
            // replaced only if Zlava2ucet produced any.
            if (xZlavHf == 0)
            {
                Functions.SetTl(Functions.gTL);
            }
            else
            {
                tl = Zlava2ucet(xZlavHf);
                if(tl.Count > 0)
                {
                    Functions.SetTl(tl);
                }
            }
            xSPUHR = "H";
            Functions.gSaleOK = false;
            
            // Sends the receipt with the items from PUCET; success is judged below from gEKInfo,
            // not from this return value.
            xPlAll = Functions.GalteDorReceipt(oTable,cTypUctu);
            if (xPlAll < 0)
            {
                Functions.gSaleOK = false;
            }
            
            try
            {
                // REGSTATUS 1 counts as a registered sale; any other status is passed to
                // eKasaStatusInfo, which decides whether the sale still counts, and an exception
                // there counts as failure.
                if(Functions.gEKInfo.REGSTATUS == 1)
                {
                    Functions.gSaleOK = true;
                    cTID = Functions.gEKInfo.IDTRANSAC;
                }
                else
                {
                    Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);
                }
            }
            catch
            {
                Functions.gSaleOK = false;
            }

            // On success the receipt info is logged and the sale is archived with the transaction
            // id from gEKInfo before the window closes.
            if (Functions.gSaleOK)
            {
                Functions.GalteDorSaveLRI2Log();
                cTID = Functions.gEKInfo.IDTRANSAC;
                Functions.UlozPredajArchiv(cXstol, xZlavHf, cTypUctu, cTID, xBarCode);
                Functions.gSaleOK = true;
                Close();
            }

            // Restores the default receipt lines when gZlava2Rec is "A", so a discount text set
            // for this bill does not carry into the next receipt.
            if (Functions.gZlava2Rec == "A")
            {
                Functions.SetTl(Functions.gTL);
            }
            // MEnable runs whether or not the sale succeeded, so a failed receipt can be retried.
            MEnable();
        }

        //********************************************************************
        private void PBKA_Click(object sender, RoutedEventArgs e)
        {
            // Card payment follows the cash path without the rounding check and the preliminary
            // bill toggle, and the buttons are disabled before the discount is parsed.
            string cTypUctu = "K";
            Int32 xPlAll = 0;
            DataTable oTable = Functions.gSQL.MSD("SELECT NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM PUCET");
            decimal xZlavHf;
            string cXstol = Title.Trim();
            string cTID = "";
            MDisable();
            xSPUHR = "K";
            if(Title != "PP")
            {
                Functions.UlozPUA(Title.Trim());
            }

            try
            {
                xZlavHf = Convert.ToDecimal(ZLAVA.Text.Replace(".", ","));
            }
            catch
            {
                xZlavHf = 0;
            }
            // The 100 % discount path closes the window without calling MEnable.
            if (xZlavHf > 99.99M)
            {
                Functions.Zlava100p();
                cTID = Functions.GetCTID();
                Functions.UlozPredajArchiv100P(cXstol, xZlavHf, "X", cTID, xBarCode);
                Close();
                return;
            }

            if (xZlavHf == 0)
            {
                Functions.SetTl(Functions.gTL);
            }
            else
            {
                List<string> tl = Zlava2ucet(xZlavHf);
                if (tl.Count > 0)
                {
                    Functions.SetTl(tl);
                }
            }

            Functions.gSaleOK = false;

            // Odoslem pokladnicny doklad
            xPlAll = Functions.GalteDorReceipt(oTable, cTypUctu);
            if (xPlAll < 0)
            {
                Functions.gSaleOK = false;
            }

            // Unlike the cash path, this status check is not wrapped in try/catch.
            if (Functions.gEKInfo.REGSTATUS == 1)
            {
                Functions.gSaleOK = true;
                cTID = Functions.gEKInfo.IDTRANSAC;
            }
            else
            {
                Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);
            }

            if (Functions.gSaleOK)
            {
                Functions.GalteDorSaveLRI2Log();
                cTID = Functions.gEKInfo.IDTRANSAC;
                Functions.UlozPredajArchiv(cXstol, xZlavHf, cTypUctu, cTID, xBarCode);
                Close();
            }
            MEnable();
        }

        //********************************************************************
        private void PBOS_Click(object sender, RoutedEventArgs e)
        {
            // Moves the bill to a personal account through Uloz2OsUc, using the window Title, and
            // closes.
            Functions.Uloz2OsUc(Title);
            Close();
        }

        // ********************************************************************
        private string Zlava2PDBucet(decimal xZlava)
        {
            decimal csuma = 0M;
            // Nine spaces indent every line of the block.
            string PoR = "         ";
            string rtn = Environment.NewLine;
            string cCRLF = Environment.NewLine;

            if (Functions.oIni.GetString("ZLAVA", "NAUCET", "N") != "A")
            {
                return rtn;
            }

            if (xZlava == 0)
            {
                return rtn;
            }

            if (xZlava > 0)
            {
                try
                {
                    // Same amount as in Zlava2ucet: the total before the discount minus the
                    // current total.
                    csuma = Convert.ToDecimal(PREDZLAVOU.Text.Replace(".", ",")) - Convert.ToDecimal(CSUMA.Content.ToString().Replace(".", ","));
                }
                catch
                {
                    csuma = 0M;
                }
                if (csuma > 0)
                {
                    if (csuma > 0 && xZlava > 0)
                    {
                        string c1 = PoR + "**********************" + cCRLF;
                        // For 10 % and an amount of 4,00 the block reads "Zľava na  účet - 10%"
                        // and "v hodnote" with the amount to two decimals and "Eur", framed by
                        // star lines.
                        string c2 = PoR + "Zľava na  účet - " + xZlava.ToString().Trim() + "%" + cCRLF;
                        string c3 = PoR + "v hodnote " + csuma.ToString("F2") + " Eur" + cCRLF;
                        string c4 = PoR + "**********************" + cCRLF + cCRLF;
                        // The whole block is converted with UniTo852 before it is returned, to
                        // match the rest of the printed text.
                        rtn = Functions.UniTo852(c1+c2+c3+c4);
                    }
                }
            }
            return rtn;
        }

        //********************************************************************
        private void PBPU_Click(object sender, RoutedEventArgs e)
        {
            // The preliminary bill button goes straight to the same routine that the cash button
            // uses when NDD is set.
            PredbeznyUcet();
        }

        //********************************************************************
        private void PredbeznyUcet()
        {
            string cPRN = Functions.oIni.GetString("MAIN", "PUCET", "");
            DataTable oTable;
            string cdate = Functions.DTOC(Functions.ToDay());
            string ctime = Functions.SubStr(Functions.Time(), 1, 8);

            decimal xZlavHf;
            string cXstol = Title.Trim();
            // The new transaction id is stored both in gTID and in the local used for the archive.
            string cTID = Functions.gTID = Functions.GetCTID();
            string cTypUctu = "X";
            string cSTL = "";
            // This label value is only a starting point; it is replaced below by the SQL sum when
            // PUCET returns one.
            decimal zsuma = Convert.ToDecimal(CSUMA.Content.ToString().Trim().Replace(".", ","));
            Int32 n;
            string buf = "";
            Int32 start = 0;
            Int32 dlzka = 0;

            List<string> tl = Functions.InitgTlPDB();
            MDisable();
            if (Title != "PP")
            {
                Functions.UlozPUA(Title.Trim());
            }
            try
            {
                xZlavHf = Convert.ToDecimal(ZLAVA.Text.Replace(".", ","));
            }
            catch
            {
                xZlavHf = 0;
            }
            // A discount of 100 % is archived through UlozPredajArchiv100P with the id generated
            // above, and nothing is printed.
            if (xZlavHf > 99.99M)
            {
                Functions.Zlava100p();
                Functions.UlozPredajArchiv100P(cXstol, xZlavHf, "X", cTID, xBarCode);
                Close();
                return;
            }

            // Vypisanie na papier tlacou
            Functions.gSaleOK = false;
            // A port name shorter than four characters is treated as not configured, so nothing is
            // printed or archived.
            if (cPRN.Length < 4)
            {
                MessageBox.Show("Nie je nastavený tlačový port pre tlač.");
                MEnable();
            }
            else
            {
                // Anything other than "Ano" in the confirmation dialog returns without printing.
                if (Functions.TextBoxAN("", "Vytlačiť nefiškálny doklad?") != "Ano")
                {
                    MEnable();
                    return;
                }
                oTable = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM PUCET");
                if (oTable.Rows.Count > 0)
                {
                    if (oTable.Rows[0][0].ToString() != string.Empty)
                    {
                        zsuma = Convert.ToDecimal(oTable.Rows[0][0]);
                    }
                }
                oTable = Functions.gSQL.MSD("SELECT * FROM PUCET");
                try
                {
                    if (xZlavHf > 0)
                    {
                        // The bill text comes from PDBUcetTl; the discount block is appended only
                        // when a discount was given, and otherwise a single line break.
                        cSTL = Functions.PDBUcetTl(oTable, cdate, ctime) + Zlava2PDBucet(xZlavHf);
                    }
                    else
                    {
                        cSTL = Functions.PDBUcetTl(oTable, cdate, ctime) + Environment.NewLine;
                    }                    
                }
                catch
                {
                    // A failure while building the text is shown in a dialog, but printing
                    // continues with whatever cSTL holds.
                    Functions.InfoBox(xZlavHf.ToString(), "Chyba pri vytvarani informacneho uctu");
                }
                if (Functions.gPBDUcetK == "A")
                {
                    // The files are copied to the printer port in this order: NORMAL, Latin2, the
                    // bill, the QR code, the gTL footer lines, and STRIH last. STRIH goes last so
                    // that it follows all the printed content.
                    File.Copy(Functions.gWD + "NORMAL.TXT", cPRN);
                    File.Copy(Functions.gWD + "Latin2.TXT", cPRN);
                    File.Copy(Functions.gWD + "PDBUCET.TXT", cPRN);
                    // tlac QRC
                    string tsuma = "0000000000" + zsuma.ToString("F2");
                    // The QR data joins the date, the time text from index 5 on, the padded total
                    // and the "InfDoklad" marker.
                    string datak = cdate + ctime.Substring(5);
                    string dokk = Functions.Right(tsuma, 10) + "InfDoklad";
                    string cDatCas = cdate + ctime;
                    Functions.PrintQRC(datak + dokk, "OKP-98745566322", cDatCas);
                    // The footer is printed only when gTL has lines; they are joined with line
                    // breaks into DL1.TXT, which is then copied to the port.
                    if (Functions.gTL.Count > 0)
                    {
                        n = 0;
                        foreach (string xs in tl)
                        {
                            n++;
                            dlzka = xs.Trim().Length;
                            start = (42 - dlzka) / 2;
                            buf += xs.PadLeft(start);
                            if(n < Functions.gTL.Count)
                            {
                                buf += Environment.NewLine;
                            }
                        }
                        File.WriteAllText(Functions.gWD + "DL1.TXT", buf);
                        File.Copy(Functions.gWD + "DL1.TXT", cPRN);
                    }
                    File.Copy(Functions.gWD + "STRIH.TXT", cPRN);
                }
                else
                {
                    try
                    {
                        // The text is already single bytes (UniTo852), so each char is written as one byte.
                        File.WriteAllText(Functions.WorkDir()+"PDBUCET.TXT", cSTL, Encoding.Latin1);
                        // With gRawPrinter set to "A" only the bill text is sent; otherwise it is
                        // wrapped in the NORMAL, Latin2 and STRIH files.
                        if (Functions.gRawPrinter == "A")
                        {
                            File.Copy(Functions.gWD + "PDBUCET.TXT", cPRN);
                        }
                        else
                        {
                            File.Copy(Functions.gWD + "NORMAL.TXT", cPRN);
                            File.Copy(Functions.gWD + "Latin2.TXT", cPRN);
                            File.Copy(Functions.gWD + "PDBUCET.TXT", cPRN);
                            File.Copy(Functions.gWD + "STRIH.TXT", cPRN);
                        }
                    }
                    catch
                    {
                        // An unprinted bill is not archived.
                        Functions.gSaleOK = false;
                        MEnable();
                        return;
                    }
                }
                try
                {
                    // The OTAZKA option in the PDBUCET section, "A" by default, asks whether to
                    // archive; with any other value the printed bill is always archived.
                    if (Functions.oIni.GetString("PDBUCET", "OTAZKA", "A") == "A")
                    {
                        if (Functions.TextBoxAN("Blocek..", "Ulozit do archivu?") == "Ano")
                        {
                            Functions.gSaleOK = true;
                        }
                        else
                        {
                            Functions.gSaleOK = false;
                        }
                    }
                    else
                    {
                        Functions.gSaleOK = true;
                    }
                    if (Functions.gSaleOK)
                    {
                        // Archiving needs gEKInfo, so it is filled with the date, the total and
                        // the generated transaction id before the call.
                        Functions.gEKInfo = new GalteDorLRInfo(cdate, 0, 0, "UID", "OKP", "PKP", 0, "", zsuma, cTID);
                        Functions.gEKInfo.DATUM = cdate;
                        Functions.gEKInfo.SUMA = zsuma;
                        Functions.gEKInfo.IDTRANSAC = cTID;
                    }
                }
                catch
                {
                    Functions.gSaleOK = false;
                }
                // A bill the operator declines to archive leaves the window open, and the buttons
                // are enabled again.
                if (Functions.gSaleOK)
                {
                    Functions.UlozPredajArchiv(cXstol, xZlavHf, cTypUctu,cTID, xBarCode);
                    Close();
                }
                MEnable();
            }
        }

        //****************************************************************
        private void NDD_Click(object sender, RoutedEventArgs e)
        {
            // Clicks do nothing; the toggle works through NDD_MouseDown.
            return;
        }

        //*****************************************************************
        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //********************************************************************
        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn column = new DataGridTextColumn();

            if (e.PropertyType == typeof(DateTime))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
            if (e.PropertyType == typeof(int))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "F0";
                }
            }
            if (e.PropertyType == typeof(double))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "{0,10:F2}";
                    column.HeaderStyle = Functions.SetHeader2Center();
                    column.Width = 70;
                }
            }
            if (e.PropertyType == typeof(decimal))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "{0,10:F2}";
                    column.HeaderStyle = Functions.SetHeader2Center();
                    column.Width = 70;
                }
            }
        }

        private void NDD_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggles the "*" mark that sends the cash button to the preliminary bill; while it is
            // set, the card button is disabled so no card receipt can be sent.
            if(NDD.Content.ToString().Trim() == "*")
            {
                NDD.Content = " ";
                PBKA.IsEnabled = true;
            }
            else
            {
                NDD.Content = "*";
                PBKA.IsEnabled = false;
            }
            // Lets the UI redraw the new mark straight away.
            Functions.DoEvents();
        }

        //****************************************************
        private void PBZK_Click(object sender, RoutedEventArgs e)
        {
            // Before any dialog opens, the current total is captured as the value to store in
            // PREDZLAVOU if a discount is applied.
            decimal msuma = Convert.ToDecimal(CSUMA.Content.ToString().Replace(".", ","));
            DataTable oTable;
            string cBAL;
            decimal xZlava = 0;

            // gMessage is preset to "0" so the check after the dialogs finds no manual discount
            // unless one was entered.
            Functions.gMessage = "0";
            if (Functions.gZlavKar == "A")
            {
                // vyhladat zlavu
                VstBarCode oFm = new VstBarCode();
                oFm.ShowDialog();
                // Codes of four characters or fewer are rejected without a lookup.
                if (oFm.barcode.Length > 4) // kontrola dlzky kodu
                {
                    try
                    {
                        // Looks up the card's percentage in ZLAVKAR; an unknown code leaves no
                        // row, so the catch sets 0 and clears the stored card code.
                        oTable = Functions.gSQL.MSD("SELECT  ZLAVA FROM ZLAVKAR WHERE KODK='" + oFm.barcode.Trim().Replace("'", "''") + "'");
                        cBAL = oTable.Rows[0]["ZLAVA"].ToString().Replace(".",",");
                        xBarCode = oFm.barcode.Trim();
                    }
                    catch
                    {
                        cBAL = "0";
                        xBarCode = "";
                    }
                    Functions.DoEvents();
                    xZlava = Convert.ToDecimal(cBAL);
                    if (xZlava > 0)
                    {
                        // The pre-discount total is saved before VypZlavaPUCET changes PUCET, and
                        // ZLAVA is written after NacitajPUCET because the reload resets it to "0".
                        PREDZLAVOU.Text = msuma.ToString("F2");
                        Functions.VypZlavaPUCET(xZlava);
                        NacitajPUCET();
                        // Disabling PBZK allows only one card discount per bill.
                        PBZK.IsEnabled = false;
                        ZLAVA.Text = xZlava.ToString().Trim();
                    }
                }
                else
                {
                    MessageBox.Show("Nespravny kod.");
                }
            }
            else
            {
                VstHesloNum oHS = new VstHesloNum();
                oHS.ShowDialog();
                // The manual discount dialog opens only when the password typed into gMessage
                // equals gPWDZlava; otherwise gMessage is set back to "0".
                if (Functions.gPWDZlava == Functions.gMessage)
                {
                    Functions.gMessage = "";
                    PREDZLAVOU.Text = msuma.ToString("F2");
                    VstZlavaMan oZV = new VstZlavaMan();
                    oZV.ShowDialog();
                }
                else
                {
                    Functions.gMessage = "0";
                }
            }
            // Only the manual dialog leaves a number above 0 here; it is applied to the bill like
            // the card and list discounts. Text that is not a number gives no discount.
            decimal nZlavaMan;
            if (decimal.TryParse(Functions.gMessage.Replace(".", ","), out nZlavaMan) && nZlavaMan > 0)
            {
                Functions.VypZlavaPUCET(nZlavaMan);
                NacitajPUCET();
                ZLAVA.Text = Functions.gMessage;
            }
            // A card discount above 99,99 % disables cash and card payment, so the bill can be
            // closed only through the preliminary bill path, which handles 100 %.
            if (xZlava > 99.99M)
            {
                PBHT.IsEnabled = false;
                PBKA.IsEnabled = false;
            }
        }

        //*****************************************************
        private void CBZL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            decimal msuma = Convert.ToDecimal(CSUMA.Content.ToString().Replace(".", ","));
            // The items are whole-number strings from Window_Loaded, so the conversion gives the
            // chosen percentage.
            decimal zlava = Convert.ToDecimal(CBZL.SelectedValue);

            ZLAVA.Text = CBZL.SelectedValue.ToString();
            // A positive choice stores the pre-discount total, recomputes PUCET and locks the
            // combo box, so only one percentage is applied; for example 10 on a total of 40,00
            // stores "40,00".
            if (zlava > 0)
            {
                PREDZLAVOU.Text = msuma.ToString("F2");
                Functions.VypZlavaPUCET(zlava);
                NacitajPUCET();
                CBZL.IsEnabled = false;
                ZLAVA.Text = zlava.ToString().Trim();
            }
            else
            {
                // Choosing 0 clears PREDZLAVOU, so Zlava2ucet and Zlava2PDBucet cannot parse it
                // and add no discount text.
                PREDZLAVOU.Text = "";
            }
        }

        private void PBRE_Click(object sender, RoutedEventArgs e)
        {

        }

    }
}
