/*
 * Switches the VAT rate (DAKO) of every item in one sale table and switches it back. The sale
 * table is the register's PREDAJ table when STOL holds "PP", otherwise the table GetNazST returns.
 * Upload (RB2) stores each row's DAKO as text in MJ and then overwrites DAKO. Download (RB3)
 * writes MJ back into DAKO and empties MJ. A filled MJ in the first row marks the change as done.
 * RB1 only closes the window.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    public partial class DPHRozvoz : Window
    {
        /// <summary>
        /// Set true by every OK click, whichever option or early exit follows; Window_Loaded resets
        /// it to false.
        /// </summary>
        public bool lOK;

        public DPHRozvoz()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RB1.IsChecked = true;
            lOK = false;
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            lOK = true; //T znaci , ze sa mozes vratit do PREDAJ
            DataTable mysTable;
            string ctable = "";
            if (RB1.IsChecked == true)
            {
                this.Close();
                return;
            }
            ctable = ""; // predaj
            // New rate is "1." followed by the label text, e.g. DPHR showing "20" gives 1.20,
            // written unquoted into SQL.
            string cDAK = "1." + DPHR.Content.ToString();
            if (STOL.Text.Trim() == "PP")
            {
                ctable = "PREDAJ" + Functions.gCPC; // cislo pokladnice
            }
            else
            {
                ctable = Functions.GetNazST(STOL.Text.Trim());
            }
            if (RB2.IsChecked == true) //Upload
            {
                mysTable = Functions.gSQL.MSD("SELECT MJ FROM " + ctable); //kontrola
                // Only the first row's MJ is checked, so a second Upload cannot overwrite the
                // saved original rates.
                if (mysTable.Rows.Count > 0 && mysTable.Rows[0]["MJ"].ToString() != string.Empty)
                {
                    MessageBox.Show("Zmena DPH pre rozvoz uz bola realizovana.");
                    this.Close();
                    return;
                }
                // Must run before the next UPDATE, otherwise the original DAKO is lost.
                Functions.gSQL.MSQ("UPDATE " + ctable + " set MJ=cStr(DAKO)"); // ulozi povodne DAKO
                Functions.gSQL.MSQ("UPDATE " + ctable + " set DAKO=" + cDAK); // zmeni DAKO
            }
            string ctmp = "";
            string cid = "";
            if (RB3.IsChecked == true)  // Download
            {
                mysTable = Functions.gSQL.MSD("SELECT ID,MJ FROM " + ctable);
                if (mysTable.Rows.Count == 0 || mysTable.Rows[0]["MJ"].ToString() == string.Empty)
                {
                    MessageBox.Show("Zmena DPH pre rozvoz nebola realizovana.");
                    this.Close();
                    return;
                }
                foreach (DataRow oRow in mysTable.Rows)
                {
                    cid = oRow["ID"].ToString();
                    try
                    {
                        // Saved values may use a comma as decimal separator; SQL needs a dot.
                        ctmp = oRow["MJ"].ToString().Replace(",", ".");
                    }
                    catch
                    {
                        ctmp = "1.1";
                    }
                    // A row added after the change has no DAKO saved in MJ and keeps its own DAKO.
                    if (ctmp.Length > 0)
                    {
                        Functions.gSQL.MSQ("update " + ctable + " set DAKO=" + ctmp + " where ID=" + cid);
                    }
                }
                // Clearing MJ for all rows lets a later Upload pass its check again.
                Functions.gSQL.MSQ("update " + ctable + " set MJ=''");
            }
            this.Close();
        }
    }
}
