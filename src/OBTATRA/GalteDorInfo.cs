/*
 * Holds GalteDor printer results with no logic of their own. GalteDorLRInfo holds the fields of
 * one receipt record, GalteDorDataInfo holds daily totals and counters, and GalteDorVR holds one
 * VAT table line. Each class is filled entirely through its constructor, and its public setters
 * allow later changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBTATRA
{
  public class GalteDorLRInfo
  {
    public string DATUM { get; set; }
    public int DOKLAD { get; set; }
    public int REGSTATUS { get; set; }
    public string RECUID { get; set; }
    public string OKP { get; set; }
    public string PKP { get; set; }
    public int EKASAERROR { get; set; }
    public string EKASAERRORTEXT { get; set; }
    public decimal SUMA { get; set; }
    public string IDTRANSAC { get; set; }

    /// <summary>
    /// REGSTATUS starts at -1 rather than 0, and every string starts empty. SUMA is not assigned
    /// here, so it keeps the decimal default of 0.
    /// </summary>
    public GalteDorLRInfo()
    {
      this.DATUM = "";
      this.DOKLAD = 0;
      this.REGSTATUS = -1;
      this.RECUID = "";
      this.OKP = "";
      this.PKP = "";
      this.EKASAERROR = 0;
      this.EKASAERRORTEXT = "";
      this.IDTRANSAC = "";
    }

    /// <summary>
    /// Copies every argument into the field of the same position. Nothing is checked, so null
    /// strings are stored as given.
    /// </summary>
    public GalteDorLRInfo(string xDat, int xDok, int xRegS, string xUID, string xOKP, string xPKP, int xEERROR, string xEERRORTEXT, decimal xSuma, string xIDT)
    {
      this.DATUM = xDat;
      this.DOKLAD = xDok;
      this.REGSTATUS = xRegS;
      this.RECUID = xUID;
      this.OKP = xOKP;
      this.PKP = xPKP;
      this.EKASAERROR = xEERROR;
      this.EKASAERRORTEXT = xEERRORTEXT;
      this.SUMA = xSuma;
      this.IDTRANSAC = xIDT;
    }

  }

  public class GalteDorDataInfo
  {
    public string GalteDorDateTime { get; set; }
    public decimal DailyTotal { get; set; }
    public decimal CashInTotal { get; set; }
    public decimal CashOutTotal { get; set; }
    public decimal PaymentTotal1 { get; set; }
    public decimal PaymentTotal2 { get; set; }
    public decimal PaymentTotal3 { get; set; }
    public decimal RefundTotal { get; set; }
    public int FISDOK { get; set; }

    /// <summary>
    /// There is no parameterless constructor, so every total must be supplied when an instance is
    /// created.
    /// </summary>
    public GalteDorDataInfo(string xDT, decimal xDailyT, decimal xCashI, decimal xCashO, decimal xPay1, decimal xPay2, decimal xPay3, decimal xRef, int xFD)
    {
      this.GalteDorDateTime = xDT;
      this.DailyTotal = xDailyT;
      this.CashInTotal = xCashI;
      this.CashOutTotal = xCashO;
      this.PaymentTotal1 = xPay1;
      this.PaymentTotal2 = xPay2;
      this.PaymentTotal3 = xPay3;
      this.RefundTotal = xRef;
      this.FISDOK = xFD;
    }

  }
}

namespace OBTATRA
{
  /// <summary>
  /// One line of the printer's VAT table: its id, its flag letter and its rate as text.
  /// </summary>
  public class GalteDorVR
  {
    public int ID { get; set; }
    public string FLAG { get; set; }
    public string VATRATE { get; set; }

    public GalteDorVR(int xID, string xFlag, string xRate)
    {
      this.ID = xID;
      this.FLAG = xFlag;
      this.VATRATE = xRate;
    }
  }
}
