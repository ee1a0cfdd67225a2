/*
 * Runs the admin window for the GalteDor fiscal printer. On load it checks that
 * eKasaGalteDorComm.dll is in the current directory and closes the window if it is missing.
 * Otherwise it aborts and disconnects any earlier connection. Each button then either opens a
 * dialog modally or calls a Functions helper for the printer, such as duplicate, X report, Z
 * report or reset. The daily close first writes "0" to GalteDorLastErr.log and then runs the Z
 * report.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace OBTATRA
{
  /// <summary>
  /// Interaction logic for GalteDorAdmin.xaml
  /// </summary>
  public partial class GalteDorAdmin : Window
  {
    public GalteDorAdmin()
    {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Every GalteDor call goes through eKasaGalteDorComm.dll via P/Invoke, and without it the first call
      // throws DllNotFoundException. The window therefore closes before any button can be used.
      if (File.Exists(Directory.GetCurrentDirectory() + @"\eKasaGalteDorComm.dll") == false)
      {
        MessageBox.Show("Nebol najdeny subor eKasaGalteDorComm.DLL");
        this.Close();
        return;
      }
      // A positive Functions._nHan is aborted and disconnected through Functions. Otherwise Abort
      // and Disconnect are called with handle 0. Either way, no earlier connection stays open
      // before the buttons are used.
      if (Functions._nHan > 0)
      {
        GalteDor.Abort(Functions._nHan); Functions.GalteDorDisconnect(Functions._nHan);  // predsa len pre istotu..
      }
      else
      {
        GalteDor.Abort(0); GalteDor.Disconnect(0);  // predsa len pre istotu..
      }
    }

    private void PBCI_Click(object sender, RoutedEventArgs e)
    {
      // The string argument picks the mode of GalteDorCashIn. It is empty here and "VYBER" in
      // PBAJ_Click.
      var esw = new GalteDorCashIn("");
      esw.ShowDialog();
    }


    private void PBAJ_Click(object sender, RoutedEventArgs e)
    {
      var esw = new GalteDorCashIn("VYBER");
      esw.ShowDialog();
    }

    private void PBUF_Click(object sender, RoutedEventArgs e)
    {
      var esw = new UhradaFa();
      esw.ShowDialog();
    }

    private void PBKO_Click(object sender, RoutedEventArgs e)
    {
      Functions.GalteDorPrintDuplicate();
    }

    private void PBXU_Click(object sender, RoutedEventArgs e)
    {
      Functions.GalteDorXReport();
    }

    private void PBFU_Click(object sender, RoutedEventArgs e)
    {
      // The Z report runs only when TextBoxAN returns exactly "Ano". Any other answer leaves the
      // log file and the printer untouched.
      if (Functions.TextBoxAN("Denna uzavierka..", "Skutocne chcete urobit DENNU UZAVIERKU ?") == "Ano")
      {
        // pred spustenim uzavierky vynuluj subor zachyteneho statusu (aby sme vedeli zachytit len tie chyby, ktore vzniknu tesne po dennej uzavierke..
        System.IO.File.WriteAllText(Directory.GetCurrentDirectory() + @"\GalteDorLastErr.log", "0");
        Functions.GalteDorZReport();
      }
    }

    private void PBIF_Click(object sender, RoutedEventArgs e)
    {
      var esw = new GaltedorCurrStatus();
      esw.ShowDialog();
    }

    /// <summary>
    /// Resets with handle 0, while GaltedorCurrStatus passes the handle it opened itself.
    /// </summary>
    private void PBRE_Click(object sender, RoutedEventArgs e)
    {
      // funkcia resetu tlaciarne
      Functions.GalteDorResetPrinter(0);
    }

    private void PBSE_Click(object sender, RoutedEventArgs e)
    {
      var esw = new GalteDorSetup();
      esw.ShowDialog();
    }

    private void PBEX_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void PBDATUM_Click(object sender, RoutedEventArgs e)
    {
      var esw = new GalteDorSetDate();
      esw.ShowDialog();
    }

    private void PBDL_Click(object sender, RoutedEventArgs e)
    {
      var esw = new GalteDorSetDL("D");
      esw.ShowDialog();
    }

    private void PBHL_Click(object sender, RoutedEventArgs e)
    {
      // This is only a warning. The logo dialog opens whatever the user does with the message box.
      MessageBox.Show("Horné LOGO sa dá upravovať iba po dennej uzávierke."
        , "Upozornenie");
      var esw = new GalteDorSetDL("H");
      esw.ShowDialog();
    }

    private void PBSU_Click(object sender, RoutedEventArgs e)
    {
      // Shows a message only and makes no printer call.
      MessageBox.Show("Funkcia Servisné udalosti nie je v tejto verzii podprovaná.");
    }

    private void DoSaleRef(object sender, RoutedEventArgs e)
    {
      var sw = new GaltedorSaleWin();
      sw.ShowDialog();
    }

    private void PBLOG_Click(object sender, RoutedEventArgs e)
    {
        var sw = new eKasaLog();
        sw.ShowDialog();
    }

    private void PBPU_Click(object sender, RoutedEventArgs e)
    {
        var sw = new PrintUnsend();
        sw.ShowDialog();
    }
  }
}
