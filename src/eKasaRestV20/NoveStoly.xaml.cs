/*
 * Maintains the ZOZGSAUTO template of table groups, with a description, a marker and a count per
 * group, and regenerates the real table lists from it. Window_Loaded creates the template table if
 * it is absent and binds it to the grid B1. PBOP copies the selected row into the edit fields,
 * PBAD clears ID so the next save inserts, and PBOK inserts or updates depending on whether ID is
 * empty. PBGE rebuilds ZOZGSPOP and ZOZGS from the template, writing one group row and POCET table
 * rows per template row.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eKasaRestV20
{
    public partial class NoveStoly : Window
    {
        public NoveStoly()
        {
            InitializeComponent();
        }

        #region EVENT_HANDLING

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // InitAccgSQL runs before any query through Functions.gSQL in this window.
            Functions.InitAccgSQL();

            if (!Functions.gSQL.IsTable("ZOZGSAUTO")) {InitZoz(); }

            NacitajZoz();
        }

        #region KLIK

        private void PBAD_Click(object sender, RoutedEventArgs e)
        {
            ID.Text = ""; POPIS.Focus();
        }

        private void PBOP_Click(object sender, RoutedEventArgs e)
        {
            string xID = Functions.BXSW(B1, "ID");
            // An empty ID from BXSW leaves the form unchanged.
            if (xID == string.Empty) return;

            ID.Text = xID;
            POPIS.Text = Functions.BXSW(B1, "NAZITEM");
            ZNAK.Text = Functions.BXSW(B1, "NAZCHAR");
            POCET.Text = Functions.BXSW(B1, "POCET");
            POPIS.Focus();
        }

        private void PBDE_Click(object sender, RoutedEventArgs e)
        {
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            string xCmd = "";

            // Saving needs all three text fields filled and a POCET that parses as an int; a
            // non-empty ID that doesn't parse also aborts silently.
            if (POPIS.Text.Trim() == string.Empty || ZNAK.Text.Trim() == string.Empty || POCET.Text.Trim() == string.Empty) return;

            int xPocet, xId = 0;
            if (!int.TryParse(POCET.Text.Trim(), out xPocet)) return;
            if (ID.Text.Trim() != string.Empty && !int.TryParse(ID.Text.Trim(), out xId)) return;

            // The duplicate-marker check runs only for new rows; an update writes NAZCHAR without
            // it.
            if (ID.Text.Trim() == string.Empty)
            {
                DataTable D1 = Functions.gSQL.MSD("SELECT NAZCHAR FROM ZOZGSAUTO WHERE NAZCHAR='" + SqlText(ZNAK.Text.Trim()) + "'");

                if (D1.Rows.Count > 0) { MessageBox.Show("Zadaný znak je už použitý."); return; }
            }

            if (ID.Text.Trim() == string.Empty)
            {
                xCmd = "INSERT INTO ZOZGSAUTO (NAZITEM,NAZCHAR,POCET) VALUES ('" + SqlText(POPIS.Text.Trim()) + "','" + SqlText(ZNAK.Text.Trim()) + "'," + xPocet.ToString() + ")";
            }
            else
            {
                xCmd = "UPDATE ZOZGSAUTO SET NAZITEM='" + SqlText(POPIS.Text.Trim()) + "', NAZCHAR='" + SqlText(ZNAK.Text.Trim()) + "',POCET=" + xPocet.ToString() + " WHERE ID=" + xId.ToString();
            }
            Functions.gSQL.MSQ(xCmd);
            NacitajZoz();
            Functions.DoEvents();
            // Fields are cleared after the grid reloads, so ID is empty and the next save inserts.
            ID.Text = ""; POPIS.Text = ""; ZNAK.Text = ""; POCET.Text = "";
        }

        private void PBGE_Click(object sender, RoutedEventArgs e)
        {
            string cmd = ""; int xCitac, xSlo;

            // The template is read before the confirmation; answering anything but Ano leaves both
            // tables untouched.
            DataTable DA = Functions.gSQL.MSD("SELECT * FROM ZOZGSAUTO ORDER BY ID");

            if (Functions.TextBoxAN("Zoznam stolov....", "Súčasný zoznam stolov bude vymazaný. Pokračovať?") == "Ano")
            {
                // Both tables are dropped and recreated, so all existing rows, including any SUMA
                // values in ZOZGS, are lost.
                if (Functions.gSQL.IsTable("ZOZGS")) { Functions.gSQL.MSQ("DROP TABLE ZOZGS"); }
                if (Functions.gSQL.IsTable("ZOZGSPOP")) { Functions.gSQL.MSQ("DROP TABLE ZOZGSPOP"); }

                Functions.gSQL.ZalTab("ZOZGS", Functions.StructZozGS(), true);
                InitPOP();
                // xCitac runs across all groups while xSlo restarts at 1 per group: groups A with
                // 3 and B with 2 give NAZITEM from StrZero of 1 to 5 and NAZNUM 1, 2, 3 then 1, 2.
                xCitac = 0;

                foreach (DataRow R1 in DA.Rows)
                {
                    Functions.gSQL.MSQ("INSERT INTO ZOZGSPOP (POPIS,POCET) VALUES ('" + SqlText(R1["NAZITEM"].ToString().Trim()) + "'," + R1["POCET"].ToString() + ")");

                    // The progress bar is rescaled per group, so it shows progress within the
                    // current group only.
                    PB1.Maximum = Convert.ToInt32(R1["POCET"]); PB1.Value = 0;
                    xSlo = 1;
                    while (xSlo <= Convert.ToInt32(R1["POCET"]))
                    {
                        xCitac++;
                        // Every generated table starts with SUMA 0, DRUH ST, and SIRKA and VYSKA
                        // of 60.
                        cmd = "INSERT INTO ZOZGS (POPIS,NAZITEM,DRUH,NAZCHAR,NAZNUM,SIRKA,VYSKA,SUMA) VALUES ('" + SqlText(R1["NAZITEM"].ToString().Trim()) + "','PBST" + Functions.StrZero(xCitac,3) + "','ST','" + SqlText(R1["NAZCHAR"].ToString().Trim()) + "'," + xSlo.ToString() + ",60,60,0)";
                        Functions.gSQL.MSQ(cmd);
                        PB1.Value = xSlo; Functions.DoEvents();
                        xSlo = xSlo + 1;
                    }
                }
                MessageBox.Show("Generovanie ukoncene.");
            }
        }

        #endregion

        #endregion

        #region POMOCNE

        private void NacitajZoz()
        {
            DataTable DA = Functions.gSQL.MSD("SELECT ID,NAZITEM,NAZCHAR,POCET FROM ZOZGSAUTO ORDER BY ID");
            B1.ItemsSource = DA.DefaultView;

            // Column indexes 0 to 3 follow the SELECT's column order, so changing that order
            // relabels the headers.
            B1.Columns[0].Header = " ID"; B1.Columns[0].Width = 40;
            B1.Columns[1].Header = " Popis"; B1.Columns[1].Width = 160;
            B1.Columns[2].Header = " Znak"; B1.Columns[2].Width = 40;
            B1.Columns[3].Header = " Pocet"; B1.Columns[3].Width = 60;
        }

        private void POCET_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the last character of the input is tested; a non-digit is marked handled, which
            // stops it from reaching the box.
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        private void ZNAK_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool lOK;
            lOK = true;
            if (!(char.IsDigit(e.Text, e.Text.Length - 1) | lOK))
            {
                e.Handled = false;
            }
        }

        private void InitZoz()
        {
            DataTable DS = Functions.GetStructTable();

            Functions.Faadd(DS, "ID", "N", 6, 0);
            Functions.Faadd(DS, "NAZITEM", "C", 20, 0);
            Functions.Faadd(DS, "NAZCHAR", "C", 2, 0);
            Functions.Faadd(DS, "POCET", "N", 2, 0);

            Functions.gSQL.ZalTab("ZOZGSAUTO", DS, true);
        }

        private void InitPOP()
        {
            Functions.gSQL.ZalTab("ZOZGSPOP", Functions.StructZozGSPop(), true);
        }

        private static string SqlText(string xText)
        {
            // Doubles single quotes so the text can sit inside a quoted SQL literal; null becomes
            // an empty string.
            return xText == null ? "" : xText.Replace("'", "''");
        }

        #endregion
    }
}
