/*
 * Shows totals read from the device when the window loads: it opens a port, reads one
 * GalteDorDataInfo through Functions.GalteDorGetDataInfo, and writes each amount into a text box
 * with two decimals. If the port handle is below 1, the window closes without filling anything.
 */
using System.Windows;
using System.Windows.Controls;


namespace OBTATRA
{
    /// <summary>
    /// Interaction logic for eKasaDrawer.xaml
    /// </summary>
    public partial class eKasaDrawer : Window
    {
        public eKasaDrawer()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            int nHan = Functions.GalteDorInitPort();
            if (nHan < 1)
            {
                this.Close();
            }
            else
            {
                GalteDorDataInfo fDataInfo = Functions.GalteDorGetDataInfo(nHan);
                CELKOM.Text = fDataInfo.DailyTotal.ToString("F2");
                VKLAD.Text = fDataInfo.CashInTotal.ToString("F2");
                VYBER.Text = fDataInfo.CashOutTotal.ToString("F2");
                REFUND.Text = fDataInfo.RefundTotal.ToString("F2");
                HOTOVOST.Text = fDataInfo.PaymentTotal1.ToString("F2");
                KREDIT.Text = fDataInfo.PaymentTotal2.ToString("F2");
                // The balance is PaymentTotal1 plus CashInTotal, minus CashOutTotal and
                // RefundTotal; for example, 100 + 20 - 5 - 10 gives "105.00". PaymentTotal2 is not
                // part of it.
                STAV.Text = (fDataInfo.PaymentTotal1 + fDataInfo.CashInTotal - fDataInfo.CashOutTotal - fDataInfo.RefundTotal).ToString("F2");
            }
        }
    }
}
