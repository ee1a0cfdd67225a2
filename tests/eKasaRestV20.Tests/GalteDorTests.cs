/*
 * Runs receipts, deposits, withdrawals, refunds and a Z report through Functions against the
 * GalteDor printer, then checks gEKInfo, the printer's running totals and the log files. Totals
 * carry over from earlier tests, so most tests compare a snapshot taken before with one taken
 * after. The Z report test instead expects zeros. Pripoj makes a new database, sets glLicOK and
 * connects, and it stores the handle in Functions._nHan for the Functions calls that use it.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using eKasaRestV20;
using OBTATRA;
using Xunit;

// Doklady a sumy eKasy cez Functions na zastupcovi tlaciarne (stav tlaciarne ostava medzi testami).
public class GalteDorTests
{
    private static int Pripoj()
    {
        TestDb.Nova();
        Functions.glLicOK = true;
        Functions._nHan = GalteDor.ConnectUSB("COM1");
        return Functions._nHan;
    }

    // polozky po stvoriciach: NAZOV, MNOZ, PREDAJ, DAKO
    private static DataTable Polozky(params object[] aHod)
    {
        DataTable oTab = new DataTable();
        foreach (string cCol in new[] { "NAZOV", "MNOZ", "PREDAJ", "DAKO", "MJ" })
        {
            oTab.Columns.Add(cCol, cCol == "NAZOV" || cCol == "MJ" ? typeof(string) : typeof(decimal));
        }
        for (int i = 0; i < aHod.Length; i += 4)
        {
            // Values come in groups of four, so 8 arguments make 2 rows, and every row gets MJ
            // "ks".
            oTab.Rows.Add(aHod[i], aHod[i + 1], aHod[i + 2], aHod[i + 3], "ks");
        }
        return oTab;
    }

    private static void VkladVyber(int nHan, int nTyp, string cSuma)
    {
        Assert.Equal(0, GalteDor.BeginReceipt(nHan, nTyp, 1, Functions.GetCTID()));
        Assert.Equal(0, GalteDor.SendCommand(nHan, "printRecCash", cSuma + "\t1"));
        Assert.Equal(0, GalteDor.EndFiscalReceipt(nHan, true));
    }

    private static decimal Zasuvka(GalteDorDataInfo o)
    {
        // Drawer sum: type 1 payments (the "H" receipts here) plus deposits, minus withdrawals and
        // refunds.
        return o.PaymentTotal1 + o.CashInTotal - o.CashOutTotal - o.RefundTotal;
    }

    [Fact]
    public void CashAndCardReceiptsRegisterAndRaiseDailyTotals()
    {
        int nHan = Pripoj();
        GalteDorDataInfo oPred = Functions.GalteDorGetDataInfo(nHan);

        // 2 × 1.80 + 1.5 × 2.10 = 3.60 + 3.15 = 6.75, paid as "H".
        int nDok = Functions.GalteDorReceipt(Polozky("Pivo", 2m, 1.80m, 1.2m, "Polievka", 1.5m, 2.10m, 1.1m), "H");
        GalteDorLRInfo oHot = Functions.gEKInfo;
        Assert.True(nDok > 0);
        Assert.Equal(1, oHot.REGSTATUS);
        Assert.Equal(nDok, oHot.DOKLAD);
        Assert.True(oHot.RECUID.Length >= 30);
        Assert.NotEqual("", oHot.OKP);
        Assert.NotEqual("", oHot.PKP);
        Assert.Equal(6.75m, oHot.SUMA);
        Assert.Equal(Functions.gTID, oHot.IDTRANSAC);

        // 1 × 1.80 paid as "K", so the two receipts add 6.75 + 1.80 = 8.55 to DailyTotal.
        Functions.GalteDorReceipt(Polozky("Pivo", 1m, 1.80m, 1.2m), "K");
        Assert.Equal(nDok + 1, Functions.gEKInfo.DOKLAD);
        Assert.NotEqual(oHot.RECUID, Functions.gEKInfo.RECUID);
        Assert.NotEqual(oHot.OKP, Functions.gEKInfo.OKP);

        GalteDorDataInfo oPo = Functions.GalteDorGetDataInfo(nHan);
        Assert.Equal(oPred.DailyTotal + 8.55m, oPo.DailyTotal);
        Assert.Equal(oPred.PaymentTotal1 + 6.75m, oPo.PaymentTotal1);
        Assert.Equal(oPred.PaymentTotal2 + 1.80m, oPo.PaymentTotal2);
        // FISDOK equals the number of the last receipt, nDok + 1.
        Assert.Equal(nDok + 1, oPo.FISDOK);
    }

    [Fact]
    public void DepositWithdrawalAndRefundChangeDrawerCash()
    {
        int nHan = Pripoj();
        GalteDorDataInfo oPred = Functions.GalteDorGetDataInfo(nHan);
        VkladVyber(nHan, 3, "50");
        VkladVyber(nHan, 4, "20.5");
        Functions.GalteDorReceipt(Polozky("Kava", 1m, 1.50m, 1.2m), "H");

        // Refunds the 1.50 sale by its RECUID, which raises RefundTotal by 1.50. In the drawer sum
        // the refund cancels the sale, leaving only +50 − 20.5 = +29.5.
        Assert.True(Functions.GalteDorRefund(Polozky("Kava", 1m, 1.50m, 1.2m), Functions.gEKInfo.RECUID) > 0);
        Assert.Equal(1, Functions.gEKInfo.REGSTATUS);

        GalteDorDataInfo oPo = Functions.GalteDorGetDataInfo(nHan);
        Assert.Equal(oPred.RefundTotal + 1.50m, oPo.RefundTotal);
        Assert.Equal(Zasuvka(oPred) + 50m - 20.5m, Zasuvka(oPo));
    }

    // GalteDorCashIn: a deposit whose receipt did not end is not reported as registered
    [Fact]
    public void UnfinishedDepositIsNotRegistered()
    {
        int nHan = Pripoj();
        Functions.GalteDorReceipt(Polozky("Kava", 1m, 1.50m, 1.2m), "H");
        Assert.Equal(0, GalteDor.BeginReceipt(nHan, 3, 1, Functions.GetCTID()));
        // The deposit has no printRecCash line, so EndFiscalReceipt fails. The status read next
        // must be -1, not the 1 of the earlier sale.
        Assert.NotEqual(0, GalteDor.EndFiscalReceipt(nHan, true));
        int nStat = Functions.GalteDorLastRecInfo(nHan).REGSTATUS;
        GalteDor.Abort(nHan);
        Assert.Equal(-1, nStat);
    }

    [Fact]
    public void ZReportClearsDailyTotals()
    {
        int nHan = Pripoj();
        Functions.GalteDorReceipt(Polozky("Kava", 2m, 1.50m, 1.2m), "K");
        VkladVyber(nHan, 3, "10");

        // A return of 0 means the Z report succeeded, and afterwards all six totals must read 0.
        Assert.Equal(0, Functions.GalteDorZReport());
        GalteDorDataInfo o = Functions.GalteDorGetDataInfo(nHan);
        Assert.All(new[] { o.DailyTotal, o.CashInTotal, o.CashOutTotal, o.PaymentTotal1, o.PaymentTotal2, o.RefundTotal },
            n => Assert.Equal(0m, n));
    }

    [Fact]
    public void PropertySetIsReadBack()
    {
        int nHan = Pripoj();
        // Property 34 is set to 0 and read back as text at index 1. It is then set to 1 again,
        // because printer state carries over to later tests.
        Assert.Equal(0, Functions.SendCommand(nHan, "setProperty", "34\t0"));
        Assert.Equal("0", Functions.GalteDorGetProperty(nHan, 34)[1]);
        Functions.SendCommand(nHan, "setProperty", "34\t1");
    }

    [Fact]
    public void SaleItemOutsideOpenReceiptGivesErrorText()
    {
        int nHan = Pripoj();
        // This test begins no receipt, so the sale is rejected with a nonzero code, and
        // GalteDorErrorText turns that code into the Slovak message.
        int nRC = GalteDor.SaleItemTxt(nHan, 1, "Pivo", "1.80", "1", 0, 0, "1.80", "ks", "", "", "");
        Assert.NotEqual(0, nRC);
        Assert.Equal("Doklad nie je otvorený.", Functions.GalteDorErrorText(nRC));
    }

    [Fact]
    public void ReceiptLogLineReadsInEKasaLogLayout()
    {
        Pripoj();
        Functions.GalteDorReceipt(Polozky("Pivo", 3m, 1.80m, 1.2m), "K");
        // Writes the last receipt info as a tab-separated line to the monthly eKasaLRI<yyyyMM>.LOG
        // in gWD, and the test reads its first line.
        Functions.GalteDorSaveLRI2Log();

        string[] aPole = File.ReadAllLines(Functions.gWD + "eKasaLRI" + DateTime.Today.ToString("yyyyMM") + ".LOG")[0].Split('\t');
        // ako eKasaRestV20.eKasaLog.NacitajMDUREC: ciarka -> bodka, invariantna kultura
        DataRow oRow = Functions.InitMDUREC().NewRow();
        oRow["DATUM"] = Convert.ToDateTime(aPole[0]);
        oRow["SUMA"] = Convert.ToDecimal(aPole[3].Replace(",", "."), CultureInfo.InvariantCulture);
        oRow["HOTOVOST"] = Convert.ToDecimal(aPole[4].Replace(",", "."), CultureInfo.InvariantCulture);
        oRow["KREDIT"] = Convert.ToDecimal(aPole[5].Replace(",", "."), CultureInfo.InvariantCulture);
        oRow["SEK"] = Convert.ToDecimal(aPole[6].Replace(",", "."), CultureInfo.InvariantCulture);
        Assert.Equal(DateTime.Today, oRow["DATUM"]);
        // 3 × 1.80 = 5.40, all paid as "K", so HOTOVOST is 0 and KREDIT is 5.40.
        Assert.Equal(new object[] { 5.40m, 0m, 5.40m }, new[] { oRow["SUMA"], oRow["HOTOVOST"], oRow["KREDIT"] });
        Assert.Equal(new[] { Functions.gEKInfo.RECUID, Functions.gEKInfo.PKP, Functions.gEKInfo.OKP, "1" },
            new[] { aPole[7], aPole[8], aPole[9], aPole[11] });
    }

    [Fact]
    public void ReceiptItemsAreLoggedInEKasaLogItemLayout()
    {
        Pripoj();
        Functions.GalteDorReceipt(Polozky("Pivo", 2m, 1.80m, 1.2m, "Polievka", 1.5m, 2.10m, 1.1m), "H");
        // Items are written one line each to the monthly eKasaPRI<yyyyMM>.RENVIREL, which should
        // hold exactly the two lines of this receipt.
        string[] aRiadky = File.ReadAllLines(Functions.gWD + "eKasaPRI" + DateTime.Today.ToString("yyyyMM") + ".RENVIREL");
        Assert.Equal(2, aRiadky.Length);
        string[] aPole = aRiadky[1].Split('\t');
        // ako eKasaRestV20.eKasaLog.NacitajItems: IDTRANSAC, prikaz, NAZOV, PREDAJ, MNOZ, (preskoceny), DAKO
        Assert.Equal(new[] { Functions.gTID, "Polievka", "2.1", "1.5", "1.1" }, new[] { aPole[0], aPole[2], aPole[3], aPole[4], aPole[6] });
        Assert.Equal(Functions.gEKInfo.IDTRANSAC, aPole[0]);
    }
}
