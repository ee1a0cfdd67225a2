/*
 * Window for maintaining the waiters in GARSONS. On load it connects, creates the table if it is
 * missing, and lists ID and MENO in grid B1. Add clears ID for a new entry, edit copies the
 * selected row into ID and MENO, and OK inserts when ID is empty and updates otherwise. Delete
 * asks first. ID is cleared after each save, so the next OK starts a new entry.
 */
using System;
using System.Windows;
using System.Data;
using System.Windows.Controls;

namespace eKasaRestV20
{


    public partial class GarsonAdmin : Window
    {
        public GarsonAdmin()
        {
            InitializeComponent();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The connection must be open before IsTable and the queries below.
            Functions.InitAccgSQL();
            if (!Functions.gSQL.IsTable("GARSONS"))
            {
                InitGarsons();
            }

            // Editing stays disabled until add or edit is pressed.
            PBOK.IsEnabled = false;
            MENO.IsEnabled = false;
            NacitajG();
        }

        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            ID.Text = "";
            PBOK.IsEnabled = true;
            MENO.IsEnabled = true;
            MENO.Focus();
        }

        private void PBOP_Click(object sender, RoutedEventArgs e)
        {
            // zmena
            string cId;
            cId = Functions.BXSW(B1, "ID");
            if (cId.Length == 0)
                return;
            ID.Text = cId;
            MENO.Text = Functions.BXSW(B1, "MENO");
            PBOK.IsEnabled = true;
            MENO.IsEnabled = true;
            MENO.Focus();

        }

        private void PBDE_Click(object sender, RoutedEventArgs e)
        {
            string cId;
            cId = Functions.BXSW(B1, "ID");
            if (cId.Length == 0)
                return;
            ID.Text = cId;
            if (Functions.TextBoxAN("", "Skutočne chcete vymazať čašníka " + Functions.BXSW(B1, "MENO").Trim() + "?") == "Ano")
            {
                Functions.gSQL.MSQ("DELETE FROM GARSONS WHERE ID=" + cId);
                NacitajG();
            }
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string cId;
            cId = ID.Text.Trim();
            string cSql;
            // Quotes are doubled so the name can go inside an SQL string literal.
            string cMeno = MENO.Text.Trim().Replace("'", "''");

            // Update or Insert
            if (cId == string.Empty)
            {
                cSql = "INSERT INTO GARSONS (MENO) VALUES ('" + cMeno + "')";
            }
            else
            {
                cSql = "UPDATE GARSONS SET MENO='" + cMeno + "' WHERE ID=" + cId;
            }
            Functions.gSQL.MSQ(cSql);
            NacitajG();
            PBOK.IsEnabled = false;
            MENO.IsEnabled = false;
            ID.Text = "";
            MENO.Text = "";
        }

        private void NacitajG()
        {
            // The query returns ID then MENO, which is why the headers are set by index.
            B1.ItemsSource = Functions.gSQL.MSD("SELECT ID,MENO FROM GARSONS").DefaultView;
            Functions.SetHeader(B1);
            B1.Columns[0].Header = " Id";
            B1.Columns[0].Width = 40;
            B1.Columns[1].Header = " M e n o";
            B1.Columns[1].Width = 140;
        }

        private void InitGarsons()
        {
            DataTable aArr;

            aArr = Functions.GetStructTable();
            Functions.Faadd(aArr, "ID", "N", 6, 0);
            Functions.Faadd(aArr, "MENO", "C", 30, 0);
            // POZ is written by PrihlasC when a waiter logs in, and that window sorts by it.
            Functions.Faadd(aArr, "POZ", "C", 30, 0);
            Functions.gSQL.ZalTab("GARSONS", aArr, true);
        }
    }
}
