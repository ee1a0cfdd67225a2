/*
 * Lets the user write a note for each order printer, then prints all order items of PREDAJ plus
 * Functions.gCPC through Functions.TlacObjAll. The notes are stored in OBJPOZ, one row per DTSETUP
 * printer name. The table is built on first load, one TextBox per row is added to POZ, and
 * printing writes the boxes back before calling TlacObjAll. The window size is read from the ini
 * section TLOBJVST when the window is constructed and written back on closing if it changed.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for TlObjVST.xaml
    /// </summary>
    public partial class TlObjVST : Window
    {
        protected bool lSizeChange;
        public TlObjVST()
        {
            InitializeComponent();

            // Stored sizes default to "0" and only positive values are applied, so a missing entry
            // keeps the XAML size. The values are parsed with the current culture, the same one
            // used to write them.
            decimal dh = Convert.ToDecimal(Functions.oIni.GetString("TLOBJVST", "HEIGHT", "0"));
            decimal dw = Convert.ToDecimal(Functions.oIni.GetString("TLOBJVST", "WIDTH", "0"));
            if (dh > 0)
            {
                this.Height = Convert.ToDouble(dh);
            }
            if (dw > 0)
            {
                this.Width = Convert.ToDouble(dw);
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataTable DTDT = Functions.gSQL.MSD("SELECT NAZOV FROM DTSETUP ORDER BY ID");
            // The title comes from Functions.gMessage, set by the caller, and is passed on to
            // TlacObjAll when printing.
            this.Title = Functions.gMessage;
            this.B1.ItemsSource = Functions.gSQL.MSD("SELECT TOSK,KOD,NAZOV,MNOZ FROM PREDAJ" + Functions.gCPC + " ORDER BY TOSK,KOD").DefaultView;
            Functions.SetHeader(this.B1);
            this.B1.Columns[0].Header = " Tsk";
            this.B1.Columns[0].Width = 35;
            this.B1.Columns[1].Header = " Kod";
            this.B1.Columns[1].Width = 35;
            this.B1.Columns[2].Header = " Nazov";
            this.B1.Columns[2].Width = 140;
            this.B1.Columns[3].Header = " Mnoz";
            this.B1.Columns[3].Width = 35;
            // OBJPOZ is built only when it is missing. TLOBJSetup drops it after a save or delete,
            // so here it is rebuilt from the printer names in DTSETUP, in ID order.
            if (Functions.gSQL.IsTable("OBJPOZ") == false)
            {
                Functions.gSQL.ZalTab("OBJPOZ", Functions.StructObjPoz(), true);
                foreach (DataRow DR in DTDT.Rows)
                {
                    Functions.gSQL.MSQ("INSERT INTO OBJPOZ (NAZOV) VALUES ('" + DR["NAZOV"].ToString().Trim().Replace("'", "''") + "')");
                }
            }
            SetupPOZ();
        }

        private void SetupPOZ()
        {
            DataTable DT = Functions.gSQL.MSD("SELECT NAZOV,POZ FROM OBJPOZ ORDER BY ID");
            TextBox TXB;
            Label LAB;
            // The rows are taken in ID order, and each box starts with the note already stored for
            // that printer.
            foreach (DataRow DR in DT.Rows)
            {
                LAB = new Label();
                LAB.Height = 35;
                LAB.Width = 150;
                LAB.Content = "Poznamky pre " + DR["NAZOV"].ToString().Trim();
                TXB = new TextBox();
                TXB.Height = 80;
                TXB.Width = 500;
                // The TextBox tag is the printer name, and PBTL_Click uses it to find the
                // matching OBJPOZ row.
                TXB.Tag = DR["NAZOV"].ToString().Trim();
                TXB.Text = DR["POZ"].ToString().Trim();
                TXB.AcceptsReturn = true;
                this.POZ.Children.Add(LAB);
                this.POZ.Children.Add(TXB);
            }
        }

        private void PBTL_Click(object sender, RoutedEventArgs e)
        {
            DataTable DTOBJ = Functions.gSQL.MSD("SELECT ID,NAZOV FROM OBJPOZ");
            string cType = "";
            TextBox TXB;

            foreach (var oPrvok in POZ.Children)
            {
                cType = oPrvok.GetType().ToString();
                // Type names are full names such as "System.Windows.Controls.TextBox", so the
                // index is above 0 for text boxes and -1 for labels.
                if (cType.IndexOf("TextBox") > 0)
                {
                    TXB = (TextBox)oPrvok;
                    string cNam = TXB.Tag.ToString().Trim();
                    string cTxt = TXB.Text.Trim();
                    // The update matches on name, so printers with the same name all receive the
                    // text of the last box processed.
                    Functions.gSQL.MSQ("UPDATE OBJPOZ SET POZ='" + cTxt.Replace("'", "''") + "' WHERE NAZOV='" + cNam.Replace("'", "''") + "'");
                    
                }
            }

            // DTOBJ is reused to hold every PREDAJ row for printing.
            DTOBJ = Functions.gSQL.MSD("SELECT * FROM PREDAJ" + Functions.gCPC);
            try
            {
                Functions.TlacObjAll(DTOBJ, this.Title);
                // The notes are cleared only after printing succeeds. On failure they stay saved
                // and the window stays open.
                Functions.gSQL.MSQ("UPDATE OBJPOZ SET POZ=''");
                this.Close();
            }
            catch
            {
                MessageBox.Show("Chyba pri tlaci objednavok,");
            }

        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any SizeChanged event marks the size to be saved on closing.
            lSizeChange = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (lSizeChange == true)
            {
                Functions.oIni.WriteString("TLOBJVST", "HEIGHT", this.Height.ToString());
                Functions.oIni.WriteString("TLOBJVST", "WIDTH", this.Width.ToString());
            }
        }
    }
}
