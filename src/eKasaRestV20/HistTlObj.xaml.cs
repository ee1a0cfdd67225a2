/*
 * Shows today's saved orders from the year table ZTOBJ plus Functions.gRok and loads the text of
 * the row picked in B1 into COBJ. It can also reprint that text as a copy. Printing writes
 * TLTMP.TXT in the working directory and copies it, together with fixed control files, to the PORT
 * value of the row.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for HistTlObj.xaml
    /// </summary>
    public partial class HistTlObj : Window
    {
        public HistTlObj()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string cDat = Functions.DTOCW(DateTime.Today);
            // The text from DTOCW is wrapped in DateValue, so rows are matched on today's date,
            // and ORDER BY ID DESC puts the newest first.
            DataTable DT = Functions.gSQL.MSD("SELECT ID,CAS,NAZOV,PORT,DW FROM ZTOBJ" + Functions.gRok + " WHERE DATUM=DateValue('" + cDat + "') ORDER BY ID DESC");
            this.B1.ItemsSource = DT.DefaultView;
        }

        private void PBTL_Click(object sender, RoutedEventArgs e)
        {
            string cPort = Functions.BXSW(B1, "PORT");
            string cCRLF = Environment.NewLine;
            string cDW = Functions.BXSW(B1, "DW");

            if (File.Exists(Directory.GetCurrentDirectory() + "\\TLTMP.TXT"))
            {
                File.Delete(Directory.GetCurrentDirectory() + "\\TLTMP.TXT");
            }
            // The copy holds the header "K O P I A", then the trimmed COBJ text, then five line
            // breaks.
            File.WriteAllText(Directory.GetCurrentDirectory() + "\\TLTMP.TXT", "K O P I A  " + cCRLF + COBJ.Text.Trim() + cCRLF + cCRLF + cCRLF + cCRLF + cCRLF);
            try
            {
                // DOUBLE.TXT is sent only when the trimmed DW value has two or more characters,
                // such as "DW". An empty or one-character value skips it.
                if (cDW.Trim().Length > 1)
                {
                    File.Copy(Directory.GetCurrentDirectory() + "\\DOUBLE.TXT", cPort);
                }
                // The files go in this order: the optional DOUBLE.TXT, the copy text, NORMAL.TXT,
                // then STRIH.TXT. An exception at any copy stops the rest.
                File.Copy(Directory.GetCurrentDirectory() + "\\TLTMP.TXT", cPort);
                File.Copy(Directory.GetCurrentDirectory() + "\\NORMAL.TXT", cPort);
                // The cut file goes last, inside the try, so a failed copy shows only the error.
                File.Copy(Directory.GetCurrentDirectory() + "\\STRIH.TXT", cPort);
            }
            catch (Exception ex)
            {
                Functions.InfoBox("Tlac objed..", "Chyba pri tlaci kopie objednavky. " + ex.ToString());
            }
        }

        private void B1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string cID = Functions.BXSW(B1, "ID");
            // An empty ID leaves COBJ unchanged, and so does an ID that matches no row.
            if (cID.Trim() == string.Empty) return;
            DataTable DT = Functions.gSQL.MSD("SELECT OBSAH FROM ZTOBJ" + Functions.gRok + " WHERE ID=" + cID);
            if (DT.Rows.Count == 0) return;
            COBJ.Text = DT.Rows[0]["OBSAH"].ToString().Trim();
        }
    }
}
