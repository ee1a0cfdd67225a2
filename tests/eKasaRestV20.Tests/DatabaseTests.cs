/*
 * Each test starts from a new database made by TestDb.Nova and checks through Functions.gSQL that
 * the SQL the program sends returns the values and CLR types the test names promise. Dates come
 * back as DateTime, and numbers as Int32 or Double. The tests also cover INSERT ... SELECT, SELECT
 * ... INTO, DROP and the XML export. The helper Stol fills STOL_A05 for the first four tests.
 */
using System;
using System.Data;
using eKasaRestV20;
using Xunit;

// Tables made by ZalTab from the Struct* builders, written and read with the SQL forms the windows use.
public class DatabaseTests
{
    // A restaurant table STOL_A05 with two rows: dates written as text and as a parameter.
    private static void Stol()
    {
        TestDb.Nova();
        Functions.ZalPredaj(Functions.GetNazST("A05"));
        // The date goes in as text '2026-12-14' and this row gets ID 1. The parameter row below
        // gets ID 2.
        Functions.gSQL.MSQ("INSERT INTO STOL_A05 (DATUM,CAS,NAZOV,MNOZ,PREDAJ) VALUES ('2026-12-14','10:00:00','Čaj',2,1.5)");
        // The "?" inside "Káva?" belongs to a value, not to the SQL text, so only the four ? in
        // VALUES are placeholders. The amount 2.25m is a decimal.
        Functions.gSQL.ExecuteP("INSERT INTO STOL_A05 (DATUM,NAZOV,MNOZ,PREDAJ) VALUES (?,?,?,?)", new DateTime(2026, 12, 15), "Káva?", 1, 2.25m);
    }

    [Fact]
    public void DatesAndTypesComeBackAsAccessGivesThem()
    {
        Stol();
        // Lower-case 'čaj' still matches 'Čaj'. '14.12.2026' is a d.M.yyyy text date that the test
        // expects back as a DateTime.
        Functions.gSQL.MSQ("UPDATE STOL_A05 SET DATUCT='14.12.2026' WHERE NAZOV='čaj'");
        // The quoted '?' is a literal, so only the last ? takes the argument 0. DESC puts the 15
        // December row (ID 2) first.
        DataTable dt = Functions.gSQL.MSDP("SELECT * FROM STOL_A05 WHERE DATUM>=DateValue('2026-12-14') AND NAZOV<>'?' AND MNOZ>? ORDER BY DATUM DESC", 0);
        Assert.Equal(new object[] { 2, new DateTime(2026, 12, 15), "Káva?", 2.25 }, new[] { dt.Rows[0]["ID"], dt.Rows[0]["DATUM"], dt.Rows[0]["NAZOV"], dt.Rows[0]["PREDAJ"] });
        Assert.Equal(new DateTime(2026, 12, 14), dt.Rows[1]["DATUCT"]);
        // The DateTime is concatenated in the current culture's text form, and DateValue must
        // still parse it to match exactly the 14 December row.
        Assert.Single(Functions.gSQL.MSD("SELECT ID FROM STOL_A05 WHERE DATUM=DateValue('" + new DateTime(2026, 12, 14) + "')").Rows);
    }

    [Fact]
    public void InsertSelectMatchesColumnsByName()
    {
        Stol();
        Functions.ZalPredaj("PUCET");
        // There is no column list, so the columns are matched by name and each source value lands
        // in PUCET's column of the same name.
        Functions.gSQL.MSQ("INSERT INTO PUCET SELECT NAZOV,MNOZ,PREDAJ,DATUM,'01' AS KODKL FROM STOL_A05 ORDER BY ID");
        DataTable dt = Functions.gSQL.MSD("SELECT MNOZ,PREDAJ,KODKL,DATUM FROM PUCET ORDER BY ID");
        // MNOZ comes back as 2.0, a double: PUCET's column type decides the type, not the inserted
        // integer 2.
        Assert.Equal(new object[] { 2.0, 1.5, "01", new DateTime(2026, 12, 14) }, dt.Rows[0].ItemArray);
    }

    [Fact]
    public void SelectIntoKeepsTypesAndDropRemovesTable()
    {
        Stol();
        // Creates PRESUNTMP from STOL_A05's columns and copies its two rows.
        Functions.gSQL.MSQ("SELECT * INTO PRESUNTMP FROM STOL_A05");
        Functions.gSQL.MSQ("INSERT INTO PRESUNTMP (NAZOV) VALUES ('Pivo')");
        DataTable dt = Functions.gSQL.MSD("SELECT ID,DATUM FROM PRESUNTMP ORDER BY ID");
        // The third row gets ID 3, so the copied ID column keeps auto-numbering after the two
        // copied rows. DATUM was left out of the insert and is DBNull.
        Assert.Equal(new object[] { 3, DBNull.Value }, dt.Rows[2].ItemArray);
        Assert.IsType<DateTime>(dt.Rows[0]["DATUM"]);
        Assert.True(Functions.gSQL.IsTable("PRESUNTMP"));
        Functions.gSQL.MSQ("DROP TABLE PRESUNTMP");
        Assert.False(Functions.gSQL.IsTable("PRESUNTMP"));
    }

    [Fact]
    public void SumSTWritesTableTotals()
    {
        Stol();
        Functions.ZalPredaj(Functions.GetNazST("A06"));
        Functions.gSQL.ZalTab("ZOZGS", Functions.StructZozGS(), true);
        Functions.gSQL.MSQ("INSERT INTO ZOZGS (DRUH,NAZCHAR,NAZNUM,SUMA) VALUES ('ST','A',5,0)");
        Functions.gSQL.MSQ("INSERT INTO ZOZGS (DRUH,NAZCHAR,NAZNUM,SUMA) VALUES ('ST','A',6,9)");
        // Expected: the row for A 5 gets 2 × 1.5 + 1 × 2.25 = 5.25, and the row for A 6 (empty
        // STOL_A06) is set to 0 even though it held 9.
        Functions.SumST();
        DataTable dt = Functions.gSQL.MSD("SELECT SUMA FROM ZOZGS ORDER BY NAZNUM");
        Assert.Equal(new object[] { 5.25, 0.0 }, new[] { dt.Rows[0][0], dt.Rows[1][0] });
    }

    [Fact]
    public void Export2XMLIsReadByImportStoly()
    {
        TestDb.Nova();
        Functions.gSQL.ZalTab("ZOZGS", Functions.StructZozGS(), true);
        Functions.gSQL.MSQ("INSERT INTO ZOZGS (DATUM,NAZITEM,DRUH,NAZCHAR,NAZNUM,SUMA) VALUES ('2026-12-14','PBST001','ST','A',5,12.5)");
        // NoveStoly writes no DATUM, POZX, POZY: ImportStoly needs values there
        Functions.gSQL.MSQ("INSERT INTO ZOZGS (NAZITEM,DRUH,NAZCHAR,NAZNUM,SIRKA,VYSKA) VALUES ('PBST002','ST','A',6,60,60)");
        // Export2XML writes ZOZGS.XML and its schema ZOZGSSTR.XML into gWD. Reading the schema
        // first gives typed columns, so DATUM reads as DateTime and NAZNUM as a number.
        Functions.Export2XML();
        DataTable oDT = new DataTable("XMLFILE");
        oDT.ReadXmlSchema(Functions.gWD + "ZOZGSSTR.XML");
        oDT.ReadXml(Functions.gWD + "ZOZGS.XML");
        Assert.Equal(new object[] { new DateTime(2026, 12, 14), "PBST001", 5, 12.5 }, new[] { oDT.Rows[0]["DATUM"], oDT.Rows[0]["NAZITEM"], oDT.Rows[0]["NAZNUM"], oDT.Rows[0]["SUMA"] });
        // For the second row, the missing DATUM, POZX and POZY are exported as today, 0 and 0.
        Assert.Equal(new object[] { DateTime.Today, 0, 0 }, new[] { oDT.Rows[1]["DATUM"], oDT.Rows[1]["POZX"], oDT.Rows[1]["POZY"] });
    }

    [Fact]
    public void ZalTabWithoutCounterMakesIntColumnThatIsColumnFinds()
    {
        TestDb.Nova();
        DataTable oStru = Functions.GetStructTable();
        Functions.Faadd(oStru, "KOD", "C", 4, 0);
        Functions.Faadd(oStru, "POCET", "N", 2, 0);
        Functions.gSQL.ZalTab("POCTY", oStru, false);
        Functions.gSQL.MSQ("INSERT INTO POCTY (KOD,POCET) VALUES ('A',5)");
        // An N column of width 2 with 0 decimals comes back as Int32 5, not as a double.
        Assert.Equal(5, Functions.gSQL.MSD("SELECT POCET FROM POCTY").Rows[0][0]);
        // The column lookup ignores case, so "pocet" finds POCET.
        Assert.True(Functions.gSQL.IsColumn("POCTY", "pocet"));
        Assert.False(Functions.gSQL.IsColumn("POCTY", "SUMA"));
    }

    [Fact]
    public void GetCultureInfoWithoutSetCultureInfo()
    {
        // With no default thread culture set, GetCultureInfo is expected to return the current
        // culture's name.
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
        Assert.Equal(System.Globalization.CultureInfo.CurrentCulture.Name, new ACCK().GetCultureInfo());
    }
}
