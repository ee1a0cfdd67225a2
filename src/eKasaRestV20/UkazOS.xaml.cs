/*
 * Shows the rows of a stored table whose name is the first eight characters of the window's Title,
 * after an optional login dialog. cUloz stays empty unless PBSA_Click closes the window, so once
 * the dialog has closed it tells which way it was left.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace eKasaRestV20
{
    /// <summary>
    /// Interaction logic for UkazOS.xaml
    /// </summary>
    public partial class UkazOS : Window
    {
        /// <summary>
        /// Set to "A" only by PBSA_Click; cleared again on load.
        /// </summary>
        public string cUloz="";

        public UkazOS()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
          // The trimmed Title must have at least eight characters; the first eight are used as the
          // table name.
          String NA = Title.Trim().Substring(0,8);
          if (Functions.gPrihlas=="A")
          {
            // gMessage is cleared first so a value from an earlier login is not shown; MENO
            // changes only if the dialog leaves more than one character.
            Functions.gMessage="";
            PrihlasC wPriHeslo = new PrihlasC();
            wPriHeslo.ShowDialog();
            if (Functions.gMessage.Trim().Length>1)
            {
              MENO.Content=Functions.gMessage;
            }
          }
          cUloz = "";
          if (NA.Length > 0)
          {
            if (Functions.gSQL.IsTable(NA))
            {
                // Column indexes below follow this select list, ID through PREDAJ.
                B1.ItemsSource = Functions.gSQL.MSD("SELECT ID, TOSK,KOD,NAZOV,MNOZ,PREDAJ FROM " + NA + " ORDER BY ID").DefaultView;
                Functions.SetHeader(B1);
                B1.Columns[0].Header=" Id";
                B1.Columns[0].Width=35;
                B1.Columns[1].Header=" Tosk";
                B1.Columns[1].Width=35;
                B1.Columns[2].Header = " Kod";
                B1.Columns[2].Width=35;
                B1.Columns[3].Header = " Nazov";
                B1.Columns[3].Width=190;
                B1.Columns[4].Header=" Mnoz";
                B1.Columns[4].Width=65;
                B1.Columns[5].Header=" Predaj";
                B1.Columns[5].Width=65;
                // A missing table and an empty one show the same notice.
                if (B1.Items.Count==0)
                {
                    OZNAM.Content = "Stôl je prázdny.";
                    Functions.DoEvents();
                }                
            }
            else
            {
                OZNAM.Content = "Stôl je prázdny.";
                Functions.DoEvents();
            }
          }
        }
        private void PBSA_Click(object sender, RoutedEventArgs e)
        {
          // Confirming needs a non-empty Title; cUloz marks the confirmation before closing.
          String NA = Title.Trim();
          if (NA.Length > 0)
          {
              cUloz = "A";
              Close();
          }
        }
        /// <summary>
        /// Same type-based formatting as elsewhere: dates as day/month/year, Int32 without
        /// decimals, Double and Decimal with two decimals, a centered header and width 70.
        /// </summary>
        private void B1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
          DataGridTextColumn column = new DataGridTextColumn();
          if (e.PropertyType == typeof(DateTime))
          {
            column = e.Column as DataGridTextColumn;
            if (column != null)
            {
                column.Binding.StringFormat = "{0:dd/MM/yyyy}";
            }
          }
          if (e.PropertyType == typeof(Int32))
          {
            column = e.Column as DataGridTextColumn;
            if (column != null)
            {
                column.Binding.StringFormat = "F0";
            }
          }
          if (e.PropertyType == typeof(Double))
          {
            column = e.Column as DataGridTextColumn;
            if (column != null)
            {
              column.Binding.StringFormat = "{0,10:F2}";
              column.HeaderStyle = Functions.SetHeader2Center();
              column.Width = 70;
            }
          }
          if (e.PropertyType == typeof(Decimal))
          {
            column = e.Column as DataGridTextColumn;
            if (column != null)
            {
                column.Binding.StringFormat = "{0,10:F2}";
                column.HeaderStyle = Functions.SetHeader2Center();
                column.Width = 70;
            }
          }
        }

    }
}
