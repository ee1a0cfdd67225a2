/*
 * Lets the user pick a table through one of two selection dialogs, list that table's items in grid
 * B1, and delete either one item or all of them. Every handler gets the table name by passing the
 * text in VSTOL1 to Functions.GetNazST. VS1_Click therefore has to fill VSTOL1 before the delete
 * buttons act on the chosen table. After each change, NacitajST reloads the grid from the same
 * table.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace eKasaRestV20
{
    public partial class SpravcaST : Window
    {
        public SpravcaST()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void PBALL_Click(object sender, RoutedEventArgs e)
        {
            string cKod = Functions.GetNazST(VSTOL1.Text);

            // Only the answer "Ano" from TextBoxAN goes on; any other answer leaves the table as
            // it is.
            if (Functions.TextBoxAN("", "Skutočne chcete vymazať všetky položky?")=="Ano")
            {
                // The table is dropped before ZalPredaj runs, and NacitajST then selects from the
                // same name, so a table called cKod must exist again by the time the grid reloads.
                Functions.gSQL.MSQ("DROP TABLE " + cKod);
                Functions.ZalPredaj(cKod);
                NacitajST();
            }

        }

        private void PBDE_Click(object sender, RoutedEventArgs e)
        {
            // BXSW reads the ID column of the grid's current row. An empty result ends the handler
            // without asking or deleting anything.
            string cID = Functions.BXSW(B1, "ID");
            if (cID==string.Empty)
            {
                return;
            }
            if (Functions.TextBoxAN("", "Skutočne chcete vymazať položku " + Functions.BXSW(B1,"NAZOV").Trim() +" ?")=="Ano")
            {
                string cKod = Functions.GetNazST(VSTOL1.Text);
                // The ID text goes into the WHERE clause without quotes.
                Functions.gSQL.MSQ("DELETE FROM "+cKod+" WHERE ID=" + cID);
                NacitajST();
            }
        }

        private void NacitajST()
        {
            string cKod = Functions.GetNazST(VSTOL1.Text);

            // The grid columns follow this field order, so the header settings below cover indexes
            // 0 to 4 (ID to DAKO). TOSK and KOD keep their generated headers.
            string sPolia = "ID,NAZOV,PREDAJ,MNOZ,DAKO,TOSK,KOD";
            B1.ItemsSource = Functions.gSQL.MSD("SELECT " + sPolia + " FROM " + cKod + " ORDER BY ID").DefaultView;
            B1.Columns[0].Header = " ID"; B1.Columns[0].Width = 50;
            B1.Columns[1].Header = " Nazov"; B1.Columns[1].Width = 220;
            B1.Columns[2].Header = " Predaj"; B1.Columns[2].Width = 50;
            B1.Columns[3].Header = " Mnoz"; B1.Columns[3].Width = 50;
            B1.Columns[4].Header = " Dako"; B1.Columns[4].Width = 50;

        }

        private void VS1_Click(object sender, RoutedEventArgs e)
        {
            // MVybStol returns the dialog's Title, and an empty title means no table was chosen.
            string cStol = MVybStol();
            if (cStol.Length > 0)
            {
                string cKod = Functions.GetNazST(cStol);
                // If the table is missing or has no rows, VSTOL1 and the grid stay as they were,
                // so later deletes still use the previous table.
                if (Functions.gSQL.IsTable(cKod) == false)
                {
                    return;
                }
                DataTable rs = Functions.gSQL.MSD("SELECT ID FROM " + cKod + " ORDER BY ID");
                if (rs.Rows.Count == 0)
                {
                    return;
                }
                VSTOL1.Text = cStol;
                NacitajST();
            }
        }
        private string MVybStol()
        {
            string cStol = "";
            // gVybStol equal to "N" opens NVybStol, and any other value opens WVybStol. Either
            // dialog reports its choice through its Title after ShowDialog returns.
            if (Functions.gVybStol == "N")
            {
                NVybStol wVT = new NVybStol();
                wVT.ShowDialog();
                cStol = wVT.Title;
            }
            else
            {
                WVybStol wVT = new WVybStol();
                wVT.ShowDialog();
                cStol = wVT.Title;
            }
            return cStol;
        }

        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The new column is only a placeholder. For DateTime properties it is replaced by the
            // generated column, whose binding then shows day/month/year. Other columns are left as
            // generated.
            DataGridTextColumn dataGridTextColumn = new DataGridTextColumn();

            if (e.PropertyType == typeof(System.DateTime))
            {
                dataGridTextColumn = e.Column as DataGridTextColumn;
                if (dataGridTextColumn != null)
                {
                    dataGridTextColumn.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
        }
    }
}
