/*
 * Edits the DTSETUP list of order printers: name, port, the comma-separated TLTOSK codes, the cut
 * flag, the DW flag and the width. The list is shown in B1, and the edit fields stay disabled
 * until PBAD (new) or PBOP (edit) enables them. PBOK saves and PBST cancels, and both return the
 * form to the disabled state. Saving also writes the printer's three-digit number into NAMESYM of
 * the matching TSK rows and drops OBJPOZ, so the notes table per printer is rebuilt from the new
 * list.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    public partial class TLOBJSetup : Window
    {
        protected bool lDisconnect;
        /// <summary>
        /// Holds the mode, "A" from PBAD or "N" from PBOP. PBOK uses it to decide where the saved
        /// row's ID comes from, and PBVTSK uses it to allow picking codes before a row exists.
        /// </summary>
        protected string cAdd;

        public TLOBJSetup()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lDisconnect = false;
            Functions.InitAccgSQL();
            if (Functions.gSQL.IsTable("DTSETUP") == false)
            {
                Functions.gSQL.ZalTab("DTSETUP", this.StructTlDT(), true);
            }
            Functions.DTSetUpg();
            NacitajDT();
            MDisable();
        }

        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            ID.Text = "";
            MEnable();
            ID.Text = "";
            NAZOV.Text = "";
            PORT.Text = "";
            VTSK.Text = "";
            // The checkboxes are reset here because MDisable does not clear them.
            this.CBCUT.IsChecked = false;
            this.CBDW.IsChecked = false;
            NAZOV.Focus();
            cAdd = "A";
        }

        private void PBOP_Click(object sender, RoutedEventArgs e)
        {
            string cID = Functions.BXSW(B1, "ID");
            if (cID.Length == 0) return;
            MEnable();
            ID.Text = cID;
            NAZOV.Text = Functions.BXSW(B1, "NAZOV");
            PORT.Text = Functions.BXSW(B1, "PORT");
            VTSK.Text = Functions.BXSW(B1, "TLTOSK");
            OWIDTH.Text = Functions.BXSW(B1, "OWIDTH");

            // STRIH "A" means cut. Any other value, including an empty one, unchecks CBCUT.
            if (Functions.BXSW(B1, "STRIH") == "A")
            {
                this.CBCUT.IsChecked = true;
            }
            else
            {
                this.CBCUT.IsChecked = false;
            }
            // CBDW is checked when POZ starts with "DW" in any letter case, for example "dw".
            // Values shorter than two characters uncheck it.
            if (Functions.BXSW(B1, "POZ").Length > 1)
            {
                string cW = Functions.BXSW(B1, "POZ").Substring(0, 2).ToUpper();
                if (cW == "DW")
                {
                    this.CBDW.IsChecked = true;
                }
                else
                {
                    this.CBDW.IsChecked = false;

                }


            }
            else
            {
                this.CBDW.IsChecked = false;
            }
            

            NAZOV.Focus();
            cAdd = "N";
        }

        private void PBDE_Click(object sender, RoutedEventArgs e)
        {
            string cID = Functions.BXSW(B1, "ID");
            if (cID.Length == 0) return;
            if (Functions.TextBoxAN("Tlac...", "Skutocne chcete vymazat " + Functions.BXSW(B1, "NAZOV").Trim() + " zo zoznamu tlace?") == "Ano")
            {
                Functions.gSQL.MSQ("DELETE FROM DTSETUP WHERE ID="+cID);
                // OBJPOZ is dropped together with the row, so the notes table no longer lists the
                // deleted printer.
                Functions.gSQL.MSQ("DROP TABLE OBJPOZ");
                NacitajDT();
            }
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string cCut = "N";
            string cDW = "";
            string cTS = "";
            string[] cPole;
            string cID = "";
            string cCisTl = "";
            // The width defaults to 42 and is replaced only by input of two or more characters, so
            // a one-digit entry such as "8" is saved as 42.
            string cOWIDTH = "42";
            string cTskZoz = "";

            if ((bool)CBCUT.IsChecked)
            {
                cCut = "A";
            }
            if ((bool)CBDW.IsChecked)
            {
                cDW = "DW";
            }
            if (this.OWIDTH.Text.Trim().Length > 1)
            {
                cOWIDTH = this.OWIDTH.Text.Trim();
            }

            string cNazov = NAZOV.Text.Trim().Replace("'", "''");
            string cPort = PORT.Text.Trim().Replace("'", "''");
            string cVtsk = VTSK.Text.Trim().Replace("'", "''");
            cOWIDTH = cOWIDTH.Replace("'", "''");

            // An empty ID field means a new row, so the row is inserted. Otherwise the row with
            // that ID is updated.
            if (ID.Text.Trim().Length == 0)
            {
                Functions.gSQL.MSQ("INSERT INTO DTSETUP (NAZOV,PORT,TLTOSK,STRIH,POZ,OWIDTH) VALUES ('" + cNazov + "','" + cPort + "','" + cVtsk + "','" + cCut + "','" + cDW + "','"+cOWIDTH+"')");
            }
            else
            {
                Functions.gSQL.MSQ("UPDATE DTSETUP SET NAZOV='" + cNazov + "',PORT='" + cPort + "',TLTOSK='" + cVtsk + "',STRIH='" + cCut + "', POZ='" + cDW + "', OWIDTH='"+cOWIDTH+"'  WHERE ID=" + ID.Text.Trim());
            }

            cTskZoz = VTSK.Text.Trim();
            cPole = cTskZoz.Split(',');

            if (cAdd == "A")
            {
                // For a new row, the ID is taken as the largest ID in DTSETUP. That is the row
                // just inserted only when IDs grow with each insert.
                DataTable DT = Functions.gSQL.MSD("SELECT MAX(ID) FROM DTSETUP");
                cID = DT.Rows[0][0].ToString();
            }
            else
            {
                cID = ID.Text.Trim();
            }
            // Right keeps the last three characters of the ID with zeros in front. For example, ID
            // 7 gives "0007" and then "007".
            cCisTl = Functions.Right("000" + cID, 3);
            for (int i = 0; i < cPole.Length; i++)
            {
                // Because cTS is empty, the table is TSK. Every code listed in VTSK gets this
                // printer number in NAMESYM, and each code is used exactly as the split left it.
                Functions.gSQL.MSQ("UPDATE TSK"+cTS+" SET NAMESYM='"+cCisTl+"' WHERE KOD='"+cPole[i].Replace("'", "''")+"'");
            }
            NacitajDT();
            MDisable();

            // OBJPOZ is dropped after every save, so TlObjVST recreates it with one notes row for
            // each current printer.
            if (Functions.gSQL.IsTable("OBJPOZ"))
            {
                Functions.gSQL.MSQ("DROP TABLE OBJPOZ");
            }
        }

        private void PBST_Click(object sender, RoutedEventArgs e)
        {
            MDisable();
        }

        private void NacitajDT()
        {
            DataTable DT = Functions.gSQL.MSD("SELECT ID,NAZOV,PORT,STRIH,TLTOSK,POZ,OWIDTH FROM DTSETUP");
            B1.ItemsSource = DT.DefaultView;
            Functions.SetHeader(B1);
            // Only the first six columns get widths and headers here. OWIDTH keeps whatever
            // SetHeader gave it.
            B1.Columns[0].Width = 50;
            B1.Columns[0].Header = " Id";
            B1.Columns[1].Width = 100;
            B1.Columns[1].Header = " Nazov";
            B1.Columns[2].Width = 80;
            B1.Columns[2].Header = " Port";
            B1.Columns[3].Width = 50;
            B1.Columns[3].Header = " Strih";
            B1.Columns[4].Width = 90;
            B1.Columns[4].Header = " Tlacit ";
            B1.Columns[5].Width = 40;
            B1.Columns[5].Header = " DW ";
        }

        private void MDisable()
        {
            ID.Text = "";
            NAZOV.Text = "";
            PORT.Text = "";
            VTSK.Text = "";
            OWIDTH.Text = "";
            NAZOV.IsEnabled = false;
            PORT.IsEnabled = false;
            VTSK.IsEnabled = false;
            PBOK.IsEnabled = false;
            PBST.IsEnabled = false;
            this.CBCUT.IsEnabled = false;
            this.OWIDTH.IsEnabled = false;
        }

        private void MEnable()
        {
            NAZOV.IsEnabled = true;
            PORT.IsEnabled = true;
            VTSK.IsEnabled = true;
            PBOK.IsEnabled = true;
            PBST.IsEnabled = true;
            this.CBCUT.IsEnabled = true;
            this.OWIDTH.IsEnabled = true;
        }

        private DataTable StructTlDT()
        {
            return Functions.StructDT();
        }

        private void PBVTSK_Click(object sender, RoutedEventArgs e)
        {
            WVybTSKTl SelTsk = new WVybTSKTl();
            // Without an ID, the picker opens only in add mode.
            if (ID.Text.Trim().Length == 0 && cAdd != "A") return;
            // The current code list goes to the picker through Functions.gMessage, and the
            // picker's result comes back the same way.
            Functions.gMessage = VTSK.Text.Trim();
            if (ID.Text.Trim().Length > 0)
            {
                // Convert.ToInt16 accepts IDs only up to 32767.
                SelTsk.Title = Functions.StrZero(Convert.ToInt16(ID.Text), 3);
            }
            else
            {
                SelTsk.Title = "";
            }
            SelTsk.ShowDialog();
            // A result of one character or less leaves VTSK as it was.
            if (Functions.gMessage.Length <= 1) return;
            VTSK.Text = Functions.gMessage.Trim();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        private void PBIM_Click(object sender, RoutedEventArgs e)
        {
            ImportDT oImportDT = new ImportDT();
            oImportDT.ShowDialog();
        }
    }
}
