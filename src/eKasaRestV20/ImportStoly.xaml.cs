namespace eKasaRestV20
{
    using System;
    using System.Windows;
    using System.IO;
    using System.Data;
    using System.Xml;
    using Microsoft.Win32;

    public partial class ImportStoly : Window
    {
	    /// <summary>
	    /// Holds the table last read in full by PBTE. It stays null until then, and PBOK does
	    /// nothing while it is null.
	    /// </summary>
	    protected DataTable oDT;

        public ImportStoly()
        {
            InitializeComponent();
        }

	    private void Window_Loaded(object sender, RoutedEventArgs e)
	    {
            eKasaRestV20.Functions.InitAccgSQL();
        }

        private void PBSF_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oFileDialog = new OpenFileDialog();
            oFileDialog.Filter = "XML File (.XMLT)|*.XML";
            if (oFileDialog.ShowDialog() == true)
            {
                this.FileName.Text = oFileDialog.FileName;
            }
        }
        private void PBSS_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oFileDialog = new OpenFileDialog();
            oFileDialog.Filter = "XML File (.XMLT)|*.XML";
            if (oFileDialog.ShowDialog() == true)
            {
                this.StructName.Text = oFileDialog.FileName;
            }
        }

        /// <summary>
        /// Replaces the table list in ZOZGS with the loaded rows, and continues only on an exact
        /// "Ano" answer. The values go in as parameters with their types from the file (text
        /// trimmed), and SUMA always starts at 0. The table groups (ZOZGSPOP) are rebuilt from the
        /// imported rows.
        /// </summary>
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string lc_Sql;
            if (oDT == null) return;
            if (Functions.TextBoxAN("Import stolov..","Súčasný zoznam stolov bude vymananý a nahradený importovaným.") != "Ano") return;
            if (Functions.gSQL.IsTable("ZOZGS")) Functions.gSQL.MSQ("DROP TABLE ZOZGS");
            Functions.gSQL.ZalTab("ZOZGS",Functions.StructZozGS(), true);
            PB1.Maximum = oDT.Rows.Count;
            PB1.Value = 0;
	        foreach (DataRow row in oDT.Rows)
	        {
                 lc_Sql = "INSERT INTO ZOZGS (DATUM,CAS,NAZITEM,DRUH,NAZCHAR,NAZNUM,POZX,POZY,SIRKA,VYSKA,SUMA,POPIS) VALUES (?,?,?,?,?,?,?,?,?,?,0,?)";
                 Functions.gSQL.ExecuteP(lc_Sql, row["DATUM"], row["CAS"].ToString().Trim(), row["NAZITEM"].ToString().Trim(),
                     row["DRUH"].ToString().Trim(), row["NAZCHAR"].ToString().Trim(),
                     row["NAZNUM"], row["POZX"], row["POZY"], row["SIRKA"], row["VYSKA"], row["POPIS"].ToString().Trim());
                PB1.Value++;
                Functions.DoEvents();
            }
            Functions.ZalZozGSPop();
        }

        /// <summary>
        /// The schema file is read before the data so that ReadXml fills typed columns. DTDs are
        /// refused and no external resources are resolved. A read failure shows a message and
        /// leaves the grid and the table for PBOK unchanged.
        /// </summary>
        private void PBTE_Click(object sender, RoutedEventArgs e)
        {
            DataTable oTab = new DataTable("XMLFILE");
            XmlReaderSettings oSettings = new XmlReaderSettings();
            oSettings.DtdProcessing = DtdProcessing.Prohibit;
            oSettings.XmlResolver = null;
            try
            {
                using (XmlReader oReader = XmlReader.Create(this.StructName.Text.Trim(), oSettings))
                {
                    oTab.ReadXmlSchema(oReader);
                }
            }
            catch
            {
                MessageBox.Show("Nesprávny sobor so štruktúrou tabuľky.");
                return;
            }
            try
            {
                using (XmlReader oReader = XmlReader.Create(this.FileName.Text.Trim(), oSettings))
                {
                    oTab.ReadXml(oReader);
                }
            }
            catch
            {
                MessageBox.Show("Nesprávny sobor s obsahom tabuľky.");
                return;
            }
            oDT = oTab;
            B1.ItemsSource = oDT.DefaultView;
        }

    }
}
