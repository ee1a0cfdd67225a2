/*
 * Edits part of the GalteDor device settings over the open Functions._nHan connection: the CBVS,
 * CBVP and CBOD boxes tied to properties 34, 35 and 71, plus CBPC, which lives only in the INI.
 * Loading reads each property through Functions.GalteDorGetProperty and leaves the connection
 * open. Saving writes each option both to SETUPEFOX.INI and to the device with setProperty; when
 * CBKZ is checked, MPBFP then reads the values back, shows them and disconnects.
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
    public partial class GalteDorSetupNW : Window
    {
        /// <summary>
        /// Extended device settings. Expects Functions._nHan to hold the connection that GalteDorSetup
        /// opened.
        /// </summary>
        public  GalteDorSetupNW()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            int nHan = Functions._nHan;
            List<string> aPole;
            string cVal = "";
            // Index 1 of the list is the value; an empty string is read as "0", so the box is
            // cleared instead of Convert.ToInt16 throwing, though other non-numeric text still
            // throws FormatException.
            aPole = Functions.GalteDorGetProperty(nHan, 34);
            cVal = aPole[1];
            if (cVal == string.Empty) cVal = "0";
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
            if (cVal == string.Empty) cVal = "0";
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
            if (cVal == string.Empty) cVal = "0";
            if (Convert.ToInt16(cVal) == 1)
            {
                CBOD.IsChecked = true;
            }
            else
            {
                CBOD.IsChecked = false;
            }
            // Taken from the gcCP global, not the device; a value other than "A" leaves CBPC
            // untouched.
            if (Functions.gcCP == "A")
            {
                CBPC.IsChecked = true;
            }
            // Unlike GaltedorSetupEn, the connection stays open here because SaveValues sends commands
            // over it.
            Functions.DoEvents();
        }
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            // lClose is true here, so the window closes after saving unless SaveValues returns
            // early for lack of a connection.
            SaveValues(true);
        }

        /// <summary>
        /// Requires a non-zero Functions._nHan; with 0 it shows a message and returns before
        /// anything is written, so the INI and device stay unchanged. Each option goes to the INI
        /// first and is then sent as setProperty with the property number and 1 or 0 joined by a
        /// tab, e.g. "34", tab, "1". A failed command shows GalteDorErrorBox but stops neither the
        /// remaining settings nor the final message.
        /// </summary>
        private void SaveValues(bool lClose)
        {
            GFIniFile FSetup;
            int nRC=0;
            int nHan = Functions._nHan;
            char cTab= '\t';
            if (nHan == 0)
            {
                MessageBox.Show("eKasa nie je pripojená, nastavenia nie je možné uložiť.");
                return;
            }
            FSetup = new GFIniFile(Directory.GetCurrentDirectory() + "\\SETUPEFOX.INI");
            //nastavenia rozpisanych dani
            if (CBVS.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "ROZPISDANE", "A");
                nRC = GalteDor.SendCommand(nHan, "setProperty", "34" + cTab + "1");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "ROZPISDANE", "N");
                nRC = GalteDor.SendCommand(nHan, "setProperty", "34" + cTab + "0");
            }
            // nRC holds only the latest command's result, so each check has to follow its own
            // SendCommand.
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "Set rozpis dane");
            }

            //otvor zasuvku
            if (CBOD.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "OTVORZAS", "A");
                nRC = GalteDor.SendCommand(nHan, "setProperty", "71" + cTab + "1");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "OTVORZAS", "N");
                nRC = GalteDor.SendCommand(nHan, "setProperty", "71" + cTab + "0");
            }
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "Set Draw Open");
            }

            //strihanie pasky
            if (CBPC.IsChecked == true)
            {
                // STRIH is kept only in the INI; no setProperty is sent for CBPC.
                FSetup.WriteString("GALTEDOR", "STRIH", "A");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "STRIH", "N");
            }

            //platidla v uctenke
            if (CBVP.IsChecked == true)
            {
                FSetup.WriteString("GALTEDOR", "PLATIDLA", "A");
                nRC = GalteDor.SendCommand(nHan, "setProperty", "35" + cTab + "1");
            }
            else
            {
                FSetup.WriteString("GALTEDOR", "PLATIDLA", "N");
                nRC = GalteDor.SendCommand(nHan, "setProperty", "35" + cTab + "0");
            }
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "Set platidla");
            }

            // Shown even when one of the setProperty calls failed.
            MessageBox.Show("Nastavenia ulozene.");
            if (CBKZ.IsChecked == true)
            {
                // MPBFP disconnects the handle it uses, which here is Functions._nHan.
                MPBFP(true);
            }
            if (lClose)
            {
                this.Close();
            }
        }


        /// <summary>
        /// Same read-back as in GaltedorSetupEn without property 6; since cMessage starts empty,
        /// the text begins with three spaces. Property 22 is still queried although this window has
        /// no format buttons.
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

            //Rozpisane dane
            nRC = Functions.SendCommand(nHan, "getProperty", "34");
            if (nRC != 0)
            {
                Functions.GalteDorErrorBox(nRC, "GetProperty..");
            }
            else
            {
                cRs = Functions.GalteDorGetResponse(nHan);
                // Keeps only the last character of the trimmed response; an empty response makes
                // Substring throw ArgumentOutOfRangeException.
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
            // Closes the connection whether it came from Functions._nHan or from GalteDorInitPort.
            Functions.GalteDorDisconnect(nHan);
            if (lUkazInfo)
            {
                MessageBox.Show(cMessage, "Udaje v FP");
            }
        }
    }
}
