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
	    /// Holds the table read by PBTE. It stays null until then, and PBOK does nothing while it
	    /// is null.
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
        /// "Ano" answer. Text columns are quoted with doubled single quotes. NAZNUM, POZX, POZY,
        /// SIRKA and VYSKA go in unquoted as numbers, and SUMA always starts at 0. The table groups
        /// (ZOZGSPOP) are rebuilt from the imported rows.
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
                 lc_Sql = "INSERT INTO ZOZGS (DATUM,CAS,NAZITEM,DRUH,NAZCHAR,NAZNUM,POZX,POZY,SIRKA,VYSKA,SUMA,POPIS) VALUES ('" 
                 +  row["DATUM"].ToString().Trim().Replace("'", "''") + "','" + row["CAS"].ToString().Trim().Replace("'", "''") + "','" + row["NAZITEM"].ToString().Trim().Replace("'", "''") + "','"
                 +  row["DRUH"].ToString().Trim().Replace("'", "''") + "','" + row["NAZCHAR"].ToString().Trim().Replace("'", "''") + "',"
                 +  row["NAZNUM"].ToString() +"," 
                 +  row["POZX"].ToString()+"," 
                 +  row["POZY"].ToString()+"," 
                 +  row["SIRKA"].ToString()+"," + row["VYSKA"].ToString() + ",0,'" + row["POPIS"].ToString().Trim().Replace("'", "''") + "')";
                 Functions.gSQL.MSQ(lc_Sql);
                PB1.Value++;
                Functions.DoEvents();
            }
            Functions.ZalZozGSPop();
        }

        /// <summary>
        /// The schema file is read before the data so that ReadXml fills typed columns. DTDs are
        /// refused and no external resources are resolved. A read failure shows a message and
        /// leaves the grid unchanged.
        /// </summary>
        private void PBTE_Click(object sender, RoutedEventArgs e)
        {
            oDT = new DataTable("XMLFILE");
            XmlReaderSettings oSettings = new XmlReaderSettings();
            oSettings.DtdProcessing = DtdProcessing.Prohibit;
            oSettings.XmlResolver = null;
            try
            {
                using (XmlReader oReader = XmlReader.Create(this.StructName.Text.Trim(), oSettings))
                {
                    oDT.ReadXmlSchema(oReader);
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
                    oDT.ReadXml(oReader);
                }
            }
            catch
            {
                MessageBox.Show("Nesprávny sobor s obsahom tabuľky.");
                return;
            }
            B1.ItemsSource = oDT.DefaultView;
        }

    }
}
