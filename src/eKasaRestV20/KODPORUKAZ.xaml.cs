/*
 * Previews one product group as a stack of buttons ordered by their assigned number, coloured from
 * the colour name stored in POZ2. The constructor takes the group code and may set the window
 * height from PREDAJ/HEIGHT in Functions.oIni. Window_Loaded builds the buttons through InitTov.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace eKasaRestV20
{
    public partial class KODPORUKAZ:Window
    {
        protected string xTsk;
        public KODPORUKAZ(string _Tsk)
        {
            InitializeComponent();
            // The default "0" keeps the designer height; only a positive setting overrides it.
            var nVyska=Convert.ToInt16(Functions.oIni.GetString("PREDAJ","HEIGHT","0"));
            if (nVyska>0) {
                Height=nVyska;
            }
            xTsk=_Tsk;
        }
        private void Window_Loaded(object sender,RoutedEventArgs e) { InitTov(xTsk); }
        private void InitTov(string cTsk)
        {
            var oButton=new Button();
            // Unnumbered "00" products become "99" so the LEFT(POZ2,2) sort puts them after
            // numbered ones, e.g. "03 Modra", "12 Hneda", then "99"; ties are ordered by KOD.
            Functions.gSQL.MSQ("UPDATE TOVAR SET POZ2='99' WHERE POZ2='00' AND TOSK='"+cTsk+"'");
            var table=Functions.gSQL.MSD("SELECT KOD,NAZOV,PREDAJ,DAKO,POZ2 FROM TOVAR WHERE TOSK='"+cTsk+"' ORDER BY LEFT(POZ2,2),KOD");
            TOV.Children.Clear();
            TextBlock textBlock;
            foreach (DataRow row in table.Rows) {
                // Only products with a non-blank name and a price above zero get a button; PREDAJ
                // is parsed as a decimal in the current culture.
                if (row["NAZOV"].ToString().Trim().Length>0&&Convert.ToDecimal(row["PREDAJ"].ToString())>0) {
                    oButton=new Button();
                    oButton.Height=60;
                    oButton.Width=380;
                    // At least four characters are needed before Substring(3) can yield a colour;
                    // a bare "05" uses the default background.
                    if (row["POZ2"].ToString().Trim().Length>3) {
                        var ccol=row["POZ2"].ToString().Substring(3).Trim();
                        switch (ccol) {
                        case "Original": {
                            oButton.Background=Brushes.LightSeaGreen;
                            break;
                        }
                        case "Cervena": {
                            oButton.Background=Brushes.Red;
                            oButton.Foreground=Brushes.White;
                            break;
                        }
                        case "Modra": {
                            oButton.Background=Brushes.Blue;
                            oButton.Foreground=Brushes.White;
                            break;
                        }
                        case "Zelena": {
                            oButton.Background=Brushes.Green;
                            oButton.Foreground=Brushes.White;
                            break;
                        }
                        case "Hneda": {
                            oButton.Background=Brushes.Brown;
                            oButton.Foreground=Brushes.White;
                            break;
                        }
                        // Unrecognised colour names look the same as Original.
                        default: {
                            oButton.Background=Brushes.LightSeaGreen;
                            break;
                        }
                        }
                    }
                    else {
                        oButton.Background=Brushes.LightSeaGreen;
                    }
                    oButton.BorderThickness=new Thickness(2);
                    textBlock=new TextBlock();
                    textBlock.TextWrapping=TextWrapping.Wrap;
                    textBlock.TextAlignment=TextAlignment.Left;
                    textBlock.Width=375;
                    textBlock.FontSize=14;
                    textBlock.FontWeight=FontWeights.Bold;
                    textBlock.Inlines.Add(row["KOD"].ToString().Trim()+"  "+row["NAZOV"].ToString().Trim()+Environment.NewLine);
                    // The price is padded to 65 characters to push the DaKo value toward the right
                    // of the 375-wide wrapping block.
                    textBlock.Inlines.Add(("Cena: "+Convert.ToDecimal(row["PREDAJ"].ToString()).ToString("N2")).PadRight(65)+"DaKo:  "+row["DAKO"].ToString().Trim());
                    oButton.Content=textBlock;
                    TOV.Children.Add(oButton);
                }
            }
        }
    }
}
