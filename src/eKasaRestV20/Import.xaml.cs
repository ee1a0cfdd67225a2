/*
 * Imports two tab- or semicolon-separated text files into local tables: a goods-group file into
 * TSK and a goods file into TOVAR. Window_Loaded prepares the tables and the separator choice.
 * PBSF picks a file and fills the preview. PBOT and PBOK then read the path from FileName, so a
 * file must be chosen or typed first. Each import drops and recreates its target table before
 * inserting, so every run replaces the previous contents. Goods rows are first checked by
 * Test_Tov, then staged in TTMP, then copied into TOVAR.
 */
namespace eKasaRestV20
{
    using System;
    using System.Windows;
    using System.IO;
    using System.Data;
    using System.Globalization;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using System.Windows.Threading;

    public partial class Import : Window
    {
        public Import()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
             // InitAccgSQL runs before any gSQL call here, and TOVAR and TSK are created only when
             // IsTable reports them missing, so opening the window keeps existing data.
             eKasaRestV20.Functions.InitAccgSQL();
            if (!Functions.gSQL.IsTable("TOVAR")) Functions.gSQL.ZalTab("TOVAR", Functions.StructTovar(), true);
            if (!Functions.gSQL.IsTable("TSK")) Functions.gSQL.ZalTab("TSK", Functions.StructTSK(), true);
            // The items are plain strings, so SelectedValue is the item text itself. The import
            // methods trim it and compare it with ";", so " ; " selects ';' and "Tab" selects
            // '\t'.
            CBSEP.Items.Add("Tab");
            CBSEP.Items.Add(" ; ");
            CBSEP.SelectedIndex = 0;
        }

        private void PBSF_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oFileDialog = new OpenFileDialog();
            oFileDialog.Filter = "TXT File (.TXT)|*.TXT";
            if (oFileDialog.ShowDialog() == true)
            {
                this.FileName.Text = oFileDialog.FileName;
                // The preview uses the same Encoding.Default as the StreamReader imports, so
                // characters appear as they will be read.
                CSOURCE.Text = File.ReadAllText(oFileDialog.FileName, System.Text.Encoding.Default);
            }
        }

        private void PBOT_Click(object sender, RoutedEventArgs e)
        {
            string gc_file = FileName.Text.Trim();
            if (gc_file == string.Empty)
            {
                MessageBox.Show("Zle meno suboru.");
                return;
            }
            if (!File.Exists(gc_file))
            {
                MessageBox.Show("Subor sa nenasiel");
                return;
            }
            // The upper-cased full path, folder names included, is passed to AT with "TSK", and a
            // result of 0 refuses the file.
            if (Functions.AT("TSK", gc_file.ToUpper()) == 0)
            {
                MessageBox.Show("Nespravny subor.");
                return;
            }
            char sep = '\t';
            if (CBSEP.SelectedValue.ToString().Trim() == ";") sep = ';';
            // Dropping and recreating TSK means the file replaces every existing group rather than
            // merging with them.
            if (Functions.gSQL.IsTable("TSK")) Functions.gSQL.MSQ("DROP TABLE TSK");
            Functions.gSQL.ZalTab("TSK", Functions.StructTSK(), true);
            int li_pocet = File.ReadAllLines(gc_file).Length;
            PB1.Maximum = li_pocet;
            PB1.Value = 0;
            StreamReader sr = new StreamReader(gc_file, System.Text.Encoding.Default);
            string ls_riadok;
            while (sr.Peek() > -1)
            {

                ls_riadok = sr.ReadLine();
                if (ls_riadok != null)
                {
                    string[] la_line = ls_riadok.Split(sep);
                    // Lines with fewer than two fields, such as blank lines, are skipped, and
                    // fields after the second are ignored. For "01;Polievky" with ';' the insert
                    // gets KOD '01' and NAZOV 'Polievky', and NADISP is always 'A'.
                    if (la_line.Length > 1)
                    {
                        // Each text value is wrapped in single quotes with inner quotes doubled,
                        // so O'Neil becomes 'O''Neil' in the SQL literal.
                        string ls_KOD = "'" + la_line[0].Trim().Replace("'", "''") + "'";
                        string ls_NAZOV = "'" + la_line[1].Trim().Replace("'", "''") + "'";
                        string ls_sql = "INSERT INTO TSK (KOD,NAZOV,NADISP) VALUES (" + ls_KOD + "," + ls_NAZOV + ",'A')";
                        Functions.gSQL.MSQ(ls_sql);
                    }
                }
            }
            sr.Close();
            MessageBox.Show("Import skupin ukonceny.");
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            ImportTovarov();
        }
        /// <summary>
        /// Checks the whole file with Test_Tov before touching any table, then stages rows in TTMP,
        /// copies them into TOVAR and shows TOVAR in grid B1.
        /// </summary>
        private void ImportTovarov()
        {
            string gc_file = FileName.Text.Trim();
            if (gc_file == string.Empty) return;
            if (!File.Exists(gc_file)) return;
            //First test:
            string lc_ret = Test_Tov();
            // A non-empty result is shown in the preview instead of importing. A one-character
            // result, such as a lone "." line, is not longer than 1, so the import goes on.
            if (lc_ret.Trim().Length > 1)
            {
                CSOURCE.Text = lc_ret;
                Functions.DoEvents();
                return;
            }
            // This name check runs only after Test_Tov has already read the whole file.
            if (Functions.AT("TOV", gc_file.ToUpper()) == 0)
            {
                MessageBox.Show("Nespravny subor.");
                return;
            }
            if (Functions.gSQL.IsTable("TOVAR"))
            {
                // Only an exact "Nie" answer cancels, and any other answer drops TOVAR and
                // recreates it empty.
                if (Functions.TextBoxAN("Tovary....", "Položky tovarov budú vymazané a nahradené importovanými položkami. Pokračovať ?") == "Nie") return;
                Functions.gSQL.MSQ("DROP TABLE TOVAR");
                Functions.gSQL.ZalTab("TOVAR",Functions.StructTovar(), true);
            }
            char sep = '\t';
            if (CBSEP.SelectedValue.ToString().Trim() == ";") sep = ';';
            // TTMP gets the same structure as TOVAR, so the INSERT ... SELECT at the end can copy
            // it column for column.
            if (Functions.gSQL.IsTable("TTMP")) Functions.gSQL.MSQ("DROP TABLE TTMP");
            Functions.gSQL.ZalTab("TTMP", Functions.StructTovar(), true);
            int li_pocet = File.ReadAllLines(gc_file).Length;
            PB1.Maximum = li_pocet;
            PB1.Value = 0;
            StreamReader sr = new StreamReader(gc_file, System.Text.Encoding.Default);
            string ls_riadok;
            while (sr.Peek() > -1)
            {
                ls_riadok = sr.ReadLine();
                if (ls_riadok != null)
                {
                    string[] la_line = ls_riadok.Split(sep);
                    // A line needs at least four fields: group, code, name and price. Test_Tov has
                    // already stopped the import if any line was shorter, and a fifth field is not
                    // read.
                    if (la_line.Length > 3)
                    {
                        string ls_TOSK = "'" + la_line[0].Trim().Replace("'", "''") + "'";
                        string ls_KOD = "'" + la_line[1].Trim().Replace("'", "''") + "'";
                        string ls_NAZOV = "'" + la_line[2].Trim().Replace("'", "''") + "'";
                        // The price may use a dot or a comma. The comma becomes a dot, and the
                        // price is parsed and formatted with the invariant culture whatever the
                        // machine's culture, so "1,5" becomes "1.5", then 1.5m, then "1.50".
                        decimal ln_PRED = Convert.ToDecimal(la_line[3].Trim().Replace(",", "."), CultureInfo.InvariantCulture);
                        string ls_PRED = ln_PRED.ToString("F2", CultureInfo.InvariantCulture);
                        // DAKO is written as the constant 1.2 for every row.
                        string ls_DPH = "1.2";
                        string ls_sql = "INSERT INTO TTMP (TOSK,KOD,NAZOV,PREDAJ,DAKO,NADISP) VALUES ("
                                    + ls_TOSK + "," + ls_KOD + "," + ls_NAZOV + "," + ls_PRED + ","+ ls_DPH+",'A')";
                        Functions.gSQL.MSQ(ls_sql);
                    }
                    
                }
                // The bar advances once per line read, skipped lines included, so it ends at the
                // line count set in PB1.Maximum.
                PB1.Value++;
                Functions.DoEvents();
            }
            sr.Close();
            // INSERT without a column list fills TOVAR's columns by position, so this SELECT order
            // must match TOVAR's column order. ORDER BY sorts the copy by group, then by code.
            Functions.gSQL.MSQ("INSERT INTO TOVAR SELECT TOSK,KOD,NAZOV,PREDAJ,DAKO,NADISP FROM TTMP ORDER BY TOSK,KOD");
            B1.ItemsSource = Functions.gSQL.MSD("SELECT * FROM TOVAR").DefaultView;
            Functions.DoEvents();
            return;
        }
        /// <summary>
        /// Returns every line with three or fewer fields, separated by newlines. An empty string
        /// means all lines passed. The file is read twice, the first time only to size the progress
        /// bar.
        /// </summary>
        private string Test_Tov()
        {
            string gc_file = FileName.Text.Trim();
            char sep = '\t';
            string lcret = "";
            if (CBSEP.SelectedValue.ToString().Trim() == ";") sep = ';';
            // The preview is cleared first, so a failing result replaces it and a passing run
            // leaves it empty.
            CSOURCE.Text = "";
            Functions.DoEvents();
            int li_pocet = File.ReadAllLines(gc_file).Length;
            PB1.Maximum = li_pocet;
            PB1.Value = 0;
            StreamReader sr = new StreamReader(gc_file, System.Text.Encoding.Default);
            string ls_riadok;
            while (sr.Peek() > -1)
            {
                ls_riadok = sr.ReadLine();
                if (ls_riadok != null)
                {
                    string[] la_line = ls_riadok.Split(sep);
                    // Three fields or fewer counts as short: "01;02;Cesnakova" is collected, and a
                    // blank line adds only a newline.
                    if (la_line.Length <= 3) lcret = lcret + ls_riadok + Environment.NewLine;      
                }
                PB1.Value++;
                Functions.DoEvents(); 
            }
            sr.Close();
            // Trim removes the trailing newline, so a file whose only short lines are blank
            // returns an empty string.
            return lcret.Trim();
        }

        /// <summary>
        /// Builds an empty IMPORT table with the text columns PKOD, TOSK, KOD and NAZOV and a
        /// decimal CENA column, and fills no rows.
        /// </summary>
        private DataTable InitDataTable()
        {
            DataTable oDT;

            oDT = new DataTable("IMPORT");
            oDT.Columns.Add(new DataColumn("PKOD", typeof(string)));
            oDT.Columns.Add(new DataColumn("TOSK", typeof(string)));
            oDT.Columns.Add(new DataColumn("KOD", typeof(string)));
            oDT.Columns.Add(new DataColumn("NAZOV", typeof(string)));
            oDT.Columns.Add(new DataColumn("CENA", typeof(decimal)));
            return oDT;

        }

        private void PBHE_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog makes the help window modal, so this window waits until it is closed.
            ImportNavod w = new ImportNavod();
            w.ShowDialog();
        }

    }
      
}
