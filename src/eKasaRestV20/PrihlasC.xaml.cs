/*
 * Login window with one button per waiter from GARSONS, ordered by POZ then ID. A click stores the
 * choice in POZ and returns the button caption, "ID name", in Functions.gMessage. With no waiters
 * the window closes and gMessage is left empty.
 */
using System;
using System.Windows;
using System.Data;
using System.Windows.Controls;
using System.Windows.Media;

namespace eKasaRestV20
{


    public partial class PrihlasC : Window
    {
        public PrihlasC()
        {
            InitializeComponent();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataTable dt;

            dt = Functions.gSQL.MSD("SELECT * FROM GARSONS ORDER BY POZ,ID");
            if (dt.Rows.Count == 0)
            {
                Functions.gMessage = "";
                this.Close();
            }
            GenPB(dt);
        }

        private void GenPB(DataTable oDt)
        {
            string cVyska;
            int nRowH;
            double nHeight;
            Button pa;

            // Row height comes from PRIHLAS/VYSKA, and the maximum window height from
            // PREDAJ/HEIGHT, where 0 means the current height.
            cVyska = Functions.oIni.GetString("PRIHLAS", "VYSKA", "20");
            nRowH = 20;
            nHeight = Convert.ToInt16( Functions.oIni.GetString("PREDAJ", "HEIGHT", "0"));
            if (nHeight == 0)
            {
                nHeight = this.Height;
            }
            try
            {
                // A row height that is not a number becomes 30.
                nRowH = Convert.ToInt16(cVyska);
            }
            catch
            {
                nRowH = 30;
            }
            // Rows that would not fit use the maximum height; otherwise the window is sized to
            // them. For 5 rows at 30 that is (5+1)*30+20 = 200.
            if (oDt.Rows.Count * nRowH > nHeight)
            {
                this.Height = nHeight;
            }
            else
            {
                this.Height = (oDt.Rows.Count + 1) * nRowH + 20;
            }

            foreach (DataRow dr in oDt.Rows)
            {
                // Waiters with an empty name get no button.
                if (dr["MENO"].ToString().Trim().Length > 0)
                {
                    pa = new Button();
                    pa.Height = nRowH;
                    pa.Width = this.Width - 20;
                    pa.Background = Brushes.LightBlue;

                    pa.VerticalContentAlignment = VerticalAlignment.Center;
                    pa.FontSize = 16;
                    pa.FontWeight = FontWeights.Bold;
                    // The ID is zero-padded to two digits, so ID 7 gives the caption "07 NAME".
                    pa.Content = Functions.StrZero(Convert.ToInt16( dr["ID"]),2) + " " + dr["MENO"].ToString().Trim();
                    pa.Click += PB_Click;
                    ZOZ.Children.Add(pa);
                }
            }
        }

        private void PB_Click(object sender, RoutedEventArgs e)
        {
            Button cPa;
            string s;

            cPa = (Button)sender;
            s = cPa.Content.ToString().Trim();
            // The caption is the ID (at least two digits), a space and the name.
            Functions.gSQL.MSQ("UPDATE GARSONS SET POZ='" + s.Split(' ')[0] + "' WHERE ID=" + Convert.ToInt16(s.Split(' ')[0]).ToString());
            Functions.gMessage = cPa.Content.ToString().Trim();
            this.Close();
        }
    }
}
