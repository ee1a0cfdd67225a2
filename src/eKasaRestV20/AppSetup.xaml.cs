/*
 * Shows one check box per A/N option of the MAIN section, plus the register number and the
 * delivery VAT rate, and writes them back through Functions.oIni. Window_Loaded builds the boxes
 * from aVolby and keeps each INI key in the box's Tag. PBOK_Click reads the keys back from those
 * Tags, so aVolby is the only list of options. Nothing is written unless both text fields are
 * valid.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Nastavenia z MAIN, ktore cita InitGlobals; platia od noveho spustenia programu.
    /// </summary>
    public partial class AppSetup : Window
    {
        // Kluc A/N v MAIN a jeho popis
        private static readonly string[,] aVolby =
        {
            { "INPUTN", "Predaj cez číselné zadávanie stola a položiek" },
            { "PRIHLAS", "Prihlasovanie personálu" },
            { "OSOBUCTY", "Osobné účty" },
            { "ZLAVY", "Zľavy na účte" },
            { "ZLAVKAR", "Zľavy zo zľavových kariet (inak heslom)" },
            { "PLATIDLA", "Platba kartou" },
            { "PBDUCET", "Tlačidlo predbežného účtu" },
            { "PBDUCETK", "Predbežný účet s QR kódom a pätičkou" },
            { "RAWPRINTER", "Predbežný účet na tlačiareň bez riadiacich kódov" },
            { "MOBCAS", "Mobilný čašník (objednávky sa na pokladnici nespracujú)" },
            { "VYBSTOL", "Výber stola z plánu stolov (inak zo zoznamu)" },
            { "ZLAVA2REC", "Zľava vypísaná na bločku" },
            { "TLACOBJ", "Tlač objednávok" }
        };

        public AppSetup()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < aVolby.GetLength(0); i++)
            {
                // A key missing from MAIN reads as "N". Only the exact text "A" checks the box, so
                // a lower-case "a" leaves it unchecked.
                VOLBY.Children.Add(new CheckBox { Tag = aVolby[i, 0], Content = aVolby[i, 1], Margin = new Thickness(2), IsChecked = Functions.oIni.GetString("MAIN", aVolby[i, 0], "N") == "A" });
            }
            CPC.Text = Functions.oIni.GetString("MAIN", "CPC", "01");
            DPHROZ.Text = Functions.oIni.GetString("MAIN", "DPHROZ", "0");
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            decimal nDPH;
            // CPC must be non-empty and contain only letters and digits. The VAT rate accepts a
            // comma or a dot, so "10,5" becomes 10.5, and it must not be negative. If either check
            // fails, nothing is saved.
            string cCPC = CPC.Text.Trim();
            // CPC je sucastou nazvu tabulky PREDAJ<CPC>
            if (cCPC == "" || !cCPC.All(char.IsLetterOrDigit) || !decimal.TryParse(DPHROZ.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out nDPH) || nDPH < 0)
            {
                MessageBox.Show("Nesprávne číslo pokladnice alebo sadzba DPH pre rozvoz.");
                return;
            }
            // Each box stores "A" or "N" under the key held in its Tag. A box whose IsChecked is
            // null is saved as "N".
            foreach (CheckBox oCB in VOLBY.Children)
            {
                Functions.oIni.WriteString("MAIN", oCB.Tag.ToString(), oCB.IsChecked == true ? "A" : "N");
            }
            Functions.oIni.WriteString("MAIN", "CPC", cCPC);
            // Written with invariant culture, so 10.5 is stored as "10.5" whatever the regional
            // decimal separator is.
            Functions.oIni.WriteString("MAIN", "DPHROZ", nDPH.ToString(CultureInfo.InvariantCulture));
            MessageBox.Show("Nastavenia sú uložené. Zmeny sa prejavia po novom spustení programu.");
            Close();
        }

        private void PBEX_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
