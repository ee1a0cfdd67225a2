/*
 * Shows the live state of the GalteDor printer. On load it gets a handle from
 * Functions.GalteDorInitPort and closes at once if the handle is below 1. Otherwise GetStatus1
 * fills the S boxes from numbered properties, taking element 1 of each returned list, and
 * GetStatus2 fills the C boxes from GalteDorGetData codes. Codes are turned into Slovak labels by
 * GetStatusFP, GetRecType and GetLogic. The reset and close-receipt buttons act on the same handle
 * and then reread property 1 to refresh S01.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OBTATRA
{
  /// <summary>
  /// Interaction logic for GaltedorCurrStatus.xaml
  /// </summary>
  public partial class GaltedorCurrStatus : Window
  {
    /// <summary>
    /// Handle from GalteDorInitPort. A value below 1 means no connection, and the window closes without
    /// reading anything.
    /// </summary>
    protected int nHan;

    public GaltedorCurrStatus()
    {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // nHan is reused by every later read and by both action buttons.
      nHan = Functions.GalteDorInitPort();
      if (nHan < 1)
      {
        this.Close();
      }
      else
      {
        // GetStatus2 must run second because it reads S09.Text, which GetStatus1 sets.
        GetStatus1();
        GetStatus2();
      }
    }

    private void GetStatus1()
    {
      List<String> cLst;

      // Properties 8, 9, 7, 10, 11 and 79 are read without a try block. The reads for 73 to 78 and
      // 81 below put an empty box in place of any exception.
      cLst = Functions.GalteDorGetProperty(nHan, 8);
      S08.Text = cLst[1].Trim();

      cLst = Functions.GalteDorGetProperty(nHan, 9);
      S09.Text = cLst[1].Trim();

      cLst = Functions.GalteDorGetProperty(nHan, 7);
      S07.Text = cLst[1].Trim();

      cLst = Functions.GalteDorGetProperty(nHan, 10);
      S10.Text = cLst[1].Trim();

      cLst = Functions.GalteDorGetProperty(nHan, 11);
      S11.Text = cLst[1].Trim();

      cLst = Functions.GalteDorGetProperty(nHan, 79);
      S79.Text = cLst[1].Trim();

      // If the read throws, for example on a list with fewer than two items, the box is cleared
      // and loading goes on.
      try
      {
        cLst = Functions.GalteDorGetProperty(nHan, 73);
        S73.Text = cLst[1].Trim();
      }
      catch
      {
          S73.Text = "";
      }

      try
      {
        cLst = Functions.GalteDorGetProperty(nHan, 74);
        S74.Text = cLst[1].Trim();
      }
      catch
      {
          S74.Text = "";
      }

      try
      {
        cLst = Functions.GalteDorGetProperty(nHan, 81);
        S81.Text = cLst[1].Trim();
      }
      catch
      {
        S81.Text = "";
      }

      try
      {
        cLst = Functions.GalteDorGetProperty(nHan, 75);
        S75.Text = cLst[1].Trim();
      }
      catch
      {
        S75.Text = "";
      }

      try
      {
        cLst = Functions.GalteDorGetProperty(nHan, 76);
        S76.Text = cLst[1].Trim();
      }
      catch
      {
        S76.Text = "";
      }

      try
      {
        cLst = Functions.GalteDorGetProperty(nHan, 77);
        S77.Text = cLst[1].Trim();
      }
      catch
      {
        S77.Text = "";
      }

      try
      {
        cLst = Functions.GalteDorGetProperty(nHan, 78);
        S78.Text = cLst[1].Trim();
      }
      catch
      {
        S78.Text = "";
      }

      //--------------

      cLst = Functions.GalteDorGetProperty(nHan, 1);
      // GetStatusFP also disables PBCR when the status is "1".
      S01.Text = this.GetStatusFP(cLst[1].Trim());

      cLst = Functions.GalteDorGetProperty(nHan, 2);
      // Only "2" gives the first label. Any other value, including an empty one, shows NEUVEDENY
      // DO PREVADZKY.
      if (cLst[1].Trim() == "2")
      {
        S02.Text = "UVEDENY DO PREVADZKY";
      }
      else
      {
        S02.Text = "NEUVEDENY DO PREVADZKY";  // predpokladam, ze dalsia moznost je =1
      }

      cLst = Functions.GalteDorGetProperty(nHan, 3);
      // "1" shows OTVORENY. Every other value shows a single space.
      if (cLst[1].Trim() == "1")
      {
        S03.Text = "OTVORENY";
      }
      else
      {
        S03.Text = " "; // ak " " je zatvorena, ak je hodnota ine, zatial neviem co, lebo mam este 2 moznosti: " " a "2"
      }

      cLst = Functions.GalteDorGetProperty(nHan, 5);
      S05.Text = this.GetRecType(cLst[1].Trim());

      cLst = Functions.GalteDorGetProperty(nHan, 6);
      // Properties 6, 34, 35 and 72 are shown as ANO or NIE through GetLogic.
      S06.Text = this.GetLogic(cLst[1].Trim());

      cLst = Functions.GalteDorGetProperty(nHan, 34);
      S34.Text = this.GetLogic(cLst[1].Trim());

      cLst = Functions.GalteDorGetProperty(nHan, 35);
      S35.Text = this.GetLogic(cLst[1].Trim());

      cLst = Functions.GalteDorGetProperty(nHan, 36);
      S36.Text = cLst[1].Trim(); // drotac pri tlaci 1-1,2- ciarkovy, 3-bodkovy

      cLst = Functions.GalteDorGetProperty(nHan, 72);
      S72.Text = this.GetLogic(cLst[1].Trim());

    }

    /// <summary>
    /// Maps status codes "1" to "4" to names and anything else to "". Case "1" disables PBCR, and
    /// nothing in this window enables it again, so it stays off once the monitor state is seen.
    /// </summary>
    private string GetStatusFP(string cStat)
    {
      switch (cStat)
      {
        case "1":
          this.PBCR.IsEnabled = false;
          return "MONITOR";
        case "2":
          return "FISCAL_RECEIPT";
        case "3":
          return "FISCAL_RECEIPT_TOTAL";
        case "4":
          return "FISCAL_RECEIPT_ENDING";
        default:
          return "";
      }
    }

    /// <summary>
    /// Codes "1" to "6" map to receipt types. Any other code, including empty, yields "".
    /// </summary>
    private string GetRecType(string cStat)
    {
      switch (cStat)
      {
        case "1":
          return "PREDAJ";
        case "2":
          return "VRATENIE/STORNO";
        case "3":
          return "VKLAD";
        case "4":
          return "VYBER";
        case "5":
          return "UHRADA FAKTURY";
        case "6":
          return "OPRAVA UCTENKY"; 
        default:
          return "";

      }
    }

    /// <summary>
    /// Only exactly "1" gives ANO. "0", "" and any other text give NIE.
    /// </summary>
    private string GetLogic(string cTmp)
    {
      string s = "NIE";
      if (cTmp == "1")
      {
        s = "ANO";
      }
      return s;
    }

    private void GetStatus2()
    {
      string cTmp = "";
      cTmp = Functions.GalteDorGetData(nHan, "02");
      C02.Text = cTmp.Trim();
      
      cTmp = Functions.GalteDorGetData(nHan, "03");
      C03.Text = cTmp.Trim();
      
      cTmp = Functions.GalteDorGetData(nHan, "08");
      C08.Text = cTmp.Trim();

      cTmp = Functions.GalteDorGetData(nHan, "09");
      C09.Text = cTmp.Trim();

      cTmp = Functions.GalteDorGetData(nHan, "31");
      // Data "31" is appended to S09 after a slash only when it is non-empty and differs from S09.
      // For example, S09 "123" with "456" becomes "123/456", while "123" with "123" stays as it
      // is.
      if (cTmp.Trim() != String.Empty)
      {
        if(S09.Text.Trim() != cTmp)
        {
          S09.Text = S09.Text.Trim() + "/" + cTmp;
        }
      }
    }

    private void PBRP_Click(object sender, RoutedEventArgs e)
    {
      // After the reset, only property 1 is reread, so S01 is the only box refreshed. DoEvents
      // then lets the window repaint.
      Functions.GalteDorResetPrinter(nHan);                            // premenna nHan je OK

      List<String> cLst = Functions.GalteDorGetProperty(nHan,1);
      S01.Text = this.GetStatusFP(cLst[1].Trim());
      Functions.DoEvents();
    }

    private void PBCR_Click(object sender, RoutedEventArgs e)
    {
      // Closes the receipt on this window's handle and then refreshes S01 the same way as
      // PBRP_Click.
      Functions.GalteDorCloseRec(nHan);

      List<String> cLst = Functions.GalteDorGetProperty(nHan, 1);
      S01.Text = this.GetStatusFP(cLst[1].Trim());
    }

    private void PBDH_Click(object sender, RoutedEventArgs e)
    {
      // dp sadzby
      string cLine = "";
      string cTmp = System.Environment.NewLine;
      // Builds one line per entry of Functions.oVRList as ID, flag and rate separated by spaces.
      // For example, ID 1, flag "A" and rate "20" give "1 A 20".
      foreach (GalteDorVR _vr in Functions.oVRList)
      {
        cLine = cLine + _vr.ID.ToString() + " " + _vr.FLAG.Trim() + " " + _vr.VATRATE.Trim() + cTmp;
      }
      MessageBox.Show(cLine,"Nastavenie DPH");
      
    }

    private void DoPlList(object sender, RoutedEventArgs e)
    {
      List<string> AList = Functions.GalteDorGetPaymentsList();
      // With zero or one entry, the fixed text "1 - Hotovost" is shown. With more entries, each
      // one not starting with "NIL" becomes its own line. For example, three entries with one
      // "NIL" give two lines.
      int i = AList.Count;
      string cLine = "1 - Hotovost";
      if (i > 1)
      {
        cLine = "";
        string cTmp = System.Environment.NewLine;
        foreach (string s in AList)
        {
          if (s.Substring(0, 3) != "NIL")
          {
            cLine = cLine + s + cTmp;
          }
        }
      }
      MessageBox.Show(cLine);

    }
  }
}
