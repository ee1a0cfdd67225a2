/*
 * Counter-sale window that builds a sale in the register's own table PREDAJ+gCPC and then closes
 * it as a receipt. The code typed into KODP is split into a group part (TOSK) and an item part
 * (KOD), with lengths read from the INI. A found item is inserted with numpad plus, after which
 * the grid, the total and the inputs are reloaded. F12 either registers the sale through
 * GalteDorReceipt (UCETLT "A") or copies it to PUCET and opens UkazUcet. F11 prints a non-fiscal
 * receipt to a port. After a successful sale the table is archived, dropped and recreated empty.
 */
using System;
using System.ComponentModel; // kvoli zmene rozmeru
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eKasaRestV20
{
    public partial class InputNum : System.Windows.Window
    {
        /// <summary>
        /// Digits of KODP taken as group code; INI default 1.
        /// </summary>
        protected int nTskLen;
        /// <summary>
        /// Digits following the group part taken as item code; INI default 2, so a full code has 3
        /// digits.
        /// </summary>
        protected int nKodLen;
        /// <summary>
        /// "A" makes F12 register through eKasa; any other value shows the bill window.
        /// </summary>
        protected string cUcetLT;
        /// <summary>
        /// "A" prints without asking for confirmation.
        /// </summary>
        protected string cPTlac;
        /// <summary>
        /// "A" archives the printed receipt without asking.
        /// </summary>
        protected string cPUloz;
        /// <summary>
        /// Set by SizeChanged and reset in Window_Loaded, so Window_Closing offers saving only when
        /// SizeChanged fired after loading.
        /// </summary>
        protected bool lSizeChange;

        public InputNum()
        {
            InitializeComponent();
            // INI value 0 (the default) keeps the XAML size; a non-numeric value makes
            // Convert.ToInt16 throw.
            short nHeight = Convert.ToInt16(Functions.oIni.GetString("INPUTNUM", "HEIGHT", "0"));
            short nWidth = Convert.ToInt16(Functions.oIni.GetString("INPUTNUM", "WIDTH", "0"));
            if (nHeight > 0)
            {
                this.Height = nHeight;
            }
            if (nWidth > 0)
            {
                this.Width = nWidth;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.lSizeChange = false;
            this.nTskLen = Convert.ToInt16(Functions.oIni.GetString("INPUTNUM", "TSKLEN", "1"));
            this.nKodLen = Convert.ToInt16(Functions.oIni.GetString("INPUTNUM", "KODLEN", "2"));
            this.cUcetLT = Functions.oIni.GetString("INPUTNUM", "UCETLT", "A");
            this.cPTlac = Functions.oIni.GetString("INPUTNUM", "PTLAC", "N");
            this.cPUloz = Functions.oIni.GetString("INPUTNUM", "PULOZ", "N");
            //
            Functions.InitAccgSQL();
            //
            if (!Functions.gSQL.IsTable("PREDAJ" + Functions.gCPC))// predaj
            {
                // Creating the table when missing keeps the SELECTs in NacitajP from failing on
                // first use.
                Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);
            }
            NacitajP();
            InitVals();
            KODP.Focus();
        }

        private void NacitajTSK()
        {
            // LB1 shows groups until a group code is typed; KODP_TextChanged then replaces it with
            // that group's items.
            LB1.ItemsSource = Functions.gSQL.MSD("SELECT KOD,NAZOV FROM TSK ORDER BY KOD").DefaultView;
        }

        private void NacitajP()
        {
            decimal tsum;
            tsum = 0;
            // Header and width assignments below go by column index, so they rely on this SELECT
            // order.
            string cPrikaz = "SELECT NAZOV,MNOZ,PREDAJ,MNOZ*PREDAJ AS SPOLU, DAKO,TOSK,KOD,ID FROM PREDAJ" + Functions.gCPC;
            B1.ItemsSource = Functions.gSQL.MSD(cPrikaz).DefaultView;
            //
            Functions.SetHeader(B1);
            B1.Columns[0].Header = " Nazov";
            B1.Columns[0].Width = 180;
            //
            B1.Columns[1].Header = " Mnoz";
            B1.Columns[1].Width = 70;
            //
            B1.Columns[2].Header = " Cena";
            B1.Columns[2].Width = 70;
            //
            B1.Columns[3].Header = " Spolu";
            B1.Columns[3].Width = 70;
            //
            B1.Columns[4].Header = " DaKo";
            B1.Columns[4].Width = 50;
            //
            B1.Columns[5].Header = " Tosk";
            B1.Columns[5].Width = 30;
            //
            B1.Columns[6].Header = " Kod";
            B1.Columns[6].Width = 30;
            //
            B1.Columns[7].Header = " Id";
            B1.Columns[7].Width = 30;
            //
            DataTable mysTable = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM PREDAJ" + Functions.gCPC);
            if (mysTable.Rows.Count > 0)
            {
                if (mysTable.Rows[0][0].ToString() != string.Empty)
                {
                    tsum = Convert.ToDecimal(mysTable.Rows[0][0]);
                }
            }
            SUMA.Text = tsum.ToString("F2");
        }

        private void InitVals()
        {
            NacitajTSK();
            KODP.Text = "";
            MNOZP.Text = "";
            TOSK.Content = "";
            KODV.Content = "";
            DAKO.Content = "";
            POP.Content = "";
            PRCENP.Text = "";
            KODP.Focus();
        }

        private void KODP_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Example with lengths 1 and 2: typing "3" pads the group to "03" and lists its items;
            // typing "305" takes "05" as item code and looks it up together with the group
            // remembered in the TOSK label.
            string TKOD = KODP.Text.Trim();
            int tLen = TKOD.Length;
            string cTOSK = "";
            string cKOD = "";
            // A lone "+" (the add key) must not remain as code text.
            if (KODP.Text.Trim() == "+")
            {
                KODP.Text = "";
                return;
            }
            if (tLen == this.nTskLen) // 1
            {
                if (this.nTskLen == 1)
                {
                    cTOSK = "0" + TKOD;
                }
                else
                {
                    cTOSK = TKOD;
                }
                LB1.ItemsSource = Functions.gSQL.MSD("SELECT KOD,NAZOV,PREDAJ FROM TOVAR WHERE TOSK='" + cTOSK.Replace("'", "''") + "'").DefaultView;
                if (LB1.Items.Count > 0)
                {
                    // The group is remembered only when it has items; an empty label makes the
                    // item lookup fail.
                    TOSK.Content = cTOSK;
                }
                else
                {
                    TOSK.Content = "";
                }
            }
            else if (tLen == (this.nTskLen + this.nKodLen))
            {
                cKOD = TKOD.Substring(this.nTskLen);
                DataTable mysTable;
                if (this.nKodLen == 1)
                {
                    TKOD = "0" + cKOD;
                }
                else
                {
                    TKOD = cKOD;
                }
                // Depends on the group step having run when the code was one character shorter.
                cTOSK = TOSK.Content.ToString().Trim();
                mysTable = Functions.gSQL.MSD("SELECT NAZOV,PREDAJ,DAKO FROM TOVAR WHERE TOSK='" + cTOSK.Replace("'", "''") + "' AND KOD='" + TKOD.Replace("'", "''") + "'");
                if (mysTable.Rows.Count > 0)
                {
                    // A matching row with an empty name changes nothing and shows no message.
                    if (mysTable.Rows[0]["NAZOV"].ToString().Trim() != string.Empty)
                    {
                        POP.Content = mysTable.Rows[0]["NAZOV"].ToString().Trim();
                        KODV.Content = TKOD;
                        PRCENP.Text = mysTable.Rows[0]["PREDAJ"].ToString().Trim();
                        DAKO.Content = mysTable.Rows[0]["DAKO"].ToString().Trim();
                        MNOZP.Focus();
                    }
                }
                else
                {
                    // Unknown code: resets all inputs through NavratF9.
                    MessageBox.Show("ZLY KOD");
                    NavratF9();
                }
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Add)  // zapisat
            {
                if (this.MNOZP.Text.Trim() == string.Empty)
                {
                    // Empty quantity counts as 1.
                    MNOZP.Text = "1";
                }
                // Quantity is parsed after dot becomes comma, so the parse follows the current
                // culture; price is parsed invariantly after comma becomes dot.
                if ((POP.Content.ToString().Trim() != string.Empty) && (Convert.ToDecimal(MNOZP.Text.Replace(".", ",")) > 0))
                {
                    decimal nMnoz = Convert.ToDecimal(MNOZP.Text.Replace(".", ","));
                    decimal nCena;
                    if (!decimal.TryParse(PRCENP.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nCena))
                    {
                        MessageBox.Show("ZLA CENA");
                        return;
                    }
                    // Text values have quotes doubled; numbers are written invariantly so they
                    // carry a dot; DAKO comes from the label with comma turned into dot.
                    Functions.gSQL.MSQ(
                        "INSERT INTO PREDAJ"+Functions.gCPC+" (TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO) VALUES " +
                        "('" + TOSK.Content.ToString().Trim().Replace("'", "''") + "','" + KODV.Content.ToString().Trim().Replace("'", "''") + "','" + POP.Content.ToString().Trim().Replace("'", "''") + "'," +
                        nMnoz.ToString(CultureInfo.InvariantCulture) + "," + nCena.ToString(CultureInfo.InvariantCulture) + "," + DAKO.Content.ToString().Replace(",", ".") + ")");
                    NacitajP();
                    InitVals();
                    KODP.Text = "";
                    MNOZP.Text = "";
                }
            }
            if (e.Key == Key.F8)  // vymaz
            {
                Vymaz();
            }
            if (e.Key == Key.F12) // uctuj
            {
                UCETF12();
            }
            if (e.Key == Key.F11) // tlac
            {
                PBUCF11();
            }
            if (e.Key == Key.F9)  // navrat
            {
                NavratF9();
            }
        }

        private void MNOZP_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Accepts digits and one dot per field; e.Text is checked by its last character.
            bool tBod = false;
            if (e.Text == ".")
            {
                if (!((TextBox)sender).Text.Contains("."))
                {
                    tBod = true;
                }
            }
            if (!(char.IsDigit(e.Text, e.Text.Length - 1) || tBod))
            {
                e.Handled = true;
            }
        }

        private void KODP_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            bool tPlus = true;
            if (!(char.IsDigit(e.Text, e.Text.Length - 1) || tPlus))
            {
                e.Handled = true;
            }
            if (e.Text.Trim() == "+")
            {
                // Clears what was typed before the plus; KODP_TextChanged also clears a lone "+".
                KODP.Text = "";
            }
        }

        private void PBVY_Click(object sender, RoutedEventArgs e)
        {
            Vymaz();
        }

        private void Vymaz()
        {
            // An empty result (no row chosen) deletes nothing.
            string aID = Functions.BXSW(B1, "ID");
            if (aID == string.Empty)
            {
            }
            else
            {
                Functions.gSQL.MSQ("DELETE FROM PREDAJ"+Functions.gCPC+" WHERE ID=" + aID);
                NacitajP();
                InitVals();
            }
        }

        private void PBUT_Click(object sender, RoutedEventArgs e)
        {
            UCETF12();
        }

        private void UCETF12()
        {
            // INI default "A", so the eKasa path is used unless configured otherwise.
            if (cUcetLT == "A")
            {
                UCETF12LT();
            }
            else
            {
                UCETF12Show();
            }
        }
        private void UCETF12LT()
        {
            DataTable aTable;
            string cIdT = "";
            string cTL = "H";
            //
            aTable = Functions.PripravUcetNP("PREDAJ" + Functions.gCPC);
            //
            if (aTable.Rows.Count == 0)
            {
                return;
            }
            //
            Functions.gSaleOK = false;
            // PUCET is refilled from the sale before the receipt is sent.
            DoPUCET();
            int nOut = Functions.GalteDorReceipt(aTable, cTL);
            //
            if (nOut < 0)
            {
                Functions.gSaleOK = false;
            }
            //
            try
            {
                // The outcome is taken from gEKInfo: status 1 is success with its transaction ID,
                // other statuses go to eKasaStatusInfo, and an exception counts as failure.
                if (Functions.gEKInfo.REGSTATUS == 1)
                {
                    Functions.gSaleOK = true;
                    cIdT = Functions.gEKInfo.IDTRANSAC;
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
            //
            if (Functions.gSaleOK)
            {
                // Only a successful sale is logged, archived with type "H" and cleared; after a
                // failure the items stay for another attempt.
                Functions.GalteDorSaveLRI2Log();
                // TL - aby vedel typ uctu tlacit
                cIdT = Functions.gEKInfo.IDTRANSAC;
                Functions.UlozPredajArchiv("PP", 0, cTL, cIdT, "");
                Functions.gSQL.MSQ("DROP TABLE PREDAJ" + Functions.gCPC);
                if (!Functions.gSQL.IsTable("PREDAJ" + Functions.gCPC))
                {
                    Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);
                }
                NacitajP();
            }
        }

        private void UCETF12Show()
        {
            // An empty grid means no bill to show.
            if (B1.Items.Count == 0)
            {
                return;
            }
            if (Functions.gSQL.IsTable("PUCET"))
            {
                Functions.gSQL.MSQ("DROP TABLE PUCET");
            }
            Functions.ZalPredaj("PUCET");
            Functions.gSQL.MSQ("INSERT INTO PUCET SELECT TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO FROM PREDAJ"+Functions.gCPC);
            UkazUcet u;
            string cDat = Functions.DTOCW(DateTime.Today);
            string cCas = Functions.Time();
            // Every PUCET row is stamped with table "PP", the register number, date and time for
            // the bill window.
            Functions.gSQL.MSQ("UPDATE PUCET SET STOL='PP', GCPC='"+Functions.gCPC+"', DATUM='" + cDat + "', CAS='" + cCas + "'");
            //
            if (Functions.glLicOK)
            {
                u = new UkazUcet();
                // The bill window receives "PP" through gMessage and its title.
                Functions.gMessage = "PP"; //Gmessage hodnota
                u.Title = "PP";  //nazov okna
                u.ShowDialog();
            }
            else
            {
                MessageBox.Show("Nepripojená eKasa alebo neplatná licencia. Tlač bločkov nie je možná.");
            }
        }

        private void PBUC_Click(object sender, RoutedEventArgs e)
        {
            PBUCF11();
        }

        private void PBUCF11()
        {
            string cPort = Functions.oIni.GetString("MAIN", "PUCET", "");
            DataTable mysTable;
            string cDat = Functions.DTOC(Functions.ToDay());
            string cCas = Functions.SubStr(Functions.Time(), 1, 5);
            // The new transaction ID is kept both locally and in Functions.gTID.
            string cTid = Functions.gTID = Functions.GetCTID();
            string cOzn = "X"; // oznacenie
            //
            decimal nSuma = Convert.ToDecimal(SUMA.Text.Trim().Replace(".", ","));
            if (this.Title != "PP")
            {
                Functions.UlozPUA(this.Title.Trim());
            }
            Functions.gSaleOK = false;
            // A port path shorter than 4 characters is taken as not set; nothing is printed or
            // archived.
            if (cPort.Length < 4)
            {
                MessageBox.Show("Nie je nastavený tlačový port pre tlač.");
                //
            }
            else
            {
                if (this.cPTlac != "A")
                {
                    if (Functions.TextBoxAN("", "Vytlačiť nefiškálny doklad?") != "Ano")
                    {
                        return;
                    }
                }
                DoPUCET();
                // Same empty-table handling as in NacitajP.
                mysTable = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM PREDAJ" + Functions.gCPC);
                if (mysTable.Rows.Count > 0)
                {
                    if (mysTable.Rows[0][0].ToString() != string.Empty)
                    {
                        nSuma = Convert.ToDecimal(mysTable.Rows[0][0]);
                    }
                }
                mysTable = Functions.gSQL.MSD("SELECT * FROM PREDAJ" + Functions.gCPC);
                //
                try
                {
                    string tmpF;
                    tmpF = Functions.PDBUcetTl(mysTable, cDat, cCas);
                    // The printed text is built from all rows of the sale.
                    File.WriteAllText(Functions.WorkDir() + "PDBUCET1.TXT", tmpF);
                    //
                    File.Copy(Functions.gWD + "NORMAL.TXT", cPort);
                    File.Copy(Functions.gWD + "Latin2.TXT", cPort);
                    File.Copy(Functions.gWD + "PDBUCET.TXT", cPort);
                    File.Copy(Functions.gWD + "STRIH.TXT", cPort);
                    //
                    if (this.cPUloz != "A")
                    {
                        // Declining returns with gSaleOK false, so the items stay in the table.
                        if (Functions.TextBoxAN("Blocek..", "Ulozit do archivu?") != "Ano")
                        {
                            return;
                        }
                    }
                    Functions.gSaleOK = true;
                    // gEKInfo is replaced so the archive sees this receipt's date, sum and
                    // transaction ID.
                    Functions.gEKInfo = new OBTATRA.GalteDorLRInfo(cDat, 0, 0, "UID", "OKP", "PKP", 0, "", nSuma, cTid);
                    Functions.gEKInfo.DATUM = cDat;
                    Functions.gEKInfo.SUMA = nSuma;
                    Functions.gEKInfo.IDTRANSAC = cTid;
                    //
                }
                catch
                {
                    Functions.gSaleOK = false;
                }
                if (Functions.gSaleOK)
                {
                    Functions.gTypUctu = "PP";         //typ digit.uctu potrebny niekde v archive UlozPredajArchiv
                    // Archived with mark "X", then the sale table is recreated empty.
                    Functions.UlozPredajArchiv("PP", 0, cOzn, cTid, "");
                    if (Functions.gSQL.IsTable("PREDAJ" + Functions.gCPC))
                    {
                        Functions.gSQL.MSQ("DROP TABLE PREDAJ" + Functions.gCPC);
                    }
                    Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);
                    NacitajP();
                }
            }
        }

        private void DoPUCET()
        {
            if (Functions.gSQL.IsTable("PUCET"))
            {
                Functions.gSQL.MSQ("DROP TABLE PUCET");
            }
            Functions.ZalPredaj("PUCET");
            Functions.gSQL.MSQ("INSERT INTO PUCET SELECT TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO FROM PREDAJ" + Functions.gCPC);
        }

        private void PBNA_Click(object sender, RoutedEventArgs e)
        {
            NavratF9();
        }

        private void NavratF9()
        {
            InitVals();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any resize after loading makes Window_Closing offer to save the size.
            this.lSizeChange = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // poznamena zmenenu velkost okna do INI
            if (lSizeChange)
            {
                if (Functions.TextBoxAN("", "Ulozit zmenu velkosti okna ? ")=="Ano")
                {
                    // Values are read back by the constructor the next time the window opens.
                    Functions.oIni.WriteString("INPUTNUM", "HEIGHT", Convert.ToInt16(this.Height).ToString());
                    Functions.oIni.WriteString("INPUTNUM", "WIDTH", Convert.ToInt16(this.Width).ToString());
                }
            }
        }

        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Columns are formatted by value type: dates as day/month/year, Int32 without
            // decimals, Double and Decimal with two decimals right-aligned in 10 characters, a
            // centred header and width 70.
            DataGridTextColumn column = new DataGridTextColumn();

            if (e.PropertyType == typeof(DateTime))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
            if (e.PropertyType == typeof(System.Int32))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "F0";
                }
            }
            if (e.PropertyType == typeof(System.Double))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "{0,10:F2}";
                    column.HeaderStyle = Functions.SetHeader2Center();
                    column.Width = 70;
                }
            }
            if (e.PropertyType == typeof(System.Decimal))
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
    }
}
