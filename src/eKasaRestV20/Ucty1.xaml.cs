/*
 * Lists one day's receipts from UCTY<gRok>, shows the lines of the selected receipt and refunds
 * it. Window_Loaded makes sure the receipt table exists and NacitajU fills B1; selecting a row
 * loads its lines from ZUCT and ZOPR of today's year into B2 and B21 and keeps the matching key in
 * CUID. PBST_Click checks and confirms, GalteDorStorno sends the B2 lines to
 * Functions.GalteDorRefund and reads the result from Functions.gEKInfo, and on success UlozDok
 * writes the refund as negative rows into ZOPR, ZUCT and UCTY. NDD toggles whether receipts with
 * SPUHR 'X' are listed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for Ucty1.xaml
    /// </summary>
    public partial class Ucty1 : Window
    {
        public Ucty1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// NDD starts as a blank, so the first list leaves out SPUHR 'X' receipts. The UCTY table
        /// for Functions.gRok is created from Functions.StructUcty when missing, so the query in
        /// NacitajU has a table.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NDD.Content = " ";
            Functions.InitAccgSQL();
            D1.SelectedDate = DateTime.Today;

            if (!Functions.gSQL.IsTable("UCTY" + Functions.gRok))
            {
                Functions.gSQL.ZalTab("UCTY" + Functions.gRok, Functions.StructUcty(), true);
            }
            NacitajU();
        }
        /// <summary>
        /// Loads the receipts dated D1 into B1, newest ID first. NDD showing '*' lists all of them;
        /// otherwise rows with SPUHR 'X' are left out.
        /// </summary>
        private void NacitajU()
        {
            var odte = "'" + Functions.DTOCW(D1.SelectedDate.Value) + "'";
            DataTable oDt;

            if (NDD.Content.ToString().Trim() == "*")
            {
                oDt = Functions.gSQL.MSD("SELECT ID,DATUM,CAS,SUMA,SPUHR,FISDOK,FISUID,FISPKP,IDTRANSAC FROM UCTY"+ Functions.gRok + " WHERE DATUM=DateValue(" + odte + ") ORDER BY ID DESC");

            }
            else
            {
                oDt = Functions.gSQL.MSD("SELECT ID,DATUM,CAS,SUMA,SPUHR,FISDOK,FISUID,FISPKP,IDTRANSAC FROM UCTY" + Functions.gRok + " WHERE DATUM=DateValue(" + odte + ") AND SPUHR<>'X' ORDER BY ID DESC");
            }
           
            B1.ItemsSource = oDt.DefaultView;

        }
        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted SQL literal: O'K becomes O''K.
        /// </summary>
        private static string SQLStr(string s)
        {
            return s.Replace("'", "''");
        }
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            NacitajU();

        }
        /// <summary>
        /// Fills the detail grids for the selected receipt; it returns with no selection or an
        /// empty ID, as can happen while NacitajU replaces the items of B1. A FISUID shorter than
        /// 30 characters counts as no UID: after the message the lines are matched by IDTRANSAC
        /// instead. The detail tables use today's year, while the list uses Functions.gRok.
        /// </summary>
        private void B1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String sROK,sF;
            DataTable oDt;
            String sUID;

            sROK = System.DateTime.Today.Year.ToString();
            sF = "";
            if (B1.SelectedIndex < 0)
            {
                return;
            }
            else
            {
                sF = Functions.BXSW(B1, "ID");
                if (sF.Trim().Length==0)
                {
                    return;
                }
                sUID = Functions.BXSW(B1, "FISUID");

                if (sUID.Length<30)
                {
                    MessageBox.Show("Uctu nebolo pridelene UID.");
                    sUID = Functions.BXSW(B1, "IDTRANSAC");
                    B2.ItemsSource = Functions.gSQL.MSD("SELECT NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM ZUCT" + sROK + " WHERE IDTRANSAC='" + SQLStr(sUID) + "'").DefaultView;
                    // SUM over no matching rows gives one row holding null, so SUM1 then shows an
                    // empty text.
                    oDt = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM ZUCT" + sROK + " WHERE IDTRANSAC='" + SQLStr(sUID) + "'");
                    SUM1.Text = oDt.Rows[0][0].ToString().Trim();
                    B21.ItemsSource = Functions.gSQL.MSD("SELECT NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM ZOPR" + sROK + " WHERE IDTRANSAC='" + SQLStr(sUID) + "'").DefaultView;
                    oDt = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + sROK + " WHERE IDTRANSAC='" + SQLStr(sUID) + "'");
                    SUM2.Text = oDt.Rows[0][0].ToString().Trim();
                }
                else
                {
                    B2.ItemsSource = Functions.gSQL.MSD("SELECT NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM ZUCT" + sROK + " WHERE FISUID='" + SQLStr(sUID) + "'").DefaultView;
                    oDt = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM ZUCT" + sROK + " WHERE FISUID='" + SQLStr(sUID) + "'");
                    SUM1.Text = oDt.Rows[0][0].ToString().Trim();
                    B21.ItemsSource = Functions.gSQL.MSD("SELECT NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM ZOPR" + sROK + " WHERE FISUID='" + SQLStr(sUID) + "'").DefaultView;
                    oDt = Functions.gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + sROK + " WHERE FISUID='" + SQLStr(sUID) + "'");
                    SUM2.Text = oDt.Rows[0][0].ToString().Trim();
                }

                // PBST_Click checks CUID, and UlozDok selects lines by it, as FISUID or, for a
                // receipt without UID, as IDTRANSAC.
                CUID.Text = sUID;
                
            }
        }
        /// <summary>
        /// A refund needs a key in CUID, is refused for receipts with SPUHR 'K', and asks for
        /// confirmation; only the answer "Ano" from Functions.TextBoxAN proceeds.
        /// </summary>
        private void PBST_Click(object sender, RoutedEventArgs e)
        {

            if (CUID.Text.Trim().Length == 0)
            {
                MessageBox.Show("Nie je vybraná doklad na stornovanie.");
            }
            else if (Functions.BXSW(B1, "SPUHR").ToUpper().Trim() == "K")
            {
                MessageBox.Show("Platba kartou sa neda stornovať.");
            }
            else if (Functions.TextBoxAN("Sorno.. ", "Skutočne chcete urobiť storno vybraného bločku.?") == "Ano")
            {
                GalteDorStorno();
            }
        }
        /// <summary>
        /// Passes the lines currently in B2 and the selected row's FISUID to
        /// Functions.GalteDorRefund. gSaleOK is cleared first so a value from an earlier sale
        /// cannot carry over; REGSTATUS 1 counts as success, and other codes are judged by
        /// Functions.eKasaStatusInfo. Nothing is written to the tables unless that result is true.
        /// </summary>
        private void GalteDorStorno()
        {
            decimal fSUMA;
            
          
            string sRCUID;
            DataTable DDrec;

            fSUMA = 0;
            sRCUID = Functions.BXSW(B1, "FISUID");
            DDrec = ((DataView)B2.ItemsSource).ToTable();
            Functions.gSaleOK = false;

            Functions.GalteDorRefund(DDrec, sRCUID);

            if (Functions.gEKInfo.REGSTATUS == 1)
            {
                Functions.gSaleOK = true;
            }
            else
            {
                Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);
            }

            if (Functions.gSaleOK)
            {
                fSUMA = Functions.gEKInfo.SUMA;

                // A positive returned amount is negated before GalteDorSaveLRI2Log and UlozDok
                // run, e.g. 12.50 becomes -12.50; zero or negative values are kept.
                if (fSUMA > 0)
                {
                    fSUMA = fSUMA * (-1);
                    Functions.gEKInfo.SUMA = fSUMA;
                }

                Functions.GalteDorSaveLRI2Log();

                UlozDok();
            }
        }
        /// <summary>
        /// Records a completed refund: the original ZUCT lines are copied into a scratch table
        /// STORNO, restamped and negated there, then appended to ZOPR and ZUCT of today's year, and
        /// a header row goes into UCTY.
        /// </summary>
        private void UlozDok()
        {
           
            string sRok;
            string sWDAT;
            string sTIM;
            string sSUM;

            string sFDOK;       // Fiskalny dokl.člo.
            string sRDI;
            string sOKP;        // ObKP
            string sDATD;       // DatDokladu
            string sFTRAN;      // IDTRANSAC

            DataTable oSTRUC;
            string strSQL;

            sRok = System.DateTime.Today.Year.ToString();
            sWDAT = "'" + Functions.DTOC(System.DateTime.Today) + "'";
            sTIM = "'" + Functions.Time() + "'";
            // The list's SUMA gets a leading minus and a dot decimal separator for the SQL text:
            // 12,50 becomes -12.50.
            sSUM = "-" + Functions.BXSW(B1, "SUMA").Replace(",", ".");


            sFDOK  = Functions.gEKInfo.DOKLAD.ToString().Trim();
            sRDI   = SQLStr(Functions.gEKInfo.RECUID.Trim());
            sOKP   = SQLStr(Functions.gEKInfo.OKP.Trim());
            sDATD  = Functions.gEKInfo.DATUM.Trim();
            sFTRAN = SQLStr(Functions.gEKInfo.IDTRANSAC.Trim());

            strSQL = "SELECT TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO FROM ZUCT" + sRok + " WHERE " + (Functions.BXSW(B1, "FISUID").Length < 30 ? "IDTRANSAC" : "FISUID") + "='" + SQLStr(CUID.Text.Trim()) +  "'";

            // STORNO is dropped and rebuilt from Functions.StructPredaj so it holds only this
            // refund's lines.
            if (Functions.gSQL.IsTable("STORNO")) Functions.gSQL.MSQ("DROP TABLE STORNO");
            oSTRUC = Functions.StructPredaj();
            Functions.gSQL.ZalTab("STORNO", oSTRUC, true);

            Functions.gSQL.MSQ("INSERT INTO STORNO " + strSQL);

            // Every STORNO row gets today's date and time, the new fiscal number and UID from
            // gEKInfo, SPUHR 'S' and a negated MNOZ, so MNOZ*PREDAJ sums turn negative; MNOZ 2
            // becomes -2.
            Functions.gSQL.MSQ("UPDATE STORNO SET DATUM=" + sWDAT + ", CAS=" + sTIM + ", DATUCT=" + sWDAT + ", CASUCT=" + sTIM + ", FISDOK='" + sFDOK + "',FISUID='" + sRDI + "',SPUHR='S',MNOZ=MNOZ*(-1)");

            Functions.gSQL.MSQ("INSERT INTO ZOPR" + sRok + " SELECT DATUM,CAS,DATUCT,CASUCT,TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO,FISDOK,FISUID,SPUHR FROM STORNO");

            Functions.gSQL.MSQ("INSERT INTO ZUCT" + sRok + " SELECT DATUM,CAS,DATUCT,CASUCT,TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO,FISDOK,FISUID,SPUHR FROM STORNO");

            // The header row uses the negated list SUMA, not gEKInfo.SUMA, together with the
            // DATUM, OKP and IDTRANSAC from gEKInfo.
            Functions.gSQL.MSQ("INSERT INTO UCTY" + sRok + " (FISDOK,DATUM,CAS,SUMA,SPUHR,FISUID,EKASADAT,FISOKP,IDTRANSAC) VALUES ('" +
                sFDOK + "'," + sWDAT + "," + sTIM + "," + sSUM + ",'S','" + sRDI + "','" +
                sDATD + "','" + sOKP + "','" + sFTRAN + "')");
            NacitajU();

            // B2 and CUID are cleared so the same items cannot be refunded again from a stale list.
            B2.ItemsSource = null;
            CUID.Text = "";

            Functions.DoEvents();
        }
        /// <summary>
        /// DateTime columns generated for B1 get the dd/MM/yyyy format; other columns keep the
        /// default.
        /// </summary>
        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            Type dataType;

            dataType = e.PropertyType;
            if (dataType == typeof(DateTime))
            {
                column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
        }
        /// <summary>
        /// Toggles NDD between '*' and a blank; the list changes only on the next NacitajU, e.g.
        /// after PBOK.
        /// </summary>
        private void NDD_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (NDD.Content.ToString().Trim()== "*")
            {
                NDD.Content = " ";
            }
            else
            {
                NDD.Content = "*";
            }
            Functions.DoEvents();
        }
    }
}
