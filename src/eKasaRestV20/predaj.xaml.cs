/*
 * Runs a WPF sales screen: category buttons built from table TSK drive item buttons built from
 * TOVAR, and clicking an item fills the entry fields that PBAD_Click adds as a row to the
 * per-terminal working table PREDAJ plus Functions.gCPC, shown in grid B1 with a running total.
 * The working order then leaves by one of two paths: ULOZ_NA_STOL copies it onto a chosen
 * restaurant table and the yearly order list, or PBPP_Click copies it into PUCET and opens a
 * direct receipt; PBUC_Click later bills a table's saved rows. State is shared through static
 * Functions members (gCPC, gRok, gStol, gMessage and the SQL helper gSQL), and the working table
 * is dropped and recreated after a completed save or sale. Window size comes from the ini file at
 * construction and is written back on closing only after a confirmed user resize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Data;
using System.ComponentModel;
using System.Globalization;

namespace eKasaRestV20
{
    public partial class Predaj : Window
    {
        /// <summary>
        /// Set by Window_SizeChanged and cleared at the end of Window_Loaded, so Window_Closing
        /// asks about saving only for resizes made after setup.
        /// </summary>
        protected bool lSizeChange;
        protected string xPozNaz = "";
        /// <summary>
        /// Appended to the category table name; InitTSK clears it before building the query, so
        /// categories are read from TSK.
        /// </summary>
        protected string xRok;
        /// <summary>
        /// Quantity text from PREDAJ/INITMNOZ that TOV_Click puts into MNOZ whenever an item is
        /// picked; with the default "0" the keypad must raise it before PBAD_Click accepts the row.
        /// </summary>
        protected string xInitMnoz;
        /// <summary>
        /// Font sizes of the category and item button texts, read in Window_Loaded with fallbacks
        /// 16 and 14.
        /// </summary>
        protected int nTskSize;
        protected int nTovSize;
        /// <summary>
        /// Height of each item button, from PREDAJ/LVTOVH with fallback 50.
        /// </summary>
        protected int nLVTOVH;
        /// <summary>
        /// Cash drawer number passed to DoOZ; only 1 or 2 leave the drawer button PBOZ in use.
        /// </summary>
        protected int nDrawNum;

        public Predaj()
        {
            InitializeComponent();
            // nastavenie velkosti okna
            short nHEIGHT = Convert.ToInt16(Functions.oIni.GetString("PREDAJ", "HEIGHT", "0"));
            // A value of 0 (the default) or below keeps the size set in the XAML; Window_Closing
            // writes these same keys.
            short nWIDTH = Convert.ToInt16(Functions.oIni.GetString("PREDAJ", "WIDTH", "0"));
            if (nHEIGHT > 0)
            {
                this.Height = nHEIGHT;
            }
            if (nWIDTH > 0)
            {
                this.Width = nWIDTH;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string cObjed;

            cObjed = Functions.oIni.GetString("OBJED", "VISIBLE", "N");
            xRok = "";

            // Kept as text and copied into MNOZ unchanged, so it should be written the way
            // MNOZ_Click and PBAD_Click parse quantities.
            xInitMnoz = Functions.oIni.GetString("PREDAJ", "INITMNOZ", "0");

            // With OBJED/VISIBLE "N" the category, code and DaKo fields are only hidden; TSK_Click
            // and TOV_Click still fill them and PBAD_Click still requires them to be non-empty.
            if (cObjed == "N")
            {
                TOSK.Visibility = Visibility.Hidden;
                KOD.Visibility = Visibility.Hidden;
                DAKO.Visibility = Visibility.Hidden;
            }

            // The screen needs the table list ZOZGS, whose SUMA column ULOZ_NA_STOL updates;
            // without it the window closes right after loading.
            if (!Functions.gSQL.IsTable("ZOZGS"))
            {
                MessageBox.Show("Nie je vytvorený zoznam stolov. Predaj nie je možný.");
                Close();
            }
            else
            {
                string cDrawNum = Functions.oIni.GetString("MAIN", "DRAWNUM", "0");

                try
                {
                    // A value that is not a number falls back to 0, which the range check below
                    // treats like any other out-of-range number, e.g. "3" or "x" both hide the
                    // drawer button.
                    nDrawNum = Convert.ToInt16(cDrawNum);
                }
                catch
                {
                    nDrawNum = 0;
                }
                if (nDrawNum < 1 || nDrawNum > 2)
                {
                    PBOZ.IsEnabled = false;
                    PBOZ.Visibility = Visibility.Hidden;
                    // Widening PBEX takes up the space left by the hidden drawer button.
                    PBEX.Width = 80;
                }

                Functions.SumST();

                try
                {
                    nTskSize = Convert.ToInt16(Functions.oIni.GetString("PREDAJ", "TSKSIZE", "16"));
                }
                catch
                {
                    nTskSize = 16;
                }
                try
                {
                    nTovSize = Convert.ToInt16(Functions.oIni.GetString("PREDAJ", "TOVSIZE", "14"));
                }
                catch
                {
                    nTovSize = 14;
                }
                try
                {
                    nLVTOVH = Convert.ToInt16(Functions.oIni.GetString("PREDAJ", "LVTOVH", "50"));
                }
                catch
                {
                    nLVTOVH = 50;
                }
                // InitTSK must run before InitTov: it sets TOSK.Text to the first category, which
                // selects the items shown on opening.
                InitTSK();
                InitTov(TOSK.Text.Trim());

                // The working table has to exist before NacitajPredaj binds it to the grid.
                if (!Functions.gSQL.IsTable("PREDAJ" + Functions.gCPC))
                {
                    Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);
                }

                NacitajPredaj();
                // Yearly tables are created when missing, so the first sale of a new year
                // (Functions.gRok) starts them empty.
                if (!Functions.gSQL.IsTable("ZOPR" + Functions.gRok))
                {
                    Functions.gSQL.ZalTab("ZOPR" + Functions.gRok, Functions.StructPredaj(), true);
                }
                if (!Functions.gSQL.IsTable("ZOBJ" + Functions.gRok))
                {
                    Functions.gSQL.ZalTab("ZOBJ" + Functions.gRok, Functions.StructPredaj(), true);
                }
                
                if (!Functions.gSQL.IsTable("UPATAB"+Functions.gRok))
                {
                    Functions.gSQL.ZalTab("UPATAB" + Functions.gRok, Functions.StructUPA(), true);
                }
                // With order printing enabled the checkbox starts checked; ULOZ_NA_STOL checks it
                // again after every save, so unchecking it skips printing for one save only.
                if (Functions.gTlObj == "A")
                {
                    Functions.gListTl = Functions.InitTLOBJ();
                    CBTLOBJ.IsChecked = true;
                    Functions.gTlDk = Functions.oIni.GetString("TLACOBJ", "DK", "N");
                }

                xPozNaz = "";
                // Resets any SizeChanged events raised while the window was sized and laid out, so
                // only later user resizes count.
                lSizeChange = false;
            }
        }

        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            string cPrikaz;

            decimal nMnoz, nCislo;
            // An item must be chosen and the quantity must be above zero. Quantity, price and DaKo
            // must be numbers, with a comma or a dot. TOSK stays set after the insert, so the item
            // list keeps its category.
            if (NAZOV.Text.Trim().Length > 0 && TOSK.Text.Trim().Length > 0 && KOD.Text.Trim().Length > 0 && PREDAJC.Text.Trim().Length > 0
                && decimal.TryParse(MNOZ.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nMnoz) && nMnoz > 0
                && decimal.TryParse(PREDAJC.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nCislo)
                && decimal.TryParse(DAKO.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nCislo))
            {
                // Text values have single quotes doubled; numeric values go through SqlCislo so
                // the SQL always gets a dot as decimal point, e.g. a typed "1,5" becomes 1.5.
                cPrikaz = "INSERT INTO PREDAJ" + Functions.gCPC + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO) VALUES ('" + TOSK.Text.Trim().Replace("'", "''") + "','" + KOD.Text.Trim().Replace("'", "''") + "','" + NAZOV.Text.Trim().Replace("'", "''") + "'," + SqlCislo(MNOZ.Text) + "," + SqlCislo(PREDAJC.Text) + "," + SqlCislo(DAKO.Text) + ")";
                Functions.gSQL.MSQ(cPrikaz);
                NacitajPredaj();

                // Clearing the item fields means a second press of PBAD without picking an item
                // fails the name check instead of inserting the same item again.
                KOD.Text = "";
                NAZOV.Text = "";
                PREDAJC.Text = "";
                DAKO.Text = "";
                MNOZ.Text = "0";

                NacitajPredaj();
            }
            else
            {
                Functions.InfoBox("Predaj...", "Nie je vybrana polozka alebo mnozstvo.");
            }
        }

        /// <summary>
        /// Accepts a comma or a dot as decimal mark and returns the invariant form, e.g. "2,50"
        /// gives "2.50" because decimal keeps its scale; text that does not parse throws, so
        /// callers check it with TryParse first, as PBAD_Click does.
        /// </summary>
        private static string SqlCislo(string cText)
        {
            decimal nHodnota = decimal.Parse(cText.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture);
            return nHodnota.ToString(CultureInfo.InvariantCulture);
        }

        private void SpocitajO()
        {
            DataTable dt;

            // Totals quantity times price over all rows of the working table.
            dt = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM PREDAJ" + Functions.gCPC);

            decimal nSuma = 0;
            try
            {
                // On an empty working table SUM returns DBNull, which Convert.ToDecimal cannot
                // convert, so the catch shows 0.
                nSuma = Convert.ToDecimal(dt.Rows[0][0]);
            }
            catch
            {
                nSuma = 0;
            }

            // Shown with two decimals in the current culture, e.g. rows 2 × 1.25 and 1 × 3.00 give
            // 5.50.
            SUMAO.Text = nSuma.ToString("F2");
        }

        private void PBZR_Click(object sender, RoutedEventArgs e)
        {
            string xID;
            // An empty ID means no row is selected in B1, so there is nothing to delete.
            xID = Functions.BXSW(B1, "ID");
            if (xID.Length == 0)
            {
                return;
            }
            else
            {
                // The row is removed only when the dialog answers "Ano"; the grid and total are
                // then reloaded.
                if(Functions.TextBoxAN("Predaj..","Skutocne chcete zrusit polozku "+Functions.BXSW(B1,"NAZOV").Trim()+" ?")=="Ano")
                {
                    Functions.gSQL.MSQ("DELETE FROM PREDAJ" + Functions.gCPC + " WHERE ID=" + xID);
                    NacitajPredaj();
                }
            }
        }

       
        private void NacitajPredaj()
        {
            DataTable dt;
            // The SELECT column order must stay in step with the header and width settings below,
            // which address columns by index 0 to 6.
            dt = Functions.gSQL.MSD("SELECT ID,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO FROM PREDAJ" + Functions.gCPC + " ORDER BY ID");
            B1.ItemsSource = dt.DefaultView;

            Functions.SetHeader(B1);
            B1.Columns[0].Header = " Id";
            B1.Columns[0].Width = 30;
            B1.Columns[1].Header = " Tsk";
            B1.Columns[1].Width = 30;
            B1.Columns[2].Header = " Kod";
            B1.Columns[2].Width = 30;
            B1.Columns[3].Header = " Nazov";
            B1.Columns[3].Width = 235;
            B1.Columns[4].Header = " Mnoz";
            B1.Columns[4].Width = 70;
            B1.Columns[5].Header = " Predaj";
            B1.Columns[5].Width = 70;
            B1.Columns[6].Header = " DaKo";
            B1.Columns[6].Width = 50;

         
            // Recomputing the total on every reload keeps SUMAO in step with the grid after
            // inserts, deletes and resets.
            SpocitajO();

            Functions.DoEvents();

        }

        private void InitTSK()
        {
            Button B;
            TextBlock T;
            DataTable dt;
            string cHTSK = Functions.oIni.GetString("PREDAJ", "LVTSKH", "30");
            int nTSKH = 30;
            try
            {
                // Text that is not a whole number falls back to the 30-pixel height.
                nTSKH = Convert.ToInt32(cHTSK);
            }
            catch
            {
                nTSKH = 30;
            }

            xRok = "";
            dt = Functions.gSQL.MSD("SELECT * FROM TSK"+xRok +" ORDER BY KOD");

            // Needs at least one row in TSK; the first category by KOD becomes the one shown on
            // opening.
            TOSK.Text = dt.Rows[0]["KOD"].ToString().Trim();

            foreach (DataRow r in dt.Rows)
            {
                // Rows with an empty name get no button.
                if (r["NAZOV"].ToString().Trim().Length > 0)
                {
                    B = new Button();
                    B.Height = nTSKH;
                    B.Width = 275;
                    B.Background = System.Windows.Media.Brushes.CadetBlue;
                    B.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                    B.BorderThickness = new Thickness(3);
                    T = new TextBlock();
                    T.TextWrapping = TextWrapping.Wrap;
                    T.TextAlignment = TextAlignment.Center;
                    T.Width = 270;
                    T.FontSize = nTskSize;
                    T.FontWeight = System.Windows.FontWeights.Bold;
                    // The text starts with the category code and two spaces; TSK_Click reads the
                    // code back from the first three characters, so codes longer than three
                    // characters would be cut.
                    T.Text = r["KOD"].ToString().Trim() + "  " + r["NAZOV"].ToString().Trim();
                    B.Content = T;
                    B.Click += TSK_Click;
                    TSK.Children.Add(B);
                }
            }
        }

        private void TSK_Click(object sender, RoutedEventArgs e)
        {
            Button B;
            TextBlock T;
            string cTSK;
            B = (Button)sender;
            T = (TextBlock)B.Content;

            // Example: a button text "5  Napoje" gives "5  ", trimmed to "5"; "12 Pivo" gives
            // "12".
            cTSK = T.Text.Substring(0,  3).Trim();

            TOSK.Text= cTSK;

            // The item fields are cleared so an item from the previous category cannot be added
            // under the new TOSK value; MNOZ is kept.
            NAZOV.Text = "";
            KOD.Text = "";
            PREDAJC.Text = "";
            DAKO.Text = "";

            InitTov (cTSK.Trim());
        }

        private void InitTov(string cTsk)
        {
            Button B;
            string cTskSql = cTsk.Replace("'", "''");
            // Items with position "00" are moved to "99" first, so in the ordering below they come
            // after all numbered positions.
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='99' WHERE POZ2='00' AND TOSK='" + cTskSql + "'");
            TextBlock T;
            // Only items marked NADISP='A' are listed, sorted by the first two characters of POZ2
            // and then by code.
            DataTable dt = Functions.gSQL.MSD("SELECT KOD,NAZOV,PREDAJ,DAKO,POZ2 FROM TOVAR WHERE TOSK='" + cTskSql + "' AND NADISP='A'  ORDER BY LEFT(POZ2,2),KOD");

            TOV.Children.Clear();

            foreach (DataRow r in dt.Rows)
            {
                // Items with an empty name or a price of zero or below get no button.
                if (r["NAZOV"].ToString().Trim().Length > 0 && Convert.ToDecimal(r["PREDAJ"].ToString()) > 0)
                {
                    B = new Button();
                    B.Height = nLVTOVH;
                    B.Width = 380;
                    if (r["POZ2"].ToString().Trim().Length > 3)
                    {
                        // The colour group is POZ2 after its first three characters, e.g. "03
                        // Modra" gives "Modra", a blue button with white text; unknown names or a
                        // POZ2 of three characters or fewer use LightSeaGreen.
                        string cSkupina = r["POZ2"].ToString().Substring(3).Trim();
                        switch (cSkupina)
                        {

                            case "Original":
                                B.Background = System.Windows.Media.Brushes.LightSeaGreen;
                                break;
                            case "Cervena":
                                B.Background = System.Windows.Media.Brushes.Red;
                                B.Foreground = System.Windows.Media.Brushes.White;
                                break;
                            case "Modra":
                                B.Background = System.Windows.Media.Brushes.Blue;
                                B.Foreground = System.Windows.Media.Brushes.White;
                                break;
                            case "Zelena":
                                B.Background = System.Windows.Media.Brushes.Green;
                                B.Foreground = System.Windows.Media.Brushes.White;
                                break;
                            case "Hneda":
                                B.Background = System.Windows.Media.Brushes.Brown;
                                B.Foreground = System.Windows.Media.Brushes.White;
                                break;
                            default:
                                B.Background = System.Windows.Media.Brushes.LightSeaGreen;
                                break;

                        }
                    }
                    else
                    {
                        B.Background = System.Windows.Media.Brushes.LightSeaGreen;
                    }
                    B.BorderThickness = new Thickness(2);
                    T = new TextBlock();
                    T.TextWrapping = TextWrapping.Wrap;
                    T.TextAlignment = TextAlignment.Left;
                    T.Width = 375;
                    T.FontSize = nTovSize;
                    T.FontWeight = System.Windows.FontWeights.Bold;
                    // TOV_Click parses this text by position: line one is the code in the first
                    // three characters followed by the name.
                    T.Inlines.Add(r["KOD"].ToString().Trim() + "  " + r["NAZOV"].ToString().Trim() + Environment.NewLine);
                    // Line two starts with "Cena: " and the price, padded to 65 characters so the
                    // DaKo part begins well after index 30 with only spaces before it.
                    T.Inlines.Add(("Cena: " + Convert.ToDecimal(r["PREDAJ"].ToString()).ToString("N2")).PadRight(65) + "DaKo:  " + r["DAKO"].ToString().Trim());
                    B.Content = T;
                    B.Click += TOV_Click;
                    TOV.Children.Add(B);
                }
            }
        }

        private void TOV_Click(object sender, RoutedEventArgs e)
        {
            Button B;
            TextBlock T;
            string cValue;
            string cDako;
            B = (Button)sender;
            T = (TextBlock)B.Content;
            // The TextBlock's Text joins both inlines, so the newline added in InitTov separates
            // the two lines read below.
            cValue = T.Text;
            StringReader TR = new StringReader(cValue);

            string cRiadok1 = TR.ReadLine();
            string cRiadok2 = TR.ReadLine();

            KOD.Text = cRiadok1.Substring(0, 3).Trim();
            NAZOV.Text = cRiadok1.Substring(3).Trim();
            // Skips "Cena:" and takes the next 12 characters, e.g. "Cena: 12,50" padded with
            // spaces gives "12,50"; the price fits as long as its formatted form is at most 11
            // characters.
            PREDAJC.Text = cRiadok2.Substring(5, 12).Trim();
            MNOZ.Text = xInitMnoz;
            cDako = cRiadok2.Substring(30).Trim();
            // Everything from index 30 is trimmed down to "DaKo:  x" ("DaKo:" when empty).
            // Skipping 5 characters and trimming again leaves the DaKo value.
            DAKO.Text = cDako.Substring(5).Trim();
        
        }

        private string MVybStol()
        {
            string cStol = "";

            // Functions.gVybStol chooses which table-picker dialog opens; either way the chosen
            // table code comes back through the dialog's Title.
            if (Functions.gVybStol.Trim() == "N")
            {
                NVybStol NVST = new NVybStol();
                NVST.ShowDialog();
                cStol = NVST.Title;
            }
            else
            {
                WVybStol WVST = new WVybStol();
                WVST.ShowDialog();
                cStol = WVST.Title;
            }

            // The choice is also kept in Functions.gStol for other screens; callers treat a result
            // shorter than three characters as no choice.
            Functions.gStol = cStol;
            return cStol;
        }

        private void PBUL_Click(object sender, RoutedEventArgs e)
        {
            ULOZ_NA_STOL();
        }

        private bool ULOZ_NA_STOL()
        {
            UkazOS UKO = new UkazOS();
            decimal nSuma;
            string cStol;
            bool lULOZ = false;
            string xOBSL = "";

            if (B1.Items.Count == 0)
            {
                // An empty order may still open the table list, but nothing is saved because the
                // copy below requires rows in B1.
                if (Functions.TextBoxAN("Stol...", "Objednávka je prázdna. Aj tak chcete zobraziť stoly?") != "Ano")
                {
                    return lULOZ;
                }
            }

            cStol = MVybStol();
            // A code shorter than three characters is read as a cancelled choice.
            if (cStol.Length < 3)
            {
                return lULOZ;
            }

                
            {
                string cNazST = Functions.GetNazST(cStol);
                {
                    // The UkazOS dialog shows the table's current contents; its cUloz field "A"
                    // confirms saving and MENO holds the waiter's name.
                    UKO.Title = cNazST;
                    UKO.ShowDialog();
                }             

                // From here the method returns true unless a copy below throws, even when the user
                // does not confirm saving.
                lULOZ = true;
                if (UKO.cUloz == "A" && B1.Items.Count > 0)
                {
                    xOBSL = UKO.MENO.Content.ToString().Trim();
                    if (Functions.gTlObj == "A")
                    {
                        if (CBTLOBJ.IsChecked==true)
                        {
                            Functions.gMessage = cNazST;
                            // The order slip prints only when printing is enabled, the checkbox is
                            // checked and Functions.TestTlTsk allows it; gMessage passes the table
                            // name to that step.
                            if (Functions.TestTlTsk())
                            {
                                TlObjVST M = new TlObjVST();
                                M.ShowDialog();
                            }
                        }
                    }
                    CBTLOBJ.IsChecked = true;
                     
                    string cPRIK = "TOSK,KOD,NAZOV,MNOZ,PREDAJ,STOL,DAKO,GCPC AS KODKL,DATUM,CAS,MENO";
                    string xDTOC = Functions.DTOCW(System.DateTime.Today);
                    string xTime = Functions.Time();

                    // Every row of the working table is stamped with the first three characters of
                    // the table code, the terminal code, today's date, time and the waiter before
                    // the copy.
                    Functions.gSQL.MSQ("UPDATE PREDAJ" + Functions.gCPC + " SET STOL='"+cStol.Substring(0,3).Replace("'", "''")+"',GCPC='"+Functions.gCPC+"',DATUM='"+xDTOC+"',CAS='"+xTime+"',MENO='"+xOBSL.Replace("'", "''")+"'");

                    // Uloz na stol
                    if (!Functions.gSQL.IsTable(cNazST))
                    {
                        // The table's own table is created on its first order with the layout
                        // Functions.ZalPredaj builds.
                        Functions.ZalPredaj(cNazST);
                    }
                    try
                    {
                        // The SELECT list fixes the column order of the copy; GCPC is renamed
                        // KODKL to match the target layout.
                        if (Functions.gSQL.MSQ("INSERT INTO " + cNazST + " SELECT " + cPRIK + " FROM PREDAJ" + Functions.gCPC) < 0)
                        {
                            // The order stays in PREDAJ and out of the order list.
                            MessageBox.Show("Objednávku sa nepodarilo uložiť na stôl.");
                            return false;
                        }
                    }
                    catch
                    {
                        lULOZ = false;
                    }

                    // Uloz do zoznamu objednavok - tabulka ZOBJyear
                    try
                    {
                        // Each saved order is also appended to the yearly order list; a failure
                        // here only makes the method return false.
                        Functions.gSQL.MSQ("INSERT INTO Zobj" + Functions.gRok + " SELECT " + cPRIK + " FROM PREDAJ" + Functions.gCPC);
                    }
                    catch
                    {
                        lULOZ = false;
                    }

                    if (Functions.gMobCas == "N")
                    {

                        // The table's total is computed over the first eight characters of the
                        // table's table name, so that name needs at least eight characters.
                        string cP = cNazST.Substring(0, 8);
                        nSuma = Functions.SumaStolu(cP);

                        string cNazChar = cStol.Substring(0, 1);
                        string cNazNum = cStol.Substring(1, 2);
                        // The code is split into letter and number, e.g. "A05" gives NAZCHAR 'A'
                        // and NAZNUM 5, matching the ZOZGS row.
                        short nNazNum = Convert.ToInt16(cNazNum);
                        // The total is written with a dot as decimal mark so the SQL reads it as a
                        // number in any culture.
                        Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=" + nSuma.ToString("F2").Replace(",", ".") + " WHERE NAZCHAR='" + cNazChar.Replace("'", "''") + "' AND NAZNUM=" + nNazNum.ToString().Trim());
                        // Dropping and recreating the working table empties the order for the next
                        // guest; this reset runs only when Functions.gMobCas is "N".
                        Functions.gSQL.MSQ("DROP TABLE PREDAJ" + Functions.gCPC);
                        Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);

                        NacitajPredaj();
                    }
                }
                return lULOZ;
            }

        }

        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PBPP_Click(object sender, RoutedEventArgs e)
        {
            DataTable dt;
            string xDTOC;
            string xTime;

            if (B1.Items.Count == 0)
            {
                return;
            }
            
            // PUCET is rebuilt for every direct sale, so it holds only the current order.
            if (Functions.gSQL.IsTable("PUCET"))
            {
                Functions.gSQL.MSQ("DROP TABLE PUCET");
            }

            if(Functions.gDPHRoz>0)
            {
                DPHRozvoz uKRJ = new DPHRozvoz();
                uKRJ.STOL.Text = "PP";
                uKRJ.DPHR.Content = Functions.gDPHRoz.ToString();
                uKRJ.ShowDialog();
                // Cancelling the DPHRozvoz dialog stops the sale; the working order stays
                // unchanged.
                if (!uKRJ.lOK)
                {
                    return;
                }
            }

            Functions.ZalPredaj("PUCET");
            Functions.gSQL.MSQ("INSERT INTO PUCET SELECT TOSK,KOD,NAZOV,MNOZ,PREDAj,DAKO FROM PREDAJ" + Functions.gCPC);

            xDTOC = Functions.DTOCW(System.DateTime.Today);
            xTime = Functions.Time();

            // STOL 'PP' marks a direct sale that was never saved on a table.
            Functions.gSQL.MSQ("UPDATE PUCET SET STOL='PP', GCPC='" + Functions.gCPC + "', DATUM='" + xDTOC + "', CAS='" + xTime + "'");

            if (Functions.glLicOK)
            {
                UkazUcet UVF;
                UVF = new UkazUcet();
                Functions.gMessage = "PP";
                UVF.Title = "PP";
                UVF.ShowDialog();
                // The working order is cleared only when the receipt screen reports a completed
                // sale through Functions.gSaleOK; otherwise it stays for another try.
                if (Functions.gSaleOK)
                {
                    Functions.gSQL.MSQ("DROP TABLE PREDAJ" + Functions.gCPC);
                    Functions.ZalPredaj("PREDAJ" + Functions.gCPC);
                    NacitajPredaj();
                }
            }
            else
            {
                MessageBox.Show("Nepripojená eKasa alebo neplatná licencia. Tlač bločkov nie je možná.");
            }
        }

        private void PBUC_Click(object sender, RoutedEventArgs e)
        {
            UkazUcet UKO;
            string cStol;
            cStol = MVybStol();
            Functions.gStol = cStol;
            // When the chosen table has no saved rows nothing happens.
            if (!Functions.gSQL.IsTable(Functions.GetNazST(cStol)))
            {
                
            }
            else
            {
                if (Functions.glLicOK)
                {

                // Cleared before the receipt screen so that only a receipt completed in this call
                // leads to dropping the table's rows.
                Functions.gLastRecOK = false;

                if(Functions.gDPHRoz>0)
                {
	                DPHRozvoz uKRJ = new DPHRozvoz();
		            uKRJ.STOL.Text = cStol;
                    uKRJ.DPHR.Content=Functions.gDPHRoz.ToString();
	                uKRJ.ShowDialog();
	                if(!uKRJ.lOK)
                    {
	                   return;
                    }
                }

                UKO = new UkazUcet();
                Functions.gMessage = "ST";

                // Functions.PripravUcet gets the table's table name, and gMessage "ST" tells the
                // receipt screen it is billing a table.
                Functions.PripravUcet(Functions.GetNazST(cStol));

                UKO.Title = cStol;
                UKO.ShowDialog();

                if (Functions.gLastRecOK)
                {
                    if (Functions.gSQL.IsTable(Functions.GetNazST(cStol)))
                    {
                        // Dropping the table's table empties it; the next ULOZ_NA_STOL for that
                        // table recreates it.
                        Functions.gSQL.MSQ("DROP TABLE " + Functions.GetNazST(cStol));
                    }
                }

                }
                else
                {
                    MessageBox.Show("Nepripojená eKasa alebo neplatná licencia. Tlač bločkov nie je možná.");
                }
            }
        }

        private void PBRO_Click(object sender, RoutedEventArgs e)
        {
        }

        private void PBOU_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MX_Click(object sender, RoutedEventArgs e)
        {
            Button B;
            string cX;

            // Quantity keys work only after an item has been picked.
            if (NAZOV.Text.Trim().Length == 0)
            {
                return;
            }

            B = (Button)sender;
            cX = B.Content.ToString();
            if (cX.Length == 1)
            {
                // "C" resets the quantity; any other button label is added to the current
                // quantity.
                if (cX == "C")
                {
                    MNOZ.Text = "0";
                }
                else
                {
                    // Dots are turned into commas and parsed with the current culture, e.g. MNOZ
                    // "1,00" plus a button "0.5" gives 1,50 where the comma is the decimal mark.
                    MNOZ.Text = (Convert.ToDecimal(MNOZ.Text.Replace(".", ",")) + Convert.ToDecimal(cX.Replace(".", ","))).ToString("N2");
                }
            }
            else
            {
                MNOZ.Text = (Convert.ToDecimal(MNOZ.Text.Replace(".", ",")) + Convert.ToDecimal(cX.Replace(".", ","))).ToString("N2");
            }
        }

        private void B1_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn DT = new DataGridTextColumn();
            // Columns are formatted by their data type: dates as day/month/year, integers without
            // decimals, double and decimal right-aligned to width 10 with two decimals.
            if (e.PropertyType == typeof(DateTime))
            {
                DT = (DataGridTextColumn)e.Column;
                if (DT != null)
                    DT.Binding.StringFormat = "{0:dd/MM/yyyy}";
            }
            if (e.PropertyType == typeof(int))
            {
                DT = (DataGridTextColumn)e.Column;
                if (DT != null)
                    DT.Binding.StringFormat = "F0";
            }
            if (e.PropertyType == typeof(double))
            {
                DT = (DataGridTextColumn)e.Column;
                if (DT != null)
                {
                    DT.Binding.StringFormat = "{0,10:F2}";
                    DT.HeaderStyle = Functions.SetHeader2Center();
                    // NacitajPredaj later sets its own widths by column index, which replace this
                    // width for the grid's columns.
                    DT.Width = 70;
                }
            }

            if (e.PropertyType == typeof(decimal))
            {
                DT = (DataGridTextColumn)e.Column;
                if (DT != null)
                {
                    DT.Binding.StringFormat = "{0,10:F2}";
                    DT.HeaderStyle = Functions.SetHeader2Center();
                    DT.Width = 70;
                }
            }


        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lSizeChange = true;
        }

        /// <summary>
        /// The size is saved, in whole pixels, only when the user confirms, and only after a resize
        /// following setup.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (lSizeChange)
            {
                if (Functions.TextBoxAN("", "Ulozit zmenu velkosti okna ? ") == "Ano")
                {
                    // Convert.ToInt16 rounds the double size to the nearest whole number, with
                    // halves going to the even value, e.g. 612.5 becomes 612.
                    Functions.oIni.WriteString("PREDAJ", "HEIGHT", Convert.ToInt16(this.Height).ToString());
                    Functions.oIni.WriteString("PREDAJ", "WIDTH", Convert.ToInt16(this.Width).ToString());
                }
            }
        }

        private void PBPR_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal, so this window waits until it closes.
            new PresunPol().ShowDialog();
        }

        private  void DoOZ(object sender, RoutedEventArgs e)
        {
           // nDrawNum is the value read in Window_Loaded; when it is outside 1 to 2 the PBOZ
           // button is hidden and disabled there.
           Functions.GalteDorOpenDrawer(nDrawNum);
          
        }

    }
 
}
