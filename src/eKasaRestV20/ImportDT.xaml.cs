/*
 * Replaces the printer list in DTSETUP with rows read from a text file. The user picks a file and
 * sees its content, chooses Tab or semicolon as the separator, and confirms. Each line with at
 * least three fields then becomes one DTSETUP row holding the name, the port and the TLTOSK value.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for ImportDT.xaml
    /// </summary>
    public partial class ImportDT : Window
    {
        public ImportDT()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // DTSETUP is created on load if it is missing, using the structure from
            // Functions.StructDT, the same one the import uses when it recreates the table.
            if (Functions.gSQL.IsTable("DTSETUP") == false)
            {
                Functions.gSQL.ZalTab("DTSETUP", Functions.StructDT(), true);
            }
            // The second item has spaces around the semicolon. PBOT_Click trims the selection, so
            // " ; " maps to ';', while "Tab" keeps the default '\t'.
            this.CBSEP.Items.Add("Tab");
            this.CBSEP.Items.Add(" ; ");
            this.CBSEP.SelectedIndex = 0;
        }

        private void PBSF_Click(object sender, RoutedEventArgs e)
        {
            // Create OpenFileDialog 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.Filter = "TXT File (.TXT)|*.TXT";
	
            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result;
            result = dlg.ShowDialog();

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                // Open document 
                this.FileName.Text = dlg.FileName;
                // The preview reads the file with Encoding.Default, the same encoding the import
                // uses, so the text shown matches what gets stored.
                this.CSOURCE.Text = File.ReadAllText(dlg.FileName, Encoding.Default);
            }

        }

        private void PBOT_Click(object sender, RoutedEventArgs e)
        {
            string cNASUB = this.FileName.Text.Trim();
            char cSep = '\t';
            StreamReader SR;
            string cRec;
            string[] cPole;
            string cNAZ;
            string cPT;
            string cTS;
            string cPtSql;

            if (this.CBSEP.SelectedValue.ToString().Trim() == ";") cSep = ';';


            if (cNASUB == string.Empty)
            {
                MessageBox.Show("Zle meno suboru.");
                return;
            }

            if (File.Exists(cNASUB) == false)
            {
                MessageBox.Show("Subor sa nenasiel");
                return;
            }

            // Only the answer "Ano" goes on. Any other answer leaves DTSETUP untouched.
            if (Functions.TextBoxAN("Import..", "Obsah súboru tlače objednávok bude vymazaný a nahradený z importu. Pokračovať?") != "Ano")
            {
                return;
            }

            // The table is dropped and recreated rather than emptied, so every existing printer
            // row is lost before the import starts.
            if (Functions.gSQL.IsTable("DTSETUP"))
            {
                Functions.gSQL.MSQ("DROP TABLE DTSETUP");
            }
            Functions.gSQL.ZalTab("DTSETUP", Functions.StructDT(), true);

            // The file is read once here only to count lines for PB1.Maximum. The loop below then
            // reads it again line by line.
            int n = File.ReadAllLines(cNASUB).Length;
            PB1.Maximum = n;
            PB1.Value = 0;
            SR = new StreamReader(cNASUB, Encoding.Default);
            while (SR.Peek() > -1)
            {
                cRec = SR.ReadLine();
                if (cRec == null)
                {
                    continue;
                }
                cPole = cRec.Split(cSep);
                // Lines with fewer than three fields are skipped, and fields after the third are
                // ignored. For example, with Tab, "Bar\tCOM1\t5,6" gives NAZOV 'Bar', PORT 'COM1'
                // and TLTOSK '5,6'.
                if (cPole.Length < 3)
                {
                    continue;
                }
                // Each field is trimmed and its single quotes are doubled before it is wrapped in
                // quotes, so Pub's goes into the SQL as 'Pub''s'.
                cNAZ = "'" + cPole[0].Trim().Replace("'", "''") + "'";
                cPT = "'" + cPole[1].Trim().Replace("'", "''") + "'";
                cTS = "'" + cPole[2].Trim().Replace("'", "''") + "'";

                cPtSql = "INSERT INTO DTSETUP (NAZOV,PORT,TLTOSK) VALUES (" + cNAZ + "," + cPT + "," + cTS + ")";
                Functions.gSQL.MSQ(cPtSql);
            }
            MessageBox.Show("Import ukonceny.");
        }


    }




}
