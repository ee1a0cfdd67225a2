/*
 * Draws a floor plan from the rows of ZOZGS and lets the user pick a table, returning the pick in
 * Title. The constructor restores a saved window size from Functions.oIni and builds the plan
 * through InitButtons. ST rows become buttons, ZX and ZV rows black bars, and TE rows text labels,
 * each placed by POZX and POZY. STOL_Click stores the first three characters of the clicked
 * caption in Title and closes. Title is otherwise left empty. TestST recolours the buttons from
 * the current sums of their tables. lSizeChange records resizing, so that closing can offer to
 * save the new size.
 */
using System;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for WVybStol.xaml
    /// </summary>
    public partial class WVybStol : Window
    {
        /// <summary>
        /// Set by VS_SizeChanged and cleared after construction, loading, building, recolouring and
        /// a table click, so only a resize by the user leads to the save prompt.
        /// </summary>
        protected bool lSizeChange;
        public WVybStol()
        {
            InitializeComponent();
            // The default "0" and any non-positive value keep the XAML size; Convert.ToInt16
            // throws on text that is not a number or lies outside the Int16 range.
            short h = Convert.ToInt16(Functions.oIni.GetString("WVYBSTOL", "HEIGHT", "0"));
            short w = Convert.ToInt16(Functions.oIni.GetString("WVYBSTOL", "WIDTH", "0"));
            if (h>0)
            {
                this.Height = h;
            }
            if (w>0)
            {
                this.Width = w;
            }
            lSizeChange = false;
            InitButtons();
        }

        private void VS_Loaded(object sender, RoutedEventArgs e)
        {
            lSizeChange = false;
        }

        private void STOL_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string s = b.Content.ToString();
            // The first three characters of the caption become the result; with a NAZCHAR of "S"
            // and a NAZNUM of 5, the caption "S05  12.00" yields "S05".
            Title = s.Substring(0, 3);
            lSizeChange = false;
            this.Close();
        }

        private void InitButtons()
        {
            Button s;
            Label z;
            int xpos = 3;
            int ypos = 3;
            string n = "0";
            decimal suma = 0;
            // Each row's DRUH value selects what is drawn; rows with other values add nothing but
            // still reach Functions.DoEvents.
            DataTable pda = Functions.gSQL.MSD("SELECT * FROM ZOZGS");
            Title = "";
            if (pda.Rows.Count == 0)
            {
                MessageBox.Show("V databaze nie je tabulka s udajmi o stoloch.");
            }
            else
            {
                Title = "";
                foreach (DataRow rd in pda.Rows)
                {
                    if (rd["DRUH"].ToString() == "ST")
                    {
                        s = new Button();
                        s.HorizontalAlignment = HorizontalAlignment.Left;
                        s.VerticalAlignment = VerticalAlignment.Top;
                        s.Height = Convert.ToInt16(rd["VYSKA"]);
                        s.Width = Convert.ToInt16(rd["SIRKA"]);
                        s.Background = System.Windows.Media.Brushes.LightSlateGray;
                        n = rd["NAZNUM"].ToString().Trim();
                        // One-digit numbers get a leading zero, so NAZNUM 5 becomes "05" and names
                        // stay equal in width.
                        if (n.Length < 2)
                        {
                            n = "0" + n;
                        }
                        try
                        {
                            // A SUMA that is null or not numeric counts as 0, so the table is
                            // drawn as free.
                            suma = Convert.ToDecimal(rd["SUMA"]);
                        }
                        catch
                        {
                            suma = 0;
                        }
                        if (suma > 0)
                        {
                            s.Background = System.Windows.Media.Brushes.Blue;
                            s.Foreground = System.Windows.Media.Brushes.White;
                            s.Content = rd["NAZCHAR"].ToString().Trim() + n + " " + suma.ToString("N2");
                            s.FontSize = 10;
                        }
                        else
                        {
                            s.Content = rd["NAZCHAR"].ToString().Trim() + n;
                            s.FontSize = 12;
                        }
                        // The button's Name is what TestST later passes to Functions.GetNazST, so
                        // it must match the table-name scheme. WPF also requires it to be a valid
                        // identifier.
                        s.Name = rd["NAZCHAR"].ToString().Trim() + n;
                        // This caption and font size replace the ones set in the branch above, so
                        // every button shows its name, two spaces and the sum at size 9, while the
                        // colours from that branch remain.
                        s.Content = rd["NAZCHAR"].ToString().Trim() + n + "  " + suma.ToString("N2");
                        s.FontSize = 9;
                        xpos = Convert.ToInt16(rd["POZX"]);
                        ypos = Convert.ToInt16(rd["POZY"]);
                        s.Margin = new Thickness(xpos, ypos, 0, 0);
                        s.Click += new RoutedEventHandler(STOL_Click);
                        Vybs.Children.Add(s);
                    }
                    if (rd["DRUH"].ToString().Trim() == "ZX" || rd["DRUH"].ToString().Trim() == "ZV")
                    {
                        z = new Label();
                        z.HorizontalAlignment = HorizontalAlignment.Left;
                        z.VerticalAlignment = VerticalAlignment.Top;
                        z.Background = System.Windows.Media.Brushes.Black;
                        xpos = Convert.ToInt16(rd["POZX"]);
                        ypos = Convert.ToInt16(rd["POZY"]);
                        z.Margin = new Thickness(xpos, ypos, 0, 0);
                        z.Height = Convert.ToInt16(rd["VYSKA"]);
                        z.Width = Convert.ToInt16(rd["SIRKA"]);
                        // Hyphens become underscores because a WPF Name cannot contain '-'.
                        z.Name = rd["NAZITEM"].ToString().Trim().Replace("-", "_");
                        Vybs.Children.Add(z);
                    }
                    if (rd["DRUH"].ToString().Trim() == "TE")
                    {
                        z = new Label();
                        z.HorizontalAlignment = HorizontalAlignment.Left;
                        z.VerticalAlignment = VerticalAlignment.Top;
                        z.Background = System.Windows.Media.Brushes.Black;
                        xpos = Convert.ToInt16(rd["POZX"]);
                        ypos = Convert.ToInt16(rd["POZY"]);
                        z.Margin = new Thickness(xpos, ypos, 0, 0);
                        // For TE rows VYSKA sets the font size, not the label height.
                        Int16 h = Convert.ToInt16(rd["VYSKA"]);
                        z.Content = rd["POPIS"].ToString().Trim();
                        // The label takes the window background, so only its bold text is visible.
                        z.Background = this.Background;
                        z.FontFamily = new System.Windows.Media.FontFamily("CURIER NEW");
                        z.FontSize = h;
                        z.FontWeight = FontWeights.Bold;
                        z.Name = rd["NAZITEM"].ToString().Replace(" ", "");
                        Vybs.Children.Add(z);
                    }
                    Functions.DoEvents();
                }
                lSizeChange = false;
            }
        }

        /// <summary>
        /// Reads each button's table live. A table that exists with a positive SUM(MNOZ*PREDAJ)
        /// shows blue with its sum; otherwise the button shows as free.
        /// </summary>
        public void TestST()
        {
            decimal suma = 0;
            Button s;
            string cNazST;
            foreach (object o in Vybs.Children)
            {
                // The exact type-name comparison matches only plain Button instances, so labels
                // and any Button subclasses are skipped.
                if (o.GetType().ToString() == "System.Windows.Controls.Button")
                {
                    s = (Button)o;
                    cNazST = Functions.GetNazST(s.Name.Trim());
                    try
                    {
                        if (Functions.gSQL.IsTable(cNazST))
                        {
                            DataTable tab = Functions.gSQL.MSX("SELECT SUM(MNOZ*PREDAJ) FROM " + cNazST);
                            // SUM over an empty table gives a null, whose text is empty, so the
                            // sum is taken as 0.
                            if (tab.Rows[0][0].ToString().Length > 0)
                            {
                                suma = Convert.ToDecimal(tab.Rows[0][0]);
                            }
                            else
                            {
                                suma = 0;
                            }
                        }
                        else
                        {
                            suma = 0;
                        }
                        if (suma > 0)
                        {
                            s.Background = System.Windows.Media.Brushes.Blue;
                            s.Foreground = System.Windows.Media.Brushes.White;
                            s.Content = s.Name.Trim() + " " + suma.ToString("N2");
                            s.FontSize = 10;
                        }
                        else
                        {
                            // Free tables turn white here, unlike the LightSlateGray used when the
                            // plan is first built. The caption drops the old sum and turns black.
                            s.Background = System.Windows.Media.Brushes.White;
                            s.Foreground = System.Windows.Media.Brushes.Black;
                            s.Content = s.Name.Trim();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            lSizeChange = false;
        }

        private void VS_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The prompt appears only if lSizeChange is still set; only the answer "Ano" stores
            // the size, under the same keys the constructor reads.
            if (lSizeChange)
            {
                string ans = Functions.TextBoxAN("", "Ulozit zmenu velkosti okna ? ");
                if (ans=="Ano")
                {
                    // Convert.ToInt16 rounds the double size to the nearest whole number, with
                    // halves going to the even one, so 600.5 is stored as 600.
                    Functions.oIni.WriteString("WVYBSTOL", "HEIGHT", Convert.ToInt16(this.Height).ToString());
                    Functions.oIni.WriteString("WVYBSTOL", "WIDTH", Convert.ToInt16(this.Width).ToString());
                }
            }
        }

        private void VS_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lSizeChange = true;
        }
    }
}
