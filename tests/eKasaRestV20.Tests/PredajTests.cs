/*
 * Drives the sale path through Functions, on a fresh database for each test. Stol fills table A05
 * and its open total in ZOZGS, and PripravUcet copies a table into PUCET. UlozPredajArchiv or
 * UlozPredajArchiv100P then write the bill into the year-suffixed archive tables UCTY, ZOPR and
 * ZUCT. Other tests cover discounts in PUCET, the recovery copy in UPATAB, the provisional bill
 * text, and kitchen tickets routed by goods group to DTSETUP printers and logged in ZTOBJ. All
 * state lives in static fields of Functions, so every test starts with Stol or Tlaciarne.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using eKasaRestV20;
using Xunit;

// Bills, archive, discounts, recovery and kitchen tickets in Functions, on the stand-ins.
public class PredajTests
{
    // Table A05 with a soup (group 01) and a beer (group 02, TOVAR.ZLAVA 'N'), shown in ZOZGS.
    private static void Stol()
    {
        TestDb.Nova();
        Functions.InitGSQL();
        Functions.gSQL.ZalTab("TOVAR", Functions.StructTovar(), true);
        Functions.gSQL.MSQ("INSERT INTO TOVAR (TOSK,KOD,NAZOV,PREDAJ,DAKO,ZLAVA) VALUES ('01','1','Polievka',2.5,1.1,''),('02','1','Pivo',1.8,1.2,'N')");
        Functions.gSQL.ZalTab("ZOZGS", Functions.StructZozGS(), true);
        // The open total 8.6 matches the rows below: soup 2 × 2.5 = 5.0 plus beer 2 × 1.8 = 3.6.
        Functions.gSQL.MSQ("INSERT INTO ZOZGS (DRUH,NAZCHAR,NAZNUM,SUMA) VALUES ('ST','A',5,8.6)");
        Functions.ZalPredaj("STOL_A05");
        Functions.gSQL.MSQ("INSERT INTO STOL_A05 (DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,STOL,MENO) VALUES ('2026-12-14','12:00:00','01','1','Polievka',2,2.5,1.1,'A05','Jana'),('2026-12-14','12:00:00','02','1','Pivo',2,1.8,1.2,'A05','Jana')");
    }

    private static DataTable Sql(string cSql)
    {
        // Archive table names carry the year from gRok, so "UCTY<R>" becomes, for example,
        // UCTY2026.
        return Functions.gSQL.MSD(cSql.Replace("<R>", Functions.gRok));
    }

    [Fact]
    public void TableBillPaidByCardIsArchivedWithTheReceipt()
    {
        Stol();
        // The licence flag is set directly rather than through CheckLicence, so a receipt can be
        // issued.
        Functions.glLicOK = true;
        Functions._nHan = OBTATRA.GalteDor.ConnectUSB("COM1");
        Functions.GalteDorTLInit(true);
        Functions.PripravUcet(Functions.GetNazST("A05"));
        Assert.True(Functions.GalteDorReceipt(Sql("SELECT NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM PUCET"), "K") > 0);
        // gEKInfo holds the data of the receipt just issued, and the archive rows are checked
        // against it.
        OBTATRA.GalteDorLRInfo o = Functions.gEKInfo;
        Functions.UlozPredajArchiv("A05", 0, "K", o.IDTRANSAC, "");
        Assert.True(Functions.gLastRecOK);
        // FISDOK is compared as the string form of DOKLAD, and SUMA as the double 8.6.
        Assert.Equal(new object[] { 8.6, "K", o.DOKLAD.ToString(), o.RECUID, o.OKP, o.IDTRANSAC }, Sql("SELECT SUMA,SPUHR,FISDOK,FISUID,FISOKP,IDTRANSAC FROM UCTY<R>").Rows[0].ItemArray);
        foreach (string cTab in new[] { "ZOPR", "ZUCT" })
        {
            DataTable dt = Functions.gSQL.MSDP("SELECT MNOZ,PREDAJ,STOL,DATUCT FROM " + cTab + Functions.gRok + " WHERE FISUID=? AND SPUHR='K' AND IDTRANSAC=?", o.RECUID, o.IDTRANSAC);
            // Both ZOPR and ZUCT must add up to the table total: 2 × 2.5 + 2 × 1.8 = 8.6.
            Assert.Equal(8.6m, dt.Rows.Cast<DataRow>().Sum(r => Convert.ToDecimal(r["MNOZ"]) * Convert.ToDecimal(r["PREDAJ"])));
            // There is one row per item, so there are two rows, and the second one must also carry
            // the table and today's date.
            Assert.Equal(new object[] { 2, "A05", DateTime.Today }, new[] { dt.Rows.Count, dt.Rows[1]["STOL"], dt.Rows[1]["DATUCT"] });
        }
    }

    // OStoly and the table pickers list ZOZGS rows with SUMA>0
    [Fact]
    public void PaidTableIsNoLongerOpen()
    {
        Stol();
        // An empty receipt info stands for archiving without fiscal data, here with payment code
        // H.
        Functions.gEKInfo = new OBTATRA.GalteDorLRInfo();
        Functions.PripravUcet(Functions.GetNazST("A05"));
        Functions.UlozPredajArchiv("A05", 0, "H", "T1", "");
        // Archiving zeroes the table's SUMA in ZOZGS, which was 8.6.
        Assert.Equal(0.0, Sql("SELECT SUMA FROM ZOZGS").Rows[0][0]);
        Functions.gSQL.MSQ("DROP TABLE STOL_A05");
        // Recomputing totals after the table is gone must not bring the 8.6 back.
        Functions.SumST();
        Assert.Equal(0.0, Sql("SELECT SUMA FROM ZOZGS").Rows[0][0]);
    }

    [Fact]
    public void FullDiscountBillIsArchivedAsXWithoutReceiptData()
    {
        Stol();
        // The info of an earlier receipt is filled in, so the test can show that none of it, such
        // as STARY-UID, reaches the X bill.
        Functions.gEKInfo = new OBTATRA.GalteDorLRInfo("01.01.2026", 7, 1, "STARY-UID", "OKP", "PKP", 0, "", 5, "T0");
        Functions.PripravUcet(Functions.GetNazST("A05"));
        // Zlava100p sets every price in PUCET to zero, keeping the old price in PPREDAJ, as the
        // ZUCT row below shows with 0.0 and 2.5.
        Functions.Zlava100p();
        Functions.UlozPredajArchiv100P("A05", 100, "X", "T1", "KARTA1");
        Assert.True(Functions.gLastRecOK);
        Assert.Equal(new object[] { 0.0, "X", "", "T1" }, Sql("SELECT SUMA,SPUHR,FISUID,IDTRANSAC FROM UCTY<R>").Rows[0].ItemArray);
        DataTable dt = Sql("SELECT PREDAJ,PPREDAJ,KODKL,STOL,SPUHR FROM ZUCT<R> ORDER BY ID");
        Assert.Equal(new object[] { 0.0, 2.5, "KARTA1", "A05", "X" }, dt.Rows[0].ItemArray);
        // Both items still get ZOPR rows under the transaction T1, though the bill totals 0.
        Assert.Equal(2, Sql("SELECT ID FROM ZOPR<R> WHERE IDTRANSAC='T1'").Rows.Count);
    }

    // PresunPol and OSUCImport make a table from StructPredaj alone (no GCPC column)
    [Fact]
    public void BillIsPreparedFromTableWithoutGCPC()
    {
        Stol();
        // This table is built from StructPredaj alone, so it has no GCPC column.
        Functions.gSQL.ZalTab("STOL_B01", Functions.StructPredaj(), true);
        Functions.gSQL.MSQ("INSERT INTO STOL_B01 (NAZOV,MNOZ,PREDAJ,DAKO) VALUES ('Pivo',3,1.8,1.2)");
        Functions.PripravUcet("STOL_B01");
        // PUCET total: 3 × 1.8 = 5.4.
        Assert.Equal(5.4m, Functions.SumaStolu("PUCET"));
    }

    [Fact]
    public void DiscountKeepsPriceOfItemsMarkedN()
    {
        Stol();
        Functions.PripravUcet("STOL_A05");
        Functions.VypZlavaPUCET(10);
        DataTable dt = Sql("SELECT PREDAJ,PPREDAJ FROM PUCET ORDER BY TOSK");
        // With 10 % off, the soup goes from 2.5 to 2.25, and PPREDAJ keeps 2.5.
        Assert.Equal(new object[] { 2.25, 2.5 }, dt.Rows[0].ItemArray);
        // The beer is marked N in TOVAR, so it keeps 1.8 and gets no PPREDAJ.
        Assert.Equal(new object[] { 1.8, DBNull.Value }, dt.Rows[1].ItemArray);
        // a second discount starts again from the price before discount
        Functions.VypZlavaPUCET(20);
        // 20 % is taken from PPREDAJ 2.5, giving 2.0, not from 2.25, which would give 1.8.
        Assert.Equal(2.0, Sql("SELECT PREDAJ FROM PUCET WHERE TOSK='01'").Rows[0][0]);
    }

    [Fact]
    public void RecoveryCopyPutsBillBackOnTable()
    {
        Stol();
        Functions.PripravUcet("STOL_A05");
        // UlozPUA writes the bill to UPATAB under a transaction id, and dropping the table
        // afterwards leaves that copy as the only source.
        Functions.UlozPUA("A05");
        Functions.gSQL.MSQ("DROP TABLE STOL_A05");
        // RecoveryTab: the day's bills from UPATAB, then the chosen one back onto its table
        DataRow dr = Sql("SELECT * FROM UPATAB<R> WHERE DATUM=DateValue('" + Functions.DTOCW(DateTime.Today) + "') ORDER BY DATUM,IDTRANSAC").Rows[0];
        string ts = Functions.GetNazST(dr["STOL"].ToString().Trim());
        Functions.ZalPredaj(ts);
        // Only the rows of the chosen transaction are copied back onto the table named from the
        // stored STOL.
        Functions.gSQL.MSQ("INSERT INTO " + ts + " SELECT DATUM,CAS,TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO,STOL FROM UPATAB" + Functions.gRok + " WHERE IDTRANSAC='" + dr["IDTRANSAC"] + "'");
        Assert.Equal("STOL_A05", ts);
        Assert.Equal(8.6m, Functions.SumaStolu(ts));
        // Every restored row must have its DAKO again.
        Assert.Equal(0, Functions.gSQL.MSD("SELECT ID FROM " + ts + " WHERE DAKO IS NULL").Rows.Count);
    }

    [Fact]
    public void ProvisionalBillTextHasTheTotal()
    {
        Stol();
        // The added tea, 0.5 × 3.3 = 1.65, raises the total from 8.6 to 10.25.
        Functions.gSQL.MSQ("INSERT INTO STOL_A05 (NAZOV,MNOZ,PREDAJ) VALUES ('Čaj s citrónom a medom',0.5,3.3)");
        string cText = Functions.PDBUcetTl(Sql("SELECT * FROM STOL_A05"), "14.12.2026", "12:30");
        // The total follows "SPOLU EUR", right-aligned in 33 characters.
        Assert.Contains("SPOLU EUR" + 10.25m.ToString("F2").PadLeft(33), cText);
        // The returned text must equal what PDBUCET.TXT in the working folder holds.
        Assert.Equal(cText, File.ReadAllText(Functions.gWD + "PDBUCET.TXT", Encoding.Latin1));
    }

    // Printers: kitchen (group 01, double, cut, with a note), bar (groups 02,03) and one for group 09.
    private static void Tlaciarne()
    {
        Stol();
        // DTSetUpg prepares the DTSETUP table before printers are inserted.
        Functions.DTSetUpg();
        foreach (string[] a in new[] { new[] { "Kuchyna", "01", "A", "DW" }, new[] { "Bar", "02,03", "N", "" }, new[] { "Terasa", "09", "N", "" } })
        {
            // Each PORT is a file in the working folder, so printed tickets can be read back. POZ
            // holds DW for the kitchen only.
            Functions.gSQL.ExecuteP("INSERT INTO DTSETUP (NAZOV,PORT,TLTOSK,STRIH,POZ,OWIDTH) VALUES (?,?,?,?,?,'42')", a[0], Functions.gWD + a[0] + ".PRN", a[1], a[2], a[3]);
        }
        Functions.gSQL.ZalTab("OBJPOZ", Functions.StructObjPoz(), true);
        // The note for the kitchen printer comes from OBJPOZ by printer name.
        Functions.gSQL.MSQ("INSERT INTO OBJPOZ (NAZOV,POZ) VALUES ('Kuchyna','bez cibule')");
        // PREDAJ01 is the order table that ticket printing and TestTlTsk read.
        Functions.gSQL.ZalTab("PREDAJ01", Functions.StructOBJ(), true);
    }

    [Fact]
    public void KitchenTicketGoesToEachPrinterOfItsGroupsAndIsLogged()
    {
        Tlaciarne();
        Functions.gSQL.MSQ("INSERT INTO PREDAJ01 SELECT TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO FROM STOL_A05");
        Functions.TlacObjAll(Sql("SELECT * FROM PREDAJ01"), "STOL_A05");
        string cKuch = File.ReadAllText(Functions.gWD + "Kuchyna.PRN", Encoding.Latin1);
        // The kitchen file must begin and end with fixed control sequences, and hold only group 01
        // items with the note.
        Assert.StartsWith("\x1b!0", cKuch);
        Assert.Contains("2 x Polievka", cKuch);
        Assert.Contains("bez cibule", cKuch);
        Assert.DoesNotContain("Pivo", cKuch);
        Assert.EndsWith("\x1dV\x01", cKuch);
        Assert.Contains("2 x Pivo", File.ReadAllText(Functions.gWD + "Bar.PRN"));
        // Group 09 has no items, so its printer gets no file.
        Assert.False(File.Exists(Functions.gWD + "Terasa.PRN"));
        // what HistTlObj lists and reprints
        DataTable dt = Sql("SELECT ID,CAS,NAZOV,PORT,DW,OBSAH FROM ZTOBJ<R> WHERE DATUM=DateValue('" + Functions.DTOCW(DateTime.Today) + "') ORDER BY ID");
        // ZTOBJ logs one row per printer that got a ticket, kitchen first.
        Assert.Equal(new[] { "Kuchyna", "Bar" }, dt.Rows.Cast<DataRow>().Select(r => r["NAZOV"].ToString().Trim()));
        // The log keeps the port and the DW setting for reprinting.
        Assert.Equal(new object[] { Functions.gWD + "Kuchyna.PRN", "DW" }, new[] { dt.Rows[0]["PORT"], dt.Rows[0]["DW"] });
        Assert.Contains("2 x Polievka", dt.Rows[0]["OBSAH"].ToString());
    }

    [Fact]
    public void TestTlTskSeesOnlyGroupsWithAPrinter()
    {
        Tlaciarne();
        Functions.gSQL.MSQ("INSERT INTO PREDAJ01 (TOSK,KOD,NAZOV,MNOZ) VALUES ('05','1','Noviny',1)");
        // Group 05 has no printer, so there is nothing to print.
        Assert.False(Functions.TestTlTsk());
        Functions.gSQL.MSQ("INSERT INTO PREDAJ01 (TOSK,KOD,NAZOV,MNOZ) VALUES ('03','2','Káva',1)");
        // Group 03 belongs to the Bar printer, so the result turns true.
        Assert.True(Functions.TestTlTsk());
    }
}
