/*
 * Shows any DataTable in the B1 grid by binding its DefaultView, and the grid builds one column
 * per table column.
 */
using System.Windows;
using System.Data;
using System.Windows.Controls;
using System;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for WShowData.xaml
    /// </summary>
    public partial class WShowData : Window
    {
        public WShowData()
        {
            InitializeComponent();
        }
        public WShowData(DataTable xDT)
        {

            InitializeComponent();

            B1.ItemsSource = xDT.DefaultView;

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// DateTime columns that come out as text columns get a dd/MM/yyyy format. For other column
        /// types c is null and is skipped, so they keep their defaults.
        /// </summary>
        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {

            var c = new DataGridTextColumn();
            if (e.PropertyType == typeof(System.DateTime))
            {
                c = e.Column as DataGridTextColumn;
                if (c != null)
                {
                    c.Binding.StringFormat = "{0:dd/MM/yyyy}";
                }
            }
        }
    }
}
