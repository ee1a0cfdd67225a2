/*
 * Runs a WPF sales window: the user picks a category button, then a product button, sets a
 * quantity, and adds the item to a working order table named PREDAJ plus Functions.gCPC, shown in
 * grid B1 with a running total. Loading reads INI settings, requires ZOZGS, shows RefreshStolov,
 * then builds category buttons from TSK and product buttons from TOVAR. ULOZ_NA_STOL copies the
 * working rows to a chosen table's order table and to ZOBJ plus gRok. PBPP bills the working order
 * directly and PBUC bills a stored table. Product button captions are parsed back by fixed
 * offsets, so InitTov and TOV_Click must agree on one text layout.
 */
using System;
using System.IO;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for Predaj_16_9.xaml
    /// </summary>
    public partial class Predaj_16_9 : System.Windows.Window
    {
        /// <summary>
        /// Set in Window_SizeChanged and cleared at the end of Window_Loaded; Window_Closing offers
        /// to save the size only when it is true.
        /// </summary>
        protected bool lSizeChange;
        /// <summary>
        /// Always set to an empty string before use, so InitTSK reads the table named TSK with
        /// nothing appended.
        /// </summary>
        protected string xRok;
        /// <summary>
        /// Quantity text from PREDAJ/INITMNOZ that TOV_Click puts into MNOZ each time a product is
        /// picked; the default is "0".
        /// </summary>
        protected string xInitMnoz;
        protected string xPozNaz = "";
        /// <summary>
        /// Font sizes of the category and product captions, read once on load with fallbacks of 16
        /// and 14.
        /// </summary>
        protected int nTskSize;
        protected int nTovSize;
        /// <summary>
        /// Product button height in pixels, and also the divisor InitTov uses to decide how many
        /// buttons go into the first column.
        /// </summary>
        protected int nLVTOVH;
        /// <summary>
        /// Drawer number from MAIN/DRAWNUM; only 1 or 2 keeps the drawer button, and DoOZ passes it
        /// on.
        /// </summary>
        protected int nDrawNum;
        public Predaj_16_9()
        {
            InitializeComponent();
            // A missing key or a zero keeps the size from the XAML. These conversions have no
            // fallback, so a value that is not a 16-bit integer throws here. Window_Closing writes
            // these same keys.
            Int16 nHeight =Convert.ToInt16(Functions.oIni.GetString("PREDAJ169", "HEIGHT", "0"));
            Int16 nWidth = Convert.ToInt16(Functions.oIni.GetString("PREDAJ169", "WIDTH", "0"));
            if (nHeight > 0) Height = nHeight;
            if (nWidth > 0) Width = nWidth;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string xobj;
            // With OBJED/VISIBLE at its default "N", the category, code and DaKo boxes are hidden,
            // yet they still hold the values PBAD checks and inserts.
            xobj = Functions.oIni.GetString("OBJED", "VISIBLE", "N");
            xRok = "";
            xInitMnoz = Functions.oIni.GetString("PREDAJ", "INITMNOZ", "0");
            if (xobj == "N")
            {
                        TOSK.Visibility = Visibility.Hidden;
                        KOD.Visibility = Visibility.Hidden;
                        DAKO.Visibility = Visibility.Hidden;
            }
            // ZOZGS holds the tables whose sums ULOZ_NA_STOL updates. Without it the window closes
            // and none of the setup below runs.
            if (!Functions.gSQL.IsTable("ZOZGS"))
            {
                MessageBox.Show("Nie je vytvorený zoznam stolov. Predaj nie je možný.");
                Close();
            }
            else {
                string xValue = Functions.oIni.GetString("MAIN", "DRAWNUM", "0");
                try
                {
                    nDrawNum = Convert.ToInt16(xValue);
                }
                catch
                {
                    nDrawNum = 0;
                }
                // Any value other than 1 or 2, including a parse failure mapped to 0, hides and
                // disables the drawer button and widens the exit button to 80.
                if (nDrawNum < 1 || nDrawNum > 2)
                {
                    PBOZ.IsEnabled=false;
                    PBOZ.Visibility=  Visibility.Hidden;
                    PBEX.Width = 80;
                }
                        // Shown modally, so the button panels below are built only after that
                        // dialog closes.
                        RefreshStolov pRSTOL = new RefreshStolov();
                        pRSTOL.ShowDialog();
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
                        // InitTSK must run first because it puts the first category code into
                        // TOSK, and that code selects the products InitTov shows. Both depend on
                        // the font sizes and button height read above.
                        InitTSK();
                        InitTov(TOSK.Text.Trim());
                        // The working table, suffixed with gCPC, must exist before NacitajPredaj
                        // selects from it. The gRok-suffixed tables are created here so saving and
                        // billing can later insert into them.
                        if (!Functions.gSQL.IsTable("PREDAJ" + Functions.gCPC))
                        {
                            Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);
                        }
                        NacitajPredaj();
                        if (!Functions.gSQL.IsTable("ZOPR" + Functions.gRok))
                        {
                            Functions.gSQL.ZalTab("ZOPR" + Functions.gRok, Functions.StructPredaj(), true);
                        }
                        if (!Functions.gSQL.IsTable("ZOBJ" + Functions.gRok))
                        {
                            Functions.gSQL.ZalTab("ZOBJ" + Functions.gRok, Functions.StructPredaj(), true);
                        }
                        if (!Functions.gSQL.IsTable("UPATAB" + Functions.gRok))
                        {
                            Functions.gSQL.ZalTab("UPATAB" + Functions.gRok, Functions.StructUPA(), true);
                        }
                        // If printer setup fails, only the exception text is shown; the window
                        // stays usable and the checkbox is left as it was.
                        if (Functions.gTlObj == "A")
                        {
                            try
                            {
                                Functions.gListTl = Functions.InitTLOBJ();
                                CBTLOBJ.IsChecked = true;
                                Functions.gTlDk = Functions.oIni.GetString("TLACOBJ", "DK", "N");
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Nepodarilo sa inicializovat bonovaciu tlaciaren. " + ex.ToString());
                            }
                        }

                        // Cleared at the end of loading, so a size change reported before this
                        // point does not make closing ask to save.
                        xPozNaz = "";
                        lSizeChange = false;
            }
        }
        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            string xqry = "";
            decimal nMnoz, nPredaj, nDako;
            // Quantity, price and DaKo take a comma or a dot as the decimal mark.
            if (NAZOV.Text.Trim().Length > 0 && TOSK.Text.Trim().Length > 0 && KOD.Text.Trim().Length > 0 && PREDAJC.Text.Trim().Length > 0
                && decimal.TryParse(MNOZ.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nMnoz) && nMnoz > 0
                && decimal.TryParse(PREDAJC.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nPredaj)
                && decimal.TryParse(DAKO.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nDako))
            {
                // Reached only when name, category, code and price text are present, the quantity
                // parses to more than zero, and price and DaKo parse. For example, MNOZ "1,5"
                // becomes "1.5" and then 1.5. Values are bound as parameters in the order of the
                // column list.
                xqry = "INSERT INTO PREDAJ" + Functions.gCPC + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO) VALUES (?,?,?,?,?,?)";
                Functions.gSQL.ExecuteP(xqry, TOSK.Text.Trim(), KOD.Text.Trim(), NAZOV.Text.Trim(), nMnoz, nPredaj, nDako);
                NacitajPredaj();
                KOD.Text = "";
                NAZOV.Text = "";
                PREDAJC.Text = "";
                DAKO.Text = "";
                // The fields are cleared so the next product must be picked again. MNOZ goes back
                // to "0", not xInitMnoz, which is applied only on a product click.
                MNOZ.Text = "0";
                NacitajPredaj();
            }
            else
            {
                Functions.InfoBox("Predaj...", "Nie je vybrana polozka alebo mnozstvo.");
            }
        }
        private void PBSEP_Click(object sender, RoutedEventArgs e)
        {
            string xsep = SEP.Text.Trim();
            string xtosk;
            if (B1.Items.Count==0)
                return;
            // A separator takes the category of the last grid row, so that row is selected before
            // its TOSK is read. An empty grid inserts nothing.
            B1.SelectedIndex = B1.Items.Count - 1;
            xtosk =Functions.BXSW(B1,"TOSK");
            // Empty SEP text asks for confirmation and inserts a plain line of asterisks.
            if (xsep == string.Empty)
            {
                if (Functions.TextBoxAN("", "Vlozit oddelovac ?") == "Ano")
                {
                    // Separators are marked by KOD '00' with zero quantity and price. They add
                    // nothing to the total, and ULOZ_NA_STOL leaves them out when copying row by
                    // row.
                    Functions.gSQL.MSQ("INSERT INTO PREDAJ" + Functions.gCPC + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ) VALUES ('" + xtosk + "','00','****************************************',0,0)");
                    NacitajPredaj();
                }
                return;
            }
            // The text is framed and cut to exactly 42 characters. "Dezert" gives "** Dezert   "
            // (12 characters) plus 34 asterisks, 46 in all, and Substring keeps the first 42.
            // Quotes are doubled after cutting, so the stored name is still 42 characters.
            xsep = "** " + xsep + "   **********************************";
            Functions.gSQL.MSQ("INSERT INTO PREDAJ" + Functions.gCPC + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ) VALUES ('" + xtosk + "','00','" + xsep.PadRight(42, '*').Substring(0,42).Replace("'", "''") + "',0,0)");
            SEP.Text = "";
            NacitajPredaj();

        }
        private void SpocitajO()
        {
            DataTable pTabSuma;
            decimal nsuma;
            // Sums quantity times price over every row; separators count as zero.
            pTabSuma = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM PREDAJ" + Functions.gCPC );
            nsuma = 0;
            try
            {
                // On an empty table the SUM is NULL. Converting DBNull throws, and the catch shows
                // 0.00 instead.
                nsuma = Convert.ToDecimal(pTabSuma.Rows[0][0]);
            }
            catch
            {
                nsuma = 0;
            }
            SUMAO.Text = nsuma.ToString("F2");
        }
        private void PBZR_Click(object sender, RoutedEventArgs e)
        {
            // The row to delete is chosen by the ID column of the selected grid row. With an empty
            // ID, nothing is asked and nothing is deleted.
            string xid = Functions.BXSW(B1, "ID");
            if (xid.Length == 0)
                return; 
            if (Functions.TextBoxAN("Predaj..", "Skutocne chcete zrusit polozku " + Functions.BXSW(B1, "NAZOV").Trim() + " ?") == "Ano")
            {
                Functions.gSQL.MSQ("DELETE FROM PREDAJ" + Functions.gCPC + " WHERE ID=" + xid);
                NacitajPredaj();
            }
        }
        private void NacitajPredaj()
        {
            // The index-based headers and widths below follow the column order of this SELECT, so
            // any change here must be matched there. Ordering by ID keeps the order of entry.
            DataTable pPredaj = Functions.gSQL.MSD("SELECT ID,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO FROM PREDAJ" + Functions.gCPC + " ORDER BY ID");
            B1.ItemsSource = pPredaj.DefaultView;
            // Headers and widths are set by column index after SetHeader, so they override
            // whatever the column generation set.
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
            // The total is refreshed on every reload, so each insert or delete path only has to
            // call this method.
            SpocitajO();
            Functions.DoEvents();
        }
        private void InitTSK()
        {
            Button pBTSK = new Button();
            TextBlock pTxt = new TextBlock();
            DataTable pTSK;
            // Category button height comes from PREDAJ/LVTSKH, falling back to 30 if it is missing
            // or not numeric.
            string xLab = Functions.oIni.GetString("PREDAJ", "LVTSKH", "30");
            int nLabel = 30;
            try
            {
                nLabel = Convert.ToInt32(xLab);
            }
            catch
            {
                nLabel = 30;
            }
            xRok = "";
            pTSK = Functions.gSQL.MSD("SELECT * FROM TSK" + xRok + " ORDER BY KOD");
            // The first row by KOD becomes the starting category even if its name is empty and it
            // gets no button.
            TOSK.Text = pTSK.Rows[0]["KOD"].ToString().Trim();
            foreach (System.Data.DataRow xrow in pTSK.Rows)
            {
                if (xrow["NAZOV"].ToString().Trim().Length > 0)
                {
                    pBTSK = new Button();
                    pBTSK.Height = nLabel;
                    pBTSK.Width = 275;
                    pBTSK.Background = Brushes.CadetBlue;
                    pBTSK.VerticalContentAlignment = VerticalAlignment.Center;
                    pBTSK.BorderThickness = new Thickness(3d);
                    pTxt = new TextBlock();
                    pTxt.TextWrapping = TextWrapping.Wrap;
                    pTxt.TextAlignment = TextAlignment.Center;
                    pTxt.Width = 270;
                    pTxt.FontSize = nTskSize;
                    pTxt.FontWeight = FontWeights.Bold;
                    // The caption starts with the code and two spaces. TSK_Click takes the code
                    // from the first three characters, which holds for codes of up to three
                    // characters.
                    pTxt.Text = xrow["KOD"].ToString().Trim()+ "  " +  xrow["NAZOV"].ToString().Trim();
                    pBTSK.Content = pTxt;
                    // Every category button shares TSK_Click, which works only from the caption
                    // text.
                    pBTSK.Click += new RoutedEventHandler(TSK_Click);
                    TSK.Children.Add(pBTSK);
                }
            }
        }
        private void TSK_Click(object sender, RoutedEventArgs e)
        {
            Button pBTSK = (Button)sender;
            TextBlock pTxt = (TextBlock)pBTSK.Content;
            // "01  Name" gives "01 ", trimmed to "01"; "5  Name" gives "5".
            string xtsk = pTxt.Text.Substring(0, 3).Trim();
            TOSK.Text = xtsk;
            NAZOV.Text = "";
            KOD.Text = "";
            PREDAJC.Text = "";
            DAKO.Text = "";
            // The picked product is cleared first, so PBAD refuses to add until a product from the
            // new category is clicked.
            InitTov(xtsk.Trim());
        }
        private void InitTov(string cTsk)
        {
            Button pTov = new Button();
            TextBlock pText;
            DataTable pTovar;
            int nVyska = (int)this.Height;
            int nMaxStlp = 15;
            int I = 0;
            // Buttons per first column are the window height divided by the button height, using
            // integer division. For 900 / 50 = 18, the test I < 18 puts buttons 1 to 17 in TOV and
            // the 18th onward in TOV1. The height is read at call time, so a resize shows only at
            // the next category change.
            nMaxStlp = nVyska / nLVTOVH;
            // POZ2 '00' is rewritten to '99' in TOVAR for this category before reading, and the
            // change is saved. Those products then sort after the others by the two-character POZ2
            // prefix, then by code.
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='99' WHERE POZ2='00' AND TOSK='" + cTsk.Replace("'", "''") + "'");
            // Only products with NADISP 'A' are read, and quotes in the category code are doubled.
            pTovar = Functions.gSQL.MSD("SELECT KOD,NAZOV,PREDAJ,DAKO,POZ2 FROM TOVAR WHERE TOSK='" + cTsk.Replace("'", "''") + "' AND NADISP='A'  ORDER BY LEFT(POZ2,2),KOD");
            // Both columns are emptied, so switching categories replaces the buttons instead of
            // adding to them.
            TOV.Children.Clear();
            TOV1.Children.Clear();
            foreach (System.Data.DataRow xrow in pTovar.Rows)
            {
                // Products with an empty name or a price not above zero get no button and do not
                // count toward the column split. PREDAJ is converted through its string form in
                // the current culture.
                if (xrow["NAZOV"].ToString().Trim().Length > 0 && Convert.ToDecimal(xrow["PREDAJ"].ToString()) > 0)
                {
                    I = I + 1;
                    pTov = new Button();
                    pTov.Height = nLVTOVH;
                    pTov.Width = 380;
                    // Text after the first three POZ2 characters names the colour. "05 Cervena"
                    // gives "Cervena", a red button with white text; unknown names and short POZ2
                    // values get LightSeaGreen.
                    if (xrow["POZ2"].ToString().Trim().Length > 3)
                    {
                        string xMenu = xrow["POZ2"].ToString().Substring(3).Trim();
                        switch (xMenu)
                        {
                            case "Original":
                                {
                                    pTov.Background = Brushes.LightSeaGreen;
                                    break;
                                }
                            case "Cervena":
                                {
                                    pTov.Background = Brushes.Red;
                                    pTov.Foreground = Brushes.White;
                                    break;
                                }
                            case "Modra":
                                {
                                    pTov.Background = Brushes.Blue;
                                    pTov.Foreground = Brushes.White;
                                    break;
                                }
                            case "Zelena":
                                {
                                    pTov.Background = Brushes.Green;
                                    pTov.Foreground = Brushes.White;
                                    break;
                                }
                            case "Hneda":
                                {
                                    pTov.Background = Brushes.Brown;
                                    pTov.Foreground = Brushes.White;
                                    break;
                                }
                            default:
                                {
                                    pTov.Background = Brushes.LightSeaGreen;
                                    break;
                                }

                        }
                    }
                    else
                    {
                        pTov.Background = Brushes.LightSeaGreen;

                    }
                    pTov.BorderThickness = new Thickness(2d);
                    pText = new TextBlock();
                    pText.TextWrapping = TextWrapping.Wrap;
                    pText.TextAlignment = TextAlignment.Left;
                    pText.Width = 375;
                    pText.FontSize = nTovSize;
                    pText.FontWeight = FontWeights.Bold;
                    // This caption layout is what TOV_Click parses. Line one is the code, two
                    // spaces and the name. Line two is "Cena: " plus the N2 price, padded to 65
                    // characters, then "DaKo:  " and the DaKo value.
                    pText.Inlines.Add(xrow["KOD"].ToString().Trim() + "  " + xrow["NAZOV"].ToString().Trim() + Environment.NewLine);
                    pText.Inlines.Add(("Cena: " + Convert.ToDecimal(xrow["PREDAJ"].ToString()).ToString("N2")).PadRight(65) + "DaKo:  " + xrow["DAKO"].ToString().Trim());
                    pTov.Content = pText;
                    pTov.Click += new RoutedEventHandler(TOV_Click);
                    if (I < nMaxStlp)
                    {
                        TOV.Children.Add(pTov);
                    }
                    else
                    {
                        TOV1.Children.Add(pTov);
                    }
                }
            }
        }
        private void TOV_Click(object sender, RoutedEventArgs e)
        {
            Button pBXTOV = (Button)sender;
            TextBlock pTextBlock = (TextBlock)pBXTOV.Content;
            // The TextBlock text joins both inlines, and the newline at the end of the first lets
            // ReadLine split them.
            string xtext = pTextBlock.Text;
            StringReader pStringReader = new StringReader(xtext);
            string xriadok1 = pStringReader.ReadLine();
            string xriadok2 = pStringReader.ReadLine();
            // The code is the first three characters and the name is the rest: "7  Name" gives "7"
            // and "Name".
            KOD.Text = xriadok1.Substring(0, 3).Trim();
            NAZOV.Text = xriadok1.Substring(3).Trim();
            // Characters 5 to 16 of the second line hold the price: padded "Cena: 12,50" yields "
            // 12,50", trimmed to "12,50". The price text must fit in those twelve characters.
            PREDAJC.Text = xriadok2.Substring(5, 12).Trim();
            MNOZ.Text = xInitMnoz;
            // From position 30 only padding comes before "DaKo:  3". Trimming, dropping the five
            // characters "DaKo:" and trimming again leaves "3".
            string xdako = xriadok2.Substring(30).Trim();
            DAKO.Text = xdako.Substring(5).Trim();
        }
        private string MVybStol()
        {
            string xvyb;
            // gVybStol "N" opens NVybStol and any other value opens WVybStol. Both report the
            // chosen table through their Title after closing.
            if (Functions.gVybStol.Trim() == "N")
            {
                NVybStol pVyb = new NVybStol();
                pVyb.ShowDialog();
                xvyb = pVyb.Title;
            }
            else
            {
                WVybStol pVyb = new WVybStol();
                pVyb.ShowDialog();
                xvyb = pVyb.Title;
 
            }
            // Stored in gStol for later use; callers also take the return value.
            Functions.gStol = xvyb;
            return xvyb;
        }
        private void PBUL_Click(object sender, RoutedEventArgs e)
        {
            ULOZ_NA_STOL();
        }
        /// <summary>
        /// Returns false if the user stops before a table is chosen, a row copy into the table
        /// fails, or a bulk insert throws. Otherwise it returns true, even when UkazOS did not
        /// confirm and nothing was written.
        /// </summary>
        private bool ULOZ_NA_STOL()
        {
            UkazOS pOS = new UkazOS();
            string xpom = "";
            string xusk;
            System.Data.DataTable xdata = new System.Data.DataTable();
            string xqry = "";
            decimal nsuma;
            nsuma = 0;
            string xnst;
            bool xRetVal = false;
            string xMeno = "";
            // An empty order can still open the table chooser, but nothing is written later
            // because B1 has no rows.
            if (B1.Items.Count == 0)
            {
                if (Functions.TextBoxAN("Stol...", "Objednávka je prázdna. Aj tak chcete zobraziť stoly?") != "Ano")
                {
                    return xRetVal;
                }
            }
            xnst = MVybStol();
            // The selection is read by position: the first character is NAZCHAR, the next two are
            // NAZNUM, and the first three are the STOL value. Shorter strings count as a cancel.
            if (xnst.Length < 3)
            {
                return xRetVal;
            }
            string xStol;
            xStol = Functions.GetNazST(xnst);
            pOS.Title = xStol;
            pOS.ShowDialog();
            xRetVal = true;
            // Only cUloz "A" from UkazOS writes the order; any other value leaves PREDAJ
            // untouched.
            if (pOS.cUloz == "A")
            {
                if (B1.Items.Count > 0)
                {
                    // ********** ZAPISUJE SA OBJEDNAVKA *************
                    xMeno = pOS.MENO.Content.ToString().Trim();
                    if (Functions.gTlObj == "A")
                    {
                        // Printing happens before the rows are stamped and copied, with gMessage
                        // carrying the table's name. Ticking the box again afterwards makes
                        // printing the default for the next order.
                        if (CBTLOBJ.IsChecked == true)
                        {
                            Functions.gMessage = xStol;
                            if (Functions.TestTlTsk())
                            {
                                TlObjVST pTl = new TlObjVST();
                                pTl.ShowDialog();
                            }
                        }
                    }
                    CBTLOBJ.IsChecked = true;
                    string xStruk = "TOSK,KOD,NAZOV,MNOZ,PREDAJ,STOL,DAKO,KODKL,DATUM,CAS,MENO";
                    string xColumns = "TOSK,KOD,NAZOV,MNOZ,PREDAJ,STOL,DAKO,GCPC,DATUM,CAS,MENO";
                    string xdatum;
                    string xcas;
                    xdatum = Functions.DTOCW(DateTime.Today);
                    xcas = Functions.Time();
                    // Every working row, separators included, gets the same STOL, gCPC, date, time
                    // and name. The copies below carry these values over.
                    Functions.gSQL.MSQ("UPDATE PREDAJ" + Functions.gCPC + " SET STOL='" + xnst.Substring(0, 3) + "',GCPC='" + Functions.gCPC + "',DATUM='" + xdatum + "',CAS='" + xcas + "',MENO='" + xMeno.Replace("'", "''") + "'");
                    if (!Functions.gSQL.IsTable(xStol))
                    {
                        Functions.ZalPredaj(xStol);
                    }
                    // Any separator row (KOD '00') forces a row-by-row copy that skips separators.
                    // Without separators, one INSERT ... SELECT copies everything.
                    xusk = "SELECT ID FROM PREDAJ" + Functions.gCPC + " WHERE KOD='00'";
                    xdata = Functions.gSQL.MSD(xusk);
                    if (xdata.Rows.Count > 0)
                    {
                        // Ordering by ID keeps the order of entry, and each row's GCPC value is
                        // written into KODKL of the target.
                        xdata = Functions.gSQL.MSD("SELECT " + xColumns + " FROM PREDAJ" + Functions.gCPC + " ORDER BY ID");
                        foreach (System.Data.DataRow xrow in xdata.Rows)
                        {
                            if (xrow["KOD"].ToString().Trim() != "00")
                            {
                                xpom = xStol;
                                xqry = "INSERT INTO " + xpom + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ,STOL,DAKO,KODKL,DATUM,CAS,MENO) Values (" +
                                                                                            Functions.O2S(xrow["TOSK"]) + "," +
                                                                                            Functions.O2S(xrow["KOD"]) + "," +
                                                                                            Functions.O2S(xrow["NAZOV"]) + "," +
                                                                                            Functions.N2S(xrow["MNOZ"]) + "," +
                                                                                            Functions.N2S(xrow["PREDAJ"]) + "," +
                                                                                           Functions.O2S(xrow["STOL"]) + "," +
                                                                                           Functions.N2S(xrow["DAKO"]) + "," +
                                                                                           Functions.O2S(xrow["GCPC"]) + "," +
                                                                                           Functions.O2S(xrow["DATUM"]) + "," +
                                                                                           Functions.O2S(xrow["CAS"]) + "," +
                                                                                           Functions.O2S(xrow["MENO"]) +
                                                                 ")";
                                // A negative result from MSQ counts as failure. Rows copied
                                // earlier in this loop stay in the table, and PREDAJ is kept.
                                if (Functions.gSQL.MSQ(xqry) < 0)
                                {
                                    MessageBox.Show("Objednávku sa nepodarilo uložiť na stôl.");
                                    return false;
                                }
                                //********** zapis do priebezneho suboru **********
                                xpom = "ZOBJ" + Functions.gRok;
                                xqry = "INSERT INTO " + xpom + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ,STOL,DAKO,KODKL,DATUM,CAS,MENO) Values (" +
                                                                                            Functions.O2S(xrow["TOSK"]) + "," +
                                                                                            Functions.O2S(xrow["KOD"]) + "," +
                                                                                            Functions.O2S(xrow["NAZOV"]) + "," +
                                                                                            Functions.N2S(xrow["MNOZ"]) + "," +
                                                                                            Functions.N2S(xrow["PREDAJ"]) + "," +
                                                                                           Functions.O2S(xrow["STOL"]) + "," +
                                                                                           Functions.N2S(xrow["DAKO"]) + "," +
                                                                                           Functions.O2S(xrow["GCPC"]) + "," +
                                                                                           Functions.O2S(xrow["DATUM"]) + "," +
                                                                                           Functions.O2S(xrow["CAS"]) + "," +
                                                                                           Functions.O2S(xrow["MENO"]) +
                                                                 ")";
                                // Each row copied to the table is also logged to ZOBJ plus gRok.
                                // The result of this insert does not affect the return value.
                                Functions.gSQL.MSQ(xqry);
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // Columns are matched by position: xStruk names the target columns and
                            // xColumns the source ones, pairing GCPC with KODKL.
                            if (Functions.gSQL.MSQ("INSERT INTO " + xStol + "  (" + xStruk + ") SELECT " + xColumns + " FROM PREDAJ" + Functions.gCPC) < 0)
                            {
                                // The order stays in PREDAJ and out of the order list.
                                MessageBox.Show("Objednávku sa nepodarilo uložiť na stôl.");
                                return false;
                            }
                        }
                        catch
                        {
                            xRetVal = false;
                        }
                        try
                        {
                            Functions.gSQL.MSQ("INSERT INTO Zobj" + Functions.gRok + " (" + xStruk + ") SELECT " + xColumns + " FROM PREDAJ" + Functions.gCPC);
                        }
                        catch
                        {
                            xRetVal = false;
                        }
                    }
                    // With gMobCas "N", the table's sum is recomputed and PREDAJ is emptied by
                    // dropping and recreating it. Otherwise the rows stay in PREDAJ after saving.
                    if (Functions.gMobCas == "N")
                    {
                        // SumaStolu gets the first eight characters of the table name, so GetNazST
                        // must return at least eight.
                        xpom = xStol.Substring(0, 8);
                        nsuma = Functions.SumaStolu(xpom);
                        string xchar = xnst.Substring(0, 1);
                        string xnum = xnst.Substring(1, 2);
                        Int16 nnum = Convert.ToInt16(xnum);
                        // "A05" gives NAZCHAR 'A' and NAZNUM 5, since Int16 drops the leading
                        // zero. The sum is written with a dot, so 12,50 becomes 12.50.
                        Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=" + nsuma.ToString("F2").Replace(",", ".") + " WHERE NAZCHAR='" + xchar + "' AND NAZNUM=" + nnum.ToString().Trim());
                        Functions.gSQL.MSQ("DROP TABLE PREDAJ" + Functions.gCPC);
                        Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);
                        NacitajPredaj();
                    }
                }
            }
            return xRetVal;
        }
        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void PBPP_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is billed when the grid is empty.
            if (B1.Items.Count == 0)
                return;
            // A positive gDPHRoz shows the DPHRozvoz dialog for "PP" first. Closing it without lOK
            // cancels before any table is touched.
            if (Functions.gDPHRoz>0)
            {
                DPHRozvoz pRozvoz = new DPHRozvoz();
                pRozvoz.STOL.Text = "PP";
                pRozvoz.DPHR.Content = Functions.gDPHRoz.ToString();
                pRozvoz.ShowDialog();
                if (pRozvoz.lOK == false)
                    return;
            }
            // PUCET is rebuilt on each call, so it holds only this order.
            if (Functions.gSQL.IsTable("PUCET"))
            {
                Functions.gSQL.MSQ("DROP TABLE PUCET");
            }
            Functions.ZalPredaj("PUCET");
            string xdatum;
            string xcas;
            // The INSERT has no target column list, so it fills PUCET's leading columns by
            // position with the six selected values. Separator rows are copied too.
            Functions.gSQL.MSQ("INSERT INTO PUCET SELECT TOSK,KOD,NAZOV,MNOZ,PREDAj,DAKO FROM PREDAJ" + Functions.gCPC);
            xdatum = Functions.DTOCW(DateTime.Today);
            xcas = Functions.Time();
            // All rows are then stamped as table "PP" with gCPC, date and time.
            Functions.gSQL.MSQ("UPDATE PUCET SET STOL='PP', GCPC='" + Functions.gCPC + "', DATUM='" + xdatum + "', CAS='" + xcas + "'");
            if (Functions.glLicOK)
            {
                UkazUcet pPol = new UkazUcet();
                Functions.gMessage = "PP";
                pPol.Title = "PP";
                pPol.ShowDialog();
                // PREDAJ is emptied only when gSaleOK is set after the receipt dialog; otherwise
                // the order stays for another try.
                if (Functions.gSaleOK)
                {
                    Functions.gSQL.MSQ("DROP TABLE PREDAJ" + Functions.gCPC);
                    Functions.ZalPredaj("PREDAJ" + Functions.gCPC);
                    NacitajPredaj();
                }
            }
            else
            {
                // Without glLicOK, PUCET is still prepared, but no receipt dialog opens.
                MessageBox.Show("Nepripojená eKasa alebo neplatná licencia. Tlač bločkov nie je možná.");
            }
        }
        private void PBUC_Click(object sender, RoutedEventArgs e)
        {
            UkazUcet pPol;
            string xvyb = MVybStol();
            Functions.gStol = xvyb;
            // Returns without a message when the chosen table has no order table under the name
            // GetNazST gives.
            if (!Functions.gSQL.IsTable(Functions.GetNazST(xvyb)))
            {
                return;
            }
            if (Functions.glLicOK)
            {
                // Reset before the dialog, so only a true value set during this receipt leads to
                // dropping the table's orders.
                Functions.gLastRecOK = false;
                if (Functions.gDPHRoz>0)
                {
                    DPHRozvoz pRozvoz = new DPHRozvoz();
                    pRozvoz.STOL.Text = xvyb;
                    pRozvoz.DPHR.Content = Functions.gDPHRoz.ToString();
                    pRozvoz.ShowDialog();
                    if (pRozvoz.lOK==false)
                        return;
                }
                       pPol = new UkazUcet();
                       Functions.gMessage = "ST";
                       // gMessage is "ST" here and "PP" in PBPP. PripravUcet receives the table's
                       // order table name before the dialog opens.
                       Functions.PripravUcet(Functions.GetNazST(xvyb));
                       pPol.Title = xvyb;
                       pPol.ShowDialog();
                       // The table's order table is dropped after a completed receipt; ZOZGS SUMA
                       // is not changed here.
                       if (Functions.gLastRecOK)
                       {
                           if (Functions.gSQL.IsTable(Functions.GetNazST(xvyb)))
                           {
                               Functions.gSQL.MSQ("DROP TABLE " + Functions.GetNazST(xvyb));
                           }
                       }

            }
            else
            {
                MessageBox.Show("Nepripojená eKasa alebo neplatná licencia. Tlač bločkov nie je možná.");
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
           Button pBXM =(Button) sender;
           string xData = pBXM.Content.ToString();
           // The keypad buttons act only after a product has been picked.
           if ( NAZOV.Text.Trim().Length == 0)
               return;
           if (xData.Length == 1)
           {
               // "C" resets the quantity to "0"; any other caption is a number added to the
               // current quantity.
               if (xData == "C")
               {
                   MNOZ.Text = "0";
               }
               else
               {
                   // Dots become commas before Convert.ToDecimal, which uses the current culture,
                   // so a comma decimal mark is expected. "1,00" plus caption "0.5" gives 1,5,
                   // shown as "1,50". A non-numeric MNOZ throws.
                   MNOZ.Text = (Convert.ToDecimal(MNOZ.Text.Replace(".", ",")) + Convert.ToDecimal(xData.Replace(".", ","))).ToString("N2");
               }
           }
           else
           {
               // Multi-character captions, such as "0.5", take the same addition path.
               MNOZ.Text = (Convert.ToDecimal(MNOZ.Text.Replace(".",",")) + Convert.ToDecimal(xData.Replace(".", ","))).ToString("N2");
           }

        }

        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            // Sets the display format of each generated text column by its data type; columns of
            // other kinds are left alone.
            if (e.PropertyType == typeof(DateTime))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }

            }
            if (e.PropertyType == typeof(Int32))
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
                    // Double and decimal values are right-aligned in a 10-character field with two
                    // decimals, so 3.5 shows as "      3.50" where the decimal mark is a dot.
                    column.Binding.StringFormat = "{0,10:F2}";
                    column.HeaderStyle = Functions.SetHeader2Center();
                    column.Width=70;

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
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lSizeChange = true;
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves only after a resize and a confirmation. The size is rounded to Int16 and
            // written to the keys the constructor reads.
            if (lSizeChange)
            {
                if (Functions.TextBoxAN("", "Ulozit zmenu velkosti okna ? ") == "Ano")
                {
                    Functions.oIni.WriteString("PREDAJ169", "HEIGHT", Convert.ToInt16(this.Height).ToString());
                    Functions.oIni.WriteString("PREDAJ169", "WIDTH", Convert.ToInt16(this.Width).ToString());
                }
            }
        }

        private void PBPR_Click(object sender, RoutedEventArgs e)
        {
            // Opens PresunPol modally; the working order grid is not reloaded afterwards.
            PresunPol pPRES = new PresunPol();
            pPRES.ShowDialog();
        }
        private void DoOZ(object sender, RoutedEventArgs e)
        {
            // Reachable only when nDrawNum is 1 or 2, because loading disables and hides the
            // button otherwise.
            Functions.GalteDorOpenDrawer(nDrawNum);
        }
    }
}
