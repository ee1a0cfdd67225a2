/*
 * Runs the application's main window: on load it stops if another instance is running or a
 * required library is missing, initializes global settings and passwords, then opens the eKasa
 * device through the GalteDor calls. It reads the device's date and serial number and passes them
 * to the licence check, which sets Functions.glLicOK. Most menu handlers open a modal dialog,
 * several gated by INI flags read through Functions.oIni, by glLicOK, or by a password that the
 * input dialog hands back in Functions.gMessage. Closing the window aborts and disconnects the
 * device handle kept in Functions._nHan and shuts the application down.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Diagnostics;
using System.Media;          //   zvuk
using System.IO;
using System.IO.Ports;
using System.Reflection;
using eKasaRestV20.Properties;
using OBTATRA;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Windows.Threading;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for WPFWindow1.xaml
    /// </summary>
    public partial class WPFWindow1 : Window
    {
        public WPFWindow1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks run in order, and each failing check ends the load, so later steps can rely on
        /// the earlier ones having passed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The process list includes this instance, so a count above one means another copy
            // started from the same executable name is already running.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count() > 1)
            {
                MessageBox.Show("Aplikácia je už spustená. Ďalšie spustenie nie je možné. Ak sa nedá už spustená  aplikácia ukončiť reštartujte počítač.");
                // Shutdown does not leave the method, so the else-if chain is what keeps the later
                // setup steps from running after it.
                Application.Current.Shutdown();
            }  
            else if (!File.Exists(Functions.gWD + "Interop.ADOX.dll"))
            {
                MessageBox.Show("Knižnica Interop.ADOX.dll nie je v pracovnom priečinku.");
                Application.Current.Shutdown();
            }
            else
            {
                Functions.InitGlobals();
                // InitGlobals can ask for a restart through gMessage; the return keeps InitPWD and
                // the device setup from running.
                if (Functions.gMessage == "RESTART")
                {
                    MessageBox.Show("Aplikácia vyžaduje reštart. Program sa ukončí.");
                    Application.Current.Shutdown();
                    return;
                }

                Functions.InitPWD();

                // The discount password is loaded only when gZlavy is "A" and gZlavKar is "N";
                // otherwise gPWDZlava is left as it is.
                if (Functions.gZlavy == "A" && Functions.gZlavKar == "N")
                {
                    // Rows[0] needs at least one PWDS row with USNAME 'ZLAVY'; with no such row
                    // the indexer throws.
                    DataTable vDT = Functions.gSQL.MSD("SELECT * FROM PWDS WHERE USNAME='ZLAVY'");
                    Functions.gPWDZlava = Functions.MyDecrypt(vDT.Rows[0]["PWD"].ToString().Trim());
                }

                eKasaInit();
            }
        }

        /// <summary>
        /// Sets glLicOK on every path through the device checks. Only a missing SETUPEFOX.INI ends
        /// the program; a missing device library or device only disables printing and lets the menu
        /// run.
        /// </summary>
        private void eKasaInit()
        {
            int lHandle, lRet;
            string lDate = "";
            string lSerialNum = "";
            bool lRetVal = true;

            // Default status text for the Info box, replaced only when the serial number is read.
            Functions.gKasaInfo = " Ekasa nedostupna";
            if (File.Exists(Functions.gWD + "eKasaGalteDorComm.dll"))
            {
                if (File.Exists(Functions.gWD + "SETUPEFOX.INI"))
                {
                    // A handle of zero or less means the device could not be opened and leads to
                    // the not-found branch.
                    lHandle = Functions.GalteDorInitPort(); 
                    if (lHandle > 0)
                    {
                        Functions.gRoundType = Functions.TestActiveRound(lHandle);

                        lRet = GalteDor.SendCommand(lHandle, "gDT", "4"); // datum na ekase                                       
                        if (lRet != 0)
                        {
                            Functions.GalteDorErrorBox(lRet, "getDate  4");
                            // When the date query fails, a fixed fallback value is used so the
                            // licence check and the data file still get an eight-character date.
                            lDate = "10012020";
                        }
                        else
                        {
                            String SDate = Functions.GalteDorGetResponse(lHandle);
                            // Eight characters are taken starting at index 2 of the response, so
                            // the response must be at least ten characters long or Substring
                            // throws.
                            lDate = SDate.Substring(2, 8);
                        }

                        lRet = GalteDor.SendCommand(lHandle, "gP", "11");
                        
                        if (lRet != 0)
                        {
                            Functions.GalteDorErrorBox(lRet, "getSerialNum");
                            lSerialNum = "";
                        }
                        else
                        {
                            // The first three characters of the response are dropped; what remains
                            // is the serial number.
                            lSerialNum = Functions.GalteDorGetResponse(lHandle).Substring(3);
                            Functions.gKasaInfo = "eKasa vyr.cis.:" + lSerialNum;
                            // The file goes to the current directory, not to gWD, and holds the
                            // date, two spaces and the serial number.
                            File.WriteAllText(Directory.GetCurrentDirectory() + "\\eKasaData.txt", lDate + "  " + lSerialNum);
                        } 

                        // gMessage is cleared so that only text set by CheckLicence is shown
                        // afterwards.
                        Functions.gMessage = "";

                        lRetVal = Functions.CheckLicence(lDate, lSerialNum);

                        if (!lRetVal)
                        {
                            Functions.glLicOK = false;
                            // Messages of ten characters or fewer after trimming are ignored, so
                            // an empty result shows nothing.
                            if (Functions.gMessage.Trim().Length > 10)
                            {
                                MessageBox.Show(Functions.gMessage,"Licencia..");
                            }
                            this.Title = this.Title + "          Demo verzia bez možnosti tlačenia bločkov.";
                        }
                        else
                        {
                            Functions.glLicOK = true;
                            if (Functions.gMessage.Trim().Length > 10)
                            {
                                MessageBox.Show(Functions.gMessage,"Licencia..");
                                this.Title = this.Title + "      " + Functions.gMessage;
                            }

                            // Printing is initialized only when the licence check passes.
                            Functions.GalteDorTLInit(true);
                        }
                    }
                    else
                    {
                        Functions.glLicOK = false;
                        this.Title = this.Title + "          eKasa nenajdena - verzia bez možnosti tlačenia bločkov.";

                        // Without a device, the INI key SERVIS in section MAIN set to "A" still
                        // enables licensed functions as a service mode; any other value keeps them
                        // off.
                        if (Functions.oIni.GetString("MAIN","SERVIS","N") != "A")
                        {
                            Functions.glLicOK = false;
                        }
                        else
                        {
                            this.Title = this.Title + "          eKasa nenajdena - Servisny mod.";
                            Functions.glLicOK = true;
                        }
                    }

                    // Runs after both branches. Without a device, gRoundType was not set here and
                    // keeps whatever value it had before.
                    if (Functions.gRoundType != "3")
                    {
                        MessageBox.Show("Funkcia zaokrúhlovanie nie je aktivovaná.","GalteDor..");

                    }
                }
                else
                {
                    // Without SETUPEFOX.INI the device settings dialog is shown, and the program
                    // then exits so the new settings are read on the next start.
                    GalteDorAdmin frmGalteDorAdmin = new GalteDorAdmin();
                    frmGalteDorAdmin.ShowDialog();
                    MessageBox.Show("Aby sa zmeny prejavili je potrebný reštart programu. Program bude ukončený.");
                    Application.Current.Shutdown();
                     
                }
            
            }
            else
            {
                MessageBox.Show("Knižnica pre eKasu - eKasaGalteDorComm.dll - nie je v pracovnom priečinku. eKasa sa nedá spustiť.");
                // The window stays open, but every handler gated by glLicOK does nothing.
                Functions.glLicOK = false;
            }         
        }
 
        private void DoAppSet(object sender, RoutedEventArgs e)
        {
            AppSetup frmAppSetup = new AppSetup();
            frmAppSetup.ShowDialog();

        }

        /// <summary>
        /// Opens the ordering screen. When gInputN is "A" the number-input dialog is shown instead,
        /// after InitESCPOS.
        /// </summary>
        private void DoObj(object sender, RoutedEventArgs e)
        {
            if (Functions.gInputN == "A")
            {
                Functions.InitESCPOS();
                InputNum frmNumSel = new InputNum();
                frmNumSel.ShowDialog();
            }
            else
            {
                if (Functions.gPrihlas == "A")
                {
                    // If the GARSONS table is missing, the staff dialog opens first. The daily
                    // reset below still runs afterwards.
                    if (!Functions.gSQL.IsTable("GARSONS"))
                    {
                        MessageBox.Show("Zoznam personalu nie je vytvorený.");
                        GarsonAdmin frmGarsAdmin = new GarsonAdmin();
                        frmGarsAdmin.ShowDialog();
                    }

                    string lDnes, ldaysql;
                    lDnes = Functions.oIni.GetString("PRIHLAS", "DNES", "");
                    ldaysql = Functions.DTOCW(DateTime.Today);
                    // The INI stores the last day a reset ran. On the first open of a new day, POZ
                    // is set to '99' in every GARSONS row and today's DTOCW value is saved, so the
                    // reset runs once per day.
                    if (lDnes != ldaysql)
                    {
                        Functions.gSQL.MSQ("UPDATE GARSONS SET POZ='99'");
                        Functions.oIni.WriteString("PRIHLAS", "DNES", ldaysql);
                    }
                }

                // MONITOR169 set to "A" selects the 16:9 layout; any other value, including the
                // default "N", selects the standard one.
                string l169 = Functions.oIni.GetString("PREDAJ", "MONITOR169", "N");
                if(l169 != ("A"))
                {
                    Predaj frmPre = new Predaj();
                    frmPre.ShowDialog();
                }
                else
                {
                    Predaj_16_9 frmPre = new Predaj_16_9();
                    frmPre.ShowDialog();
                }

            }
        }
        /// <summary>
        /// Same choice of screens as DoObj, but without InitESCPOS and without the staff check and
        /// daily reset.
        /// </summary>
        private void DoObjed(object sender, RoutedEventArgs e)
        {
            if (Functions.gInputN == "A")
            {
                InputNum frmNumSel = new InputNum();
                frmNumSel.ShowDialog();
            }
            else
            {

                string l169 = Functions.oIni.GetString("PREDAJ", "MONITOR169", "N");
                if (l169 != ("A"))
                {
                    Predaj frmPre = new Predaj();
                    frmPre.ShowDialog();
                }
                else
                {
                    Predaj_16_9 frmPre = new Predaj_16_9();
                    frmPre.ShowDialog();
                }
            }
        }

        private void DoRozvoz(object sender, RoutedEventArgs e)
        {
            
        }

        private void PBIF_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void DoInfo(object sender, RoutedEventArgs e)
        {
            string lZostavene;
            lZostavene = "03.02.2019";
            
             // The version shown comes from the executing assembly's version attribute; the build
             // text above is a fixed string.
             string ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            MessageBox.Show("Zostavene: " + lZostavene + System.Environment.NewLine
                             + System.Environment.NewLine + "Verzia: " + ver + System.Environment.NewLine
                             + System.Environment.NewLine + Functions.gKasaInfo, "Info...");
        }
        private void DoExit(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        /// <summary>
        /// With an open handle, the device is aborted and then disconnected. With none, Abort(0) is
        /// attempted, and any exception it throws is reported in a message box so the close still
        /// completes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int lRetVal;
            lRetVal = 0;
            if (Functions._nHan > 0)
            {
                lRetVal = GalteDor.Abort(Functions._nHan);
                lRetVal = GalteDor.Disconnect(Functions._nHan);
            }
            else
            {
                try
                {
                    lRetVal = GalteDor.Abort(0);
                }
                catch
                {
                    MessageBox.Show("Galtedor.Abort ERROR");
                }
            }
            Application.Current.Shutdown();
        }
        private void DoROZ(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the device administration dialog only when glLicOK is true; otherwise the click
        /// does nothing.
        /// </summary>
        private void DoeKasa(object sender, RoutedEventArgs e)
        {
            if (Functions.glLicOK)
            {
                var frmEkasa = new OBTATRA.GalteDorAdmin();
                frmEkasa.ShowDialog();
            }
        }
        /// <summary>
        /// Does the same as DoeKasa.
        /// </summary>
        private void PBEK_Click(object sender, RoutedEventArgs e)
        {
            if (Functions.glLicOK)
            {
                var frmEkasa = new OBTATRA.GalteDorAdmin();
                frmEkasa.ShowDialog();
            }
        }
        /// <summary>
        /// Like the other eKasa views, shown only when glLicOK is true.
        /// </summary>
        private void DoEKL(object sender, RoutedEventArgs e)
        {
            if (Functions.glLicOK)
            {
                eKasaLog Elog = new eKasaLog();
                Elog.ShowDialog();
            }  
        }
        private void DoeKasaLog(object sender, RoutedEventArgs e)
        {
            if (Functions.glLicOK)
            {
                var frmELog = new ViewTransacStatus();
                frmELog.ShowDialog();
            }
        }

        /// <summary>
        /// Not gated by glLicOK, so this dialog opens even in demo mode.
        /// </summary>
        private void DoStav(object sender, RoutedEventArgs e)
        {

            var frmEDr = new OBTATRA.eKasaDrawer();
            frmEDr.ShowDialog();
        }

        private void DoUcty(object sender, RoutedEventArgs e)
        {
                Ucty1 frmUcty = new Ucty1();
                frmUcty.ShowDialog();
        }

        /// <summary>
        /// Opens only when gOsobUcty is "A"; otherwise the click does nothing.
        /// </summary>
        private void DoOsUcty(object sender, RoutedEventArgs e)
        {
            if(Functions.gOsobUcty == "A")
            {
                SpravaOU frmSUC = new SpravaOU();
                frmSUC.ShowDialog();
            }
        }

        /// <summary>
        /// The password prompt appears only when PWDADMIN in section MAIN is "A". The default "N"
        /// opens the goods list directly.
        /// </summary>
        private void DoPol(object sender, RoutedEventArgs e)
        {
           
            string lPWD;

            lPWD = Functions.oIni.GetString("MAIN", "PWDADMIN", "N");
            string pwdadmin = Functions.GetPWD("ADMIN");

            if (lPWD == "A")
            {
                // gMessage is cleared before the dialog so that an earlier value cannot match the
                // admin password.
                Functions.gMessage = "";
                PWDInput frmPWD = new PWDInput();
                frmPWD.ShowDialog();

                if (Functions.gMessage == pwdadmin)
                {
                    Tovary frmTov = new Tovary();
                    frmTov.ShowDialog();
                }
                else
                {
                    MessageBox.Show("Nespravne heslo.");   
                }
            }
            else
            {
                Tovary frmTov = new Tovary();
                frmTov.ShowDialog();
            }
        }

        private void DoPorPol(object sender, RoutedEventArgs e)
        {
            KODPOR frmKODPOR = new KODPOR();
            frmKODPOR.ShowDialog();
        }

        private void DoNStoly(object sender, RoutedEventArgs e)
        {
            NoveStoly frmNStoly = new NoveStoly();
            frmNStoly.ShowDialog();
        }

        private void DoOstoly(object sender, RoutedEventArgs e)
        {
            OStoly frmOStoly = new OStoly();
            frmOStoly.ShowDialog();
        }

        private void DoImport(object sender, RoutedEventArgs e)
        {
            Import frmImport = new Import();
            frmImport.ShowDialog();
        }

        private void DoImpXML(object sender, RoutedEventArgs e)
        {
            ImportStoly frmImpXML = new ImportStoly();
            frmImpXML.ShowDialog();
        }
        private void DoImpStoly(object sender, RoutedEventArgs e)
        {
            ImportZOZGS frmImpZOZGS = new ImportZOZGS();
            frmImpZOZGS.ShowDialog();
        }
        private void DoImpOU(object sender, RoutedEventArgs e)
        {
            OSUCImport frmImpOU = new OSUCImport();
            frmImpOU.ShowDialog();
        }
        private void DoRecovTab(object sender, RoutedEventArgs e)
        {
            RecoveryTab frmRecovTab = new RecoveryTab();
            frmRecovTab.ShowDialog();
        }
        private void DoPLu(object sender, RoutedEventArgs e)
        {
            PLU frmPLU = new PLU();
            frmPLU.ShowDialog();
        }

        private void DoDenUz(object sender, RoutedEventArgs e)
        {
            DennaUz frmDenUz = new DennaUz();
            frmDenUz.ShowDialog();
        }
        /// <summary>
        /// Opening the password-change dialog requires the current admin password, compared against
        /// GetPWD("ADMIN") after InitAccgSQL.
        /// </summary>
        private void DoPWD(object sender, RoutedEventArgs e)
        {
            Functions.gMessage = "";
            Functions.InitAccgSQL();
            string pwdadmin = Functions.GetPWD("ADMIN");
            PWDInput frmPWDI = new PWDInput();
            frmPWDI.ShowDialog();

            if (Functions.gMessage == pwdadmin)
            {
                ChangePWD frmPWD = new ChangePWD();
                frmPWD.ShowDialog();
            }
            else
            {
                if (Functions.oIni.GetString("MAIN","SHOWPWD","") == "<SERVICE_KEY>")
                {
                    MessageBox.Show(pwdadmin + "   " + Functions.gMessage, "");
                }
                                
            }       
        }

        private void DoKonSum(object sender, RoutedEventArgs e)
        {
            SumarPrhl frmSumarPrhl = new SumarPrhl();
            frmSumarPrhl.ShowDialog();
        }

        /// <summary>
        /// With gTlObj "N" the user is asked first; only the answer "Ano" writes TLACOBJ=A to the
        /// INI and opens the setup.
        /// </summary>
        private void DoSetupTlObj(object sender, RoutedEventArgs e)
        {
            if (Functions.gTlObj == "N")
            {
                string lDec;
                lDec = Functions.TextBoxAN("Tlač obj...", "Tlač objednávok nie je povolená v konfiguračnom súbore. Povoliť ?");
                if (lDec != "Ano")
                {
                    return;
                }
                else
                {
                    Functions.oIni.WriteString("MAIN", "TLACOBJ", "A");
                }
            }

            TLOBJSetup frmSetupTlacObj = new TLOBJSetup();
            frmSetupTlacObj.ShowDialog();
        }

        /// <summary>
        /// Order history opens only when gTlObj is "A".
        /// </summary>
        private void DoHiOb(object sender, RoutedEventArgs e)
        {
            if (Functions.gTlObj == "A")
            {
                HistTlObj frmHisObj = new HistTlObj();
                frmHisObj.ShowDialog();
            }    
        }

        private void DoIniFileEdit(object sender, RoutedEventArgs e)
        {
            VstHesloNum frmHeslo = new VstHesloNum();
            Functions.gMessage = "";
            Functions.InitAccgSQL();
            // Reads the admin password straight from the PWDS table; Rows[0] needs an ADMIN row to
            // exist, or the indexer throws.
            DataTable vDT = Functions.gSQL.MSD("SELECT * FROM PWDS WHERE USNAME='ADMIN'");
            string lHeslo = Functions.MyDecrypt(vDT.Rows[0]["PWD"].ToString().Trim());
            frmHeslo.ShowDialog();

            if (Functions.gMessage == lHeslo || Functions.gMessage == "<SERVICE_CODE>")
            {
                EditIniFile frmFile = new EditIniFile();
                frmFile.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the manager dialog only when the entered text equals the admin password from
        /// GetPWD("ADMIN").
        /// </summary>
        private void DoSpravcaST(object sender, RoutedEventArgs e)
        {
            string pwdadmin = Functions.GetPWD("ADMIN");

            PWDInput frmPWD = new PWDInput();
            frmPWD.ShowDialog();

            if (Functions.gMessage == pwdadmin)
            {
                SpravcaST frmSTMan = new SpravcaST();
                frmSTMan.ShowDialog();
            }
            else
            {
                MessageBox.Show("Nespravne heslo.");
            }
        }

        /// <summary>
        /// Staff management is offered only when staff login (gPrihlas) is "A".
        /// </summary>
        private void DoGarsons(object sender, RoutedEventArgs e)
        {
            if (Functions.gPrihlas == "A")
            {
                GarsonAdmin frmGarsAdmin = new GarsonAdmin();
                frmGarsAdmin.ShowDialog();
            }           
            else
            {
                MessageBox.Show("Prihlasovanie nie ja povolene.");
            }
        }

        private void DoKonzola(object sender, RoutedEventArgs e)
        {
            PWDInput frmPWD = new PWDInput();
            frmPWD.ShowDialog();

            if (Functions.gMessage == "<CONSOLE_PASSWORD>" || Functions.gMessage == "<SERVICE_KEY>")
            {
                SQLKonzla frmKon = new SQLKonzla();
                frmKon.ShowDialog();
            }
        }

        /// <summary>
        /// InitGSQL runs before Export2XML in this order on every click.
        /// </summary>
        private void DoExStol(object sender, RoutedEventArgs e)
        {
            Functions.InitGSQL();
            Functions.Export2XML();
        }

    }
}
