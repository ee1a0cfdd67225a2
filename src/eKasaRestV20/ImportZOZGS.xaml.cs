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
                CSOURCE.Text=File.ReadAllText(dlg.FileName,Encoding.Default);
            }
        }
        /// <summary>
        /// Keeps the text as it is when it parses as an invariant-culture number, because it goes
        /// into the SQL unquoted; "12.5" passes, while "12,5" or blank becomes NULL.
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
            var cfiles=FileName.Text.Trim();
            char sep=Convert.ToChar('\t');
            // The second separator item is " ; ", so it is compared after trimming.
            if (CBSEP.SelectedValue.ToString().Trim()==";") {
                sep=Convert.ToChar(";");
            }
            if (cfiles==string.Empty) {
                MessageBox.Show("Zle meno suboru.");
                return;
            }
            if (!File.Exists(cfiles)) {
                MessageBox.Show("Subor sa nenasiel");
                return;
            }
            if (Functions.AT("ZOZGS",cfiles.ToUpper())==0) {
                MessageBox.Show("Nespravny subor.");
                return;
            }
            // The existing ZOZGS table is dropped and recreated before any line is read, so only a
            // confirmed "Ano" may continue.
            if (Functions.TextBoxAN("Import stolov..","Súčasný zoznam stolov bude vymazaný a nahradený zoznamom zo súboru. Pokračovať?")!="Ano") {
                return;
            }
            if (Functions.gSQL.IsTable("ZOZGS")) {
                Functions.gSQL.MSQ("DROP TABLE ZOZGS");
            }
            Functions.gSQL.ZalTab("ZOZGS",Functions.StructZozGS(),true);
            // The file is read twice: once here only to count lines for the progress bar, which
            // advances on every line, skipped ones included.
            var num=File.ReadAllLines(cfiles).Length;
            PB1.Maximum=num;
            PB1.Value=0;
            var myFile=new StreamReader(cfiles,Encoding.Default);
            while (myFile.Peek()>-1) {
                var nline=myFile.ReadLine();
                if (nline!=null) {
                    var asep=nline.Split(sep);
                    // Lines with fewer than eight fields (up to VYSKA) are skipped.
                    if (asep.Length>7) {
                        // Single quotes are doubled so the text stays a valid SQL literal.
                        var q_1="'"+asep[ArrayHelper.FirstIndex(asep)-1].Trim().Replace("'","''")+"'";
                        var q_2="'"+asep[(ArrayHelper.FirstIndex(asep)+1)-1].Trim().Replace("'","''")+"'";
                        var q_3="'"+asep[(ArrayHelper.FirstIndex(asep)+2)-1].Trim().Replace("'","''")+"'";
                        var q_4=Cislo(asep[(ArrayHelper.FirstIndex(asep)+3)-1].Trim());
                        var q_5=Cislo(asep[(ArrayHelper.FirstIndex(asep)+4)-1].Trim());
                        var q_6=Cislo(asep[(ArrayHelper.FirstIndex(asep)+5)-1].Trim());
                        var q_7=Cislo(asep[(ArrayHelper.FirstIndex(asep)+6)-1].Trim());
                        var q_8=Cislo(asep[(ArrayHelper.FirstIndex(asep)+7)-1].Trim());
                        string q_9;
                        // A missing ninth field (POPIS) is stored as an empty string.
                        try {
                            q_9="'"+asep[(ArrayHelper.FirstIndex(asep)+8)-1].Trim().Replace("'","''")+"'";
                        }
                        catch {
                            q_9="''";
                        }
                        var cqw="INSERT INTO ZOZGS (NAZITEM,DRUH,NAZCHAR,NAZNUM,POZX,POZY,SIRKA,VYSKA,POPIS) "+"VALUES ("+q_1+","+q_2+","+q_3+","+q_4+","+q_5+","+q_6+","+q_7+","+q_8+","+q_9+")";
                        Functions.gSQL.MSQ(cqw);
                    }
                }
                PB1.Value=PB1.Value+1;
                // Lets the window repaint the progress bar during the loop.
                Functions.DoEvents();
            }
            Functions.ZalZozGSPop();
            MessageBox.Show("Import stolov ukonceny.");
            Close();
        }
    }
}
