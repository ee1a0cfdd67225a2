/*
 * Reads EKASAREST.INI as XML into the table shape from oIni.CreateDt and binds it to the INI grid
 * for free editing. On OK the rows are normalised and the whole table is saved with GFSaveXML.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Uprava nastaveni EKASAREST.INI (Functions.oIni) v tabulke SEKCIA, NAZOV, OBSAH.
    /// </summary>
    public partial class EditIniFile : Window
    {
        private DataTable oTab;

        public EditIniFile()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            oTab = Functions.oIni.CreateDt();
            oTab.ReadXml(Functions.gWD + "EKASAREST.INI");
            Functions.SetHeader(INI);
            INI.ItemsSource = oTab.DefaultView;
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            // Commits a row still in edit so that its latest cell values are in oTab before the
            // loop reads them.
            INI.CommitEdit(DataGridEditingUnit.Row, true);
            // GetString hlada sekciu a nazov velkymi pismenami, riadky bez nich sa vynechaju
            foreach (DataRow dr in oTab.Select())
            {
                // Trims and upper-cases both keys, e.g. " main " becomes "MAIN".
                dr["SEKCIA"] = dr["SEKCIA"].ToString().Trim().ToUpper();
                dr["NAZOV"] = dr["NAZOV"].ToString().Trim().ToUpper();
                if (dr["SEKCIA"].ToString() == "" || dr["NAZOV"].ToString() == "")
                {
                    // The loop walks the array returned by Select(), not oTab.Rows. Deleting a
                    // newly added row removes it from Rows at once, and that would break
                    // enumeration over Rows.
                    dr.Delete();
                }
            }
            Functions.oIni.GFSaveXML(oTab);
            MessageBox.Show("Konfiguračný súbor je uložený. Zmeny sa prejavia po novom spustení programu.");
            Close();
        }

        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
