/*
 * Lets the user pick a delimited text file, preview it, and replace the ZOZGS table with rows
 * parsed from it. Window_Loaded fills the separator choice and calls Functions.InitAccgSQL before
 * PBOT_Click uses Functions.gSQL. PBOT_Click checks the path and asks for confirmation, then drops
 * and recreates ZOZGS. It inserts one row per line that has enough fields, advancing the progress
 * bar for each line. It then calls Functions.ZalZozGSPop and closes the window.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32;

namespace eKasaRestV20
{
    public partial class ImportZOZGS:Window
    {
        public ImportZOZGS() { InitializeComponent(); }
        private void Window_Loaded(object sender,RoutedEventArgs e)
        {
            CBSEP.Items.Add("Tab");
            // The padded entry trims to exactly ";" in PBOT_Click, which is how the semicolon
            // separator gets chosen; any other selection leaves tab.
            CBSEP.Items.Add(" ; ");
            CBSEP.SelectedIndex=0;
            Functions.InitAccgSQL();
        }
        private void PBSF_Click(object sender,RoutedEventArgs e)
        {
            var dlg=new OpenFileDialog();
            dlg.Filter="TXT File (.TXT)|*.TXT";
            var result=dlg.ShowDialog();
            if (result==true) {
                FileName.Text=dlg.FileName;
                // The preview uses Encoding.Default, the same encoding the import loop reads with,
                // so both decode the file alike.
                CSOURCE.Text=File.ReadAllText(dlg.FileName,Encoding.Default);
            }
        }
        /// <summary>
        /// Returns the text unchanged when it parses as an invariant-culture float, so it can go
        /// into the INSERT as a bare numeric literal; otherwise returns the SQL keyword NULL.
        /// Example: "12.5" stays 12.5, while "12,5" (no thousands flag) and "" both become NULL.
        /// </summary>
        private static string Cislo(string hodnota)
        {
            double cislo;
            if (double.TryParse(hodnota,NumberStyles.Float,CultureInfo.InvariantCulture,out cislo)) {
                return hodnota;
            }
            return "NULL";
        }
        private void PBOT_Click(object sender,RoutedEventArgs e)
        {
            var cSubor=FileName.Text.Trim();
            char sep='\t';
            if (CBSEP.SelectedValue.ToString().Trim()==";") {
                sep=';';
            }
            if (cSubor==string.Empty) {
                MessageBox.Show("Zle meno suboru.");
                return;
            }
            if (!File.Exists(cSubor)) {
                MessageBox.Show("Subor sa nenasiel");
                return;
            }
            if (Functions.AT("ZOZGS",cSubor.ToUpper())==0) {
                MessageBox.Show("Nespravny subor.");
                return;
            }
            if (Functions.TextBoxAN("Import stolov..","Súčasný zoznam stolov bude vymazaný a nahradený zoznamom zo súboru. Pokračovať?")!="Ano") {
                return;
            }
            // The old table is dropped before the first line is read, so its previous rows are
            // gone before any insert runs.
            if (Functions.gSQL.IsTable("ZOZGS")) {
                Functions.gSQL.MSQ("DROP TABLE ZOZGS");
            }
            Functions.gSQL.ZalTab("ZOZGS",Functions.StructZozGS(),true);
            // The file is read once in full only to count its lines; the loop below advances the
            // bar for every line, skipped ones included, so the bar ends at its maximum.
            var nPocet=File.ReadAllLines(cSubor).Length;
            PB1.Maximum=nPocet;
            PB1.Value=0;
            var myFile=new StreamReader(cSubor,Encoding.Default);
            while (myFile.Peek()>-1) {
                var cRiadok=myFile.ReadLine();
                if (cRiadok!=null) {
                    var aPole=cRiadok.Split(sep);
                    // Lines with fewer than eight fields (up to VYSKA) are skipped.
                    if (aPole.Length>7) {
                        // Text fields are quoted with embedded apostrophes doubled, e.g. O'Brien
                        // becomes 'O''Brien'.
                        var q_1="'"+aPole[0].Trim().Replace("'","''")+"'";
                        var q_2="'"+aPole[1].Trim().Replace("'","''")+"'";
                        var q_3="'"+aPole[2].Trim().Replace("'","''")+"'";
                        var q_4=Cislo(aPole[3].Trim());
                        var q_5=Cislo(aPole[4].Trim());
                        var q_6=Cislo(aPole[5].Trim());
                        var q_7=Cislo(aPole[6].Trim());
                        var q_8=Cislo(aPole[7].Trim());
                        string q_9;
                        // The ninth field is optional: a line with exactly eight fields throws on
                        // aPole[8] and POPIS gets an empty string.
                        try {
                            q_9="'"+aPole[8].Trim().Replace("'","''")+"'";
                        }
                        catch {
                            q_9="''";
                        }
                        var cPRIKAZ="INSERT INTO ZOZGS (NAZITEM,DRUH,NAZCHAR,NAZNUM,POZX,POZY,SIRKA,VYSKA,POPIS) VALUES ("+q_1+","+q_2+","+q_3+","+q_4+","+q_5+","+q_6+","+q_7+","+q_8+","+q_9+")";
                        Functions.gSQL.MSQ(cPRIKAZ);
                    }
                }
                PB1.Value=PB1.Value+1;
                Functions.DoEvents();
            }
            Functions.ZalZozGSPop();
            MessageBox.Show("Import stolov ukonceny.");
            Close();
        }
    }
}
