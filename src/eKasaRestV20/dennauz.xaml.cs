/*
 * Computes a daily takings summary for the date picked in DAT and can print part of it. The day
 * runs from after 06:00:00 on that date to before 06:00:00 on the next. PBOK_Click builds one
 * filter and uses it for every query: SUMA from the gRok-suffixed UCTY table fills the U* boxes,
 * and MNOZ*PREDAJ from ZOPR fills the P* boxes, each split by SPUHR code. The NDD label toggles
 * between "*" and a blank, and "*" widens the filter and may ask for the ADMIN password.
 * PBTl_Click prints only the U* values, so it reflects the last PBOK_Click run.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for DennaUz.xaml
    /// </summary>
    public partial class DennaUz : Window
    {
        public DennaUz()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on load: presets the date to today, calls InitAccgSQL before any query in
        /// PBOK_Click, resets the NDD flag to blank, and hides LOSUC and POSUC unless gOsobUcty is
        /// "A".
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DAT.SelectedDate = DateTime.Today;
            Functions.InitAccgSQL();
            NDD.Content = " ";
            if (Functions.gOsobUcty != "A")
            {
                LOSUC.IsEnabled = false;
                LOSUC.Visibility = Visibility.Hidden;
                POSUC.IsEnabled = false;
                POSUC.Visibility = Visibility.Hidden;
            }
        }

        private void PBOK_Click(object sender, RoutedEventArgs e)
        {
            DateTime d1;
            DateTime d2;
            string sd1;
            string sd2;
            string sSql;
            DataTable xdt;
            string sWhere;
            decimal vCelkVyn, vCelkHot, vCelkKar, vCelkSto, vCelkOsUc;

            // The cast throws if no date is selected, so Window_Loaded presets today. sd1 is the
            // chosen day and sd2 the day after, both in the DTOCW form placed inside DateValue.
            d1 = (DateTime)DAT.SelectedDate;
            d2 = d1.AddDays(1);
            sd1 = Functions.DTOCW(d1);
            sd2 = Functions.DTOCW(d2);

            // Both tables carry the gRok suffix; if either is absent the handler returns without
            // changing any total box.
            if (!Functions.gSQL.IsTable("UCTY" + Functions.gRok) || !Functions.gSQL.IsTable("ZOPR" + Functions.gRok))
            {
                return;
            }

            // With the "*" flag set and PWDPRHL in section MAIN equal to "A", the ADMIN password
            // from GetPWD must equal gMessage after the PWDInput dialog closes. gMessage is
            // cleared first so that an old value cannot match a non-empty password. On a mismatch
            // this window closes.
            if (NDD.Content.ToString().Trim() == "*")
            {
                string vPWD = "";
                if (Functions.oIni.GetString("MAIN", "PWDPRHL", "N") == "A")
                {
                    Functions.gMessage = "";
                    vPWD = Functions.GetPWD("ADMIN");
                    PWDInput PWDInput = new PWDInput();
                    PWDInput.ShowDialog();
                    if (Functions.gMessage != vPWD)
                    {
                        MessageBox.Show("Nespravne heslo.");
                        Close();
                        return;
                    }
                }
            }

            // Rows on d1 after 06:00:00 or on d2 before 06:00:00 make up the day; a row timed
            // exactly 06:00:00 matches neither part. Without the flag, rows whose trimmed SPUHR is
            // X are also left out.
            if (NDD.Content.ToString().Trim() == "*")
            {
                sWhere = " ( DATUM=DateValue('" + sd1 + "') AND CAS>'06:00:00' ) OR ( DATUM=DateValue('" + sd2 + "') AND CAS<'06:00:00' ) ";
            }
            else
            {
                sWhere = " ( ( DATUM=DateValue('" + sd1 + "') AND CAS>'06:00:00' ) OR ( DATUM=DateValue('" + sd2 + "') AND CAS<'06:00:00' )  ) AND Trim(SPUHR)<>'X'";
            }
            vCelkOsUc = 0;
            vCelkVyn = 0;
            // SUM over no matching rows gives one row with a null cell whose ToString is empty, so
            // each total below falls back to 0 instead of reaching Convert.ToDecimal.
            sSql = "SELECT SUM(SUMA) FROM UCTY" + Functions.gRok + " WHERE " + sWhere;
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkVyn = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkVyn = 0;
                }
            }
            else
            {
                vCelkVyn = 0;
            }
            vCelkHot = 0;
            // With the flag set the filter keeps X rows, and they are counted with H here; without
            // it they are already filtered out, so only H remains.
            if (NDD.Content.ToString().Trim() == "*")
            {
                sSql = "SELECT SUM(SUMA) FROM UCTY" + Functions.gRok + " WHERE  (" + sWhere + " ) AND ( SPUHR='H' OR SPUHR='X') ";
            }
            else
            {
                sSql = "SELECT SUM(SUMA) FROM UCTY" + Functions.gRok + " WHERE  (" + sWhere + " ) AND SPUHR='H'";
            }
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkHot = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkHot = 0;
                }
            }
            else
            {
                vCelkHot = 0;
            }
            // K and S use the same filter. Rows with any other SPUHR value count only in the
            // overall total, so the parts need not add up to it.
            vCelkKar = 0;
            sSql = "SELECT SUM(SUMA) FROM UCTY" + Functions.gRok + " WHERE (" + sWhere + ") AND SPUHR='K'";
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkKar = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkKar = 0;
                }
            }
            else
            {
                vCelkKar = 0;
            }
            vCelkSto = 0;
            sSql = "SELECT SUM(SUMA) FROM UCTY" + Functions.gRok + " WHERE (" + sWhere + ")  AND SPUHR='S'";
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkSto = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkSto = 0;
                }
            }
            else
            {
                vCelkSto = 0;
            }

            UCELKOM.Text = vCelkVyn.ToString("F2");
            UHOT.Text = vCelkHot.ToString("F2");
            UKAR.Text = vCelkKar.ToString("F2");
            USTO.Text = vCelkSto.ToString("F2");

            // The same totals are recomputed from ZOPR as MNOZ times PREDAJ, and vCelkVyn is reset
            // because the UCTY total used it.
            vCelkOsUc = 0;
            vCelkVyn = 0;
            sSql = "SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + Functions.gRok + " WHERE " + sWhere;
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkVyn = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkVyn = 0;
                }
            }
            else
            {
                vCelkVyn = 0;
            }
            vCelkOsUc = 0;
            // Lines whose trimmed PSTOL is OU are summed separately and subtracted from the ZOPR
            // total. For example, a total of 120.00 with 20.00 on OU gives PCELKOM 100.00 and
            // POSUC 20.00. The H, K and S sums below still include OU lines.
            sSql = "SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + Functions.gRok + " WHERE (" + sWhere + ") AND TRIM(PSTOL)='OU'";
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkOsUc = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkOsUc = 0;
                }
            }
            else
            {
                vCelkOsUc = 0;
            }
            vCelkVyn = vCelkVyn - vCelkOsUc;

            vCelkHot = 0;
            if (NDD.Content.ToString().Trim() == "*")
            {
                sSql = "SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + Functions.gRok + " WHERE  (" + sWhere + " ) AND ( SPUHR='H' OR SPUHR='X') ";
            }
            else
            {
                sSql = "SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + Functions.gRok + " WHERE  (" + sWhere + " ) AND SPUHR='H'";
            }
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkHot = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkHot = 0;
                }
            }
            else
            {
                vCelkHot = 0;
            }
            vCelkKar = 0;
            sSql = "SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + Functions.gRok + " WHERE (" + sWhere + ") AND SPUHR='K'";
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkKar = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkKar = 0;
                }
            }
            else
            {
                vCelkKar = 0;
            }
            vCelkSto = 0;
            sSql = "SELECT SUM(MNOZ*PREDAJ) FROM ZOPR" + Functions.gRok + " WHERE (" + sWhere + ")  AND SPUHR='S'";
            xdt = Functions.gSQL.MSD(sSql);
            if (xdt.Rows.Count > 0)
            {
                if (xdt.Rows[0][0].ToString() != string.Empty)
                {
                    vCelkSto = Convert.ToDecimal(xdt.Rows[0][0]);
                }
                else
                {
                    vCelkSto = 0;
                }
            }
            else
            {
                vCelkSto = 0;
            }

            PCELKOM.Text = vCelkVyn.ToString("F2");
            PHOT.Text = vCelkHot.ToString("F2");
            PKAR.Text = vCelkKar.ToString("F2");
            PSTO.Text = vCelkSto.ToString("F2");
            POSUC.Text = vCelkOsUc.ToString("F2");

        }

        /// <summary>
        /// Toggles the flag between "*" and a single space, and the handlers compare the trimmed
        /// text, so the space counts as unset. The new state is used on the next PBOK click.
        /// </summary>
        private void NDD_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (NDD.Content.ToString().Trim() == "*")
            {
                NDD.Content= " ";

            }
            else
            {
                NDD.Content= "*";
            }
            Functions.DoEvents();
        }

        /// <summary>
        /// Builds the report from the text the U* boxes hold now, without querying again.
        /// </summary>
        private void PBTl_Click(object sender, RoutedEventArgs e)
        {
            string vPrinter;
            string vText;
            string crlf;

            vText = "";
            vPrinter = Functions.oIni.GetString("MAIN", "PUCET", "");
            crlf = Environment.NewLine;
            string line = "-------------------------------------";

            // PUCET from section MAIN is the destination path. A value shorter than four
            // characters after trimming counts as not set.
            if (vPrinter.Trim().Length < 4)
            {
                MessageBox.Show("Nie je nastavena tlac");
                return;
            }

            vText += "Denny prehlad" + crlf + crlf;
            vText += "Za den:    " + Functions.DTOCW((DateTime)DAT.SelectedDate) + crlf + crlf;
            vText += "Vytlaceny: " + Functions.DTOCW(DateTime.Today) + "   " + Functions.Time() + crlf + line + crlf + crlf;
            // Each amount is right-aligned to 12 characters, so "1234.50" gets five leading
            // spaces.
            vText += "Celkom   " + UCELKOM.Text.Trim().PadLeft(12) + crlf + crlf;
            vText += "Hotovost " + UHOT.Text.Trim().PadLeft(12) + crlf + crlf;
            vText += "Kartou   " + UKAR.Text.Trim().PadLeft(12) + crlf + crlf;
            vText += "Storna   " + USTO.Text.Trim().PadLeft(12) + crlf + crlf;
            vText += line + crlf + crlf;
            vText += crlf + crlf;
            vText += crlf;

            // The report is written under WorkDir() but copied from gWD, so the copy finds it only
            // when both give the same folder.
            System.IO.File.WriteAllText(Functions.WorkDir() + "DENNAUZ.TXT", vText);

            // With gRawPrinter "A" only the report is sent. Otherwise NORMAL.TXT, Latin2.TXT and
            // BOLDON.TXT go before it and STRIH.TXT after it, each as a separate copy, in that
            // order.
            if (Functions.gRawPrinter == "A")
            {
                System.IO.File.Copy(Functions.gWD + "DENNAUZ.TXT", vPrinter);
            }
            else
            {
                System.IO.File.Copy(Functions.gWD + "NORMAL.TXT", vPrinter);
                System.IO.File.Copy(Functions.gWD + "Latin2.TXT", vPrinter);
                System.IO.File.Copy(Functions.gWD + "BOLDON.TXT", vPrinter);
                System.IO.File.Copy(Functions.gWD + "DENNAUZ.TXT", vPrinter);
                System.IO.File.Copy(Functions.gWD + "STRIH.TXT", vPrinter);
            }
        }
    }
}
