using System;
using System.Runtime.InteropServices;

namespace OBTATRA
{
  /// <summary>
  /// P/Invoke declarations for eKasaGalteDorComm.dll. With the DllImport defaults, strings go to the
  /// DLL as ANSI text. Every call returns an int result. Apart from the Connect functions and the
  /// text lookups, each call takes the connection handle as its first argument.
  /// </summary>
  public class GalteDor
  {
    /// <summary>
    /// Abort and Disconnect are also called with handle 0 when no handle is stored.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int Abort(int nHandle);

    // Start paragonu
    // ReceiptType: 1-predaj, 2-storno, 3-vklad, 4-vyber, 5-uhrada faktury, 6-oprava prvku
    // ReceiptSetting: 1-normalny start, 2-start s uvedenym datumom, 3-vratenie s fmeory, 4-vratenie bez formy(uvedene dato a cislo dekladu)
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int BeginReceipt(int nHandle, int ReceiptType, int ReceiptSetting, string cTransactionID);

    /// <summary>
    /// BeginTraining and EndTraining are used as a pair, as are BeginNonFiscal and EndNonFiscal,
    /// and BeginReceipt and EndFiscalReceipt.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int BeginTraining(int nHandle);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int BeginNonFiscal(int nHandle);

    /// <summary>
    /// The Connect functions take no handle; choose the one that matches how the printer is
    /// attached.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int ConnectRS232(string portName, int commSpeed, int linkAddress);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int ConnectTCP(string hostAddress);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int ConnectUSB(string portName);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int Disconnect(int nHandle);

    /// <summary>
    /// A C# bool parameter is marshalled as a 4-byte Win32 BOOL by default. The DLL must expect
    /// that size for separation, and the same applies to EndNonFiscal.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int EndFiscalReceipt(int nHandle, Boolean separation);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int EndNonFiscal(int nHandle, Boolean separation);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int EndTraining(int nHandle);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetCommandErrorText(int languageCode, string commandName, int errorCode, IntPtr errorText, int bufferLength);

    /// <summary>
    /// For this and the other IntPtr text parameters, the caller allocates an unmanaged buffer of
    /// at least bufferLength bytes and frees it afterwards. The DLL fills the buffer as ANSI text.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetCommandReqestHead(string commandName, IntPtr commandHeader, int bufferLength);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetCommandResponseHead(string commandName, IntPtr commandHeader, int bufferLength);

    /// <summary>
    /// configName is the same key that SetConfigValue takes; the value comes back in the caller's
    /// buffer.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetConfigValue(int nHandle, string configName, IntPtr configValue, int bufferLength);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetErrorName(int errorCode, IntPtr errorName, int bufferLength);

    /// <summary>
    /// errorCode is the value returned by a failed call, and languageCode selects the language of
    /// the text.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetErrorText(int nHandle, int languageCode, int errorCode, IntPtr errorText,  int bufferLength);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetLastComError(int nHandle);

    /// <summary>
    /// GetLastCommandName and GetLastCommandResponse report on the most recent command sent on this
    /// handle.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetLastCommandName(int nHandle, IntPtr commandName, int bufferLength);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int GetLastCommandResponse(int nHandle, IntPtr commandResponse, int bufferLength);

    // predaj
    // PriceAdjustmentType: 1-zml zl, 2-mf zl, 3- zml %, 4-mf %
    // vatID: 0-4 (zakl0-4), 5-7(zakl6=7)
    // SpecialRegulationType: 0-normalny predaj 1-suvisla sprava pecifikovana v prislusnej specialn. reg. 2-rezervovana 3-platobna karta
    // preLine, PostLine: tlac pred/po
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int ItemAdjustNum(int nHandle, int PriceAdjustmentType, string description, int nVALUE,
      int vatId, int SpecialRegulationType, string preLine, string postLine);

    // predaj
    // PriceAdjustmentType: 1-zml zl, 2-mf zl, 3- zml %, 4-mf %
    // vatID: 0-4 (zakl0-4), 5-7(zakl6=7)
    // SpecialRegulationType: 0-normalny predaj 1-suvisla sprava pecifikovana v prislusnej specialn. reg. 2-rezervovana 3-platobna karta
    // preLine, PostLine: tlac pred/po
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int ItemAdjustTxt(int nHandle, int PriceAdjustmentType, string description, string cVALUE,
      int vatId, int SpecialRegulationType, string preLine, string postLine);

    // predaj
    // PriceAdjustmentType: 1-zml zl, 2-mf zl, 3- zml %, 4-mf %
    // vatID: 0-4 (zakl0-4), 5-7(zakl6=7)
    // SpecialRegulationType: 0-normalny predaj 1-suvisla sprava pecifikovana v prislusnej specialn. reg. 2-rezervovana 3-platobna karta
    // maximalna velkost textu description = 29? aj nasledujuce riadky nie sú orezane
    // preLine, PostLine: tlac pred/po
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PackAdjustNum(int nHandle, int PriceAdjustmentType, string description,
      int value1, int value2, int value3, int value4, int value5, int value6, int value7, string preLine, string postLine);

    // predaj
    // PriceAdjustmentType: 1-zml zl, 2-mf zl, 3- zml %, 4-mf %
    // vatID: 0-4 (zakl0-4), 5-7(zakl6=7)
    // SpecialRegulationType: 0-normalny predaj 1-suvisla sprava pecifikovana v prislusnej specialn. reg. 2-rezervovana 3-platobna karta
    // maximalna velkost textu description = 29? aj nasledujuce riadky nie sú orezane
    // preLine, PostLine: tlac pred/po
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PackAdjustTxt(int nHandle, int PriceAdjustmentType, string description,
      string value1, string value2, string value3, string value4, string value5, string value6,
      string value7, string preLine, string postLine);

    /// <summary>
    /// Each Num/Txt pair takes the same arguments. The Num form passes amounts as int and the Txt
    /// form passes them as text, so both forms must use the same amount format.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PaymentChangeNum(int nHandle, int totalValue, int changeValue, string changeDescription, string preLine, string postLine);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PaymentChangeTxt(int nHandle, string  totalValue, string changeValue, string changeDescription, string preLine, string postLine);

    /// <summary>
    /// Payment and PaymentChange take the receipt total as well as the paid or change amount.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PaymentNum(int nHandle, int totalValue, int paymentValue, string paymentDescription, string preLine, string postLine);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PaymentTxt(int nHandle, string totalValue, string paymentValue, string paymentDescription, string preLine, string postLine);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PrintNormal(int nHandle, string ctext);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PrintRecMessage(int nHandle, int ReceiptMessageType, string message);

    /// <summary>
    /// Subtotal prints between the items and the payments; postLine is printed after it.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PrintSubtotalNum(int nHandle, int amount, string postLine);

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int PrintSubtotalTxt(int nHandle, string amount, string postLine);

    // predaj
    // ReceiptItemType: 1-predaj, 2-storno, 3-vratenie, ($$$daj pozor na neplatnu kombinaciu s typom uctenky..)
    // vatID: 0-4 (zakl0-4), 5-7(zakl6=7)
    // SpecialRegulationType: 0-normalny predaj 1-suvisla sprava pecifikovana v prislusnej specialn. reg. 2-rezervovana 3-platobna karta
    // preLine, PostLine: tlac pred/po
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int SaleItemNum(int nHandle, int ReceiptItemType, string itemName, int price, int quantity,
      int vatId, int SpecialRegulationType, int unitPrice, string unitName, string orgDocReference, string preLine, string postLine);

    // predaj
    // ReceiptItemType: 1-predaj, 2-storno, 3-vratenie
    // vatID: 0-4 (zakl0-4), 5-7(zakl6=7)
    // SpecialRegulationType: 0-normalny predaj 1-suvisla sprava pecifikovana v prislusnej specialn. reg. 2-rezervovana 3-platobna karta
    // preLine, PostLine: tlac pred/po
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int SaleItemTxt(int nHandle, int ReceiptItemType, string itemName, string price, string quantity,
      int vatId, int SpecialRegulationType, string unitPrice, string unitName, string orgDocReference, string preLine, string postLine);

    /// <summary>
    /// SendCommand sends a raw command by name with its parameter string; GetLastCommandResponse
    /// then holds the reply.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int SendCommand(int nHandle, string commandName, string commandParams);

    /// <summary>
    /// SetConfigValue changes the printer setting named configName; GetConfigValue reads it back.
    /// </summary>
    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int SetConfigValue(int nHandle, string configName, string configValue);

    //-------------------------------------------
    // Vytlac Logo        TextLogoType: H=2, D=1 

    [DllImport("eKasaGalteDorComm.dll")]
    public static extern int SendTextLogo(int nHandle, int TextLogoType, string line1, string line2, string line3, string line4, 
      string line5, string line6, string line7, string line8, string line9);

 }
}
