/*
 * Chooses how the app reaches the GalteDor device (USB, serial COM or network) and stores those
 * connection settings in the GALTEDOR section of SETUPEFOX.INI. On load, the Functions globals
 * fill the form, and the radio buttons call NastavP, which sets VPORT's label and enables only the
 * inputs that link needs. ConnectGalteDor opens a handle from the current form values. The test
 * and reconnect buttons open a handle, save without closing and disconnect, while the
 * extended-settings button keeps the handle in Functions._nHan for GaltedorSetupEn.
 */
#pragma warning disable CA1416
using OBTATRA;
using System;
using System.IO;
using System.Windows;

namespace OBTATRA
{
    public partial class GalteDorSetup : Window
    {
      /// <summary>
      /// Connection settings window. The chosen link type is kept in VPORT's label, and ConnectGalteDor
      /// reads it from there.
      /// </summary>
      public   GalteDorSetup()
        {
            InitializeComponent();
        }

        private void Window_loaded(object sender, RoutedEventArgs e)
        {
           // Runs before the switch, which reads Functions.gcTP; the text boxes below read gnBR,
           // gnLn and gcIP.
           Functions.GalteDorInit();
            // Compared in upper case; an unrecognised value checks no radio button and sets no
            // label.
            switch (Functions.gcTP.ToUpper())
            {
                case "USB":
                    RBUSB.IsChecked = true;
                    CBPORT.IsEnabled = true;
                    VPORT.Content = "USB";
                    break;
                case "COM":
                    RBCOM.IsChecked = true;
                    CBPORT.IsEnabled = true;
                    BAUDR.IsEnabled = true;
                    LINKA.IsEnabled = true;
                    VPORT.Content = "COM";
                    break;
                case "NET":
                    RBNET.IsChecked = true;
                    IPA.IsEnabled = true;
                    VPORT.Content = "NET";
                    break;
            }
            // Called once here, so the port list is filled a single time; for USB and COM the
            // enabled combo box gets the list and a preselected entry.
            GetComPort();
            BAUDR.Text = Functions.gnBR.ToString();
            LINKA.Text = Functions.gnLn.ToString();
            IPA.Text = Functions.gcIP;
        }
        /// <summary>
        /// Adds every serial port name to CBPORT and selects the last; with no ports Length - 1 is
        /// -1, which selects nothing, and ConnectGalteDor then returns 0 for USB and COM because
        /// the empty text is shorter than four characters.
        /// </summary>
        private void GetComPort()
        {
            var ports = System.IO.Ports.SerialPort.GetPortNames();
            foreach (var port in ports)
            {
                CBPORT.Items.Add(port);
            }
            CBPORT.SelectedIndex = ports.Length - 1;
        }
        private void RBUSB_Click(object sender, RoutedEventArgs e)
        {
            NastavP("USB");
        }

        private void RBCOM_Click(object sender, RoutedEventArgs e)
        {
            NastavP("COM");
        }

        private void RBNET_Click(object sender, RoutedEventArgs e)
        {
            NastavP("NET");
        }
        /// <summary>
        /// VPORT is set first because ConnectGalteDor reads the link type from it; every input is
        /// disabled and then only those of the chosen type are enabled, e.g. COM enables the port,
        /// baud rate and link address.
        /// </summary>
        private void NastavP(string cPort)
        {
            VPORT.Content = cPort;
            CBPORT.IsEnabled = false;
            BAUDR.IsEnabled = false;
            LINKA.IsEnabled = false;
            IPA.IsEnabled = false;
            switch (cPort.ToUpper())
            {
                case "USB":
                    CBPORT.IsEnabled = true;
                    break;
                case "COM":
                    CBPORT.IsEnabled = true;
                    BAUDR.IsEnabled = true;
                    LINKA.IsEnabled = true;
                    break;
                case "NET":
                    IPA.IsEnabled = true;
                    break;
            }
        }

        private void PBTE_Click(object sender, RoutedEventArgs e)
        {
            // An open shared connection is aborted and closed before the test connection is made;
            // Functions._nHan itself keeps its value.
            if (Functions._nHan > 0)
            {
                GalteDor.Abort(Functions._nHan);
                Functions.GalteDorDisconnect(Functions._nHan);
            }
            int nHan = ConnectGalteDor();
            if (nHan > 0)
            {
                MessageBox.Show("Pripojenie uspesne.", "Galtedor ...");
                // Settings are saved only after a successful connection, and the test handle is
                // closed straight after.
                SaveValues(false);
                Functions.GalteDorDisconnect(nHan);
            }
            else
                MessageBox.Show("Chyba pripojenia GalteDor-u.", "Galtedor ...");
        }

        private void PBRN_Click(object sender, RoutedEventArgs e)
        {
            int nHan = ConnectGalteDor();
            if (nHan > 0)
            {
                // Stored so that GaltedorSetupEn reads and writes the device over this same
                // connection.
                Functions._nHan = nHan;
                var oSetupEn = new GaltedorSetupEn();
                oSetupEn.ShowDialog();
            }
            else MessageBox.Show("Chyba pripojenia. Bez pripojenia sa nedaju nastavit rozsirene nastavenia.");
        }

        private int ConnectGalteDor()
        {
            string cTyp = "USB";
            int nHand = 0;
            int nPort = 0;
            //nastavenia pripojenia
            cTyp = VPORT.Content.ToString().Trim(); //typ pripojenia
            // Compared without ToUpper because VPORT only gets "USB", "COM" or "NET". Any other
            // value, or no port chosen for USB or COM, returns 0, which callers treat as a failed
            // connection.
            switch (cTyp)
            {
                case "USB":
                    string cPort = CBPORT.Text.Trim();//cislo portu
                    // A name shorter than four characters leaves nHand at 0; otherwise the text
                    // after the first three characters is the number, e.g. "COM3" gives 3.
                    if (cPort.Length < 4) break;
                    nPort = Convert.ToInt16(cPort.Substring(3));
                    nHand = Functions.ConnectUSB(nPort);
                    break;
                case "COM":
                    string cPortCom = CBPORT.Text.Trim();//cislo portu
                    if (cPortCom.Length < 4) break;
                    // Convert throws FormatException if the baud rate or link address is not
                    // numeric.
                    int nBaudRate = Convert.ToInt32(BAUDR.Text.Trim());
                    short nLinkAdr = Convert.ToInt16(LINKA.Text.Trim());
                    nPort = Convert.ToInt16(cPortCom.Substring(3));
                    // ConnectRS232 receives the full port name such as "COM3", not the parsed
                    // number.
                    nHand = GalteDor.ConnectRS232(cPortCom, nBaudRate, nLinkAdr);
                    break;
                case "NET":
                    // The address is passed as typed, without Trim.
                    nHand = GalteDor.ConnectTCP(IPA.Text);
                    break;
            }
            return nHand;
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            SaveValues(true);
        }

        private void SaveValues(bool lClose)
        {
            //pripojenie typ portu
            string cPort = CBPORT.Text.Trim();
            // Only the port number is saved, e.g. "COM3" gives "3". It is written even when the
            // link is NET; with no port listed the stored number stays.
            string EFPORT = cPort.Length > 3 ? cPort.Substring(3) : Functions.gnPort.ToString();
            GFIniFile FSetup = new GFIniFile(Directory.GetCurrentDirectory() + "\\SETUPEFOX.INI");
            FSetup.WriteString("GALTEDOR", "EPORT", EFPORT);
            // PRINTERTYPE is only written when RBTE is checked; otherwise the stored value stays.
            if (RBTE.IsChecked == true)
                FSetup.WriteString("GALTEDOR", "PRINTERTYPE", "T");

            // Each checked link type updates both the INI and Functions.gcTP; with none checked,
            // both keep their earlier value.
            if (RBUSB.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "PRIPOJENIE", "USB");
                Functions.gcTP = "USB";
            }
            if (RBCOM.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "PRIPOJENIE", "COM");
                Functions.gcTP = "COM";
            }

            if (RBNET.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "PRIPOJENIE", "NET");
                Functions.gcTP = "NET";
            }

            // These three values are saved for every link type, including those whose inputs are
            // disabled.
            FSetup.WriteString("GALTEDOR", "BAUDRATE", BAUDR.Text.Trim());
            FSetup.WriteString("GALTEDOR", "LINKADR", LINKA.Text.Trim());
            FSetup.WriteString("GALTEDOR", "IPADRESA", IPA.Text.Trim());
            if (lClose)
            {
                this.Close();
            }
        }

        private void PBRP_Click(object sender, RoutedEventArgs e)
        {
            // Uses the shared handle as it stands, which is 0 when no connection has been stored
            // in it.
            Functions.GalteDorResetPrinter(Functions._nHan);
        }

        private void PBRC_Click(object sender, RoutedEventArgs e)
        {
            // Unlike PBTE_Click, the shared handle is closed without Abort and without checking
            // that it is above 0; the rest matches PBTE_Click.
            Functions.GalteDorDisconnect(Functions._nHan);
            int nHan = ConnectGalteDor();
            if (nHan > 0)
            {
                MessageBox.Show("Pripojenie uspesne.", "Galtedor ...");
                SaveValues(false);
                Functions.GalteDorDisconnect(nHan);
            }
            else
                MessageBox.Show("Chyba pripojenia GalteDor-u.", "Galtedor ...");
        }
    }
}
