/*
 * Reads one code typed into BCI and keeps it only if the entry, from the first key to Return, took
 * under 200 ms; otherwise barcode is left empty. Pressing Return closes the window, and callers
 * then read barcode and nTime.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for VstBarCode.xaml
    /// </summary>
    public partial class VstBarCode : Window
    {
        public string barcode= "";
        public int nTime;
        protected int nStart= 0 ;

        public VstBarCode()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BCI.Focus();

        }

        private void BCI_KeyDown(object sender, KeyEventArgs e)
        {
            // nStart holds milliseconds since midnight at the first key. For example, a start at
            // 36,000,000 and Return at 36,000,150 give nTime 150, which is accepted.
            if (nStart == 0)
            {
                nStart = Convert.ToInt32(DateTime.Now.TimeOfDay.TotalMilliseconds);
            }
            
            if ( e.Key == Key.Return )
            {
                nTime = Convert.ToInt32(DateTime.Now.TimeOfDay.TotalMilliseconds - nStart);
                if (nTime < 200)
                {
                    barcode = BCI.Text.Trim();
                }
                else
                {
                    barcode = "";
                }
                this.Close();
            }
        }
    }
}
