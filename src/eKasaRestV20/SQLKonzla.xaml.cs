/*
 * Runs SQL typed by the user through Functions.gSQL and shows the result in grid B1. The same grid
 * also lists the database's tables. Double-clicking a listed table loads all of its rows and
 * copies the matching SELECT into the command box.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace eKasaRestV20
{
    public partial class SQLKonzla:Window
    {
        public SQLKonzla() { InitializeComponent(); }
        private void Window_Loaded(object sender,RoutedEventArgs e) { Functions.InitGSQL(); KGetTables(); }
        private void DoRun(object sender,RoutedEventArgs e)
        {
            if (CSTM.Text.Trim()==string.Empty) {
                return;
            }
            // If MSX returns null, the grid keeps its previous content.
            var oDt=Functions.gSQL.MSX(CSTM.Text.Trim());
            if (oDt!=null) {
                B1.ItemsSource=oDt.DefaultView;
            }
        }
        private void DoTab(object sender,RoutedEventArgs e) { KGetTables(); }
        private void KGetTables()
        {
            var tab=Functions.gSQL.GetTables();
            var newTab=new DataTable();
            newTab.Columns.Add(new DataColumn("TABLENAME",typeof(string)));
            DataRow oRi;
            foreach (DataRow row in tab.Rows) {
                oRi=newTab.NewRow();
                oRi["TABLENAME"]=row["TABLE_NAME"].ToString();
                newTab.Rows.Add(oRi);
            }
            B1.ItemsSource=newTab.DefaultView;
        }
        private void B1_MouseDoubleClick(object sender,MouseButtonEventArgs e)
        {
            // B1 shows either the table list or query results; a first column headed TABLENAME is
            // what marks the list.
            if (B1.Columns[0].Header.ToString()=="TABLENAME"&&B1.Items.Count>0) {
                var cTab=Functions.BXSW(B1,"TABLENAME").Trim();
                var oDt=Functions.gSQL.MSD("SELECT * FROM "+cTab);
                CSTM.Text="SELECT * FROM "+cTab;
                B1.ItemsSource=oDt.DefaultView;
            }
        }
    }
}
