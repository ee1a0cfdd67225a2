/*
 * Shows order and bill summaries for a date range. Each day counts as a business day running from
 * 06:00 until 06:00 on the next calendar day. On load, the last range is restored from the SUMPRHL
 * section of the ini file, or today is used if nothing is stored. PBOK_Click checks the range,
 * saves it, and calls SelectData. SelectData builds one WHERE clause over the year tables ZOBJ and
 * ZUCT, fills the two sum boxes and grid B2, and leaves the rows for grid B1 in oVyb, which
 * PBOK_Click then binds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.Data;

namespace eKasaRestV20
{
    public partial class SumarPrhl : Window
    {
        /// <summary>
        /// SelectData sets this to a new empty table at the start of each call, and PBOK_Click
        /// reads it afterwards. It is null only when the query at the end of SelectData returns
        /// null.
        /// </summary>
        protected DataTable oVyb;

        public SumarPrhl()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Dates are stored as DTOCW text and read back with CTODW. A missing key gives an
            // empty string, which means today.
            string cDATUM = Functions.oIni.GetString("SUMPRHL", "DATOD", "");
            if (cDATUM == string.Empty)
            {
                D1.SelectedDate = DateTime.Today;
            }
            else
            {
                D1.SelectedDate = Functions.CTODW(cDATUM);
            }
            cDATUM = Functions.oIni.GetString("SUMPRHL", "DATDO", "");
            if (cDATUM == string.Empty)
            {
                D2.SelectedDate = DateTime.Today;
            }
            else
            {
                D2.SelectedDate = Functions.CTODW(cDATUM);
            }
            Functions.InitAccgSQL();
        }
        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            // SelectData reads both dates through .Value, so both must be set, and a start after
            // the end is refused.
            if (D1.SelectedDate == null || D2.SelectedDate == null || D1.SelectedDate > D2.SelectedDate)
            {
                MessageBox.Show("Zle zadaný dátum.");
                return;
            }
            //zapisat datum
            Functions.oIni.WriteString("SUMPRHL", "DATOD", Functions.DTOCW(D1.SelectedDate.Value));
            Functions.oIni.WriteString("SUMPRHL", "DATDO", Functions.DTOCW(D2.SelectedDate.Value));

            // The return value is not used. The result is read from oVyb.
            SelectData();
            if (oVyb != null)
            {
                B1.ItemsSource = oVyb.DefaultView;
            }
        }

        private DataTable SelectData()
        {
            string cPRIKAZ = "";
            // Counts whole days between the dates. For example, D1 3 May and D2 5 May give 2,
            // which picks the default case below.
            int nDays = (D2.SelectedDate.Value - D1.SelectedDate.Value).Days;
            string cDatOd = Functions.DTOCW(D1.SelectedDate.Value);
            string cDatDo = Functions.DTOCW(D2.SelectedDate.Value);

            DateTime dDenPoD2 = DateTime.Today;
            string cDATUM = "";
            string cWHERE = "";
            string cRok = D1.SelectedDate.Value.Year.ToString().Trim();

            oVyb = new DataTable();

            // The day after D2 closes the range: rows on that day before 06:00 still belong to
            // D2's business day.
            dDenPoD2 = D2.SelectedDate.Value.AddDays(1);
            cDATUM = Functions.DTOCW(dDenPoD2);
            // A range reaching into a later year (D2 on 31 December too) also reads that year's
            // tables, joined to D1's year tables.
            string cZOBJ = "ZOBJ" + cRok, cZUCT = "ZUCT" + cRok;
            for (int nRok = D1.SelectedDate.Value.Year + 1; nRok <= dDenPoD2.Year; nRok++)
            {
                if (Functions.gSQL.IsTable("ZOBJ" + nRok)) cZOBJ = cZOBJ + " UNION ALL SELECT * FROM ZOBJ" + nRok;
                if (Functions.gSQL.IsTable("ZUCT" + nRok)) cZUCT = cZUCT + " UNION ALL SELECT * FROM ZUCT" + nRok;
            }
            // Once later years have been added, the union is wrapped as a derived table aliased Z,
            // so the same cWHERE can follow it. For example, D1 30 Dec 2023 and D2 31 Dec 2023
            // give "(SELECT * FROM ZOBJ2023 UNION ALL SELECT * FROM ZOBJ2024) AS Z" when ZOBJ2024
            // exists.
            if (cZOBJ != "ZOBJ" + cRok) cZOBJ = "(SELECT * FROM " + cZOBJ + ") AS Z";
            if (cZUCT != "ZUCT" + cRok) cZUCT = "(SELECT * FROM " + cZUCT + ") AS Z";
            switch (nDays)
            {
                // A single business day: D1 after 06:00, plus the next date before 06:00. Both
                // comparisons are strict, so a CAS of exactly 06:00:00 matches neither.
                case 0:
                    cWHERE = " WHERE ( DATUM=DateValue('" + cDatOd + "') AND CAS>'06:00:00' )  OR ( DATUM=DateValue('" + cDATUM + "') AND CAS<'06:00:00') ";
                    break;
                // Two days, for example D1 3 May and D2 4 May: 3 May after 06:00, all of 4 May,
                // and 5 May before 06:00.
                case 1:
                    cWHERE = " WHERE ( DATUM=DateValue('" + cDatOd + "') AND CAS>'06:00:00' )  OR ( DATUM=DateValue('" + cDATUM + "') AND CAS<'06:00:00')   OR ( DATUM=DateValue('" + cDatDo + "') ) ";
                    break;
                // Every date strictly between D1 and the day after D2 is included whole. With 3
                // May to 5 May, that is all of 4 and 5 May, plus the partial first and last dates.
                default:
                    cWHERE = " WHERE ( DATUM=DateValue('" + cDatOd + "') AND CAS>'06:00:00' )  OR ( DATUM=DateValue('" + cDATUM + "') AND CAS<'06:00:00')   OR ( DATUM>DateValue('" + cDatOd + "') AND DATUM<DateValue('" + cDATUM + "') ) ";
                    break;
            }
            if (RBALL.IsChecked == true)
            {
                cPRIKAZ = "SELECT DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,STOL FROM " + cZOBJ + cWHERE;

                //suma objednavok za den
                DataTable ds;
                // The total is MNOZ times PREDAJ over the same rows the order grid shows, written
                // with two decimals.
                string cPRIKAZSUM = "SELECT SUM(MNOZ*PREDAJ) FROM " + cZOBJ + cWHERE;
                ds = Functions.gSQL.MSD(cPRIKAZSUM);
                SUMOBJ.Text = decimal.Zero.ToString("F2");
                if (ds != null && ds.Rows.Count > 0)
                {
                    // SUM over no rows gives DBNull, whose text is empty, so the box keeps the
                    // zero set above.
                    if (ds.Rows[0][0].ToString()!=string.Empty)
                    {
                        SUMOBJ.Text = Convert.ToDecimal(ds.Rows[0][0]).ToString("F2");
                    }
                }

                // The same filter is applied to the bill tables. Their total goes to SUMPRE and
                // their rows to B2, while the order rows are returned for B1.
                string cPRIKAZPRE = "SELECT DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,STOL FROM " + cZUCT + cWHERE;
                cPRIKAZSUM = "SELECT SUM(MNOZ*PREDAJ) FROM " + cZUCT + cWHERE;
                ds = Functions.gSQL.MSD(cPRIKAZSUM);
                SUMPRE.Text = decimal.Zero.ToString("F2");
                if (ds != null && ds.Rows.Count > 0)
                {
                    if (ds.Rows[0][0].ToString()!=string.Empty)
                    {
                        SUMPRE.Text = Convert.ToDecimal(ds.Rows[0][0]).ToString("F2");
                    }
                }

                // A null result clears B2 instead of throwing.
                B2.ItemsSource = Functions.gSQL.MSD(cPRIKAZPRE)?.DefaultView;
            }
            else
            {
                // Each of these choices leaves cPRIKAZ empty, which leads to the message below.
                // oVyb then stays an empty table, and the sum boxes keep their earlier values.
                if (RBPLU.IsChecked == true)
                {
                    cPRIKAZ = "";
                }
                else if (RBST.IsChecked == true)
                {
                    cPRIKAZ = "";

                }
                else
                {
                    cPRIKAZ = "";

                }
            }
            if (cPRIKAZ==string.Empty)
            {
                MessageBox.Show("Nie je vybrany typ pehladu.");
                return oVyb  ;
            }
            // This replaces the empty table with the query result. When no rows match, the message
            // is shown and B1 is bound to the empty result.
            oVyb = Functions.gSQL.MSD(cPRIKAZ);
            if (oVyb != null && oVyb.Rows.Count==0)
            {
                MessageBox.Show("Ziadne udaje");
            }
           return oVyb;
        }
    }
}
