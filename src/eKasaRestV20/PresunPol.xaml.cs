/*
 * Lets the user move items from one stored table of sales rows (picked into VSTOL1) to another
 * (picked into VSTOL2), either a chosen quantity per item or the whole table. VS1_Click copies the
 * source rows into a work table PRESUN00, where the PRMNOZ column holds the quantity marked for
 * moving. PBVY_Click loads the selected row into the edit fields and sets the cap nMaxMnoz, and
 * PBZA_Click writes the edited quantity back. PBCS_Click marks everything and sets lPresunAll,
 * which PBOK_Click reads to pick PresunAll or PresunPoloziek. Both paths refresh the SUMA values
 * in ZOZGS for the two tables and close the window once the move is done.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for PresunPol.xaml
    /// </summary>
    public partial class PresunPol : Window
    {
        /// <summary>
        /// Upper bound for the edited quantity, taken from the selected row's MNOZ in PBVY_Click;
        /// PLUS_Click stops at it and PBZA_Click rejects anything above it.
        /// </summary>
        protected decimal nMaxMnoz = 0;
        /// <summary>
        /// True only after PBCS_Click; Window_Loaded and PBVY_Click clear it, so picking a single
        /// row after marking everything goes back to the per-item move.
        /// </summary>
        protected Boolean lPresunAll;
        public PresunPol()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PBKO.IsEnabled=false;
            PBKO.Visibility = Visibility.Hidden;
            lPresunAll = false;
          }
        /// <summary>
        /// Shows one of two picker dialogs, depending on whether Functions.gVybStol is "N", and
        /// returns the dialog's Title once it closes; callers treat an empty result as nothing
        /// picked.
        /// </summary>
        private String MVybStol()
        {
          String VSTOL = "";
          if (Functions.gVybStol=="N")
          {
            NVybStol wVybStol = new NVybStol();
            wVybStol.ShowDialog();
            VSTOL = wVybStol.Title;
          }
          else
          {
            WVybStol wVybStol = new WVybStol();
            wVybStol.ShowDialog();
            VSTOL = wVybStol.Title;
          }
          return VSTOL;
        }
        private void VS1_Click(object sender, RoutedEventArgs e)
        {
          // Returns without changes when nothing was picked, when the named table does not exist
          // or when it has no rows; VSTOL1 is only set after these checks pass.
          String VSTOL = MVybStol();
          if (VSTOL.Length > 0)
          {
            String cNazSt = Functions.GetNazST(VSTOL);
            if (!Functions.gSQL.IsTable(cNazSt))
            {
                return;
            }
            DataTable dataTable;
            dataTable = Functions.gSQL.MSD("SELECT ID FROM "+ cNazSt + " ORDER BY ID");
            if(dataTable.Rows.Count == 0)
            {
                return;
            }
            VSTOL1.Text = VSTOL;
            // PRESUN00 is rebuilt from scratch on every pick, so earlier markings for another
            // source are discarded.
            if(Functions.gSQL.IsTable("PRESUN00"))
            {
                Functions.gSQL.MSQ("DROP TABLE PRESUN00");
            }
            ZalPresun("PRESUN00");
            string fields = "ID,NAZOV,PREDAJ,MNOZ,TOSK,KOD,DAKO";
            Functions.gSQL.MSQ("INSERT INTO PRESUN00 (" + fields + ") SELECT " + fields + " FROM " + cNazSt +" ORDER BY ID");
            // The copy does not supply PRMNOZ, so it is zeroed here; no row counts as marked until
            // the user sets one.
            Functions.gSQL.MSQ( "UPDATE PRESUN00 SET PRMNOZ=0");
            NacitajPresun("PRESUN00");
          }
        }
        private void PBVY_Click(object sender, RoutedEventArgs e)
        {
            String cIdPr = "";
            // An empty IDPR means no row is selected, and nothing is loaded.
            cIdPr = Functions.BXSW(B1, "IDPR");
            if (cIdPr.Length ==0)
            {
                return;
            }
            decimal nMNOZ = Convert.ToDecimal(Functions.BXSW( B1, "MNOZ" ));
            decimal nPRMNOZ = Convert.ToDecimal(Functions.BXSW( B1, "PRMNOZ" ));
            nMaxMnoz = nMNOZ;
            // An already-marked quantity is shown again; otherwise the full quantity is offered.
            // Example: MNOZ 3 and PRMNOZ 0 show "3" and set the cap to 3.
            if (nPRMNOZ>0)
            {
                // Commas are turned into dots so the text matches the invariant parse in
                // PBZA_Click.
                MNOZ.Text = nPRMNOZ.ToString().Replace(",", ".");
            }
            else
            {
                MNOZ.Text = nMNOZ.ToString().Replace(",", ".");
            }
            ID.Text = cIdPr;
            ENAZ.Text = Functions.BXSW(B1, "NAZOV").Trim();
            lPresunAll = false;
        }
        private void PLUS_Click(object sender, RoutedEventArgs e)
        {
          // The dot is turned back into a comma before the culture-dependent conversion; the step
          // is one whole unit.
          decimal nMnoz = Convert.ToDecimal(MNOZ.Text.Replace(".", ","));
          // Increments only while the value is still below the cap.
          if (nMnoz < nMaxMnoz)
          {
            MNOZ.Text = (nMnoz+1).ToString().Replace(",", ".");
          }
        }
        private void MINUS_Click(object sender, RoutedEventArgs e)
        {
          decimal nMnoz = Convert.ToDecimal(MNOZ.Text.Replace(".", ","));
          // Decrements only while the value is above zero.
          if (nMnoz > 0)
          {
            MNOZ.Text = (nMnoz-1).ToString().Replace(",", ".");
          }
        }
        /// <summary>
        /// Marks every row with its full quantity. In move-all mode PBOK_Click calls PresunAll,
        /// which copies the whole source table and does not read PRESUN00.
        /// </summary>
        private void PBCS_Click(object sender, RoutedEventArgs e)
        {
          Functions.gSQL.MSQ("UPDATE PRESUN00 SET PRMNOZ=MNOZ");
          NacitajPresun("PRESUN00");
          lPresunAll = true;
        }
        private void PBZA_Click(object sender, RoutedEventArgs e)
        {
          // ID and ENAZ are filled only by PBVY_Click, so this requires a row to have been loaded
          // first.
          if (ID.Text.Trim().Length==0 || ENAZ.Text.Trim().Length==0)
          {
              return;
          }
          decimal nPrMnoz;
          decimal nIdPr;
          // Both values are parsed invariantly, so a dot is the decimal separator. Bad input, or
          // more than the picked item's quantity, leaves PRESUN00 unchanged.
          if (!decimal.TryParse(MNOZ.Text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out nPrMnoz) ||
              !decimal.TryParse(ID.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nIdPr) ||
              nPrMnoz > nMaxMnoz)
          {
              return;
          }
          // Only the row with the loaded IDPR changes; the fields are then cleared so the same row
          // is not written twice by accident.
          Functions.gSQL.MSQ("UPDATE PRESUN00 SET PRMNOZ=" + nPrMnoz.ToString(CultureInfo.InvariantCulture) + " WHERE IDPR=" + nIdPr.ToString(CultureInfo.InvariantCulture));
          ID.Text = "";
          ENAZ.Text = "";
          MNOZ.Text = "0";
          NacitajPresun("PRESUN00");
        }
        private void VS2_Click(object sender, RoutedEventArgs e)
        {
          String VSTOL = MVybStol();
          // Picks shorter than three characters are ignored. PresunAll reads the kept three
          // characters as a letter plus a two-digit number, e.g. "A05" gives "A" and 5.
          if (VSTOL.Length > 2)
          {
            VSTOL2.Text = VSTOL.Substring(0, 3);
          }
        }
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
          // Checks in order: destination set, source set, and the two differ; each failure only
          // shows a message.
          if (VSTOL2.Text.Trim().Length == 0)
          {
            Functions.InfoBox( "Presun..", "Nie je vybrany stol na ktory sa ma presunut.");
          }
          else if (VSTOL1.Text.Trim().Length == 0)
          {
            Functions.InfoBox( "Presun..", "Nie je vybrany stol z ktoreho sa ma presunut.");
          }
          else if (VSTOL1.Text.Trim() == VSTOL2.Text.Trim())
          {
            Functions.InfoBox( "Presun..", "Stol na ktory sa ma presunut je ten isty.");
          }
          else
          {
            if (lPresunAll)
            {
              PresunAll();
            }
            else
            {
              PresunPoloziek();
            }
          }
        }
        /// <summary>
        /// Moves the whole source table. It totals MNOZ*PREDAJ for the source, appends the source
        /// rows to the destination (or creates the destination as a copy), and totals the
        /// destination again. The move is accepted only if the increase equals the source total at
        /// two decimals. Example: source 12.50 and destination 30.00 before, 42.50 after, gives an
        /// increase of 12.50, which matches. On a match the source is dropped and ZOZGS gets 42.50
        /// and 0. On a mismatch the destination is rebuilt from the PRESUNTMP snapshot and the
        /// source is left untouched.
        /// </summary>
        private void PresunAll()
        {
          String cSQL="";
          DataTable dataTable=new DataTable();
          decimal nSumaPredat=0;
          decimal nSumaPredatDS=0;
          decimal nSumaPredatAS=0;
          Boolean lOk=true;
          string cNazChar="";
          string cNazNum="";
          int nNazNum = 0;
          string cStol2=Functions.GetNazST(VSTOL2.Text.Trim());
          string cStol1 = Functions.GetNazST(VSTOL1.Text.Trim());
          // An empty table sums to NULL, which Convert.ToDecimal rejects; the catch turns that
          // into 0, and a zero total stops the move.
          dataTable = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + cStol1);
          try
          {
            nSumaPredat = Convert.ToDecimal(dataTable.Rows[0][0]);
          }
          catch
          {
            nSumaPredat = 0;
          }
          if (nSumaPredat==0)
          {
            MessageBox.Show("Presun nie je mozny.");
            return;
          }
          if (Functions.gSQL.IsTable(cStol2))
          {
            // The destination's prior total is kept so the later check can isolate what this
            // insert added.
            dataTable = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + cStol2);
            try
            {
              nSumaPredatDS = Convert.ToDecimal(dataTable.Rows[0][0]);
            }
            catch
            {
              nSumaPredatDS = 0;
            }
            if (Functions.gSQL.IsTable("PRESUNTMP"))
            {
              Functions.gSQL.MSQ("DROP TABLE PRESUNTMP");
            }
            // A snapshot of the destination for the rollback below.
            Functions.gSQL.MSQ("SELECT * INTO PRESUNTMP FROM " + cStol2); 
            // No target column list is given, so the destination's columns must line up with these
            // thirteen in order.
            cSQL = "INSERT INTO " + cStol2 + " SELECT  DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,DAKO,PREDAJ,STOL,PSTOL,CPRESUN,KODKL,MENO FROM " + cStol1;
          }
          else
          {
            // A snapshot left by an earlier move belongs to another table: without one, the
            // rollback below only drops the new destination.
            if (Functions.gSQL.IsTable("PRESUNTMP"))
            {
              Functions.gSQL.MSQ("DROP TABLE PRESUNTMP");
            }
            cSQL = "SELECT * INTO " + cStol2 + " FROM " + cStol1;
          }
          Functions.gSQL.MSQ(cSQL);
          dataTable = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + cStol2);
          try
          {
            // Subtracting the prior total leaves only the amount this insert added.
            nSumaPredatAS = Convert.ToDecimal(dataTable.Rows[0][0])-nSumaPredatDS;
          }
          catch
          {
            nSumaPredatAS = nSumaPredatDS;
          }
          if (nSumaPredatAS != 0)
          {
            // Compared as two-decimal strings, i.e. after rounding to cents.
            if (nSumaPredatAS.ToString("F2").Trim()==nSumaPredat.ToString("F2").Trim())
            {
              Functions.gSQL.MSQ("DROP TABLE "+ cStol1);
              // Stamps every destination row, including those already there, with STOL, PSTOL and
              // the current time.
              Functions.gSQL.MSQ("UPDATE " + cStol2 + " SET STOL='" + VSTOL2.Text.Trim() + "',PSTOL='" + VSTOL1.Text.Trim() + "',CPRESUN='" + Functions.Time() + "'");
              // The first character and the next two digits of the pick select the ZOZGS row;
              // Convert.ToInt16 drops a leading zero, so "05" matches NAZNUM 5.
              cNazChar = VSTOL2.Text.Trim().Substring(0,1);
              cNazNum = VSTOL2.Text.Trim().Substring(1,2);
              nNazNum = Convert.ToInt16(cNazNum);
              // New destination total is the prior total plus the added amount, formatted with a
              // dot separator.
              Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=" + (nSumaPredatAS + nSumaPredatDS).ToString("F2").Replace(",", ".") + " WHERE NAZCHAR='" + cNazChar + "' AND NAZNUM=" + nNazNum.ToString().Trim());
              cNazChar = VSTOL1.Text.Trim().Substring(0,1);
              cNazNum = VSTOL1.Text.Trim().Substring(1,2);
              nNazNum = Convert.ToInt16(cNazNum);
              Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=0 WHERE NAZCHAR='" + cNazChar + "' AND NAZNUM=" + nNazNum.ToString().Trim());
              MessageBox.Show("Stol presunuty.");
              Close();
            }
            else
            {
              lOk = false;
            }
          }
          else
          {
            lOk = false;
          }
          // The source is dropped only on success, so a rollback only needs to restore the
          // destination: drop it, then recreate it from PRESUNTMP when a snapshot exists.
          if (!lOk)
          {
            MessageBox.Show("Chyba pri presune, presun zruseny.");
            if (Functions.gSQL.IsTable(cStol2))
            {
              Functions.gSQL.MSQ("DROP TABLE " +cStol2);
              }
              if (Functions.gSQL.IsTable("PRESUNTMP"))
              {
                Functions.gSQL.MSQ("SELECT * INTO "+cStol2+" FROM PRESUNTMP");
                Functions.gSQL.MSQ("DROP TABLE PRESUNTMP");
            }
          }
        }
        /// <summary>
        /// Moves the marked quantities. It creates the destination with Functions.StructPredaj if
        /// it is missing, then goes through PRESUN00. For each row with PRMNOZ above zero it
        /// inserts one destination row and then deletes the source row (whole quantity moved) or
        /// reduces it. Example: MNOZ 5 and PRMNOZ 2 add a row with 2 and leave 3 in the source.
        /// PRESUN00 is dropped afterwards and both ZOZGS totals are recomputed with
        /// Functions.SumaStolu.
        /// </summary>
        private void PresunPoloziek()
        {
          string TXTDAT = "'" + Functions.DTOCW(DateTime.Today)+"'";
          // One time value is used for CAS and CPRESUN on every row touched by this move.
          string CASS = "'" + Functions.Time()+"'";
          string cStol1="";
          string cStol2="";
          decimal nMNOZN;
          nMNOZN=0;
          DataTable dataTable=new DataTable();
          decimal nSumaS;
          nSumaS=0;
          cStol2=Functions.GetNazST(VSTOL2.Text.Trim());
          if (!Functions.gSQL.IsTable(cStol2))
          {
            Functions.gSQL.ZalTab(cStol2, Functions.StructPredaj(),true);
          }
          dataTable = Functions.gSQL.MSD("SELECT * FROM PRESUN00");
          cStol1=Functions.GetNazST(VSTOL1.Text.Trim());
          foreach (DataRow row in dataTable.Rows)
          {
            if (Convert.ToDecimal(row["PRMNOZ"]) > 0)
            {
              // Text values have single quotes doubled so they stay valid SQL literals; numbers
              // get dot separators.
              Functions.gSQL.MSQ("INSERT INTO " + cStol2 + " (DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,DAKO,PREDAJ,STOL,PSTOL,CPRESUN,KODKL,MENO) VALUES (" +
                             TXTDAT + "," +
                             CASS + "," +
                             "'" + row["TOSK"].ToString().Trim().Replace("'", "''") + "'," +
                             "'" + row["KOD"].ToString().Trim().Replace("'", "''") + "'," +
                             "'" + row["NAZOV"].ToString().Trim().Replace("'", "''") + "'," +
                             row["PRMNOZ"].ToString().Replace(",", ".") + "," +
                             row["DAKO"].ToString().Replace(",", ".") + "," +
                             row["PREDAJ"].ToString().Replace(",", ".") + "," +
                             "'" + VSTOL2.Text.Trim().Replace("'", "''") + "'," +
                             "'" + VSTOL1.Text.Trim().Replace("'", "''") + "'," +
                             CASS + "," +
                             "'" + Functions.gCPC.Replace("'", "''") + "'," +
                             "'" + Functions.gMenoC.Replace("'", "''") + "'" +
                             ")");
              var cID = row["ID"].ToString().Trim();
              // Rows are matched back to the source by ID, which PRESUN00 copied from the source
              // table.
              if (Convert.ToDecimal(row["MNOZ"]) == Convert.ToDecimal(row["PRMNOZ"]))
              {
                Functions.gSQL.MSQ("DELETE FROM " + cStol1 + " WHERE ID=" + cID);
              }
              else
              {
                nMNOZN = Convert.ToDecimal(row["MNOZ"])-Convert.ToDecimal(row["PRMNOZ"]);
                // The reduced source row also records the destination in PSTOL and the move time.
                Functions.gSQL.MSQ("UPDATE " + cStol1 + " SET MNOZ=" + nMNOZN.ToString().Replace( ",", ".") + ",PSTOL='" + VSTOL2.Text.Trim().Replace("'", "''") + "',CPRESUN=" + CASS + " WHERE ID=" + cID);
              }
            }
          }
          Functions.gSQL.MSQ("DROP TABLE PRESUN00");
          string cNazStol=cStol2;
          nSumaS = Functions.SumaStolu(cNazStol);
          // Takes the table name from index 5 on, then splits off a letter and a two-digit number,
          // the same ZOZGS key used in PresunAll.
          string cKod = cNazStol.Substring(5).Trim();
          string cNazChar = cKod.Substring(0,1);
          string cNazNum = cKod.Substring(1,2);
          int nNazNum = Convert.ToInt16(cNazNum);
          Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=" + nSumaS.ToString("F2").Replace(",", ".") + " WHERE NAZCHAR='" + cNazChar + "' AND NAZNUM=" + nNazNum.ToString().Trim());
          // The same recomputation is repeated for the source table, whose total dropped by the
          // moved amount.
          cNazStol=cStol1;
          nSumaS = Functions.SumaStolu(cNazStol);
          cKod = cNazStol.Substring(5).Trim();
          cNazChar = cKod.Substring(0, 1);
          cNazNum = cKod.Substring(1,2);
          nNazNum = Convert.ToInt16(cNazNum);
          Functions.gSQL.MSQ("UPDATE ZOZGS SET SUMA=" + nSumaS.ToString("F2").Replace(",", ".") + " WHERE NAZCHAR='" + cNazChar + "' AND NAZNUM=" + nNazNum.ToString().Trim());
          Functions.InfoBox("Presun..", "Presun ukonceny.");
          Close();
        }
        private void PBKO_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Column indexes follow the field order set in ZalPresun: IDPR, ID, NAZOV, MNOZ, PREDAJ,
        /// TOSK, KOD, DAKO, PRMNOZ. Index 8 is the marked quantity, which is highlighted.
        /// </summary>
        private void NacitajPresun(string cStol)
        {
          B1.ItemsSource = Functions.gSQL.MSD("SELECT * FROM PRESUN00").DefaultView;

          Functions.SetHeader(B1);
          B1.Columns[0].Header = "Id";
          B1.Columns[0].Width = 50;
          B1.Columns[1].Header = "Id pol";
          B1.Columns[1].Width = 50;
          B1.Columns[2].Header = "NAZOV";
          B1.Columns[2].Width = 190;
          B1.Columns[3].Header = "Mnoz";
          B1.Columns[3].Width = 50;
          B1.Columns[4].Header = "Cena";
          B1.Columns[4].Width = 50;
          B1.Columns[5].Header = "Skup";
          B1.Columns[5].Width = 40;
          B1.Columns[6].Header = "Kod";
          B1.Columns[6].Width = 40;
          B1.Columns[7].Header = "DaKo";
          B1.Columns[7].Width = 70;
          B1.Columns[8].Header = "Presun";
          B1.Columns[8].Width = 80;
          System.Windows.Style cellStyle;
          // Reuses a cell style the column already has, or starts a new one, and then adds colour
          // and weight setters.
          if (B1.Columns[8].CellStyle == null)
          {
            cellStyle = new System.Windows.Style(typeof(DataGridCell));
          }
          else
          {
            cellStyle = B1.Columns[8].CellStyle;
          }
          cellStyle.Setters.Add(new System.Windows.Setter(DataGridCell.BackgroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightBlue)));
          cellStyle.Setters.Add(new System.Windows.Setter(DataGridCell.ForegroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red)));
          cellStyle.Setters.Add(new System.Windows.Setter(DataGridCell.FontWeightProperty, System.Windows.FontWeights.Bold));
          B1.Columns[8].CellStyle = cellStyle;
        }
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
          if (e.PropertyType == typeof(Int32))
          {
            column = e.Column as DataGridTextColumn;
            if (column != null)
            {
                column.Binding.StringFormat = "F0";
            }
          }
          if (e.PropertyType == typeof(Double))
          {
            column = e.Column as DataGridTextColumn;
            if (column != null)
            {
              column.Binding.StringFormat = "{0,10:F2}";
              column.HeaderStyle = Functions.SetHeader2Center();
              column.Width = 70;
            }
          }
          if (e.PropertyType == typeof(Decimal))
          {
            column = e.Column as DataGridTextColumn;
            if (column != null)
            {
                column.Binding.StringFormat = "{0,10:F2}";
                column.HeaderStyle = Functions.SetHeader2Center();
                column.Width = 70;
            }
          }
          // A column headed "Presun" also gets a light blue background.
          if (e.Column.Header.ToString() == "Presun" )
          {
            e.Column.CellStyle = new System.Windows.Style(typeof(DataGridCell));
            e.Column.CellStyle.Setters.Add(new System.Windows.Setter(DataGridCell.BackgroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightBlue)));

          }
        }
        /// <summary>
        /// The field order here fixes the column indexes that NacitajPresun depends on.
        /// </summary>
        private void ZalPresun(string cNaz)
        {
          DataTable dataTable = Functions.GetStructTable();
          Functions.Faadd(dataTable, "IDPR", "N", 6, 0);
          Functions.Faadd(dataTable, "ID", "N", 6, 0);
          Functions.Faadd(dataTable, "NAZOV", "C", 50, 0);
          Functions.Faadd(dataTable, "MNOZ", "N", 10, 2);
          Functions.Faadd(dataTable, "PREDAJ", "N", 10, 2);
          Functions.Faadd(dataTable, "TOSK", "C", 4, 0);
          Functions.Faadd(dataTable, "KOD", "C", 15, 0);
          Functions.Faadd(dataTable, "DAKO", "N", 6, 2);
          Functions.Faadd(dataTable, "PRMNOZ", "N", 5, 2);
          Functions.gSQL.ZalTab(cNaz,dataTable,true);
        }
        /// <summary>
        /// Accepts digits and a single dot; a second dot is rejected because the text already
        /// contains one. Only the last character of the input is checked.
        /// </summary>
        private void MNOZ_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            bool lOk = false;
            if (e.Text == ".")
            {
                if (!((TextBox)sender).Text.Contains("."))
                {
                    lOk = true;
                }
            }
            if (!(Char.IsDigit(e.Text, e.Text.Length - 1) | lOk))
                {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Closes without moving; PRESUN00 stays until the next source pick or per-item move drops
        /// it.
        /// </summary>
        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
          Close();
        }
    }
}
