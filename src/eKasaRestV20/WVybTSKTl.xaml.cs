/*
 * Shows a checkbox list of product groups from TSK that have a non-blank name and NADISP 'A'. The
 * selection is exchanged through Functions.gMessage. On load, the window reads a comma-separated
 * code list from it and clears it. On OK, it writes the checked codes back joined by commas.
 * Preselection also uses the window Title, so the caller sets both before showing.
 */
using System;
using System.Data;
using System.Windows;

namespace eKasaRestV20
{
    public partial class WVybTSKTl:Window
    {
        protected DataTable oDt;
        public WVybTSKTl() { InitializeComponent(); }
        private void Window_Loaded(object sender,RoutedEventArgs e) { InitVTSK(); }
        private void InitVTSK()
        {
            var message=Functions.gMessage;
            var isVyb=false;
            var xRok="";
            // Cleared at once, so closing without OK leaves gMessage empty.
            Functions.gMessage = "";
            oDt = new DataTable("VTSK");
            oDt.Columns.Add(new DataColumn("VYB",typeof(bool)));
            oDt.Columns.Add(new DataColumn("KOD",typeof(string)));
            oDt.Columns.Add(new DataColumn("NAZOV",typeof(string)));

            var table=Functions.gSQL.MSD("SELECT * FROM TSK"+xRok+" WHERE Len(TRIM(NAZOV))>0 AND NADISP='A' ORDER BY KOD");

            foreach (DataRow row in table.Rows) {
                isVyb=false;
                DataRow dr=oDt.NewRow();
                var kod=row["KOD"].ToString().Trim();
                dr["KOD"]=kod;
                dr["NAZOV"]=row["NAZOV"].ToString();
                // Preselection happens only when the trimmed Title is longer than two characters;
                // otherwise every box starts unchecked.
                if (Title.Trim().Length>2) {
                    // Wrapping both sides in commas matches whole codes only: with message "1,12"
                    // and kod "2", ",1,12," does not contain ",2,".
                    if ((","+message+",").IndexOf(","+kod+",")>=0) {
                        isVyb=true;
                    }
                    // A group is also preselected when its NAMESYM equals the Title.
                    if (row["NAMESYM"].ToString().Trim()==Title.Trim()) {
                        isVyb=true;
                    }
                    dr["VYB"]=isVyb;
                }
                else {
                    dr["VYB"]=false;
                }
                oDt.Rows.Add(dr);
            }
            B1.ItemsSource=oDt.DefaultView;
            Functions.SetHeader(B1);
            B1.Columns[0].Width=40;
            B1.Columns[0].Header=" Vyb";
            B1.Columns[1].Width=50;
            B1.Columns[1].Header=" Kod";
            B1.Columns[2].Width=100;
            B1.Columns[2].Header=" Nazov";
        }
        private void PBOK_Click(object sender,RoutedEventArgs e)
        {
            Functions.gMessage="";
            // The view is copied back into a table so the checkbox edits are read in view order.
            oDt=((DataView)B1.ItemsSource).ToTable();
            foreach (DataRow row in oDt.Rows) {
                // An unset VYB gives an empty string here, so only checked rows match "TRUE".
                if (row["VYB"].ToString().ToUpper()=="TRUE") {
                    if (Functions.gMessage.Length>0) {
                        Functions.gMessage=Functions.gMessage+","+row["KOD"].ToString();
                    }
                    else {
                        Functions.gMessage=row["KOD"].ToString();
                    }
                }
            }
            Close();
        }
    }
}
