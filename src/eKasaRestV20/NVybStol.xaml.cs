/*
 * Lets the user pick a table. On load it shows one button per row of ZOZGSPOP, and clicking one
 * fills the STOLY panel with that group's tables from ZOZGS. Clicking a table stores the start of
 * its label in Title and closes the window. Title is cleared on load, so it stays empty if the
 * window closes without a table click. The window height is read from the ini section NVYBSTOL at
 * construction and written back on closing only after a resize.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace eKasaRestV20
{
    public partial class NVybStol : Window
    {
        /// <summary>
        /// Set by any SizeChanged event and read in Window_Closing to decide whether the height is
        /// saved.
        /// </summary>
        protected bool lSizeChange;

        public NVybStol()
        {
            InitializeComponent();

            int nVyska = 400;
            // If the stored text doesn't convert to a 16-bit integer (for example a saved height
            // such as 385.5), the exception is swallowed and 400 is kept; a value of zero or less
            // leaves the XAML height in place.
            try { nVyska = Convert.ToInt16(Functions.oIni.GetString("NVYBSTOL", "HEIGHT", "385")); } catch { };
            if (nVyska > 0) { this.Height = nVyska; }

        }

        #region EVENT_HANDLING

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataTable D1 = Functions.gSQL.MSD("SELECT * FROM ZOZGSPOP ORDER BY ID");

            this.Title = "";

            Button xP;

            foreach (DataRow R1 in D1.Rows)
            {
                xP = new System.Windows.Controls.Button();
                xP.Height = 80;
                xP.Width = 230;
                xP.Background = Brushes.CadetBlue;
                xP.VerticalContentAlignment = VerticalAlignment.Center;
                xP.HorizontalContentAlignment = HorizontalAlignment.Left;
                xP.BorderThickness = new Thickness(3);
                xP.Content = R1["POPIS"].ToString().Trim();
                xP.FontSize = 20;
                xP.FontWeight = FontWeights.Bold;
                xP.Click += POP_Click;
                POP.Children.Add(xP);
            }
            // With exactly one group, its tables are shown at once without a click.
            if (D1.Rows.Count == 1) { NacitajStoly(D1.Rows[0]["POPIS"].ToString().Trim()); }
        }

        private void POP_Click(object sender, RoutedEventArgs e)
        {
            Button S = (Button)sender;

            NacitajStoly(S.Content.ToString().Trim());
        }

        private void STOLY_Click(object sender, RoutedEventArgs e)
        {
            Button S = (Button)sender;

            // The label begins with the trimmed NAZCHAR followed by the StrZero form of NAZNUM,
            // and its first three characters become the result.
            this.Title = S.Content.ToString().Substring(0,3);
            this.Close();
        }
        #endregion

        #region LOKALNE

        private void NacitajStoly(string xPop)
        {
            decimal nSuma;

            DataTable DA = Functions.gSQL.MSD("SELECT NAZCHAR,NAZNUM,SUMA FROM ZOZGS WHERE POPIS='" + (xPop == null ? "" : xPop.Replace("'", "''")) + "' ORDER BY NAZNUM");

            STOLY.Children.Clear();

            foreach (DataRow R1 in DA.Rows)
            {
                Button S = new System.Windows.Controls.Button();
                S.Height = 50;
                S.Width = 375;
                S.Background = Brushes.LightSeaGreen;
                S.VerticalContentAlignment = VerticalAlignment.Center;
                S.HorizontalContentAlignment = HorizontalAlignment.Left;
                S.BorderThickness = new Thickness(2);

                string cNum = Functions.StrZero(Convert.ToInt32(R1["NAZNUM"]), 2);
                nSuma = Convert.ToDecimal(R1["SUMA"]);

                S.Content = R1["NAZCHAR"].ToString().Trim() + cNum +  "      Suma: " + nSuma.ToString("F2");
                S.FontSize = 20;
                // Tables with a positive SUMA are coloured SandyBrown; zero or negative sums keep
                // LightSeaGreen.
                if (nSuma > 0) { S.Background = Brushes.SandyBrown; }
                S.FontWeight = FontWeights.Bold;
                S.Click += STOLY_Click;
                STOLY.Children.Add(S);

            }
        }
        #endregion

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lSizeChange = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (lSizeChange) { Functions.oIni.WriteString("NVYBSTOL", "HEIGHT", this.Height.ToString()); }
        }
    }
}
