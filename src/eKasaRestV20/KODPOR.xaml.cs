/*
 * Assigns each product of a group a two-digit order number and a colour, stored together in
 * TOVAR.POZ2 as "NN Colour". Groups come from TSK; the grid shows the selected group's products.
 * Selecting a grid row fills the ID, order and colour fields, and PBOK_Click saves them. POZ2 "00"
 * marks an unnumbered product while the window is open. NacitajTov turns the group's "99" values
 * into "00", and Window_Closing turns "00" back into "99".
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    public partial class KODPOR:Window
    {
        /// <summary>
        /// Only ever set to "" in Window_Loaded, so the table names are plain TSK and TOVAR,
        /// matching the queries that name TOVAR directly.
        /// </summary>
        protected string xRok;
        public KODPOR() { InitializeComponent(); }
        private void Window_Loaded(object sender,RoutedEventArgs e)
        {
            xRok="";
            CBCOLOR.Items.Add("Original");
            CBCOLOR.Items.Add("Cervena");
            CBCOLOR.Items.Add("Modra");
            CBCOLOR.Items.Add("Hneda");
            CBCOLOR.Items.Add("Zelena");
            CBCOLOR.SelectedIndex=0;
            Functions.InitAccgSQL();
            // TovSkup is shown modally first so that NacitajTSK can read the TSK table afterwards.
            if (!Functions.gSQL.IsTable("TSK"+xRok)) {
                MessageBox.Show("Nie sú vytvorené tovarové skupiny.");
                new TovSkup().ShowDialog();
            }
            NacitajTSK();
        }
        private void NacitajTSK()
        {
            var tTSK=Functions.gSQL.MSD("SELECT KOD,NAZOV FROM TSK"+xRok+" ORDER BY KOD");
            TSK.Items.Clear();
            foreach (DataRow row in tTSK.Rows) {
                // The other handlers recover the group code with Substring(0,2), so the first two
                // characters of each entry serve as the code.
                TSK.Items.Add(row["KOD"].ToString()+" "+row["NAZOV"].ToString());
            }
            TSK.SelectedIndex=0;
            if (!Functions.gSQL.IsTable("TOVAR"+xRok)) {
                Functions.gSQL.ZalTab("TOVAR"+xRok,Functions.StructTovar(),true);
            }
            NacitajTov();
        }
        private void PBOK_Click(object sender,RoutedEventArgs e)
        {
            // A zero is prepended before taking the right-hand part, so a one-digit entry is meant
            // to line up with LEFT(POZ2,2).
            var cpor=Functions.Right("0"+POR.Text.Trim(),2).Replace("'","''");
            int nId;
            // TOSK holds the ID copied from the selected grid row; until a row is selected nothing
            // is saved.
            if (!int.TryParse(TOSK.Text.Trim(),out nId)) {
                return;
            }
            var ctsk=TSK.SelectedValue.ToString().Substring(0,2);
            // An order number may be used only once within a group; the product's own row does not
            // count, so its colour can change under the same number.
            var tTovPor=Functions.gSQL.MSD("SELECT ID,POZ2 FROM TOVAR WHERE TRIM(LEFT(POZ2,2))='"+cpor+"' AND TOSK='"+ctsk+"' AND ID<>"+nId);
            if (tTovPor.Rows.Count>0) {
                // The caption shows the entered number together with the conflicting product's
                // POZ2.
                MessageBox.Show("Zadane poradie je uz pouzite.",cpor+tTovPor.Rows[0]["POZ2"].ToString());
                POR.Focus();
                return;
            }
            // Stored as number, space, colour name, e.g. "05 Modra"; B1_SelectionChanged and
            // KODPORUKAZ read the colour back from position 3 onward.
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='"+cpor+" "+CBCOLOR.SelectedValue.ToString()+"' WHERE ID="+nId);
            NacitajTov();
        }
        private void NacitajTov()
        {
            // An empty group table leaves nothing selected and nothing to load.
            if (TSK.SelectedIndex<0) {
                return;
            }
            var tsk=TSK.SelectedValue.ToString().Substring(0,2);
            if (!Functions.gSQL.IsTable("TOVAR"+xRok)) {
                Functions.gSQL.ZalTab("TOVAR"+xRok,Functions.StructTovar(),true);
            }
            // KODPORUKAZ sorts by LEFT(POZ2,2), where "99" places unnumbered products after
            // numbered ones; here they are shown as "00" instead.
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='00' WHERE POZ2='99' AND TOSK='"+tsk+"'");
            B1.ItemsSource=Functions.gSQL.MSD("SELECT ID,KOD,NAZOV,POZ2,PREDAJ,DAKO,NADISP FROM TOVAR"+xRok+" WHERE TOSK='"+tsk+"' ORDER BY KOD").DefaultView;
            Functions.SetHeader(B1);
            B1.Columns[0].Header=" Id";
            B1.Columns[0].Width=40;
            B1.Columns[1].Header=" Kod";
            B1.Columns[1].Width=40;
            B1.Columns[2].Header=" Nazov";
            B1.Columns[2].Width=160;
            B1.Columns[3].Header=" Poradie";
            B1.Columns[3].Width=100;
            B1.Columns[4].Header=" Predaj";
            B1.Columns[4].Width=70;
            B1.Columns[5].Header=" DaKo";
            B1.Columns[5].Width=70;
            B1.Columns[6].Header=" D";
            B1.Columns[6].Width=20;
        }
        private void TSK_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            if (TSK.SelectedIndex>-1) {
                NacitajTov();
            }
        }
        private void B1_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            // This runs before the empty-grid check, so it needs a selected group.
            var ctsk=TSK.SelectedValue.ToString().Substring(0,2);
            if (B1.Items.Count==0) {
                return;
            }
            if (B1.SelectedIndex<0) {
                return;
            }
            TOSK.Text=Functions.BXSW(B1,"ID");
            var cPoz2=Functions.BXSW(B1,"POZ2");
            if (cPoz2.Length>1) {
                if (cPoz2=="00") {
                    // For an unnumbered product, the next free number is suggested: MAX over the
                    // two-character prefixes plus one. Example: the highest is "07", giving 8; if
                    // all are "00", it gives 1.
                    var tMaxPoz2=Functions.gSQL.MSD("SELECT MAX(LEFT(POZ2,2)) FROM TOVAR WHERE TOSK='"+ctsk+"'");
                    if (tMaxPoz2.Rows.Count>0) {
                        if (tMaxPoz2.Rows[0][0].ToString()!=string.Empty) {
                            var nPoz=Convert.ToInt16(tMaxPoz2.Rows[0][0])+1;
                            POR.Text=nPoz.ToString().Trim();
                        }
                    }
                }
                else {
                    POR.Text=cPoz2.Substring(0,2);
                }
            }
            else {
                POR.Text="";
            }
            // The colour is selected only when it matches one of the five combo entries; otherwise
            // the previous selection stays.
            if (cPoz2.Length>3) {
                var cfarba=cPoz2.Substring(3);
                foreach (string item in CBCOLOR.Items) {
                    if (item==cfarba) {
                        CBCOLOR.SelectedValue=cfarba;
                    }
                }
            }
            else {
                CBCOLOR.SelectedIndex=0;
            }
            POR.Focus();
        }
        private void PBRE_Click(object sender,RoutedEventArgs e)
        {
            if (TSK.SelectedIndex<0) {
                return;
            }
            var tsk=TSK.SelectedValue.ToString().Substring(0,2);
            // Clears the number and colour of every product in the group.
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='00' WHERE TOSK='"+tsk+"'");
            NacitajTov();
        }
        private void PBUK_Click(object sender,RoutedEventArgs e)
        {
            if (TSK.SelectedIndex<0) {
                return;
            }
            var tsk=TSK.SelectedValue.ToString().Substring(0,2);
            new KODPORUKAZ(tsk).ShowDialog();
        }
        private void Window_Closing(object sender,CancelEventArgs e)
        {
            if (TSK.SelectedIndex<0) {
                return;
            }
            var tsk=TSK.SelectedValue.ToString().Substring(0,2);
            // Only the group selected at closing gets its "00" values restored to "99".
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='99' WHERE POZ2='00' AND TOSK='"+tsk+"'");
        }
        private void PBDE_Click(object sender,RoutedEventArgs e)
        {
            int nId;
            if (!int.TryParse(TOSK.Text.Trim(),out nId)) {
                return;
            }
            // Clears this one product's number and colour.
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='00' WHERE ID="+nId);
            NacitajTov();
        }
    }
}
