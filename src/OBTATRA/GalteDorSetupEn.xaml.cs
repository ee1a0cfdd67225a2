/*
 * Shows and saves the receipt and tax settings of a GalteDor device over the connection held in
 * Functions._nHan. On load, the check boxes and format radio buttons are filled from device
 * properties read through Functions.GalteDorGetProperty, and two boxes from the Functions globals
 * gcNP and gcCP; the connection is then closed. The OK button writes each option to the GALTEDOR
 * section of SETUPEFOX.INI in the current directory as "A"/"N" or a format digit. It then calls
 * Functions.GalteDorInitEN, first calling GalteDorInitPort when the handle is 0. When CBKZ is
 * checked, MPBFP reads the same properties back and shows them.
 */
#pragma warning disable CA1416
using OBTATRA;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace OBTATRA
{
    public partial class GaltedorSetupEn : Window
    {
      public   GaltedorSetupEn()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            int nHan = Functions._nHan;
            List<string> aPole;
            string cVal = "";
            // Index 1 of the returned list is the value used; property 6 drives CBVI and is the
            // one MPBFP labels "VatIncl.".
            aPole = Functions.GalteDorGetProperty(nHan, 6);
            cVal = aPole[1];
            // Requires a numeric string, because Convert.ToInt16 throws FormatException on text or
            // an empty string; any number other than 1, e.g. "0" or "2", clears the box.
            if (Convert.ToInt16(cVal) == 1)
            {
                CBVI.IsChecked = true;
            }
            else
            {
                CBVI.IsChecked = false;
            }
            aPole = Functions.GalteDorGetProperty(nHan, 34);
            cVal = aPole[1];
            if (Convert.ToInt16(cVal) == 1)
            {
                CBVS.IsChecked = true;
            }
            else
            {
                CBVS.IsChecked = false;
            }
            aPole = Functions.GalteDorGetProperty(nHan, 35);
            cVal = aPole[1];
            if (Convert.ToInt16(cVal) == 1)
            {
                CBVP.IsChecked = true;
            }
            else
            {
                CBVP.IsChecked = false;
            }
            aPole = Functions.GalteDorGetProperty(nHan, 71);
            cVal = aPole[1];
            if (Convert.ToInt16(cVal) == 1)
            {
                CBOD.IsChecked = true;
            }
            else
            {
                CBOD.IsChecked = false;
            }
            aPole = Functions.GalteDorGetProperty(nHan, 22);
            cVal = aPole[1];
            short nForm = Convert.ToInt16(cVal);
            // Values 1 to 4 each check one radio button; any other value leaves all four as they
            // were, and PBOK_Click then saves "3" if none is checked.
            switch (nForm)
            {
                case 1:
                    RBZH.IsChecked = true;
                    break;
                case 2:
                    RBRO.IsChecked = true;
                    break;
                case 3:
                    RBOP.IsChecked = true;
                    break;
                case 4:
                    RBRE.IsChecked = true;
                    break;
            }
            // These two boxes come from Functions globals, not the device, and are only ever set
            // here; a value other than "A" leaves the box untouched.
            if (Functions.gcNP == "A")
            {
                CBNS.IsChecked = true;
            }
            if (Functions.gcCP == "A")
            {
                CBPC.IsChecked = true;
            }
            Functions.DoEvents();
            // Closes the connection used above while Functions._nHan keeps its value, so
            // PBOK_Click takes its else branch whenever that handle was non-zero.
            Functions.GalteDorDisconnect(nHan);
        }
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            // All keys are written before the connection check below, so they are stored even if
            // that check fails.
            GFIniFile FSetup = new GFIniFile(Directory.GetCurrentDirectory() + "\\SETUPEFOX.INI");
            //nastavenie typu tlace
            if (CBNS.IsChecked == true)
            {
                // CBNS, loaded from gcNP, is stored under the SETPROPERTY key.
                FSetup.WriteString("GALTEDOR", "SETPROPERTY", "A");

            }
            else
            {
                FSetup.WriteString("GALTEDOR", "SETPROPERTY", "N");
            }
            //nastavenia ceny s dph
            if (CBVI.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "CENASDA", "A");

            }
            else
            {
                FSetup.WriteString("GALTEDOR", "CENASDA", "N");
            }
            //rozpisane dane
            if (CBVS.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "ROZPISDANE", "A");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "ROZPISDANE", "N");
            }
            //otvor zasuvky
            if (CBOD.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "OTVORZAS", "A");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "OTVORZAS", "N");
            }

            //strihanie pasky
            if (CBPC.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "STRIH", "A");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "STRIH", "N");
            }

            //formatovanie uctenky
            if (RBZH.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "FORMATUC", "1");
            }
            else if (RBRO.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "FORMATUC", "2");
            }
            else if (RBOP.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "FORMATUC", "3");
            }
            else if (RBRE.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "FORMATUC", "4");
            }
            else
            {
                // With no format radio button checked, "3" is saved as the default.
                FSetup.WriteString("GALTEDOR", "FORMATUC", "3");
            }

            //platidla v uctenke
            if (CBVP.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "PLATIDLA", "A");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "PLATIDLA", "N");
            }

            // kontrola pripojenia
            if (Functions._nHan == 0)
            {
                // A positive return from GalteDorInitPort counts as connected; GalteDorInitEN is
                // still passed Functions._nHan, not that return value.
                if (Functions.GalteDorInitPort() > 0)
                {
                    Functions.GalteDorInitEN(Functions._nHan);
                    MessageBox.Show("Nastavenia ulozene.");
                    if (CBKZ.IsChecked == true)
                    {
                        // MPBFP runs before Close, so its message box appears while this window is
                        // still open.
                        MPBFP(true);
                    }
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Chyba pripojenia k GalteDor-u. Nastavenia nie su hlozene.");
                }
            }
            else
            {
                Functions.GalteDorInitEN(Functions._nHan);
                MessageBox.Show("Nastavenia ulozene.");
                if (CBKZ.IsChecked == true)
                {
                    MPBFP(true);
                }
                this.Close();
            }
        }
        /// <summary>
        /// Reads properties 6, 34, 35, 71 and 22 back from the device one at a time and joins their
        /// last characters into a summary. Each query is independent: a non-zero SendCommand result
        /// shows GalteDorErrorBox and leaves that part out of the message. The handle is
        /// Functions._nHan, or a fresh GalteDorInitPort result when that is 0, and it is
        /// disconnected at the end in both cases.
        /// </summary>
        private void MPBFP(bool lUkazInfo)
        {
            int nHan = 0;
            int nRC = 0;
            string cMessage = "";
            string cVal = "";
            string cRs = "";
            if (Functions._nHan == 0)
            {
                nHan = Functions.GalteDorInitPort();
            }
            else
            {
                nHan = Functions._nHan;
            }
            
            //vrat sadzbu dph s dph
            nRC = Functions.SendCommand(nHan, "getProperty", "6");
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "GetProperty..");
            }
            else
            {
                cRs = Functions.GalteDorGetResponse(nHan);
                // Only the last character of the trimmed response is kept, e.g. a response ending
                // in "1" gives "1", while a value of 12 would show as "2"; an empty response makes
                // Substring throw ArgumentOutOfRangeException.
                cVal = cRs.Trim().Substring(cRs.Trim().Length - 1);
                // Assigns rather than appends, so if property 6 fails the message starts with the
                // three spaces of the next part.
                cMessage = "VatIncl.: " + cVal;
            }
            //Rozpisane dane
            nRC = Functions.SendCommand(nHan, "getProperty", "34");
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "GetProperty..");
            }
            else
            {
                cRs = Functions.GalteDorGetResponse(nHan);
                cVal = cRs.Trim().Substring(cRs.Trim().Length - 1);
                cMessage = cMessage + "   VatSummary: " + cVal;
            }
            //Platidla v uctenke
            nRC = Functions.SendCommand(nHan, "getProperty", "35");
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "GetProperty..");
            }
            else
            {
                cRs = Functions.GalteDorGetResponse(nHan);
                cVal = cRs.Trim().Substring(cRs.Trim().Length - 1);
                cMessage = cMessage + "   Platidla: " + cVal;
            }
            //otvor zasuvku
            nRC = Functions.SendCommand(nHan, "getProperty", "71");
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "GetProperty..");
            }
            else
            {
                cRs = Functions.GalteDorGetResponse(nHan);
                cVal = cRs.Trim().Substring(cRs.Trim().Length - 1);
                cMessage = cMessage + "   Otvor zas.: " + cVal;
            }
            //formatovanie uctenky
            nRC = Functions.SendCommand(nHan, "getProperty", "22");
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "GetProperty..");
            }
            else
            {
                cRs = Functions.GalteDorGetResponse(nHan);
                cVal = cRs.Trim().Substring(cRs.Trim().Length - 1);
                cMessage = cMessage + "   Format: " + cVal;
            }
            // Disconnects even when nHan is the shared Functions._nHan handle.
            Functions.GalteDorDisconnect(nHan);
            if (lUkazInfo)
            {
                // The text is built and the connection closed even when lUkazInfo is false.
                MessageBox.Show(cMessage, "Udaje v FP");
            }
        }
    }
}
