// IKA, PLU vydajov
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for PLU.xaml
    /// </summary>
    public partial class PLU : Window
    {
        /// <summary>
        /// Raw sale rows returned by the last SelectData query. Window_Loaded fills this field and
        /// oPol with empty CreateTPMPLU tables, and each run that finds data replaces both.
        /// </summary>
        protected DataTable oVyb;
        protected DataTable oPol;

        public PLU()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Restores the From and To dates that PBOK_Click saved under ini section PLU (DATOD,
        /// DATDO), converting them through Functions.CTODW; a missing or empty key falls back to
        /// today.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string sDatum;
            sDatum = Functions.oIni.GetString("PLU", "DATOD", "");
            if (sDatum == string.Empty)
            {
                D1.SelectedDate = DateTime.Today;
            }
            else
                D1.SelectedDate = Functions.CTODW(sDatum);
            
            sDatum = Functions.oIni.GetString("PLU", "DATDO", "");
            if (sDatum == string.Empty)
            {
                D2.SelectedDate = DateTime.Today;
            }
            else
                D2.SelectedDate = Functions.CTODW(sDatum);

            // Prepares Functions.gSQL, which SelectData and PBTL_Click query later.
            Functions.InitAccgSQL();

            oVyb = CreateTPMPLU();
            oPol = CreateTPMPLU();

        }
        /// <summary>
        /// Rejects a missing date or a From later than To; equal dates are allowed and give the
        /// one-day case of SelectData. Valid dates are written to the ini before the query, so they
        /// are restored on the next open even when no data is found.
        /// </summary>
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            if (D1.SelectedDate == null || D2.SelectedDate == null || D1.SelectedDate > D2.SelectedDate)
            {
                MessageBox.Show("Zle zadaný dátum.");
                return;
            }

            Functions.oIni.WriteString("PLU", "DATOD", Functions.DTOCW(D1.SelectedDate.Value));
            Functions.oIni.WriteString("PLU", "DATDO", Functions.DTOCW(D2.SelectedDate.Value));

            SelectData();
        }
        /// <summary>
        /// Reads the sale rows of the chosen days and hands them to SumPLU and DoTXT. The filter
        /// treats a day as running from 06:00 to 06:00 of the next calendar day: the From day is
        /// matched by DATUCT with CASUCT after 06:00, the morning after To by DATUM with CAS before
        /// 06:00, and the days in between by DATUM alone. Example: From = To = day D selects day D
        /// after 06:00 plus day D+1 before 06:00.
        /// </summary>
        private DataTable SelectData()
        {
            string sSQLFiltr,strDOD,strDOD2,strDODP;
            double dDni;
            String sKEY;

            sSQLFiltr = "";
            // The whole days between the two dates choose the filter below: 0 for one day, 1 for
            // two days, more for longer ranges; From day 1 to day 4 gives 3.
            dDni = (D2.SelectedDate.Value - D1.SelectedDate.Value).TotalDays;

            strDOD = Functions.DTOCW(D1.SelectedDate.Value);
            strDODP = Functions.DTOCW(D2.SelectedDate.Value);
            DateTime oDt = DateTime.Today;
            strDOD2 = "";

            // The table is chosen by the year of the From date.
            sKEY = D1.SelectedDate.Value.Year.ToString().Trim();
            // The day after To, whose rows before 06:00 still belong to the range.
            oDt = D2.SelectedDate.Value.AddDays(1);
            strDOD2 = Functions.DTOCW(oDt);
            // A range reaching into a later year (To on 31 December too) also reads that year's
            // table, joined to the first one.
            string sZOPR = "ZOPR" + sKEY;
            for (int nRok = D1.SelectedDate.Value.Year + 1; nRok <= oDt.Year; nRok++)
            {
                if (Functions.gSQL.IsTable("ZOPR" + nRok)) sZOPR = sZOPR + " UNION ALL SELECT * FROM ZOPR" + nRok;
            }
            // With extra years the union is wrapped as a derived table named Z, e.g. (SELECT *
            // FROM ZOPR<N> UNION ALL SELECT * FROM ZOPR<N+1>) AS Z; with one year the plain table
            // name is used.
            if (sZOPR != "ZOPR" + sKEY) sZOPR = "(SELECT * FROM " + sZOPR + ") AS Z";

            switch (dDni)
            {
                case 0:
                    sSQLFiltr = "SELECT DATUCT,CASUCT,TOSK,KOD,NAZOV,PREDAJ,MNOZ,STOL,EAN,PPREDAJ,OSUCET," +
                        "SPUHR FROM " + sZOPR + " WHERE ( DATUCT=DateValue('" + strDOD + "') AND CASUCT>'06:00:00' ) "+
                        "  OR ( DATUM=DateValue('" + strDOD2 + "') AND CAS<'06:00:00') ";
                    break;

                // Two days: besides the two edge parts, To itself is taken whole by DATUM; with
                // From = D and To = D+1 this is D after 06:00, all of D+1, and D+2 before 06:00.
                case 1:
                    sSQLFiltr = "SELECT DATUCT,CASUCT,TOSK,KOD,NAZOV,PREDAJ,MNOZ,STOL,EAN,PPREDAJ,OSUCET," +
                        "SPUHR FROM " + sZOPR + " WHERE ( DATUCT=DateValue('" + strDOD + "') AND CASUCT>'06:00:00' ) "+
                        "  OR ( DATUM=DateValue('" + strDOD2 + "') AND CAS<'06:00:00')  OR ( DATUM=DateValue('" + strDODP + "') ) ";
                    break;
                // Longer ranges take every DATUM strictly between From and To+1, so From = D and
                // To = D+3 adds days D+1 to D+3 whole to the two edge parts.
                default:
                    sSQLFiltr = "SELECT DATUCT,CASUCT,TOSK,KOD,NAZOV,PREDAJ,MNOZ,STOL,EAN,PPREDAJ,OSUCET," +
                        "SPUHR FROM " + sZOPR + " WHERE ( DATUCT=DateValue('" + strDOD + "') AND CASUCT>'06:00:00' ) " +
                        " OR ( DATUM=DateValue('" + strDOD2 + "') AND CAS<'06:00:00')  OR ( DATUM>DateValue('" + strDOD + "') AND DATUM<DateValue('" + strDOD2 + "') ) ";
                    break;
            }

            // Sorting by TOSK and KOD first keeps each item's rows together, which SumPLU needs
            // because it closes a group at every key change.
            oVyb = Functions.gSQL.MSD(sSQLFiltr + " ORDER BY TOSK,KOD,DATUM,CAS");

            // SumPLU reads Rows[0], so it runs only with at least one row; with none the message
            // is shown and the screen text and PRHLPLU.TXT keep the previous report.
            if (oVyb != null && oVyb.Rows.Count > 0)
            {
                oPol = SumPLU(oVyb);
                DoTXT(oPol);
            }
            else
            {
                MessageBox.Show("Ziadne udaje");
            }
            return oVyb;

        }
        /// <summary>
        /// Groups the sorted rows by TOSK plus KOD in one pass: while the key repeats it adds to
        /// running totals, and on a change it writes the finished group and restarts the totals
        /// from the current row. MNOZ is the summed quantity, SPOLU the sum of MNOZ*PREDAJ, ZLAVA
        /// the sum of PPREDAJ-PREDAJ over rows with a positive PPREDAJ, OSUCTY the MNOZ*PREDAJ of
        /// rows with OSUCET set and SPUHR empty. Example: rows (MNOZ 2, PREDAJ 1.50, PPREDAJ 2.00)
        /// and (1, 2.00, empty) give MNOZ 3, SPOLU 5.00, ZLAVA 0.50, PREDAJ 2.00.
        /// </summary>
        private DataTable SumPLU(DataTable oDt)
        {
            string sTOSK, sKOD, sNAZOV;
            decimal fMNOZ, fPREDAJ, fSPOLU, fZLAVA, fZLAVAR, fPPREDAJ, fOSUCTY;
            DataRow oRi;
            DataTable oPol;

            oPol = CreateTPMPLU();

            fZLAVA = 0;
            fZLAVAR = 0;
            fOSUCTY = 0;


            // The first row only seeds the key here; it matches again in the loop, so its quantity
            // and amounts are counted there.
            sTOSK = oDt.Rows[0]["TOSK"].ToString().Trim();
            sKOD = oDt.Rows[0]["KOD"].ToString().Trim();
            sNAZOV = oDt.Rows[0]["NAZOV"].ToString().Trim();
            fMNOZ = 0;
            // The shown price of a group comes from its first row: PPREDAJ when it converts to a
            // value above zero, otherwise PREDAJ. An empty or unconvertible PPREDAJ counts as
            // zero.
            if (oDt.Rows[0]["PPREDAJ"].ToString().Trim() != String.Empty)
            {
                try
                {
                    fPPREDAJ = Convert.ToDecimal(oDt.Rows[0]["PPREDAJ"]);
                }
                catch
                {
                    fPPREDAJ = 0;
                }
                if (fPPREDAJ > 0)
                {
                    fPREDAJ = fPPREDAJ;
                }
                else
                    fPREDAJ = Convert.ToDecimal(oDt.Rows[0]["PREDAJ"]);
            }
            else
                fPREDAJ = Convert.ToDecimal(oDt.Rows[0]["PREDAJ"]);
            fSPOLU = 0;

            fOSUCTY = 0;

            // PB1 advances once per input row, and Functions.DoEvents inside the loop lets the
            // window update while long ranges are summed.
            PB1.Maximum = oDt.Rows.Count;
            PB1.Value = 0;

            foreach (DataRow ri in oDt.Rows)
            {
                if (ri["TOSK"].ToString().Trim() == sTOSK && ri["KOD"].ToString().Trim() == sKOD)
                {
                    fMNOZ = fMNOZ + Convert.ToDecimal(ri["MNOZ"]);
                    fSPOLU = fSPOLU + (Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]));

                    fZLAVAR = 0;
                    if (ri["PPREDAJ"].ToString().Trim() != String.Empty)
                    {
                        try
                        {
                            fPPREDAJ = Convert.ToDecimal(ri["PPREDAJ"]);
                        }
                        catch
                        {
                            fPPREDAJ = 0;
                        }
                        if (fPPREDAJ > 0)
                        {
                            // The discount adds the unit difference once per row, not multiplied
                            // by MNOZ.
                            fZLAVAR = Convert.ToDecimal(ri["PPREDAJ"]) - Convert.ToDecimal(ri["PREDAJ"]);
                            fZLAVA = fZLAVA + fZLAVAR;
                        }
                    }

                    if (ri["OSUCET"].ToString().Trim() != String.Empty && ri["SPUHR"].ToString().Trim() == String.Empty ) 
                        fOSUCTY = fOSUCTY + (Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]));
                }
                else
                {
                    // Key changed: the finished group is stored, then the current row, which
                    // belongs to the new item, starts the totals instead of zero.
                    oRi = oPol.NewRow();
                    oRi["TOSK"] = sTOSK;
                    oRi["KOD"] = sKOD;
                    oRi["NAZOV"] = sNAZOV;
                    oRi["MNOZ"] = fMNOZ;
                    oRi["PREDAJ"] = fPREDAJ;
                    oRi["SPOLU"] = fSPOLU;
                    oRi["ZLAVA"] = fZLAVA;
                    oRi["OSUCTY"] = fOSUCTY;
                    oPol.Rows.Add(oRi);

                    sTOSK = ri["TOSK"].ToString().Trim();
                    sKOD = ri["KOD"].ToString().Trim();
                    sNAZOV = ri["NAZOV"].ToString().Trim();
                    fMNOZ = Convert.ToDecimal(ri["MNOZ"]);
                    fPREDAJ = Convert.ToDecimal(ri["PREDAJ"]);
                    fSPOLU = Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]);
                    fZLAVA = 0;
                    if (ri["PPREDAJ"].ToString().Trim() != String.Empty)
                    {
                        try
                        {
                            fPPREDAJ = Convert.ToDecimal(ri["PPREDAJ"]);
                        }
                        catch
                        {
                            fPPREDAJ = 0;
                        }
                        fZLAVA = 0;
                        if (fPPREDAJ > 0)
                        {
                            fZLAVAR = Convert.ToDecimal(ri["PPREDAJ"]) - Convert.ToDecimal(ri["PREDAJ"]);
                            fZLAVA = fZLAVA + fZLAVAR;
                            fPREDAJ = fPPREDAJ;
                        }
                    }
                    fOSUCTY = 0;
                    if (ri["OSUCET"].ToString().Trim() != String.Empty && ri["SPUHR"].ToString().Trim() == String.Empty)
                        fOSUCTY = Convert.ToDecimal(ri["MNOZ"]) * Convert.ToDecimal(ri["PREDAJ"]);
                }

                
                PB1.Value = PB1.Value + 1;
                Functions.DoEvents();
            }

            // The last item is written only here, with the running fSPOLU like the others.
            oRi = oPol.NewRow();
            oRi["TOSK"] = sTOSK;
            oRi["KOD"] = sKOD;
            oRi["NAZOV"] = sNAZOV;
            oRi["MNOZ"] = fMNOZ;
            oRi["PREDAJ"] = fPREDAJ;
            oRi["SPOLU"] = fSPOLU;
            oRi["ZLAVA"] = fZLAVA;
            oRi["OSUCTY"] = fOSUCTY;
            oPol.Rows.Add(oRi);

            return oPol;
        }
        /// <summary>
        /// Formats oPol twice with the same layout: sTLAC goes to the RE text box, and sTMP, with
        /// names passed through Functions.UniTo852, is written to PRHLPLU.TXT for PBTL_Click. Each
        /// item line is TOSK and KOD padded to 3, the name to 20, then MNOZ with one decimal and
        /// PREDAJ with two, each right-aligned in 7 characters. TOSK and KOD are padded but not
        /// cut, so longer codes shift the following columns.
        /// </summary>
        private void DoTXT(DataTable oDt)
        {
            String sTLAC,sTMP;
            string strEOL = Environment.NewLine;
            string s1;
            string strDOD;
            string strDODP;
            decimal fCEL,fZLAVA,fOSUCTY;
            s1 = "";
            sTLAC = "";
            sTMP = "";
            strDOD = Functions.DTOCW(D1.SelectedDate.Value);
            strDODP = Functions.DTOCW(D2.SelectedDate.Value);

            fCEL = 0;
            fZLAVA = 0;
            fOSUCTY = 0;

            sTLAC = "Prehlad PLU: " + strEOL + "OD: " +strDOD+ " DO: " + strDODP + strEOL +
            "-----------------------------------------" + strEOL +
            "SK KOD NAZOV                 MNOZ    Cena" + strEOL +
            "-----------------------------------------" + strEOL;

            sTMP = sTLAC;
            PB1.Maximum = oDt.Rows.Count;
            PB1.Value = 0;

            foreach (DataRow ri in oDt.Rows)
            { 

                // Names over 20 characters are trimmed and cut to 20; shorter ones are padded
                // untrimmed, so leading spaces stay.
                if (ri["NAZOV"].ToString().Trim().Length > 20)
                {
                    s1 = ri["NAZOV"].ToString().Trim().Substring(0, 20);
                }
                else
                    s1 = ri["NAZOV"].ToString().PadRight(20);

                sTLAC = sTLAC +
                    ri["TOSK"].ToString().PadRight(3) +
                    ri["KOD"].ToString().PadRight(3) +
                    s1 +
                    Convert.ToDecimal(ri["MNOZ"]).ToString("F1").PadLeft(7) +
                    Convert.ToDecimal(ri["PREDAJ"]).ToString("F2").PadLeft(7) +
                    strEOL;

                 sTMP = sTMP +
                    ri["TOSK"].ToString().PadRight(3) +
                    ri["KOD"].ToString().PadRight(3) +
                    Functions.UniTo852(s1) +
                    Convert.ToDecimal(ri["MNOZ"]).ToString("F1").PadLeft(7) +
                    Convert.ToDecimal(ri["PREDAJ"]).ToString("F2").PadLeft(7) +
                    strEOL; 

                fCEL = fCEL + Convert.ToDecimal(ri["SPOLU"]);
                fZLAVA = fZLAVA + Convert.ToDecimal(ri["ZLAVA"]);
                fOSUCTY = fOSUCTY + Convert.ToDecimal(ri["OSUCTY"]);
            }

            // The Zlavy and Osobne uty lines appear only when above zero, and the final SPOLU
            // subtracts only OSUCTY from fCEL. Example: fCEL 100.00, fZLAVA 5.00, fOSUCTY 20.00
            // prints 80.00.
            sTLAC = sTLAC + 
                    "-----------------------------------------" + strEOL +
                    "SPOLU v sume             " + fCEL.ToString("F2").PadLeft(15) + strEOL;
            if (fZLAVA > 0)
                sTLAC = sTLAC + "-----------------------------------------" + strEOL +
                    " Zlavy                   " + fZLAVA.ToString("F2").PadLeft(15) + strEOL +
                    "-----------------------------------------" + strEOL;
            if (fOSUCTY > 0)
                sTLAC = sTLAC + " Osobne uty              " + fOSUCTY.ToString("F2").PadLeft(15) + strEOL +
                    "-----------------------------------------" + strEOL;
            if (fZLAVA > 0 || fOSUCTY > 0)
                sTLAC = sTLAC + "SPOLU                    " + (fCEL-fOSUCTY).ToString("F2").PadLeft(15) + strEOL +
                    "-----------------------------------------" + strEOL;

            RE.Text = sTLAC + strEOL;

            // The file version puts a rule right after SPOLU v sume and none before Zlavy, so its
            // footer lines differ slightly from the screen text.
            sTMP = sTMP +
                    "-----------------------------------------" + strEOL +
                    "SPOLU v sume             " + fCEL.ToString("F2").PadLeft(15) + strEOL +
                    "-----------------------------------------" + strEOL;
            if (fZLAVA > 0)
                sTMP = sTMP +
                         " Zlavy                   " + fZLAVA.ToString("F2").PadLeft(15) + strEOL +
                    "-----------------------------------------" + strEOL;
            if (fOSUCTY > 0)
                sTMP = sTMP + " Osobne uty              " + fOSUCTY.ToString("F2").PadLeft(15) + strEOL +
                    "-----------------------------------------" + strEOL;
            if (fZLAVA > 0 || fOSUCTY > 0)
                sTMP = sTMP + "SPOLU                    " + (fCEL - fOSUCTY).ToString("F2").PadLeft(15) + strEOL 
                + "-----------------------------------------" + strEOL;

            // Seven line breaks are appended to the file only; the screen text ends with a single
            // one.
            sTMP = sTMP + strEOL + strEOL + strEOL + strEOL + strEOL + strEOL + strEOL;

                // PBTL_Click looks for this same file name in the current directory.
                // The names are already single bytes (UniTo852), so each char is written as one byte.
                File.WriteAllText(Directory.GetCurrentDirectory() + "\\PRHLPLU.TXT", sTMP, Encoding.Latin1);
        }
        /// <summary>
        /// Column layout shared by the placeholders from Window_Loaded and by the output of SumPLU.
        /// SumPLU never sets EAN, so that column stays null in oPol.
        /// </summary>
        private DataTable CreateTPMPLU()
        {
            DataTable ot = new DataTable();

            ot.Columns.Add(new DataColumn("TOSK", typeof(String)));
            ot.Columns.Add(new DataColumn("KOD", typeof(String)));
            ot.Columns.Add(new DataColumn("NAZOV", typeof(String)));
            ot.Columns.Add(new DataColumn("MNOZ", typeof(decimal)));
            ot.Columns.Add(new DataColumn("PREDAJ", typeof(decimal)));
            ot.Columns.Add(new DataColumn("SPOLU", typeof(decimal)));
            ot.Columns.Add(new DataColumn("EAN", typeof(string)));
            ot.Columns.Add(new DataColumn("ZLAVA", typeof(decimal)));
            ot.Columns.Add(new DataColumn("OSUCTY", typeof(decimal)));
       
            return ot;
        }
        /// <summary>
        /// Copies the last report to a port. It acts only when PRHLPLU.TXT exists in the current
        /// directory, so a report that DoTXT wrote earlier, even in an earlier session, is sent.
        /// The target is the ini value MAIN/PUCET, or else PORT of the DTSETUP row with the lowest
        /// ID; names of two characters or fewer are ignored.
        /// </summary>
        private void PBTL_Click(object sender, RoutedEventArgs e)
        {
            string strPUCET="";
            // Encoding.ASCII turns these three characters into three bytes, which become the
            // content of LATIN2.TXT.
            byte[] arus = Encoding.ASCII.GetBytes("\x1b" + 't' + '\x12');

            if (System.IO.File.Exists(System.IO.Directory.GetCurrentDirectory() + "\\PRHLPLU.TXT"))
            {
                DataTable oDt = Functions.gSQL.MSD("SELECT PORT,STRIH FROM DTSETUP ORDER BY ID");
                string strDOK;
                strDOK = (System.IO.Directory.GetCurrentDirectory() + "\\");

                strPUCET = Functions.oIni.GetString("MAIN", "PUCET", "");
                if (strPUCET.Trim() == String.Empty && oDt.Rows.Count > 0)
                    strPUCET = oDt.Rows[0]["PORT"].ToString().Trim();
                if (strPUCET.Length > 2)
                {
                    // LATIN2.TXT is created from arus only when it is missing; an existing file is
                    // reused as it is, and it is copied to the port before the report.
                    if (!System.IO.File.Exists(strDOK + "LATIN2.TXT"))
                    {
                        File.WriteAllBytes(strDOK + "LATIN2.TXT", arus);
                    }
                    System.IO.File.Copy(strDOK + "LATIN2.TXT", strPUCET);
                    System.IO.File.Copy(strDOK + "PRHLPLU.TXT", strPUCET);
                }
            }
        }
    }
}
