/*
 * Runs a WPF sales screen where an order is built from buttons and then handed to a chosen table.
 * Category rows from TSK become buttons, and clicking one reloads the item buttons from TOVAR. An
 * item click fills the code, name, price and DaKo fields, the MX keys add to the quantity, and
 * PBAD inserts the line into PREDAJ plus gCPC, which NacitajPredaj shows in grid B1. ULOZ_NA_STOL
 * lets the user pick a table and passes the rows to Functions.SpracujObjed, writes SumaStolu into
 * ZOZGS.SUMA, then drops and recreates PREDAJ. Notes in POZOBJ are kept per CBPOZ entry in
 * POZ<name>.TXT files and the POZ plus gCPC table, and the window size is stored in the ini
 * section PREDAJ169.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Media;

namespace eKasaRestV20 {
    public partial class Predaj16_9 : System.Windows.Window {

        /// <summary>
        /// Set by Window_SizeChanged, cleared at the end of Window_Loaded, and read in
        /// Window_Closing to decide whether to offer saving the size.
        /// </summary>
        protected bool lSizeChange = false;
        /// <summary>
        /// Appended to the TSK table name in InitTSK; both Window_Loaded and InitTSK set it empty,
        /// so the query reads TSK itself.
        /// </summary>
        protected String xRok;  // Sezona

        /// <summary>
        /// Upper-cased name of the CBPOZ entry whose note POZOBJ currently holds.
        /// CBPOZ_SelectionChanged saves the text under it before switching, and ULOZ_NA_STOL uses
        /// it when no entry is selected.
        /// </summary>
        protected String xPozNaz = "";

        public Predaj16_9() {

            InitializeComponent();

            Int16 nHei = 0;
            Int16 nWid = 0;

            // A missing key gives "0". A value that is not a whole number in Int16 range makes
            // Convert.ToInt16 throw.
            nHei = Convert.ToInt16(Functions.oIni.GetString("PREDAJ169", "HEIGHT", "0"));
            nWid = Convert.ToInt16(Functions.oIni.GetString("PREDAJ169", "WIDTH", "0"));

            // Only positive values are applied, so 0 keeps the size set in the XAML.
            if (nHei > 0) {
                this.Height = nHei;
            }

            if (nWid > 0) {
                this.Width = nWid;
            }
        } // Predaj16_9

        private void Window_Loaded(object sender, RoutedEventArgs e) {
           // When the setting is N, which is also the default, these boxes are hidden but still
           // filled and still required by PBAD.
           String cObjed = Functions.oIni.GetString("OBJED", "VISIBLE", "N");
           xRok = "";
            if (cObjed == "N") {
                TOSK.Visibility = Visibility.Hidden;
                KOD.Visibility = Visibility.Hidden;
                DAKO.Visibility = Visibility.Hidden;
            }

            // InitTSK must run first, because it sets TOSK.Text to the first category code that
            // InitTov then lists.
            InitTSK();
            InitTov(TOSK.Text.Trim());

            // Adds the SUMA column that ULOZ_NA_STOL later updates. The statement is issued on
            // every load.
            Functions.gSQL.MSX("ALTER TABLE ZOZGS ADD COLUMN SUMA FLOAT");

            Functions.SumST();

            // The order table must exist before NacitajPredaj reads it; different gCPC values give
            // separate tables.
            if (!Functions.gSQL.IsTable("PREDAJ" + Functions.gCPC)) {
                Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);
            }

            NacitajPredaj();

            if (!Functions.gSQL.IsTable("ZOPR" + Functions.gRok)) {
                Functions.gSQL.ZalTab("ZOPR" + Functions.gRok, Functions.StructPredaj(), true);
            }

            // With gTlObj "A", CBPOZ gets the DTSETUP names in ID order, and the first one is
            // selected. With fewer than two entries the combo is locked, as there is nothing to
            // switch to.
            if (Functions.gTlObj == "A") {
                this.CBTLOBJ.IsChecked = true;
                POZOBJ.Text = "";

                DataTable oTable = Functions.gSQL.MSD("SELECT ID,NAZOV FROM DTSETUP ORDER BY ID");

                if (oTable.Rows.Count > 0) {
                    foreach (DataRow oRow in oTable.Rows) {
                        CBPOZ.Items.Add(oRow["Nazov"].ToString());
                    }

                    CBPOZ.SelectedIndex = 0;
                }

                if (CBPOZ.Items.Count < 2) {
                    CBPOZ.SelectedIndex = 0;
                    CBPOZ.IsReadOnly = true;
                    CBPOZ.IsEnabled = false;
                }

                // The combo must be filled first, since InitPoz seeds a new POZ table from its
                // items.
                InitPoz();

            } else {  // Ak nie je pripravene tlacitkove objednavanie 
                this.CBTLOBJ.IsChecked = false;
                CBPOZ.IsEnabled = false;
                Functions.gListTl = null;
            }
            // Resetting here means a size change during start-up is not offered for saving on
            // close.
            xPozNaz = "";
            this.lSizeChange = false;
        } // Window_Loaded

        private void InitPoz() {
            // Rows are seeded only when the table is created, with quotes in names doubled for the
            // SQL literal.
            if (!Functions.gSQL.IsTable("POZ" + Functions.gCPC)) {
                Functions.ZalPoz("POZ" + Functions.gCPC);
                if (CBPOZ.Items.Count > 0) {
                    foreach (var cVar in CBPOZ.Items) {
                        Functions.gSQL.MSQ("INSERT INTO POZ" + Functions.gCPC + " (NAZOV) VALUES ('" + cVar.ToString().Replace("'", "''") + "')");
                    }
                }
            }
        }

        private void PBAD_Click(object sender, RoutedEventArgs e) {
            String xSQL = "";

            decimal nMnoz, nPredaj, nDako;
            // An item, its category, its code and its price must be set, and the quantity must be
            // above zero. MNOZ, PREDAJC and DAKO must be numbers, with a comma or a dot as the
            // decimal mark, so "1,50" and "1.50" both give 1.50.
            if (NAZOV.Text.Trim().Length > 0 && TOSK.Text.Trim().Length > 0  && KOD.Text.Trim().Length > 0 && PREDAJC.Text.Trim().Length > 0
                && decimal.TryParse(MNOZ.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nMnoz) && nMnoz > 0
                && decimal.TryParse(PREDAJC.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nPredaj)
                && decimal.TryParse(DAKO.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nDako)) {
                xSQL = "INSERT INTO PREDAJ" + Functions.gCPC + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO) VALUES (?,?,?,?,?,?)";
                Functions.gSQL.ExecuteP(xSQL, TOSK.Text.Trim(), KOD.Text.Trim(), NAZOV.Text.Trim(), nMnoz, nPredaj, nDako);
                NacitajPredaj();
                // TOSK is kept, so the next item can come from the same category. MNOZ goes back
                // to "0", the base MX_Click adds to.
                KOD.Text = "";
                NAZOV.Text = "";
                PREDAJC.Text = "";
                DAKO.Text = "";
                MNOZ.Text = "0";
                NacitajPredaj();
            } else {
                Functions.InfoBox("Predaj...", "Nie je vybrana polozka alebo mnozstvo.");

            }
        } // PBAD

        private void PBZR_Click(object sender, RoutedEventArgs e) {
            // An empty ID means no row is selected, and nothing happens.
            String xId = Functions.BXSW(B1, "ID");
            if (xId.Length == 0) {
                return;
            }

            if (Functions.TextBoxAN("Predaj..", "Skutocne chcete zrusit polozku " + Functions.BXSW(B1, "NAZOV").Trim() + " ?") == "Ano") {
                Functions.gSQL.MSQ("DELETE FROM PREDAJ" + Functions.gCPC + " WHERE ID=" + xId);
                NacitajPredaj();
            }
        } // PBZR

        private void NacitajPredaj() {
            // The column indexes below follow this SELECT order, so adding or reordering columns
            // here shifts every header and width.
            DataTable oTable = Functions.gSQL.MSD("SELECT ID,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO FROM PREDAJ" + Functions.gCPC + " ORDER BY ID");
            this.B1.ItemsSource = oTable.DefaultView;
            // The widths set here replace the width of 70 that B1_AutoGeneratingColumn gave the
            // number columns.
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

            Functions.DoEvents();
        } // NacitajPredaj

        // ==============   Vytvorenie Tovaru  =============== 

        private void InitTSK() {
            Button oBt = new Button();
            TextBlock oTb = new TextBlock();

            xRok = "";
            // Rows[0] is read without a check, so TSK needs at least one row.
            DataTable oTable = Functions.gSQL.MSD("SELECT * FROM TSK" + xRok + " ORDER BY KOD");
            TOSK.Text = oTable.Rows[0]["KOD"].ToString().Trim();

            foreach (DataRow oRow in oTable.Rows) {
                // Rows with an empty NAZOV get no button. TSK_Click reads the code back from the
                // first three characters of this text.
                if (oRow["NAZOV"].ToString().Trim().Length > 0) {
                    oBt = new Button();
                    oBt.Height = 50;
                    oBt.Width = 275;
                    oBt.Background = Brushes.CadetBlue;
                    oBt.VerticalContentAlignment = VerticalAlignment.Center;
                    oBt.BorderThickness = new Thickness(3);
                    oTb = new TextBlock();
                    oTb.TextWrapping = TextWrapping.Wrap;
                    oTb.TextAlignment = TextAlignment.Center;
                    oTb.Width = 270;
                    oTb.FontSize = 16;
                    oTb.FontWeight = FontWeights.Bold;
                    oTb.Text = oRow["KOD"].ToString().Trim() + "  " + oRow["NAZOV"].ToString().Trim();
                    oBt.Content = oTb;
                    oBt.Click += new RoutedEventHandler(TSK_Click);
                    TSK.Children.Add(oBt);
                }
            }
        }

        private void TSK_Click(object sender, RoutedEventArgs e) {
            Button oVyber = (Button)sender;
            TextBlock oObsah = (TextBlock)oVyber.Content;
            // From "7  ABC", the first three characters "7  " trim to "7". A longer code would be
            // cut to three characters.
            String cObsah = oObsah.Text.Substring(0, 3).Trim();
            TOSK.Text = cObsah;
            NAZOV.Text = "";
            KOD.Text = "";
            PREDAJC.Text = "";
            DAKO.Text = "";
            InitTov(cObsah.Trim());
        }

        private void InitTov(String cTsk) {
            Button oBt = new Button();
            TextBlock oTb;
            DataTable oTable = Functions.gSQL.MSD("SELECT KOD,NAZOV,PREDAJ,DAKO FROM TOVAR WHERE TOSK='" + cTsk.Replace("'", "''") + "' ORDER BY ID");

            int nVyska = (int)this.Height;
            int nPocPol = 15;
            int nPocReg = 0;

            // Each button is 60 high, so a window 900 high gives nPocPol 15. Since nPocReg is
            // counted before the check, items 1 to 14 go to TOV and items from 15 on go to TOV1.
            nPocPol = (nVyska / 60);
            TOV.Children.Clear();
            TOV1.Children.Clear();

            foreach (DataRow oRow in oTable.Rows) {
                // Only items with a name and a price above zero get a button. PREDAJ is read with
                // the current culture, and a value that does not parse throws.
                if (oRow["NAZOV"].ToString().Trim().Length > 0 && Convert.ToDecimal(oRow["PREDAJ"].ToString()) > 0) {
                    nPocReg++;
                    oBt = new Button();
                    oBt.Height = 60;
                    oBt.Width = 370;
                    oBt.Background = Brushes.LightSeaGreen;
                    oBt.BorderThickness = new Thickness(2);
                    oTb = new TextBlock();
                    oTb.TextWrapping = TextWrapping.Wrap;
                    oTb.TextAlignment = TextAlignment.Left;
                    oTb.Width = 365;
                    oTb.FontSize = 14;
                    oTb.FontWeight = FontWeights.Bold;
                    oTb.Inlines.Add(oRow["KOD"].ToString().Trim() + "  " + oRow["NAZOV"].ToString().Trim() + Environment.NewLine);
                    // "Cena: " and the N2 price are padded to 65 characters, so "DaKo:" starts at
                    // index 65 of line two, which TOV_Click relies on.
                    oTb.Inlines.Add(("Cena: " + Convert.ToDecimal(oRow["PREDAJ"].ToString()).ToString("N2")).PadRight(65) + "DaKo:  " + oRow["DAKO"].ToString().Trim());
                    oBt.Content = oTb;
                    oBt.Click += new RoutedEventHandler(TOV_Click);
                    if (nPocReg < nPocPol) {
                        TOV.Children.Add(oBt);
                    } else {
                        TOV1.Children.Add(oBt);
                    }
                }
            }
        }

        private void TOV_Click(object sender, RoutedEventArgs e) {
            Button oVyber = (Button)sender;
            TextBlock oObsah = (TextBlock)oVyber.Content;
            String cObsah = oObsah.Text;
            System.IO.StringReader oRdr = new System.IO.StringReader(cObsah);
            String xRdrI = oRdr.ReadLine();
            String xRdrN = oRdr.ReadLine();
            KOD.Text = xRdrI.Substring(0, 3).Trim();
            NAZOV.Text = xRdrI.Substring(3).Trim();
            PREDAJC.Text = xRdrN.Substring(5, 12).Trim();
            // This slicing depends on the exact text InitTov builds for a button. Line one is "KOD
            // NAZOV", so the code must fit in three characters. Line two is "Cena: " plus the
            // price, padded to 65, then "DaKo:  " plus the value. Characters 5 to 16 hold the
            // price. Trimming from index 30 leaves "DaKo:  ...", and Substring(5) drops the label
            // (an empty value leaves only "DaKo:").
            // Change either layout and both must change together.
            String xRdr2 = xRdrN.Substring(30).Trim();
            DAKO.Text = xRdr2.Substring(5).Trim();
        }

        // ----------- Vyber Stola  pre Ulozenie Predaja -----------

        private String MVybStol() {
            String cStol = "";

            // The dialog is modal, and its Title carries the chosen table back to the caller.
            WVybStol oVS = new WVybStol();
            oVS.ShowDialog();

            cStol = oVS.Title;
            return cStol;
        }


        private void PBUL_Click(object sender, RoutedEventArgs e) {
            ULOZ_NA_STOL();
        }


        private void ULOZ_NA_STOL() {

            UkazOS oUKOS = new UkazOS();

            Boolean lTlObj = true;
            decimal nSuma = 0;

            DataTable oTable = new DataTable();

            // After a yes, an empty order still opens the tables, but nothing is written, since
            // the save also needs rows in B1.
            if (B1.Items.Count == 0) {
                if (Functions.TextBoxAN("Stol...", "Objednávka je prázdna. Aj tak chcete zobraziť stoly?") != "Ano") {
                    return;
                }
            }

            String cStol = MVybStol();

            // A title shorter than three characters means no table was chosen.
            if (cStol.Length < 3) {
                return;
            }

            String cNazST = Functions.GetNazST(cStol);

            if (this.CBTLOBJ.IsChecked == true)
                lTlObj = true;
            else
                lTlObj = false;

            // After this block saves the note, the text is empty. The next block therefore runs
            // only when no entry was selected, and then saves under xPozNaz.
            if (POZOBJ.Text.Trim().Length > 0) { // Ak bola poznamka v ComboBOX-e
                if (CBPOZ.SelectedIndex > -1) {
                    String cPozNaz = CBPOZ.SelectedValue.ToString().Trim().ToUpper();
                    System.IO.File.WriteAllText(System.IO.Directory.GetCurrentDirectory() + "\\POZ" + cPozNaz + ".TXT", POZOBJ.Text.Trim());
                    POZOBJ.Text = "";
                    CBPOZ.SelectedIndex = -1;
                }
            }

            if (this.xPozNaz.Trim().Length > 0 && POZOBJ.Text.Trim().Length > 0) { // Ak bola poznamka v ComboBOX-e
                System.IO.File.WriteAllText(System.IO.Directory.GetCurrentDirectory() + "\\POZ" + this.xPozNaz.Trim().ToUpper() + ".TXT", POZOBJ.Text.Trim());
            }

            // The table name reaches UkazOS through Title. Its cUloz set to "A" confirms the save.
            oUKOS.Title = cNazST;
            oUKOS.ShowDialog();

            if (oUKOS.cUloz == "A" && B1.Items.Count > 0) {  // Ak bolo zatvorene tlacidlom uloz_na_stol a je riadok v tabulke predaja

                // The UPDATE has no WHERE, so every pending row gets the three-character table
                // code and the workstation.
                Functions.gSQL.MSQ("UPDATE PREDAJ" + Functions.gCPC + " SET STOL='" + cStol.Substring(0, 3) + "',GCPC='" + Functions.gCPC + "'");
                oTable = Functions.gSQL.MSD("SELECT * FROM PREDAJ" + Functions.gCPC + " ORDER BY TOSK,KOD");
                // If gMobCas is anything but "N", the rows stay in PREDAJ with the table stamped.
                if (Functions.gMobCas == "N") {
                    // cNazST must have at least eight characters. The total is updated and the
                    // table reset only when SpracujObjed returns true.
                    if (Functions.SpracujObjed(oTable, cNazST.Substring(0, 8), lTlObj)) {
                       String xSTM = cNazST.Substring(0,8);
                        nSuma = Functions.SumaStolu(xSTM);
                        // For the table code "A05", this gives NAZCHAR 'A' and NAZNUM 5.
                        String xNCH = cStol.Substring(0, 1);
                        String xNNM = cStol.Substring(1, 2);
                        Int16 nNNM = Convert.ToInt16(xNNM);
                        // F2 with any comma turned into a dot sends a decimal point in any
                        // culture, so 12.5 becomes "12.50".
                        Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=" + nSuma.ToString("F2").Replace(",", ".") + " WHERE NAZCHAR='"+xNCH+"' AND NAZNUM="+nNNM.ToString().Trim());

                        // Dropping and recreating the table clears the pending order before the
                        // grid is reloaded.
                        Functions.gSQL.MSQ("DROP TABLE PREDAJ" + Functions.gCPC);
                        Functions.gSQL.ZalTab("PREDAJ" + Functions.gCPC, Functions.StructOBJ(), true);

                        NacitajPredaj();
                        if (Functions.gTlObj == "A") {
                            this.CBTLOBJ.IsChecked = true;
                            POZOBJ.Text = "";
                        }
                    }
                }
            }
            // The note state is cleared on every path past the table choice, whether or not the
            // order was saved.
            xPozNaz = "";
            POZOBJ.Text = "";
        } // ULOZ_NA_STOL

        private void PBPOZ_Click(object sender, RoutedEventArgs e) {

            // The note is saved to both the file and the OBSAH column of the matching POZ row.
            // With one entry it stays selected, since the combo is then disabled.
            if (CBPOZ.SelectedIndex > -1) {
                String cPozNaz = CBPOZ.SelectedValue.ToString().Trim().ToUpper();
                System.IO.File.WriteAllText(System.IO.Directory.GetCurrentDirectory() + "\\POZ" + cPozNaz + ".TXT", POZOBJ.Text.Trim());
                Functions.gSQL.MSQ("UPDATE POZ" + Functions.gCPC + " SET OBSAH='" + POZOBJ.Text.Trim().Replace("'", "''") + "' WHERE NAZOV='" + cPozNaz.Replace("'", "''") + "'");
                if (CBPOZ.Items.Count > 1) {
                    CBPOZ.SelectedIndex = -1;
                    POZOBJ.Text = "";
                } else {
                    CBPOZ.SelectedIndex = 0;
                }
            }
        }

        private void CBPOZ_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // POZOBJ still holds the previous entry's text here, so it must be saved before being
            // replaced. Otherwise the new text would land under the old name.
            if (this.xPozNaz.Trim().Length > 0 && POZOBJ.Text.Trim().Length > 0) {
                System.IO.File.WriteAllText(System.IO.Directory.GetCurrentDirectory() + "\\POZ" + this.xPozNaz.Trim().ToUpper() + ".TXT", POZOBJ.Text.Trim());
                Functions.gSQL.MSQ("UPDATE POZ" + Functions.gCPC + " SET OBSAH='" + POZOBJ.Text.Trim().Replace("'", "''") + "' WHERE NAZOV='" + xPozNaz.Trim().ToUpper().Replace("'", "''") + "'");
            }

            // A selection of -1 skips the load, so xPozNaz keeps the old name.
            if (CBPOZ.SelectedIndex > -1) {
                String cPozNaz = CBPOZ.SelectedValue.ToString().Trim().ToUpper();
                this.xPozNaz = cPozNaz;
                if (System.IO.File.Exists(System.IO.Directory.GetCurrentDirectory() + "\\POZ" + cPozNaz + ".TXT")) {
                    POZOBJ.Text = System.IO.File.ReadAllText(System.IO.Directory.GetCurrentDirectory() + "\\POZ" + cPozNaz + ".TXT").Trim();
                } else {
                    POZOBJ.Text = "";
                }
            }
        }

        private void PBVK_Click(object sender, RoutedEventArgs e) {
            // The text travels to VK and back through Functions.gMessage. An empty result leaves
            // POZOBJ unchanged.
            Functions.gMessage = POZOBJ.Text.Trim();
            VK oVK = new VK();
            oVK.ShowDialog();
            if (Functions.gMessage.Length > 0) {
                POZOBJ.Text = Functions.gMessage;
            }
        }

        private void PBEX_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void PBUC_Click(object sender, RoutedEventArgs e) {
            UkazUcet oUkz = new UkazUcet();
            WVybStol oVS = new WVybStol();           // Vyber Stola

            oVS.ShowDialog();
            String cStol = oVS.Title.Trim();
            if (cStol.Length < 3) {
                return;
            }

            String cVS = oVS.Title.Substring(0,3);
            
            // If no table named by GetNazST exists, the table is reported as empty.
            if (!Functions.gSQL.IsTable(Functions.GetNazST(cVS))) {
                MessageBox.Show("Stôl je prázdny.");
                return;
            }

            Functions.gMessage = "ST";
            Functions.PripravUcet(Functions.GetNazST(cVS));
            oUkz.Title = cVS;
            oUkz.ShowDialog();
        }

        private void PBRO_Click(object sender, RoutedEventArgs e) {
        }

        private void PBOU_Click(object sender, RoutedEventArgs e) {
        }

        private void MX_Click(object sender, RoutedEventArgs e) {

            Button oBt = (Button)sender;
            String xData = oBt.Content.ToString();

            // Quantity keys do nothing until an item has been chosen.
            if (NAZOV.Text.Trim().Length == 0) {
                return;
            }
            // Only a one-character "C" resets the quantity. Every other key's text is added, so
            // both adding branches behave alike.
            if (xData.Length == 1) {
                if (xData == "C") {
                    MNOZ.Text = "0";
                } else {
                    // Dots become commas before a current-culture parse, which assumes a comma
                    // decimal mark: "1,00" plus "0.5" gives "1,50".
                    MNOZ.Text = (Convert.ToDecimal(MNOZ.Text.Replace(".",",")) + Convert.ToDecimal(xData.Replace(".",","))).ToString("N2");
                }
            } else {
                MNOZ.Text = (Convert.ToDecimal(MNOZ.Text.Replace(".", ",")) + Convert.ToDecimal(xData.Replace(".", ","))).ToString("N2");
            }
        }

        private void B1_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e) {
            System.Windows.Controls.DataGridTextColumn column = new System.Windows.Controls.DataGridTextColumn();

            // Dates show as day/month/year and integers with no decimals. Double and decimal
            // values are right-aligned in ten characters with two decimals.
            if (e.PropertyType == typeof(System.DateTime)) {
                column = e.Column as System.Windows.Controls.DataGridTextColumn;
                if (column != null) {
                    column.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
            if (e.PropertyType == typeof(System.Int32)) {
                column = e.Column as System.Windows.Controls.DataGridTextColumn;
                if (column != null) {
                    column.Binding.StringFormat = "F0";
                }
            }
            if (e.PropertyType == typeof(System.Double)) {
                column = e.Column as System.Windows.Controls.DataGridTextColumn;
                if (column != null) {
                    column.Binding.StringFormat = "{0,10:F2}";
                    column.HeaderStyle = Functions.SetHeader2Center();
                    column.Width = 70;
                }
            }
            if (e.PropertyType == typeof(Decimal)) {
                column = e.Column as System.Windows.Controls.DataGridTextColumn;
                if (column != null) {
                    column.Binding.StringFormat = "{0,10:F2}";
                    column.HeaderStyle = Functions.SetHeader2Center();
                    column.Width = 70;
                }
            }

        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            this.lSizeChange = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The size is stored only after a resize and a confirmation, in whole pixels, since the
            // constructor reads it back with Convert.ToInt16.
            if (this.lSizeChange == true) {
                if (Functions.TextBoxAN("", "Ulozit zmenu velkosti okna ? ") == "Ano") {
                    // Convert.ToInt16 rounds the double to the nearest whole number, so 812.6 is
                    // stored as 813.
                    Functions.oIni.WriteString("PREDAJ169", "HEIGHT", Convert.ToInt16(this.Height).ToString());
                    Functions.oIni.WriteString("PREDAJ169", "WIDTH", Convert.ToInt16(this.Width).ToString());
                }
            }
        }

        private void PBPR_Click(object sender, RoutedEventArgs e) {
            PresunPol oPP = new PresunPol();
            oPP.ShowDialog();
        }
    }
}
