/*
 * On load, fills grid B1 with the ZOZGS rows whose SUMA is above zero, sorted by NAZCHAR and then
 * NAZNUM. If there are no such rows, it shows the message that all tables are empty and closes the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace eKasaRestV20
{
    public partial class OStoly : Window
    {
        public OStoly()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Functions.InitAccgSQL();
            DataTable oTb;
            oTb = Functions.gSQL.MSD("SELECT NAZCHAR,NAZNUM,SUMA FROM ZOZGS WHERE SUMA>0 ORDER BY NAZCHAR,NAZNUM");
            if (oTb.Rows.Count == 0)
            {
                MessageBox.Show("Všetky stoly sú prázdne.");
                this.Close();
            }
            else
            {
                // The columns come from the SELECT list, so indexes 0, 1 and 2 are NAZCHAR, NAZNUM
                // and SUMA.
                B1.ItemsSource = oTb.DefaultView;
                B1.Columns[0].Header = " P"; B1.Columns[0].Width = 30;
                B1.Columns[1].Header = " C"; B1.Columns[1].Width = 30;
                B1.Columns[2].Header = " Suma"; B1.Columns[2].Width = 60;
            }
        }
    }
}
