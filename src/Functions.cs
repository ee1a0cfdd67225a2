/*
 * Shared state and helpers of the register. InitGlobals loads switches from EKASAREST.INI and
 * creates the Access file if it is missing. It then has InitGSQL connect gSQL and create missing
 * tables from the Struct* lists, so it must run before oIni or gSQL are used. Orders pass through
 * SpracujObjed into a per-table sales table and ZOBJ, with bons printed by TlacObjAll. A bill is
 * copied into PUCET, sent to the GalteDor device by GalteDorDoklad, and moved by Archivuj into
 * ZOPR, ZUCT and UCTY with the receipt data in gEKInfo. Device calls share the cached handle _nHan
 * and the VAT list oVRList.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using OBTATRA;

/// <summary>
/// Extension methods that give 1-based bounds for any Array. FirstIndex is the constant 1 and
/// LastIndex is the length, so a loop from FirstIndex to LastIndex inclusive visits Length
/// positions, matching the 1-based SubStr and AT below.
/// </summary>
public static class ArrayHelper
{
    public static int FirstIndex(this Array aArray)
    {
        return 1;
    }

    public static int LastIndex(this Array aArray)
    {
        return aArray.Length;
    }

}
/// <summary>
/// Holder of one item's name, price, VAT text and quantity; the constructor takes them in the same
/// order as the properties.
/// </summary>
public class lItems
{
    public string NAZOV { get; set; }  // Nazov artiklu
    public decimal CENA { get; set; }  // Cena
    public string DAKO { get; set; }   // Txt DPH sadza
    public decimal MNOZ { get; set; }  // Velkost baleni alco
    public lItems(string xNaz, decimal xCena, string xDak, decimal xMno)
    {
        this.NAZOV = xNaz;
        this.CENA = xCena;
        this.DAKO = xDak;
        this.MNOZ = xMno;
    }
}

namespace eKasaRestV20
{
    // Spolocne premenne a funkcie aplikacie
    public static class Functions
    {
        // Globalne premenne a nastavenia
        public static GFIniFile oIni;
        /// <summary>
        /// Single shared Access wrapper. It is created unconnected and opens in InitAccgSQL, or in
        /// ACCK.GetTables if no connection object exists yet.
        /// </summary>
        public static ACCK gSQL = new ACCK();
        /// <summary>
        /// The working folder is taken once, when the type is initialized, and always ends in
        /// exactly one separator, so file names are appended directly. GalteDorInit and
        /// GalteDorInitEN instead read SETUPEFOX.INI from the current directory at the time of the
        /// call.
        /// </summary>
        public static string gWD = Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Year suffix of the yearly tables (UCTY, ZOPR, ZOBJ, ZUCT, UPATAB, ZTOBJ). It is
        /// recomputed only by InitGlobals, so a run that crosses the new year keeps writing to the
        /// old year's tables until InitGlobals is called again.
        /// </summary>
        public static string gRok = DateTime.Today.Year.ToString();
        public static string gMDBFullNaz = gWD + "EKASAREST.MDB";
        /// <summary>
        /// Shared message channel. InitGlobals sets RESTART here, CheckLicence leaves the reason
        /// for a refusal, and the VyberOU and PrihlasC dialogs return the user's choice through it.
        /// </summary>
        public static string gMessage = "";
        public static string gKasaInfo = "";
        public static string gRoundType = "";
        /// <summary>
        /// Transaction id of the last receipt attempt, set from GetCTID by GalteDorDoklad just
        /// before BeginReceipt.
        /// </summary>
        public static string gTID = "";
        public static string gTypUctu = "PP";
        public static string gStol = "";
        public static string gMenoC = "";
        public static string gKodk = "";
        public static string gPWDZlava = "";
        public static string gTlDk = "N";
        /// <summary>
        /// These switches and the ones that follow are loaded by InitGlobals from section MAIN.
        /// Each keeps the INI text unchanged, with "N" as the default.
        /// </summary>
        public static string gInputN = "N";
        public static string gPrihlas = "N";
        public static string gOsobUcty = "N";
        public static string gZlavy = "N";
        public static string gZlavKar = "N";
        public static string gPlatidla = "N";
        public static string gPBDUcet = "N";
        public static string gPBDUcetK = "N";
        public static string gRawPrinter = "N";
        public static string gMobCas = "N";
        public static string gVybStol = "N";
        public static string gZlava2Rec = "N";
        public static string gTlObj = "N";
        public static decimal gDPHRoz = 0;
        /// <summary>
        /// Register number. It starts every GetCTID id, names the PREDAJ&lt;gCPC&gt; and
        /// POZ&lt;gCPC&gt; tables, and SpracujObjed writes it into KODKL of each stored order row.
        /// </summary>
        public static string gCPC = "01";
        /// <summary>
        /// While this is false, GalteDorDoklad shows a message and refuses to open any receipt.
        /// </summary>
        public static bool glLicOK = false;
        /// <summary>
        /// Set by Archivuj and Uloz2OsUc after a bill has been stored. Archivuj first clears
        /// gLastRecOK, so a failed archive insert leaves it false.
        /// </summary>
        public static bool gSaleOK = false;
        public static bool gLastRecOK = false;
        public static bool geKasaOK = false;
        /// <summary>
        /// Result of the last fiscal receipt. GalteDorDoklad resets it on entry, then fills it with
        /// the error code and text on failure, or with the device's last-receipt data on success.
        /// Archivuj and GalteDorSaveLRI2Log read it afterwards.
        /// </summary>
        public static GalteDorLRInfo gEKInfo = new GalteDorLRInfo();
        /// <summary>
        /// Trailer lines read from the device by GalteDorTLInit(true); SetZlava2Tl and InitgTlPDB
        /// build on them.
        /// </summary>
        public static List<string> gTL = new List<string>();

        /// <summary>
        /// GFIniFile.GetString writes each missing key back with its default, so the first run
        /// fills EKASAREST.INI with every key read here.
        /// </summary>
        public static void InitGlobals()
        {
            gMessage = "";
            oIni = new GFIniFile(gWD + "EKASAREST.INI");
            gInputN = oIni.GetString("MAIN", "INPUTN", "N");
            gPrihlas = oIni.GetString("MAIN", "PRIHLAS", "N");
            gOsobUcty = oIni.GetString("MAIN", "OSOBUCTY", "N");
            gZlavy = oIni.GetString("MAIN", "ZLAVY", "N");
            gZlavKar = oIni.GetString("MAIN", "ZLAVKAR", "N");
            gPlatidla = oIni.GetString("MAIN", "PLATIDLA", "N");
            gPBDUcet = oIni.GetString("MAIN", "PBDUCET", "N");
            gPBDUcetK = oIni.GetString("MAIN", "PBDUCETK", "N");
            gRawPrinter = oIni.GetString("MAIN", "RAWPRINTER", "N");
            gMobCas = oIni.GetString("MAIN", "MOBCAS", "N");
            gVybStol = oIni.GetString("MAIN", "VYBSTOL", "N");
            gZlava2Rec = oIni.GetString("MAIN", "ZLAVA2REC", "N");
            gTlObj = oIni.GetString("MAIN", "TLACOBJ", "N");
            // The decimal comma is turned into a dot and parsed with the invariant culture, so
            // both "10,5" and "10.5" give 10.5. Text that is not a number throws here.
            gDPHRoz = Convert.ToDecimal(oIni.GetString("MAIN", "DPHROZ", "0").Replace(",", "."), CultureInfo.InvariantCulture);
            gCPC = oIni.GetString("MAIN", "CPC", "01");
            gLicencia = oIni.GetString("MAIN", "LICENCIA", "");
            gRok = DateTime.Today.Year.ToString();
            gMDBFullNaz = gWD + "EKASAREST.MDB";
            // When the database file is missing, ADOX creates an empty one with the ACE provider.
            // If the file still does not exist, gMessage becomes RESTART and no table is set up,
            // which the caller has to check.
            if (!File.Exists(gMDBFullNaz))
            {
                new ADOX.Catalog().Create("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + gMDBFullNaz + ";");
                if (!File.Exists(gMDBFullNaz))
                {
                    gMessage = "RESTART";
                    return;
                }
            }
            InitGSQL();
        }

        // Databaza
        public static void InitAccgSQL()
        {
            gSQL.Connect(gMDBFullNaz);
        }

        /// <summary>
        /// Connects and creates each table that is missing. Existing tables are not altered, so a
        /// column added to a Struct* list later does not reach a table created earlier; DTSetUpg
        /// does that only for DTSETUP.
        /// </summary>
        public static void InitGSQL()
        {
            InitAccgSQL();
            if (!gSQL.IsTable("PWDS"))
            {
                gSQL.MSQ("CREATE TABLE PWDS (USNAME CHAR(10), PWD CHAR(50))");
            }
            if (!gSQL.IsTable("ZLAVKAR"))
            {
                gSQL.MSQ("CREATE TABLE ZLAVKAR (KODK CHAR(30), ZLAVA FLOAT)");
            }
            // Yearly tables get gRok appended, so the first InitGSQL of a new calendar year
            // creates a fresh set.
            if (!gSQL.IsTable("UCTY" + gRok))
            {
                gSQL.ZalTab("UCTY" + gRok, StructUcty(), true);
            }
            // ZOPR, ZOBJ and ZUCT share the StructPredaj layout. That shared layout is what lets
            // Archivuj and SpracujObjed copy the same column lists into them.
            foreach (string cTab in new string[] { "ZOPR", "ZOBJ", "ZUCT" })
            {
                if (!gSQL.IsTable(cTab + gRok))
                {
                    gSQL.ZalTab(cTab + gRok, StructPredaj(), true);
                }
            }
            if (!gSQL.IsTable("UPATAB" + gRok))
            {
                gSQL.ZalTab("UPATAB" + gRok, StructUPA(), true);
            }
            // Besides ZTOBJ, InitTLOBJ also creates or upgrades DTSETUP and writes any missing
            // printer control files.
            InitTLOBJ();
        }

        /// <summary>
        /// Column description consumed by ACCK.ZalTab. NAZOV is the name, TYP the type letter (N
        /// number, C char, D date, M memo, L logical), and LEN and DEC the size. The order of the
        /// rows becomes the column order of the created table.
        /// </summary>
        public static DataTable GetStructTable()
        {
            DataTable oTab = new DataTable("STRUCT");
            oTab.Columns.Add("NAZOV", typeof(string));
            oTab.Columns.Add("TYP", typeof(string));
            oTab.Columns.Add("LEN", typeof(int));
            oTab.Columns.Add("DEC", typeof(int));
            return oTab;
        }

        public static void Faadd(DataTable oTab, string cNazov, string cTyp, int nLen, int nDec)
        {
            oTab.Rows.Add(cNazov, cTyp, nLen, nDec);
        }

        /// <summary>
        /// As in every Struct* list, ID comes first as N with 0 decimals, so ZalTab makes it the
        /// autonumber key. Later N columns become INT with 0 decimals and FLOAT with decimals; for
        /// example, MNOZ and PREDAJ are FLOAT.
        /// </summary>
        public static DataTable StructOBJ()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "TOSK", "C", 4, 0);
            Faadd(oTab, "KOD", "C", 15, 0);
            Faadd(oTab, "NAZOV", "C", 50, 0);
            Faadd(oTab, "MNOZ", "N", 10, 3);
            Faadd(oTab, "PREDAJ", "N", 12, 2);
            // DAKO holds a VAT coefficient such as 1.20, which GalteDorVatID turns into a device
            // VAT level.
            Faadd(oTab, "DAKO", "N", 6, 2);
            Faadd(oTab, "STOL", "C", 10, 0);
            Faadd(oTab, "GCPC", "C", 4, 0);
            Faadd(oTab, "DATUM", "D", 8, 0);
            Faadd(oTab, "CAS", "C", 8, 0);
            Faadd(oTab, "MENO", "C", 30, 0);
            Faadd(oTab, "MJ", "C", 5, 0);
            return oTab;
        }

        /// <summary>
        /// Layout of the order, archive and per-table sales tables. cStlpArch lists these same
        /// columns without ID, and ZalPredaj adds GCPC for per-table and personal-account tables.
        /// </summary>
        public static DataTable StructPredaj()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "DATUM", "D", 8, 0);
            Faadd(oTab, "CAS", "C", 8, 0);
            Faadd(oTab, "DATUCT", "D", 8, 0);
            Faadd(oTab, "CASUCT", "C", 8, 0);
            Faadd(oTab, "TOSK", "C", 4, 0);
            Faadd(oTab, "KOD", "C", 15, 0);
            Faadd(oTab, "NAZOV", "C", 50, 0);
            Faadd(oTab, "PREDAJ", "N", 12, 2);
            Faadd(oTab, "MNOZ", "N", 10, 3);
            Faadd(oTab, "DAKO", "N", 6, 2);
            Faadd(oTab, "MJ", "C", 5, 0);
            Faadd(oTab, "STOL", "C", 10, 0);
            Faadd(oTab, "PSTOL", "C", 10, 0);
            Faadd(oTab, "CPRESUN", "C", 10, 0);
            Faadd(oTab, "KODKL", "C", 30, 0);
            Faadd(oTab, "MENO", "C", 30, 0);
            Faadd(oTab, "EAN", "C", 20, 0);
            Faadd(oTab, "PPREDAJ", "N", 12, 2);
            Faadd(oTab, "OSUCET", "C", 25, 0);
            Faadd(oTab, "SPUHR", "C", 1, 0);
            Faadd(oTab, "FISDOK", "C", 20, 0);
            Faadd(oTab, "FISUID", "C", 60, 0);
            Faadd(oTab, "IDTRANSAC", "C", 40, 0);
            return oTab;
        }

        public static DataTable StructUPA()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "DATUM", "D", 8, 0);
            Faadd(oTab, "CAS", "C", 8, 0);
            Faadd(oTab, "IDTRANSAC", "C", 40, 0);
            Faadd(oTab, "STOL", "C", 25, 0);
            Faadd(oTab, "TOSK", "C", 4, 0);
            Faadd(oTab, "KOD", "C", 15, 0);
            Faadd(oTab, "NAZOV", "C", 50, 0);
            Faadd(oTab, "MNOZ", "N", 10, 3);
            Faadd(oTab, "PREDAJ", "N", 12, 2);
            Faadd(oTab, "DAKO", "N", 6, 2);
            return oTab;
        }

        public static DataTable StructUcty()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "DATUM", "D", 8, 0);
            Faadd(oTab, "CAS", "C", 8, 0);
            Faadd(oTab, "SUMA", "N", 12, 2);
            Faadd(oTab, "SPUHR", "C", 1, 0);
            Faadd(oTab, "FISDOK", "C", 20, 0);
            Faadd(oTab, "FISUID", "C", 60, 0);
            // Memo column (M), so the text has no fixed length limit.
            Faadd(oTab, "FISPKP", "M", 0, 0);
            Faadd(oTab, "FISOKP", "C", 60, 0);
            Faadd(oTab, "EKASADAT", "C", 20, 0);
            Faadd(oTab, "IDTRANSAC", "C", 40, 0);
            return oTab;
        }

        public static DataTable StructTovar()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "TOSK", "C", 4, 0);
            Faadd(oTab, "KOD", "C", 15, 0);
            Faadd(oTab, "NAZOV", "C", 50, 0);
            Faadd(oTab, "PREDAJ", "N", 12, 2);
            Faadd(oTab, "DAKO", "N", 6, 2);
            Faadd(oTab, "NADISP", "C", 1, 0);
            Faadd(oTab, "ZLAVA", "C", 1, 0);
            Faadd(oTab, "POZ2", "C", 30, 0);
            return oTab;
        }

        public static DataTable StructTSK()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "KOD", "C", 4, 0);
            Faadd(oTab, "NAZOV", "C", 30, 0);
            Faadd(oTab, "NADISP", "C", 1, 0);
            Faadd(oTab, "NAMESYM", "C", 10, 0);
            return oTab;
        }

        public static DataTable StructDT()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "NAZOV", "C", 30, 0);
            Faadd(oTab, "PORT", "C", 100, 0);
            Faadd(oTab, "TLTOSK", "C", 200, 0);
            Faadd(oTab, "STRIH", "C", 1, 0);
            Faadd(oTab, "POZ", "C", 2, 0);
            Faadd(oTab, "OWIDTH", "C", 3, 0);
            return oTab;
        }

        public static DataTable StructZozGS()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "DATUM", "D", 8, 0);
            Faadd(oTab, "CAS", "C", 8, 0);
            Faadd(oTab, "NAZITEM", "C", 20, 0);
            Faadd(oTab, "DRUH", "C", 2, 0);
            Faadd(oTab, "NAZCHAR", "C", 2, 0);
            Faadd(oTab, "NAZNUM", "N", 4, 0);
            Faadd(oTab, "POZX", "N", 6, 0);
            Faadd(oTab, "POZY", "N", 6, 0);
            Faadd(oTab, "SIRKA", "N", 6, 0);
            Faadd(oTab, "VYSKA", "N", 6, 0);
            Faadd(oTab, "SUMA", "N", 12, 2);
            Faadd(oTab, "POPIS", "C", 30, 0);
            return oTab;
        }

        public static DataTable StructObjPoz()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "NAZOV", "C", 50, 0);
            Faadd(oTab, "POZ", "M", 0, 0);
            return oTab;
        }

        /// <summary>
        /// Creates a per-table, personal-account or PUCET table: StructPredaj plus GCPC, with an
        /// autonumber ID. ZalTab does not check whether the table exists, so callers test IsTable
        /// first or drop the table.
        /// </summary>
        public static void ZalPredaj(string cTab)
        {
            DataTable oTab = StructPredaj();
            Faadd(oTab, "GCPC", "C", 4, 0);
            gSQL.ZalTab(cTab, oTab, true);
        }

        public static void ZalPoz(string cTab)
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "NAZOV", "C", 50, 0);
            Faadd(oTab, "OBSAH", "C", 100, 0);
            gSQL.ZalTab(cTab, oTab, true);
        }

        /// <summary>
        /// Creates DTSETUP, or adds the StructDT columns the existing table lacks. The current
        /// column names come from an empty result (WHERE 1=0).
        /// </summary>
        public static void DTSetUpg()
        {
            if (!gSQL.IsTable("DTSETUP"))
            {
                gSQL.ZalTab("DTSETUP", StructDT(), true);
                return;
            }
            DataTable oCols = gSQL.MSD("SELECT * FROM DTSETUP WHERE 1=0");
            foreach (DataRow dr in StructDT().Rows)
            {
                string cCol = dr["NAZOV"].ToString();
                // If the schema query fails, oCols is null and nothing is added. Added columns are
                // created as CHAR(LEN) whatever their TYP.
                if (oCols != null && !oCols.Columns.Contains(cCol))
                {
                    gSQL.MSQ("ALTER TABLE DTSETUP ADD COLUMN " + cCol + " CHAR(" + dr["LEN"].ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Table name from a table code, trimmed and padded or cut to three characters. "A05" gives
        /// STOL_A05 and "B1234" gives STOL_B12.
        /// </summary>
        public static string GetNazST(string cKod)
        {
            return "STOL_" + cKod.Trim().PadRight(3).Substring(0, 3);
        }

        /// <summary>
        /// Sum of MNOZ*PREDAJ rounded to 2 places. It returns 0 when the table is missing, when the
        /// query fails, or when the table is empty, because SUM then returns NULL.
        /// </summary>
        public static decimal SumaStolu(string cTab)
        {
            if (!gSQL.IsTable(cTab))
            {
                return 0;
            }
            DataTable dt = gSQL.MSD("SELECT SUM(MNOZ*PREDAJ) FROM " + cTab);
            if (dt == null || dt.Rows.Count == 0 || dt.Rows[0][0] == DBNull.Value)
            {
                return 0;
            }
            return Math.Round(Convert.ToDecimal(dt.Rows[0][0]), 2);
        }

        /// <summary>
        /// Refreshes SUMA of each table button (DRUH 'ST') in ZOZGS from its STOL_ table. NAZCHAR
        /// "A" with NAZNUM 5 reads STOL_A05.
        /// </summary>
        public static void SumST()
        {
            DataTable dt = gSQL.MSD("SELECT ID,NAZCHAR,NAZNUM FROM ZOZGS WHERE DRUH='ST'");
            if (dt == null)
            {
                return;
            }
            foreach (DataRow dr in dt.Rows)
            {
                string cTab = GetNazST(dr["NAZCHAR"].ToString().Trim() + StrZero(Convert.ToInt32(dr["NAZNUM"]), 2));
                gSQL.ExecuteP("UPDATE ZOZGS SET SUMA=? WHERE ID=?", SumaStolu(cTab), dr["ID"]);
            }
        }

        // Skupiny stolov (tlacidla NVybStol)
        public static DataTable StructZozGSPop()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 6, 0);
            Faadd(oTab, "POPIS", "C", 30, 0);
            Faadd(oTab, "POCET", "N", 2, 0);
            return oTab;
        }

        // Skupiny stolov pre NVybStol z importovaneho ZOZGS, ako ich zaklada NoveStoly: POPIS a pocet stolov
        public static void ZalZozGSPop()
        {
            // The table is rebuilt on every call, so groups that no longer exist in ZOZGS
            // disappear.
            if (gSQL.IsTable("ZOZGSPOP"))
            {
                gSQL.MSQ("DROP TABLE ZOZGSPOP");
            }
            gSQL.ZalTab("ZOZGSPOP", StructZozGSPop(), true);
            // One row per POPIS with its number of tables, ordered by the lowest ID in each group
            // so the groups keep their ZOZGS order. ID comes from the counter.
            gSQL.MSQ("INSERT INTO ZOZGSPOP (POPIS,POCET) SELECT POPIS,COUNT(*) FROM ZOZGS WHERE DRUH='ST' GROUP BY POPIS ORDER BY MIN(ID)");
        }

        /// <summary>
        /// Writes ZOZGS as XML data to ZOZGS.XML and its schema separately to ZOZGSSTR.XML in gWD.
        /// </summary>
        public static void Export2XML()
        {
            DataTable dt = gSQL.MSD("SELECT * FROM ZOZGS ORDER BY ID");
            if (dt == null)
            {
                return;
            }
            // prazdne cisla a datum by ImportStoly nevedel vlozit
            foreach (DataRow dr in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dr[dc] == DBNull.Value && dc.DataType != typeof(string))
                    {
                        // Null numbers become 0 of the column's own type and null dates become
                        // today's date; null strings stay null.
                        dr[dc] = dc.DataType == typeof(DateTime) ? (object)ToDay() : Convert.ChangeType(0, dc.DataType);
                    }
                }
            }
            // The table name becomes the element name of every written row.
            dt.TableName = "XMLFILE";
            dt.WriteXml(gWD + "ZOZGS.XML");
            dt.WriteXmlSchema(gWD + "ZOZGSSTR.XML");
        }

        // Textove, datumove a ciselne funkcie
        public static string DTOCW(DateTime dDat)
        {
            return dDat.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tries exactly yyyy-MM-dd first. Any other text goes to Convert.ToDateTime under the
        /// current culture, which throws on text it cannot parse.
        /// </summary>
        public static DateTime CTODW(string cDat)
        {
            DateTime dDat;
            if (DateTime.TryParseExact(cDat.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dDat))
            {
                return dDat;
            }
            return Convert.ToDateTime(cDat);
        }

        public static string DTOC(DateTime dDat)
        {
            return dDat.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        public static DateTime ToDay()
        {
            return DateTime.Today;
        }

        /// <summary>
        /// 24-hour HH:mm:ss, always 8 characters, which fits the CAS CHAR(8) columns.
        /// </summary>
        public static string Time()
        {
            return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 1-based like AT. SubStr("ABCDE",2,3) gives "BCD", SubStr("ABCDE",4,10) is clipped to
        /// "DE", and a start below 1 or past the end gives "". nLen must not be negative.
        /// </summary>
        public static string SubStr(string cText, int nStart, int nLen)
        {
            if (nStart < 1 || nStart > cText.Length)
            {
                return "";
            }
            return cText.Substring(nStart - 1, Math.Min(nLen, cText.Length - nStart + 1));
        }

        /// <summary>
        /// Right("12345",2) gives "45"; text no longer than nLen is returned whole.
        /// </summary>
        public static string Right(string cText, int nLen)
        {
            return cText.Length <= nLen ? cText : cText.Substring(cText.Length - nLen);
        }

        /// <summary>
        /// Left-pads with zeros: StrZero(5,2) gives "05", and longer numbers are not cut, so 123
        /// stays "123".
        /// </summary>
        public static string StrZero(int nCis, int nDlzka)
        {
            return nCis.ToString(CultureInfo.InvariantCulture).PadLeft(nDlzka, '0');
        }

        /// <summary>
        /// 1-based ordinal, case-sensitive position, with 0 for not found. AT("C","ABC") gives 3.
        /// </summary>
        public static int AT(string cHladaj, string cText)
        {
            return cText.IndexOf(cHladaj, StringComparison.Ordinal) + 1;
        }

        /// <summary>
        /// Builds an SQL string literal: the value is trimmed and quotes are doubled, so O'Neil
        /// becomes 'O''Neil'. A null object gives ''.
        /// </summary>
        public static string O2S(object oVal)
        {
            return "'" + Convert.ToString(oVal).Trim().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Invariant decimal text, for example 1,5 as a decimal gives "1.5"; null and DBNull give
        /// "0".
        /// </summary>
        public static string N2S(object oVal)
        {
            if (oVal == null || oVal == DBNull.Value)
            {
                return "0";
            }
            return Convert.ToDecimal(oVal).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Encodes to code page 852 and turns each byte into the char of the same value. Writing
        /// the result with Latin1, as PDBUcetTl and TlacObjAll do, reproduces the 852 bytes
        /// exactly.
        /// </summary>
        public static string UniTo852(string cText)
        {
            // The code page provider has to be registered before GetEncoding(852) works on .NET
            // (Core).
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            byte[] aBytes = Encoding.GetEncoding(852).GetBytes(cText);
            return new string(aBytes.Select(b => (char)b).ToArray());
        }

        /// <summary>
        /// Rounds to the nearest 0.05, with halves away from zero. 12.37 gives 247.4, then 247,
        /// then 12.35; 12.38 gives 247.6, then 248, then 12.40.
        /// </summary>
        public static decimal NetEkasaRound(decimal nSuma)
        {
            return Math.Round(nSuma * 20, MidpointRounding.AwayFromZero) / 20;
        }

        public static string WorkDir()
        {
            return gWD;
        }

        /// <summary>
        /// gCPC, a 17-digit timestamp to the millisecond, and 8 upper-case hex characters of a new
        /// GUID. With gCPC "01" that is 27 characters, which fits IDTRANSAC CHAR(40).
        /// </summary>
        public static string GetCTID()
        {
            return gCPC + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        // eKasa GalteDor
        public static string gcTP = "";
        /// <summary>
        /// Connection settings loaded by GalteDorInit. gcCP "A" passes true to EndFiscalReceipt,
        /// and gcNP "A" makes each new connection push SETUPEFOX properties through GalteDorInitEN.
        /// </summary>
        public static int gnBR = 0;
        public static int gnLn = 0;
        public static int gnPort = 0;
        public static string gcIP = "";
        public static string gcCP = "N";
        public static string gcNP = "N";
        /// <summary>
        /// Open device handle, 0 when there is none. GalteDorInitPort reuses it while a getProperty
        /// probe succeeds, and GalteDorDisconnect resets it.
        /// </summary>
        public static int _nHan = 0;
        /// <summary>
        /// VAT levels of the device, loaded by GalteDorTLInit. GalteDorDoklad and
        /// GalteDorGetInvoiceID load them only when the list is empty.
        /// </summary>
        public static List<GalteDorVR> oVRList = new List<GalteDorVR>();
        private static string cLastPay = "H";   // platba posledneho dokladu (pre eKasaLRI log)

        // nastavenia pripojenia zo SETUPEFOX.INI v aktualnom priecinku
        public static void GalteDorInit()
        {
            GFIniFile oSetup = new GFIniFile(Path.Combine(Directory.GetCurrentDirectory(), "SETUPEFOX.INI"));
            gcTP = oSetup.GetString("GALTEDOR", "PRIPOJENIE", "USB");
            // A value that is not a number leaves 0 in the field, because TryParse writes 0 on
            // failure.
            int.TryParse(oSetup.GetString("GALTEDOR", "EPORT", "1"), out gnPort);
            int.TryParse(oSetup.GetString("GALTEDOR", "BAUDRATE", "115200"), out gnBR);
            int.TryParse(oSetup.GetString("GALTEDOR", "LINKADR", "1"), out gnLn);
            gcIP = oSetup.GetString("GALTEDOR", "IPADRESA", "");
            gcCP = oSetup.GetString("GALTEDOR", "STRIH", "N");
            gcNP = oSetup.GetString("GALTEDOR", "SETPROPERTY", "N");
        }

        // otvorene spojenie (_nHan) sa pouzije znova, inak sa pripoji podla nastaveni; <1 = nepripojene
        public static int GalteDorInitPort()
        {
            // A successful probe returns the cached handle without rereading the settings.
            if (_nHan > 0 && GalteDor.SendCommand(_nHan, "getProperty", "1") == 0)
            {
                return _nHan;
            }
            // Settings are reread on every new connect, so edits to SETUPEFOX.INI apply at the
            // next connection.
            GalteDorInit();
            int nHan = 0;
            // An unknown connection type leaves nHan 0, so the method returns 0.
            switch (gcTP.ToUpper())
            {
                case "USB":
                    nHan = ConnectUSB(gnPort);
                    break;
                case "COM":
                    nHan = GalteDor.ConnectRS232("COM" + gnPort, gnBR, gnLn);
                    break;
                case "NET":
                    nHan = GalteDor.ConnectTCP(gcIP);
                    break;
            }
            // Negative connect results are not cached. The raw value is still returned, and
            // callers treat anything below 1 as not connected.
            _nHan = nHan > 0 ? nHan : 0;
            if (_nHan > 0 && gcNP == "A")
            {
                GalteDorInitEN(_nHan);
            }
            return nHan;
        }

        public static int ConnectUSB(int nPort)
        {
            // The USB device is opened as a COM port with the configured number; port 3 gives
            // "COM3".
            return GalteDor.ConnectUSB("COM" + nPort);
        }

        public static void GalteDorDisconnect(int nHan)
        {
            GalteDor.Disconnect(nHan);
            // The cached handle is cleared whichever handle was passed.
            _nHan = 0;
        }

        public static int SendCommand(int nHan, string cCmd, string cArgs)
        {
            return GalteDor.SendCommand(nHan, cCmd, cArgs);
        }

        /// <summary>
        /// Reads the reply to the last command on this handle into an 8192-byte unmanaged buffer as
        /// ANSI text, so it must follow SendCommand on the same handle. A non-zero return gives "".
        /// The buffer is freed in finally.
        /// </summary>
        public static string GalteDorGetResponse(int nHan)
        {
            IntPtr pBuf = Marshal.AllocHGlobal(8192);
            try
            {
                return GalteDor.GetLastCommandResponse(nHan, pBuf, 8192) == 0 ? Marshal.PtrToStringAnsi(pBuf) : "";
            }
            finally
            {
                Marshal.FreeHGlobal(pBuf);
            }
        }

        // text chyby eKasy podla jej kodu
        public static string GalteDorErrorText(int nRC)
        {
            IntPtr pBuf = Marshal.AllocHGlobal(1024);
            try
            {
                return GalteDor.GetErrorText(_nHan, 0, nRC, pBuf, 1024) == 0 ? Marshal.PtrToStringAnsi(pBuf) : "Chyba " + nRC;
            }
            finally
            {
                Marshal.FreeHGlobal(pBuf);
            }
        }

        public static void GalteDorErrorBox(int nRC, string cContext)
        {
            string cText = GalteDorErrorText(nRC);
            // The file is overwritten, so it holds only the latest error as tab-separated code,
            // context and text. The message box that follows blocks until it is closed.
            File.WriteAllText(gWD + "GalteDorLastErr.log", nRC + "\t" + cContext + "\t" + cText);
            MessageBox.Show(cText + Environment.NewLine + cContext, "eKasa chyba " + nRC);
        }

        // odpoved rozdelena podla TAB: [0] cislo vlastnosti, [1] hodnota
        public static List<string> GalteDorGetProperty(int nHan, int nId)
        {
            // On failure the list is built as [id, ""], so callers can read [1] without checking.
            if (SendCommand(nHan, "getProperty", nId.ToString()) != 0)
            {
                return new List<string> { nId.ToString(), "" };
            }
            return new List<string>(GalteDorGetResponse(nHan).Split('\t'));
        }

        /// <summary>
        /// Returns the second tab-separated field of the getData reply, or "" when the command
        /// fails or the reply has one field.
        /// </summary>
        public static string GalteDorGetData(int nHan, string cId)
        {
            if (SendCommand(nHan, "getData", cId) != 0)
            {
                return "";
            }
            string[] aR = GalteDorGetResponse(nHan).Split('\t');
            return aR.Length > 1 ? aR[1] : "";
        }

        /// <summary>
        /// Invariant parse that allows thousands separators. "12.50" gives 12.5, and "" or other
        /// text gives 0.
        /// </summary>
        private static decimal GalteDorNum(string cText)
        {
            decimal nNum;
            return decimal.TryParse(cText, NumberStyles.Number, CultureInfo.InvariantCulture, out nNum) ? nNum : 0;
        }

        /// <summary>
        /// Up to three decimals with trailing zeros dropped: 12.50 gives "12.5", 1.000 gives "1"
        /// and 0.1234 gives "0.123".
        /// </summary>
        private static string GalteDorTxt(decimal nNum)
        {
            return nNum.ToString("0.###", CultureInfo.InvariantCulture);
        }

        // denne sumy eKasy
        public static GalteDorDataInfo GalteDorGetDataInfo(int nHan)
        {
            // Nine getData reads passed to GalteDorDataInfo. The argument order differs from the
            // id order: "03" goes last, cast to int.
            return new GalteDorDataInfo(GalteDorGetData(nHan, "01"), GalteDorNum(GalteDorGetData(nHan, "02")),
                GalteDorNum(GalteDorGetData(nHan, "04")), GalteDorNum(GalteDorGetData(nHan, "05")),
                GalteDorNum(GalteDorGetData(nHan, "06")), GalteDorNum(GalteDorGetData(nHan, "07")),
                GalteDorNum(GalteDorGetData(nHan, "08")), GalteDorNum(GalteDorGetData(nHan, "09")),
                (int)GalteDorNum(GalteDorGetData(nHan, "03")));
        }

        // stav transakcie posledneho dokladu; pocka, kym je rozpracovana (6 STARTED)
        public static int GalteDorLastTStatus(int nHan)
        {
            int nStat = -1;
            string cTID = GalteDorGetData(nHan, "16");
            for (int i = 0; i < 10; i++)
            {
                string[] aR = SendCommand(nHan, "getTransactionStatus", cTID) == 0 ? GalteDorGetResponse(nHan).Split('\t') : new string[0];
                if (aR.Length < 2 || !int.TryParse(aR[1], out nStat) || nStat != 6)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
            }
            return nStat;
        }

        // udaje posledneho dokladu
        public static GalteDorLRInfo GalteDorLastRecInfo(int nHan)
        {
            int nStat;
            // When property 3 reads "1", or getData 10 is not an integer, an empty info object is
            // returned.
            if (GalteDorGetProperty(nHan, 3)[1] == "1" || !int.TryParse(GalteDorGetData(nHan, "10"), out nStat))
            {
                return new GalteDorLRInfo();
            }
            // Same argument layout as in UlozPredajArchiv100P, with 0 and "" in positions seven
            // and eight.
            return new GalteDorLRInfo(GalteDorGetData(nHan, "14"), (int)GalteDorNum(GalteDorGetData(nHan, "03")), nStat,
                GalteDorGetData(nHan, "11"), GalteDorGetData(nHan, "12"), GalteDorGetData(nHan, "13"), 0, "",
                GalteDorNum(GalteDorGetData(nHan, "15")), GalteDorGetData(nHan, "16"));
        }

        // doklad plati: 1 zaregistrovany, 2 spracovany offline (odosle sa neskor)
        public static bool eKasaStatusInfo(int nRegStatus)
        {
            return nRegStatus == 1 || nRegStatus == 2;
        }

        public static int GalteDorReceipt(DataTable oItems, string cPay)
        {
            // Sale receipt (type 1) with the given payment, H or K, and a VAT level taken from
            // each row's DAKO.
            return GalteDorDoklad(1, oItems, cPay, "", -1);
        }

        public static int GalteDorRefund(DataTable oItems, string cOrigUID)
        {
            // Refund (type 2) paid in cash that refers to the original receipt UID; each line is
            // sent as item type 3.
            return GalteDorDoklad(2, oItems, "H", cOrigUID, -1);
        }

        public static int GalteDorRefundInvoice(string cText, decimal nSuma, string cOrigUID)
        {
            // A single row in InitMDUITEMS column order: empty IDTRANSAC, the text, the amount,
            // quantity 1, DAKO 0 and empty MJ. Because nVatFa is 0 or more, the invoice VAT level
            // is used and DAKO does not select it.
            DataTable oItems = InitMDUITEMS();
            oItems.Rows.Add("", cText, nSuma, 1, 0, "");
            return GalteDorDoklad(2, oItems, "H", cOrigUID, GalteDorGetInvoiceID());
        }

        // doklad typu nTyp (1 predaj, 2 vratenie) z poloziek NAZOV, MNOZ, PREDAJ, DAKO, MJ; platba H/K;
        // nVatFa >= 0 = hladina DPH pre vsetky polozky; vrati cislo dokladu, <0 = chyba
        private static int GalteDorDoklad(int nTyp, DataTable oItems, string cPay, string cOrigUID, int nVatFa)
        {
            // Reset first, so a failed attempt never leaves the previous receipt's data for
            // Archivuj.
            gEKInfo = new GalteDorLRInfo();
            if (!glLicOK)
            {
                InfoBox("eKasa", "Nepripojená eKasa alebo neplatná licencia. Tlač bločkov nie je možná.");
                return -1;
            }
            int nHan = GalteDorInitPort();
            if (nHan < 1)
            {
                return -1;
            }
            // VAT levels are loaded once, on the first receipt after start or after an empty read.
            if (oVRList.Count == 0)
            {
                GalteDorTLInit(false);
            }
            // Each attempt gets a new transaction id, which is also written to every log line.
            gTID = GetCTID();
            decimal nSuma = 0;
            StringBuilder sbPRI = new StringBuilder();
            // If BeginReceipt fails, no further device calls are made. The loop still runs and
            // adds up the total and the log lines, but the log is not written.
            int nRC = GalteDor.BeginReceipt(nHan, nTyp, 1, gTID);
            foreach (DataRow oRow in oItems.Rows)
            {
                // Price is rounded to 2 decimals and quantity to 3 before both the device line and
                // the total, so the two agree: 2.499 is sent as 2.5.
                decimal nCena = Math.Round(Convert.ToDecimal(oRow["PREDAJ"]), 2);
                decimal nMnoz = Math.Round(Convert.ToDecimal(oRow["MNOZ"]), 3);
                // GalteDorVatID gives -1 when no device level matches the row's DAKO.
                int nVat = nVatFa >= 0 ? nVatFa : GalteDorVatID(Convert.ToDecimal(oRow["DAKO"]));
                string cMJ = oItems.Columns.Contains("MJ") ? oRow["MJ"].ToString().Trim() : "";
                // The total is the sum of line amounts, each rounded half away from zero. Price
                // 0.33 at quantity 0.5 is 0.165, which becomes 0.17.
                nSuma += Math.Round(nCena * nMnoz, 2, MidpointRounding.AwayFromZero);
                if (nRC == 0)
                {
                    nRC = GalteDor.SaleItemTxt(nHan, nTyp == 2 ? 3 : 1, oRow["NAZOV"].ToString().Trim(), GalteDorTxt(nCena),
                        GalteDorTxt(nMnoz), nVat, 0, GalteDorTxt(nCena), cMJ, cOrigUID, "", "");
                }
                // polozka pre log eKasy (eKasaRestV20.eKasaLog): IDTRANSAC, prikaz, NAZOV, PREDAJ, MNOZ, hladina DPH, DAKO
                sbPRI.Append(string.Join("\t", gTID, nTyp == 2 ? "3" : "1", oRow["NAZOV"].ToString().Trim(), GalteDorTxt(nCena), GalteDorTxt(nMnoz),
                    nVat.ToString(), Convert.ToDecimal(oRow["DAKO"]).ToString(CultureInfo.InvariantCulture)) + Environment.NewLine);
            }
            if (nRC == 0)
            {
                // Subtotal, payment of exactly the total (payment type "3" for K, otherwise "1")
                // and closing run in sequence; each step runs only if the one before returned 0.
                nRC = GalteDor.PrintSubtotalTxt(nHan, GalteDorTxt(nSuma), "");
            }
            if (nRC == 0)
            {
                nRC = GalteDor.PaymentTxt(nHan, GalteDorTxt(nSuma), GalteDorTxt(nSuma), cPay == "K" ? "3" : "1", "", "");
            }
            if (nRC == 0)
            {
                nRC = GalteDor.EndFiscalReceipt(nHan, gcCP == "A");
            }
            // On any error the code and text go into gEKInfo, the open receipt is aborted on the
            // device, a message is shown, and -1 is returned.
            if (nRC != 0)
            {
                gEKInfo.EKASAERROR = nRC;
                gEKInfo.EKASAERRORTEXT = GalteDorErrorText(nRC);
                GalteDor.Abort(nHan);
                GalteDorErrorBox(nRC, "Doklad " + gTID);
                return -1;
            }
            // One line per item is appended to the monthly eKasaPRI<yyyyMM>.RENVIREL file, but
            // only for completed receipts.
            File.AppendAllText(gWD + "eKasaPRI" + DateTime.Today.ToString("yyyyMM") + ".RENVIREL", sbPRI.ToString());
            // Waits while the transaction is still in progress before reading the last receipt's
            // data.
            GalteDorLastTStatus(nHan);
            gEKInfo = GalteDorLastRecInfo(nHan);
            gEKInfo.IDTRANSAC = gTID;
            // Remembers the payment type for GalteDorSaveLRI2Log.
            cLastPay = cPay;
            return gEKInfo.DOKLAD;
        }

        // hladina DPH eKasy pre koeficient DAKO (1.2 = 20 %), -1 = nie je
        private static int GalteDorVatID(decimal nDako)
        {
            decimal nSadzba;
            foreach (GalteDorVR oVR in oVRList)
            {
                // The device's rate text is compared with (DAKO-1)*100 rounded to 2 places. DAKO
                // 1.20 gives 20.00, which equals a rate "20" or "20.00"; the first matching level
                // wins.
                if (decimal.TryParse(oVR.VATRATE, NumberStyles.Number, CultureInfo.InvariantCulture, out nSadzba) && nSadzba == Math.Round((nDako - 1) * 100, 2))
                {
                    return oVR.ID;
                }
            }
            return -1;
        }

        // hladina DPH pre uhrady faktur: priznak N (nepodlieha DPH), 0 = nie je nastavena
        public static int GalteDorGetInvoiceID()
        {
            if (oVRList.Count == 0)
            {
                GalteDorTLInit(false);
            }
            // The first level whose flag is N is used; 0 is returned when no level has it.
            GalteDorVR oVR = oVRList.Find(x => x.FLAG.Trim() == "N");
            return oVR == null ? 0 : oVR.ID;
        }

        // otvoreny doklad sa uzavrie alebo zrusi
        public static int GalteDorRepair(int nHan)
        {
            // Acts only when property 3 reads "1"; otherwise it returns 0 without sending
            // anything.
            return GalteDorGetProperty(nHan, 3)[1] == "1" ? GalteDorCloseRec(nHan) : 0;
        }

        // uhradeny doklad sa ukonci, inak zrusi
        public static int GalteDorCloseRec(int nHan)
        {
            int nRC = GalteDor.EndFiscalReceipt(nHan, gcCP == "A");
            // Returns 0 when closing succeeded; otherwise it aborts and returns the Abort result.
            return nRC == 0 ? 0 : GalteDor.Abort(nHan);
        }

        // prikaz eKase; nHan 0 = vlastne spojenie
        private static int GalteDorPrikaz(int nHan, string cCmd, string cArgs)
        {
            // Any nHan below 1, including 0, makes it connect or reuse _nHan. It returns -1
            // without a message when no connection can be made, while device errors are shown and
            // returned.
            if (nHan < 1)
            {
                nHan = GalteDorInitPort();
            }
            if (nHan < 1)
            {
                return -1;
            }
            int nRC = SendCommand(nHan, cCmd, cArgs);
            if (nRC != 0)
            {
                GalteDorErrorBox(nRC, cCmd);
            }
            return nRC;
        }

        public static int GalteDorResetPrinter(int nHan)
        {
            return GalteDorPrikaz(nHan, "resetPrinter", "");
        }

        public static int GalteDorPrintDuplicate()
        {
            // This and the next wrappers pass 0 and so use the shared connection.
            return GalteDorPrikaz(0, "printCopy", "");
        }

        public static int GalteDorXReport()
        {
            return GalteDorPrikaz(0, "printXReport", "");
        }

        public static int GalteDorZReport()
        {
            return GalteDorPrikaz(0, "printZReport", "");
        }

        public static int GalteDorOpenDrawer(int nDrawer)
        {
            return GalteDorPrikaz(0, "openDrawer", nDrawer.ToString());
        }

        // nazvy platidiel eKasy (nepouzite su NIL)
        public static List<string> GalteDorGetPaymentsList()
        {
            List<string> aList = new List<string>();
            int nHan = GalteDorInitPort();
            // Asks for payment slots 1, 2, 3 and so on until getPayment fails, and adds field 1 of
            // each reply. Without a connection the list stays empty.
            for (int i = 1; nHan > 0 && SendCommand(nHan, "getPayment", i.ToString()) == 0; i++)
            {
                aList.Add(GalteDorGetResponse(nHan).Split('\t')[1]);
            }
            return aList;
        }

        // vlastnosti eKasy podla SETUPEFOX.INI (okno GaltedorSetupEn)
        public static int GalteDorInitEN(int nHan)
        {
            GFIniFile oSetup = new GFIniFile(Path.Combine(Directory.GetCurrentDirectory(), "SETUPEFOX.INI"));
            int nRC = 0;
            // Each entry is "property=INI key". For every property except 22, the INI value "A"
            // becomes "1" and anything else "0", with a default of "A". Property 22 is sent as its
            // INI text, with a default of "3".
            foreach (string cVl in new[] { "6=CENASDA", "34=ROZPISDANE", "35=PLATIDLA", "71=OTVORZAS", "22=FORMATUC" })
            {
                string[] aV = cVl.Split('=');
                string cHod = oSetup.GetString("GALTEDOR", aV[1], aV[0] == "22" ? "3" : "A");
                if (aV[0] != "22")
                {
                    cHod = cHod == "A" ? "1" : "0";
                }
                int nErr = SendCommand(nHan, "setProperty", aV[0] + "\t" + cHod);
                // An error is shown and the loop goes on with the next property; the last error
                // code is returned.
                if (nErr != 0)
                {
                    GalteDorErrorBox(nErr, "setProperty " + aV[0]);
                    nRC = nErr;
                }
            }
            return nRC;
        }

        public static string GalteDorNetStatus()
        {
            int nHan = GalteDorInitPort();
            // Appends field 1 of property 11 to the text, or returns the unavailable text when
            // there is no connection.
            return nHan < 1 ? "eKasa nedostupná" : "eKasa vyr.čís.: " + GalteDorGetProperty(nHan, 11)[1];
        }

        // "3" = eKasa zaokruhluje (vlastnost 73)
        public static string TestActiveRound(int nHan)
        {
            return GalteDorGetProperty(nHan, 73)[1];
        }

        // hladiny DPH eKasy do oVRList; lInit aj texty paticky do gTL
        public static void GalteDorTLInit(bool lInit)
        {
            int nHan = GalteDorInitPort();
            if (nHan < 1)
            {
                return;
            }
            // The list is cleared only after a connection exists, so a failed connect keeps the
            // old levels.
            oVRList.Clear();
            // Reads VAT slots 0 to 7 until the first failed getVat. Slots with an empty rate are
            // skipped, and each stored level keeps its slot number as id, with gaps where slots
            // were skipped.
            for (int i = 0; i < 8 && SendCommand(nHan, "getVat", i.ToString()) == 0; i++)
            {
                string[] aR = GalteDorGetResponse(nHan).Split('\t');
                if (aR.Length > 2 && aR[1].Trim() != "")
                {
                    oVRList.Add(new GalteDorVR(i, aR[1], aR[2]));
                }
            }
            if (lInit)
            {
                gTL = new List<string>();
                for (int i = 1; i <= 9 && SendCommand(nHan, "getTrailerLine", i.ToString()) == 0; i++)
                {
                    string cR = GalteDorGetResponse(nHan);
                    gTL.Add(cR.Substring(cR.IndexOf('\t') + 1));
                }
            }
        }

        // gEKInfo do eKasaLRI<yyyyMM>.LOG v poradi, ktore cita eKasaRestV20.eKasaLog
        public static void GalteDorSaveLRI2Log()
        {
            string cSuma = gEKInfo.SUMA.ToString("F2", CultureInfo.InvariantCulture);
            // The cash field gets the sum unless the last payment was K, in which case the card
            // field gets it; the field after them is fixed at "0". SUMA 12.5 paid H gives "12.50",
            // "12.50", "0", "0".
            string cRiadok = string.Join("\t", DTOCW(DateTime.Today), Time(), gEKInfo.IDTRANSAC, cSuma,
                cLastPay == "K" ? "0" : cSuma, cLastPay == "K" ? cSuma : "0", "0", gEKInfo.RECUID, gEKInfo.PKP,
                gEKInfo.OKP, gEKInfo.DATUM, gEKInfo.REGSTATUS.ToString(), gEKInfo.DOKLAD.ToString());
            File.AppendAllText(gWD + "eKasaLRI" + DateTime.Today.ToString("yyyyMM") + ".LOG", cRiadok + Environment.NewLine);
        }

        /// <summary>
        /// Receipt record table: DATUM is a date, SUMA, HOTOVOST, KREDIT and SEK are decimals, and
        /// the other columns are strings.
        /// </summary>
        public static DataTable InitMDUREC()
        {
            DataTable oTab = new DataTable("REC");
            oTab.Columns.Add("DATUM", typeof(DateTime));
            foreach (string cCol in new[] { "CAS", "IDTRANSAC", "SUMA", "HOTOVOST", "KREDIT", "SEK", "FISUID", "PKP", "FISOKP", "FISDAT", "REGSTATUS", "FISDOK" })
            {
                oTab.Columns.Add(cCol, cCol == "SUMA" || cCol == "HOTOVOST" || cCol == "KREDIT" || cCol == "SEK" ? typeof(decimal) : typeof(string));
            }
            return oTab;
        }

        /// <summary>
        /// Item table in a fixed column order that GalteDorRefundInvoice relies on when it adds a
        /// row by position. PREDAJ, MNOZ and DAKO are decimals.
        /// </summary>
        public static DataTable InitMDUITEMS()
        {
            DataTable oTab = new DataTable("ITEMS");
            foreach (string cCol in new[] { "IDTRANSAC", "NAZOV", "PREDAJ", "MNOZ", "DAKO", "MJ", "FISUID", "FISOKP", "FISDAT", "REGSTATUS" })
            {
                oTab.Columns.Add(cCol, cCol == "PREDAJ" || cCol == "MNOZ" || cCol == "DAKO" ? typeof(decimal) : typeof(string));
            }
            return oTab;
        }

        // texty paticky dokladu (9 riadkov) do eKasy
        public static void SetTl(List<string> aTl)
        {
            // An empty list leaves the device's lines unchanged.
            if (aTl.Count == 0)
            {
                return;
            }
            // Exactly 9 tab-joined lines are sent. Lines beyond 9 are dropped, and missing ones
            // are sent empty, which clears them on the device.
            string[] aR = new string[9];
            for (int i = 0; i < 9; i++)
            {
                aR[i] = i < aTl.Count ? aTl[i].Trim() : "";
            }
            GalteDorPrikaz(0, "setTrailerLines", string.Join("\t", aR));
        }

        // Objednavky, ucty a tlac
        public static DataTable gListTl;

        // Stlpce predajnej tabulky, ktore ma kazdy stol, osobny ucet aj PREDAJ<gCPC>
        private const string cStlpPU = "DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ,STOL,MENO";
        // Stlpce archivu ZOPR/ZUCT (StructPredaj bez ID)
        private const string cStlpArch = "DATUM,CAS,DATUCT,CASUCT,TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO,MJ,STOL,PSTOL,CPRESUN,KODKL,MENO,EAN,PPREDAJ,OSUCET,SPUHR,FISDOK,FISUID,IDTRANSAC";

        // PUCET znovu zo stola alebo osobneho uctu
        public static void PripravUcet(string cTab)
        {
            // PUCET is dropped and recreated for each bill, so nothing from an earlier bill
            // remains.
            if (gSQL.IsTable("PUCET"))
            {
                gSQL.MSQ("DROP TABLE PUCET");
            }
            ZalPredaj("PUCET");
            if (gSQL.IsTable(cTab))
            {
                // Only the cStlpPU columns are copied. New IDs are assigned, and the archive
                // fields stay null until Archivuj fills them. A missing source table leaves PUCET
                // empty.
                gSQL.MSQ("INSERT INTO PUCET (" + cStlpPU + ") SELECT " + cStlpPU + " FROM " + cTab + " ORDER BY ID");
            }
        }

        // Polozky tabulky pre doklad bez PUCET
        public static DataTable PripravUcetNP(string cTab)
        {
            // Returns an empty table with no columns when the source is missing or the query
            // fails.
            DataTable oTab = gSQL.IsTable(cTab) ? gSQL.MSD("SELECT TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ FROM " + cTab + " ORDER BY ID") : null;
            return oTab ?? new DataTable();
        }

        // Zalozna kopia PUCET pre obnovu stola (RecoveryTab)
        public static void UlozPUA(string cStol)
        {
            if (!gSQL.IsTable("UPATAB" + gRok))
            {
                gSQL.ZalTab("UPATAB" + gRok, StructUPA(), true);
            }
            // Every PUCET row gets the same date, time and one new transaction id, so one id marks
            // one saved snapshot of the table.
            gSQL.ExecuteP("INSERT INTO UPATAB" + gRok + " (DATUM,CAS,IDTRANSAC,STOL,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO) SELECT ?,?,?,?,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO FROM PUCET",
                ToDay(), Time(), GetCTID(), cStol.Trim());
        }

        /// <summary>
        /// Archives PUCET with the receipt data in gEKInfo, so it has to follow a successful
        /// GalteDorDoklad.
        /// </summary>
        public static void UlozPredajArchiv(string cStol, decimal nZlava, string cTyp, string cIdTransac, string cBarCode)
        {
            Archivuj(cStol, cTyp, cIdTransac, cBarCode, gEKInfo);
        }

        // Ucet so 100 % zlavou: bez pokladnicneho dokladu, bez udajov eKasy
        public static void UlozPredajArchiv100P(string cStol, decimal nZlava, string cTyp, string cIdTransac, string cBarCode)
        {
            // Info object with today's date as text, document number 0, empty UIDs and cIdTransac
            // as the transaction id, so FISDOK stays empty.
            Archivuj(cStol, cTyp, cIdTransac, cBarCode, new GalteDorLRInfo(DTOC(ToDay()), 0, 0, "", "", "", 0, "", 0, cIdTransac));
        }

        // Ucet v PUCET do ZOPR, ZUCT a UCTY; zaplateny osobny ucet sa uzavrie
        private static void Archivuj(string cStol, string cTyp, string cIdTransac, string cBarCode, GalteDorLRInfo oInfo)
        {
            DateTime dDnes = ToDay();
            string cCas = Time();
            // The sum is read before any update; it goes into UCTY and, for a personal account,
            // into OSUCTYZ.
            decimal nSuma = SumaStolu("PUCET");
            string cOsUcet = NazovOU(cStol);
            // A document number of 0 or less is stored as an empty FISDOK.
            string cDok = oInfo.DOKLAD > 0 ? oInfo.DOKLAD.ToString() : "";

            gLastRecOK = false;
            // Only rows with no date or no table yet get them, so ordered rows keep their original
            // time and table.
            gSQL.ExecuteP("UPDATE PUCET SET DATUM=?, CAS=? WHERE DATUM IS NULL", dDnes, cCas);
            gSQL.ExecuteP("UPDATE PUCET SET STOL=? WHERE STOL IS NULL", cStol.Trim());
            if (cBarCode.Trim().Length > 0)
            {
                // A barcode, when given, is stamped on every row as KODKL.
                gSQL.ExecuteP("UPDATE PUCET SET KODKL=?", cBarCode.Trim());
            }
            gSQL.ExecuteP("UPDATE PUCET SET DATUCT=?, CASUCT=?, SPUHR=?, FISDOK=?, FISUID=?, IDTRANSAC=?, OSUCET=?",
                dDnes, cCas, cTyp, cDok, oInfo.RECUID, cIdTransac, cOsUcet);
            // The three inserts are chained: the first failure skips the rest and returns before
            // the account and table are closed. Rows already inserted are kept. ExecuteP returns 0
            // for an empty PUCET, which counts as success.
            bool lOK = gSQL.ExecuteP("INSERT INTO ZOPR" + gRok + " (" + cStlpArch + ") SELECT " + cStlpArch + " FROM PUCET ORDER BY ID") >= 0;
            lOK = lOK && gSQL.ExecuteP("INSERT INTO ZUCT" + gRok + " (" + cStlpArch + ") SELECT " + cStlpArch + " FROM PUCET ORDER BY ID") >= 0;
            lOK = lOK && gSQL.ExecuteP("INSERT INTO UCTY" + gRok + " (DATUM,CAS,SUMA,SPUHR,FISDOK,FISUID,FISPKP,FISOKP,EKASADAT,IDTRANSAC) VALUES (?,?,?,?,?,?,?,?,?,?)",
                dDnes, cCas, nSuma, cTyp, cDok, oInfo.RECUID, oInfo.PKP, oInfo.OKP, oInfo.DATUM, cIdTransac) >= 0;
            if (!lOK)
            {
                return;
            }
            if (cOsUcet.Length > 0)
            {
                // A personal account records the paid sum and date in OSUCTYZ.
                gSQL.ExecuteP("UPDATE OSUCTYZ SET SUMAUCT=?, DATUCT=? WHERE NAZTAB=?", nSuma, dDnes, cStol.Trim());
            }
            NulujStol(cStol);
            gLastRecOK = true;
            gSaleOK = true;
        }

        // Stol s kodom ako "A05" (pismeno a dve cislice) po uhrade alebo presune uctu uz nie je otvoreny; PP a osobne ucty nie su v ZOZGS
        private static void NulujStol(string cStol)
        {
            string cKod = cStol.Trim();
            int nNum;
            // For "A05", NAZCHAR is "A" and NAZNUM is 5. Codes of another length, codes whose last
            // two characters are not a number, and personal-account tables are left alone.
            if (cKod.Length == 3 && int.TryParse(cKod.Substring(1, 2), out nNum) && NazovOU(cKod).Length == 0 && gSQL.IsTable("ZOZGS"))
            {
                gSQL.ExecuteP("UPDATE ZOZGS SET SUMA=0 WHERE DRUH='ST' AND NAZCHAR=? AND NAZNUM=?", cKod.Substring(0, 1), nNum);
            }
        }

        // Nazov osobneho uctu s tabulkou cNazTab, "" ak nejde o osobny ucet
        private static string NazovOU(string cNazTab)
        {
            DataTable oTab = gSQL.IsTable("OSUCTYZ") ? gSQL.MSDP("SELECT NAZOV FROM OSUCTYZ WHERE NAZTAB=?", cNazTab.Trim()) : null;
            return oTab != null && oTab.Rows.Count > 0 ? oTab.Rows[0][0].ToString().Trim() : "";
        }

        // 100 % zlava: vsetky ceny na 0, PPREDAJ drzi cenu pred zlavou
        public static void Zlava100p()
        {
            // A price already saved in PPREDAJ is kept, so a second call does not overwrite it
            // with 0.
            gSQL.MSQ("UPDATE PUCET SET PPREDAJ=PREDAJ WHERE PPREDAJ IS NULL OR PPREDAJ=0");
            gSQL.MSQ("UPDATE PUCET SET PREDAJ=0");
        }

        // Zlava v % na ceny v PUCET; polozky s TOVAR.ZLAVA='N' drzia cenu
        public static void VypZlavaPUCET(decimal nZlava)
        {
            DataTable oBez = gSQL.IsTable("TOVAR") ? gSQL.MSD("SELECT TOSK,KOD FROM TOVAR WHERE ZLAVA='N'") : null;
            // Items excluded from discount are keyed as TOSK|KOD, for example "01|123".
            List<string> aBez = oBez == null ? new List<string>() : oBez.Rows.Cast<DataRow>().Select(r => r["TOSK"].ToString().Trim() + "|" + r["KOD"].ToString().Trim()).ToList();
            foreach (DataRow dr in gSQL.MSD("SELECT ID,TOSK,KOD,PREDAJ,PPREDAJ FROM PUCET").Rows)
            {
                if (aBez.Contains(dr["TOSK"].ToString().Trim() + "|" + dr["KOD"].ToString().Trim()))
                {
                    continue;
                }
                // The discount is always taken from the price before any discount (PPREDAJ when it
                // is above 0), so discounts do not compound. At 10.00, 10 % gives 9.00, and a
                // later 20 % gives 8.00, not 7.20.
                decimal nCena = dr["PPREDAJ"] != DBNull.Value && Convert.ToDecimal(dr["PPREDAJ"]) > 0 ? Convert.ToDecimal(dr["PPREDAJ"]) : Convert.ToDecimal(dr["PREDAJ"]);
                // Rounded half away from zero: 3.35 at 15 % is 2.8475, which becomes 2.85.
                gSQL.ExecuteP("UPDATE PUCET SET PREDAJ=?, PPREDAJ=? WHERE ID=?", Math.Round(nCena * (100 - nZlava) / 100, 2, MidpointRounding.AwayFromZero), nCena, dr["ID"]);
            }
        }

        // Riadky textu dokladu so zlavou: zlava, potom texty gTL (spolu najviac 9 riadkov)
        public static List<string> SetZlava2Tl(decimal nSuma, decimal nZlava)
        {
            List<string> aTl = new List<string> { "**********************", "Zľava na účet - " + nZlava.ToString().Trim() + "%", "v hodnote " + nSuma.ToString("F2") + " Eur", "**********************" };
            aTl.AddRange(gTL);
            // The four discount lines leave room for at most five lines from gTL.
            return aTl.Take(9).ToList();
        }

        // Presun uctu na osobny ucet vybrany vo VyberOU ("nazov;naztab" v gMessage)
        public static void Uloz2OsUc(string cStol)
        {
            gMessage = "";
            // Modal dialog; it returns "name;table" in gMessage, or leaves it empty on cancel.
            new VyberOU().ShowDialog();
            string[] aVyber = gMessage.Split(';');
            // When the dialog is cancelled or no table is named, nothing changes.
            if (aVyber.Length < 2 || aVyber[1].Trim().Length == 0)
            {
                return;
            }
            string cNazTab = aVyber[1].Trim();
            if (!gSQL.IsTable(cNazTab))
            {
                ZalPredaj(cNazTab);
            }
            DateTime dDnes = ToDay();
            string cCas = Time();
            // The items are copied to the account table with the current date and time, and
            // PPREDAJ is kept. If the insert fails, PUCET and the archive are left untouched.
            if (gSQL.ExecuteP("INSERT INTO " + cNazTab + " (DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ,STOL,MENO,PPREDAJ) SELECT ?,?,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ,STOL,MENO,PPREDAJ FROM PUCET ORDER BY ID", dDnes, cCas) < 0)
            {
                return;
            }
            // do archivu ako riadky osobneho uctu (PSTOL 'OU', bez platby)
            gSQL.ExecuteP("UPDATE PUCET SET DATUM=?, CAS=? WHERE DATUM IS NULL", dDnes, cCas);
            // PSTOL 'OU' and an empty SPUHR mark the rows as moved to an account and not paid.
            gSQL.ExecuteP("UPDATE PUCET SET DATUCT=?, CASUCT=?, PSTOL='OU', OSUCET=?, SPUHR=''", dDnes, cCas, aVyber[0].Trim());
            // The rows go only to ZOPR; ZUCT and UCTY get them when the account is paid later
            // through Archivuj.
            gSQL.MSQ("INSERT INTO ZOPR" + gRok + " (" + cStlpArch + ") SELECT " + cStlpArch + " FROM PUCET ORDER BY ID");
            // The account total is recomputed from the whole account table, not added to.
            gSQL.ExecuteP("UPDATE OSUCTYZ SET SUMA=? WHERE NAZTAB=?", SumaStolu(cNazTab), cNazTab);
            NulujStol(cStol);
            gLastRecOK = true;
            gSaleOK = true;
        }

        // Text informativneho (nefiskalneho) uctu v kodovani 852, zapisany aj do PDBUCET.TXT
        public static string PDBUcetTl(DataTable oRows, string cDat, string cCas)
        {
            string cCRLF = Environment.NewLine;
            // The widths 20+7+7+8 add up to 42, the width of the separator line.
            string cLin = new string('-', 42);
            decimal nSuma = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("INFORMATÍVNY ÚČET".PadLeft(29) + cCRLF + "Nie je daňový doklad".PadLeft(31) + cCRLF + cCRLF);
            sb.Append("Dátum: " + cDat + "   Čas: " + cCas + cCRLF + cLin + cCRLF);
            sb.Append("Položka".PadRight(20) + "Mnoz".PadLeft(7) + "Cena".PadLeft(7) + "Spolu".PadLeft(8) + cCRLF + cLin + cCRLF);
            foreach (DataRow dr in oRows.Rows)
            {
                decimal nMnoz = Convert.ToDecimal(dr["MNOZ"]);
                decimal nCena = Convert.ToDecimal(dr["PREDAJ"]);
                // Unrounded line amounts are summed and the total is rounded once, at the end.
                nSuma += nMnoz * nCena;
                // Names are padded or cut to exactly 20 characters so the columns line up.
                sb.Append(dr["NAZOV"].ToString().Trim().PadRight(20).Substring(0, 20) + nMnoz.ToString("F2").PadLeft(7) + nCena.ToString("F2").PadLeft(7) + (nMnoz * nCena).ToString("F2").PadLeft(8) + cCRLF);
            }
            sb.Append(cLin + cCRLF + "SPOLU EUR".PadRight(30) + Math.Round(nSuma, 2, MidpointRounding.AwayFromZero).ToString("F2").PadLeft(12) + cCRLF + cLin + cCRLF);
            string cText = UniTo852(sb.ToString());
            // volajuci posielaju za textom aj riadiace subory
            InitESCPOS();
            // Latin1 writes each char as the byte of the same value, so the file holds the 852
            // bytes.
            File.WriteAllText(gWD + "PDBUCET.TXT", cText, Encoding.Latin1);
            return cText;
        }

        // Texty dokladu (gTL) v kodovani 852 pre informativny ucet
        public static List<string> InitgTlPDB()
        {
            // Each trailer line is converted with UniTo852 for the informative bill.
            return gTL.Select(c => UniTo852(c)).ToList();
        }

        // QR kod (ESC/POS, model 2) s textami OKP a datum/cas na tlaciaren MAIN/PUCET
        public static void PrintQRC(string cData, string cOKP, string cDatCas)
        {
            byte[] aQR = Encoding.Latin1.GetBytes(cData);
            // The length field counts the data plus 3 and is written as a low byte then a high
            // byte: 300 bytes give 303, written as 47 and 1.
            int nLen = aQR.Length + 3;
            List<byte> aData = new List<byte> { 0x1B, 0x61, 1,
                0x1D, 0x28, 0x6B, 4, 0, 0x31, 0x41, 0x32, 0,
                0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x43, 6,
                0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x45, 0x30,
                0x1D, 0x28, 0x6B, (byte)(nLen % 256), (byte)(nLen / 256), 0x31, 0x50, 0x30 };
            aData.AddRange(aQR);
            aData.AddRange(new byte[] { 0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x51, 0x30 });
            aData.AddRange(Encoding.Latin1.GetBytes(UniTo852(Environment.NewLine + cOKP + Environment.NewLine + cDatCas + Environment.NewLine)));
            aData.AddRange(new byte[] { 0x1B, 0x61, 0 });
            // The target is the printer named in MAIN/PUCET of EKASAREST.INI.
            Tlac2Port("QRC.TXT", aData.ToArray(), oIni.GetString("MAIN", "PUCET", ""));
        }

        // Riadiace subory tlaciarne (ESC/POS) v gWD, ak chybaju
        public static void InitESCPOS()
        {
            string[] aSubory = { "NORMAL.TXT", "Latin2.TXT", "STRIH.TXT", "DOUBLE.TXT", "BOLDON.TXT" };
            byte[][] aKody = { new byte[] { 0x1B, 0x21, 0 }, new byte[] { 0x1B, 0x74, 0x12 }, new byte[] { 0x1B, 0x64, 5, 0x1D, 0x56, 1 }, new byte[] { 0x1B, 0x21, 0x30 }, new byte[] { 0x1B, 0x45, 1 } };
            for (int i = 0; i < aSubory.Length; i++)
            {
                // Only missing files are written, so control files edited for a particular printer
                // are kept.
                if (!File.Exists(gWD + aSubory[i]))
                {
                    File.WriteAllBytes(gWD + aSubory[i], aKody[i]);
                }
            }
        }

        // Tlaci niektora tlaciaren z DTSETUP skupinu objednanu v PREDAJ<gCPC>?
        public static bool TestTlTsk()
        {
            if (!gSQL.IsTable("DTSETUP") || !gSQL.IsTable("PREDAJ" + gCPC))
            {
                return false;
            }
            // All group codes of all printers, joined into one list.
            List<string> aTsk = gSQL.MSD("SELECT TLTOSK FROM DTSETUP").Rows.Cast<DataRow>().SelectMany(r => TlTsk(r["TLTOSK"])).ToList();
            return gSQL.MSD("SELECT DISTINCT TOSK FROM PREDAJ" + gCPC).Rows.Cast<DataRow>().Any(r => aTsk.Contains(r["TOSK"].ToString().Trim()));
        }

        // Zoznam skupin TLTOSK "01,02"
        private static List<string> TlTsk(object oTlTosk)
        {
            // "01, 02,,03" gives ["01","02","03"]; empty parts are dropped.
            return oTlTosk.ToString().Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
        }

        // Bon pre kazdu tlaciaren z DTSETUP so skupinami z jej TLTOSK, s poznamkou; zapis do ZTOBJ<gRok>
        public static void TlacObjAll(DataTable oRows, string cTitle)
        {
            string cCRLF = Environment.NewLine;
            // InitTLOBJ also makes sure ZTOBJ and the control files exist before any file is read
            // below.
            foreach (DataRow dr in InitTLOBJ().Rows)
            {
                List<string> aTsk = TlTsk(dr["TLTOSK"]);
                int nSirka;
                // Width falls back to 42 when OWIDTH is empty, not a number, or below 10.
                if (!int.TryParse(dr["OWIDTH"].ToString().Trim(), out nSirka) || nSirka < 10)
                {
                    nSirka = 42;
                }
                StringBuilder sb = new StringBuilder();
                // Rows are sorted by TOSK and KOD, then each printer keeps only its own groups.
                foreach (DataRow ri in oRows.Select("", "TOSK,KOD"))
                {
                    if (aTsk.Contains(ri["TOSK"].ToString().Trim()))
                    {
                        // The quantity uses "0.##", so 2.000 gives "2 x Name" and 1.5 gives "1.5 x
                        // Name". The line is cut at the printer width.
                        string cPol = Convert.ToDecimal(ri["MNOZ"]).ToString("0.##") + " x " + ri["NAZOV"].ToString().Trim();
                        sb.Append((cPol.Length > nSirka ? cPol.Substring(0, nSirka) : cPol) + cCRLF);
                    }
                }
                // A printer with no matching items prints nothing and logs nothing.
                if (sb.Length == 0)
                {
                    continue;
                }
                string cNazov = dr["NAZOV"].ToString().Trim();
                string cPort = dr["PORT"].ToString().Trim();
                // A POZ value starting with DW selects the DOUBLE.TXT prefix.
                string cDW = dr["POZ"].ToString().Trim().ToUpper().StartsWith("DW") ? "DW" : "";
                // The notes for this printer come from OBJPOZ and POZ<gCPC>; the CRLF between them
                // is trimmed away when both are empty.
                string cPoz = (PozTlObj("OBJPOZ", "POZ", cNazov) + cCRLF + PozTlObj("POZ" + gCPC, "OBSAH", cNazov)).Trim();
                string cLin = new string('-', nSirka);
                string cText = cTitle.Trim() + cCRLF + DTOC(ToDay()) + " " + Time() + "  " + cNazov + cCRLF + cLin + cCRLF + sb + cLin + cCRLF + (cPoz.Length > 0 ? cPoz + cCRLF : "");
                // Byte order: DOUBLE.TXT when requested, then Latin2.TXT, the 852 text,
                // NORMAL.TXT, and STRIH.TXT when STRIH is "A".
                List<byte> aData = new List<byte>();
                if (cDW.Length > 0)
                {
                    aData.AddRange(File.ReadAllBytes(gWD + "DOUBLE.TXT"));
                }
                aData.AddRange(File.ReadAllBytes(gWD + "Latin2.TXT"));
                aData.AddRange(Encoding.Latin1.GetBytes(UniTo852(cText + cCRLF + cCRLF)));
                aData.AddRange(File.ReadAllBytes(gWD + "NORMAL.TXT"));
                if (dr["STRIH"].ToString().Trim() == "A")
                {
                    aData.AddRange(File.ReadAllBytes(gWD + "STRIH.TXT"));
                }
                Tlac2Port("TLOBJ.TXT", aData.ToArray(), cPort);
                // Every printed bon is logged with its text in ZTOBJ<gRok>.
                gSQL.ExecuteP("INSERT INTO ZTOBJ" + gRok + " (DATUM,CAS,NAZOV,PORT,DW,OBSAH) VALUES (?,?,?,?,?,?)", ToDay(), Time(), cNazov, cPort, cDW, cText);
            }
        }

        // Poznamka pre tlaciaren cNazov z OBJPOZ (TlObjVST) alebo POZ<gCPC> (predaj16_9)
        private static string PozTlObj(string cTab, string cStlpec, string cNazov)
        {
            if (!gSQL.IsTable(cTab))
            {
                return "";
            }
            // Names are compared trimmed and upper-cased, and the first match wins.
            DataRow oRow = gSQL.MSD("SELECT NAZOV," + cStlpec + " FROM " + cTab).Rows.Cast<DataRow>().FirstOrDefault(r => r["NAZOV"].ToString().Trim().ToUpper() == cNazov.ToUpper());
            return oRow == null ? "" : oRow[cStlpec].ToString().Trim();
        }

        // Posle data na port/tlaciaren (alebo subor) kopiou suboru ako ostatne tlace
        private static void Tlac2Port(string cSubor, byte[] aData, string cPort)
        {
            // The bytes are saved in gWD, then copied over the port path with overwrite; the file
            // stays in gWD.
            File.WriteAllBytes(gWD + cSubor, aData);
            File.Copy(gWD + cSubor, cPort, true);
        }

        // Tabulky a subory pre tlac objednavok; vrati tlaciarne z DTSETUP
        public static DataTable InitTLOBJ()
        {
            DTSetUpg();
            if (!gSQL.IsTable("ZTOBJ" + gRok))
            {
                DataTable oTab = GetStructTable();
                Faadd(oTab, "ID", "N", 8, 0);
                Faadd(oTab, "DATUM", "D", 8, 0);
                Faadd(oTab, "CAS", "C", 8, 0);
                Faadd(oTab, "NAZOV", "C", 30, 0);
                Faadd(oTab, "PORT", "C", 100, 0);
                Faadd(oTab, "DW", "C", 2, 0);
                Faadd(oTab, "OBSAH", "M", 0, 0);
                gSQL.ZalTab("ZTOBJ" + gRok, oTab, true);
            }
            InitESCPOS();
            return gSQL.MSD("SELECT * FROM DTSETUP ORDER BY ID");
        }

        // Objednavka na stol cTab a do ZOBJ<gRok>, pri lTlac najprv bony; false = nic neulozene
        public static bool SpracujObjed(DataTable oOrder, string cTab, bool lTlac)
        {
            if (lTlac)
            {
                try
                {
                    // Print errors stop here with a message, before anything is stored.
                    TlacObjAll(oOrder, cTab);
                }
                catch (Exception ex)
                {
                    InfoBox("Tlač objednávky", "Chyba pri tlači objednávky. " + ex.Message);
                    return false;
                }
                if (gSQL.IsTable("POZ" + gCPC))
                {
                    // The notes are cleared after printing, so they appear only on this bon.
                    gSQL.MSQ("UPDATE POZ" + gCPC + " SET OBSAH=''");
                }
            }
            if (!gSQL.IsTable(cTab))
            {
                ZalPredaj(cTab);
            }
            foreach (DataRow dr in oOrder.Rows)
            {
                // riadky s kodom 00 su len pre bon
                if (dr["KOD"].ToString().Trim() == "00")
                {
                    continue;
                }
                // Values follow the INSERT column order below: gCPC goes into KODKL, and a missing
                // DATUM, CAS or MENO gets today, the current time or gMenoC.
                object[] aHod = { dr["TOSK"], dr["KOD"], dr["NAZOV"], dr["MNOZ"], dr["PREDAJ"], dr["DAKO"], dr["MJ"], dr["STOL"], gCPC,
                    dr["DATUM"] == DBNull.Value ? (object)ToDay() : dr["DATUM"], dr["CAS"] == DBNull.Value ? Time() : dr["CAS"], dr["MENO"] == DBNull.Value ? gMenoC : dr["MENO"] };
                // Each row is written to the table, then to ZOBJ. The first failure returns false,
                // and rows already written are kept.
                foreach (string cT in new string[] { cTab, "ZOBJ" + gRok })
                {
                    if (gSQL.ExecuteP("INSERT INTO " + cT + " (TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ,STOL,KODKL,DATUM,CAS,MENO) VALUES (?,?,?,?,?,?,?,?,?,?,?,?)", aHod) < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // Hesla a licencia
        // Licencia z MAIN/LICENCIA (nacita InitGlobals): "vyr.cislo;ddMMyyyy platnost;podpis Base64"
        public static string gLicencia = "";
        // Verejny kluc ECDSA P-256 (SubjectPublicKeyInfo), ktorym sa overuje podpis licencie
        private const string cLicKluc = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEZARKFuWf96qbRi707VGM32EA421Ph3XgtbQj6LKj/UHblocj7nPd4HrK+jlIVKpVs9WhdgaVSXi9ppdD43+1Uw==";
        // Kluc vlastneho kodovania hesiel v PWDS
        private const string cPWDKluc = "eKasaRestV20";

        public static void InitPWD()
        {
            // Tabulku PWDS zaklada kontrola struktury InitGSQL, nove heslo je prazdne (NULL)
            if (!gSQL.IsTable("PWDS"))
            {
                InitGSQL();
            }
            foreach (string cUser in new string[] { "ADMIN", "ZLAVY" })
            {
                // Missing ADMIN and ZLAVY rows are created with a NULL password.
                if (gSQL.MSDP("SELECT USNAME FROM PWDS WHERE USNAME=?", cUser).Rows.Count == 0)
                {
                    gSQL.ExecuteP("INSERT INTO PWDS (USNAME) VALUES (?)", cUser);
                }
            }
        }

        public static string GetPWD(string cUser)
        {
            DataTable dt = gSQL.MSDP("SELECT PWD FROM PWDS WHERE USNAME=?", cUser);
            if (dt == null || dt.Rows.Count == 0)
            {
                // Also null when the query fails, because MSDP then gives null.
                return null;    // bez riadku nesuhlasi ziadne zadane heslo
            }
            return MyDecrypt(dt.Rows[0]["PWD"].ToString().Trim());
        }

        // Ulozi nove heslo zakodovane, prazdne ako NULL (ChangePWD); false ked sa nezmesti do PWDS.PWD alebo chyba SQL
        public static bool SetPWD(string cUser, string cPWD)
        {
            string cKod = MyEncrypt(cPWD);
            // The encoded text must fit PWDS.PWD CHAR(50). Base64 makes 4 characters per 3 bytes,
            // so 36 UTF-8 bytes give 48 characters and are accepted, while 37 give 52 and are
            // refused. It also returns false when no row for the user was updated.
            if (cKod.Length > 50 || gSQL.ExecuteP("UPDATE PWDS SET PWD=? WHERE USNAME=?", cKod == "" ? null : cKod, cUser) < 1)
            {
                return false;
            }
            if (cUser == "ZLAVY")
            {
                // The new discount password is also kept in memory in gPWDZlava.
                gPWDZlava = cPWD;
            }
            return true;
        }

        // Vratne kodovanie hesla: bajty UTF-8 XOR kluc, zapisane v Base64 (prazdne zostane prazdne)
        public static string MyEncrypt(string cText)
        {
            return Convert.ToBase64String(XorPWD(Encoding.UTF8.GetBytes(cText)));
        }

        public static string MyDecrypt(string cText)
        {
            try
            {
                // Base64 text is decoded and the XOR is undone.
                return Encoding.UTF8.GetString(XorPWD(Convert.FromBase64String(cText.Trim())));
            }
            catch (FormatException)
            {
                return cText;   // nezakodovany text
            }
        }

        private static byte[] XorPWD(byte[] aBajty)
        {
            for (int i = 0; i < aBajty.Length; i++)
            {
                // Changes the array in place. Position i is XORed with the key character at i
                // modulo the key length plus i, cut to a byte, so applying it twice restores the
                // input.
                aBajty[i] ^= (byte)(cPWDKluc[i % cPWDKluc.Length] + i);
            }
            return aBajty;
        }

        // Licencia plati pre vyrobne cislo eKasy do datumu platnosti podla datumu eKasy (ddMMyyyy);
        // podpis ECDSA P-256, SHA-256 (IEEE P1363, 64 bajtov) nad "vyr.cislo;ddMMyyyy"
        public static bool CheckLicence(string cDate, string cSerial)
        {
            DateTime dDnes, dPlatnost;
            // The licence is three parts: serial, expiry date in ddMMyyyy, and a Base64 signature.
            string[] aLic = gLicencia.Trim().Split(';');
            if (!DateTime.TryParseExact(cDate.Trim(), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dDnes))
            {
                gMessage = "Nesprávny dátum z eKasy: '" + cDate + "'. Licenciu nie je možné overiť.";
                return false;
            }
            if (aLic.Length != 3 || !DateTime.TryParseExact(aLic[1], "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dPlatnost))
            {
                gMessage = "Licencia programu nie je zadaná alebo má nesprávny tvar (MAIN/LICENCIA).";
                return false;
            }
            // The serial must match exactly; only the device's value is trimmed.
            if (aLic[0] != cSerial.Trim())
            {
                gMessage = "Licencia nepatrí k eKase s výrobným číslom " + cSerial.Trim() + ".";
                return false;
            }
            bool lPodpis;
            try
            {
                using (ECDsa oKluc = ECDsa.Create())
                {
                    oKluc.ImportSubjectPublicKeyInfo(Convert.FromBase64String(cLicKluc), out _);
                    // The signed text is the first two parts joined with ";". VerifyData uses the
                    // IEEE P1363 format by default.
                    lPodpis = oKluc.VerifyData(Encoding.UTF8.GetBytes(aLic[0] + ";" + aLic[1]), Convert.FromBase64String(aLic[2]), HashAlgorithmName.SHA256);
                }
            }
            catch (FormatException)
            {
                // A signature that is not valid Base64 counts as a bad signature.
                lPodpis = false;
            }
            if (!lPodpis)
            {
                gMessage = "Licencia programu je neplatná (nesprávny podpis).";
                return false;
            }
            // An expiry equal to the device's date still passes.
            if (dPlatnost < dDnes)
            {
                gMessage = "Platnosť licencie programu skončila " + DTOC(dPlatnost) + ".";
                return false;
            }
            return true;
        }

        // Pomocne funkcie pre okna
        public static string BXSW(DataGrid oGrid, string cStlpec)
        {
            // Returns "" when nothing is selected, the column is missing, or the value is null;
            // otherwise the text is trimmed.
            DataRowView drv = oGrid.SelectedItem as DataRowView;
            if (drv == null || !drv.Row.Table.Columns.Contains(cStlpec) || drv[cStlpec] == DBNull.Value)
            {
                return "";
            }
            return drv[cStlpec].ToString().Trim();
        }

        public static void SetHeader(DataGrid oGrid)
        {
            oGrid.ColumnHeaderStyle = SetHeader2Center();
        }

        public static Style SetHeader2Center()
        {
            Style oStyle = new Style(typeof(DataGridColumnHeader));
            oStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            oStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            return oStyle;
        }

        public static string TextBoxAN(string cTitle, string cOtazka)
        {
            // Callers compare the result with the strings "Ano" and "Nie".
            return MessageBox.Show(cOtazka, cTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes ? "Ano" : "Nie";
        }

        public static void InfoBox(string cTitle, string cText)
        {
            MessageBox.Show(cText, cTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void DoEvents()
        {
            // A synchronous Invoke at Background priority returns only after queued work of higher
            // priority, such as rendering and input, has run.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
    }
}
