#define DEBUG
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using OBTATRA;

public static class ArrayHelper
{
    public static int FirstIndex(this Array aArray)
    {
        return 1;
    }

    public static int LastIndex(this Array aArray)
    {
        int nEndu = aArray.Length - 1;
        int nEndx = nEndu + 1;
        return nEndx;
    }

}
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
    public static partial class Functions
    {
        // 1. Globalne premenne a nastavenia
        public static GFIniFile oIni;
        public static ACCK gSQL = new ACCK();
        public static string gWD = Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        public static string gRok = DateTime.Today.Year.ToString();
        public static string gMDBFullNaz = gWD + "EKASAREST.MDB";
        public static string gMessage = "";
        public static string gKasaInfo = "";
        public static string gRoundType = "";
        public static string gTID = "";
        public static string gTypUctu = "PP";
        public static string gStol = "";
        public static string gMenoC = "";
        public static string gKodk = "";
        public static string gPWDZlava = "";
        public static string gTlDk = "N";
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
        public static string gCPC = "01";
        public static bool glLicOK = false;
        public static bool gSaleOK = false;
        public static bool gLastRecOK = false;
        public static bool geKasaOK = false;
        public static GalteDorLRInfo gEKInfo = new GalteDorLRInfo();
        public static List<string> gTL = new List<string>();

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
            gDPHRoz = Convert.ToDecimal(oIni.GetString("MAIN", "DPHROZ", "0").Replace(",", "."), CultureInfo.InvariantCulture);
            gCPC = oIni.GetString("MAIN", "CPC", "01");
            gLicencia = oIni.GetString("MAIN", "LICENCIA", "");
            gRok = DateTime.Today.Year.ToString();
            gMDBFullNaz = gWD + "EKASAREST.MDB";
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

        // 2. Databaza
        public static void InitAccgSQL()
        {
            gSQL.Connect(gMDBFullNaz);
        }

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
            if (!gSQL.IsTable("UCTY" + gRok))
            {
                gSQL.ZalTab("UCTY" + gRok, StructUcty(), true);
            }
            foreach (string cTab in new string[] { "ZOPR", "ZOBJ", "ZUCT" })
            {
                if (!gSQL.IsTable(cTab + gRok))
                {
                    gSQL.ZalTab(cTab + gRok, StructPredaj(), true);
                }
            }
        }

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

        public static DataTable StructOBJ()
        {
            DataTable oTab = GetStructTable();
            Faadd(oTab, "ID", "N", 8, 0);
            Faadd(oTab, "TOSK", "C", 4, 0);
            Faadd(oTab, "KOD", "C", 15, 0);
            Faadd(oTab, "NAZOV", "C", 50, 0);
            Faadd(oTab, "MNOZ", "N", 10, 3);
            Faadd(oTab, "PREDAJ", "N", 12, 2);
            Faadd(oTab, "DAKO", "N", 6, 2);
            Faadd(oTab, "STOL", "C", 10, 0);
            Faadd(oTab, "GCPC", "C", 4, 0);
            Faadd(oTab, "DATUM", "D", 8, 0);
            Faadd(oTab, "CAS", "C", 8, 0);
            Faadd(oTab, "MENO", "C", 30, 0);
            Faadd(oTab, "MJ", "C", 5, 0);
            return oTab;
        }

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
            Faadd(oTab, "STOL", "C", 10, 0);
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

        public static void ZalPRedaj(string cTab)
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
                if (oCols != null && !oCols.Columns.Contains(cCol))
                {
                    gSQL.MSQ("ALTER TABLE DTSETUP ADD COLUMN " + cCol + " CHAR(" + dr["LEN"].ToString() + ")");
                }
            }
        }

        public static string GetNazST(string cKod)
        {
            return "STOL_" + cKod.Trim().PadRight(3).Substring(0, 3);
        }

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

        public static void Export2XML()
        {
            DataTable dt = gSQL.MSD("SELECT * FROM ZOZGS ORDER BY ID");
            if (dt == null)
            {
                return;
            }
            dt.TableName = "XMLFILE";
            dt.WriteXml(gWD + "ZOZGS.XML");
            dt.WriteXmlSchema(gWD + "ZOZGSSTR.XML");
        }

        // 3. Textove, datumove a ciselne funkcie
        public static string DTOCW(DateTime dDat)
        {
            return dDat.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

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

        public static string Time()
        {
            return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string SubStr(string cText, int nStart, int nLen)
        {
            if (nStart < 1 || nStart > cText.Length)
            {
                return "";
            }
            return cText.Substring(nStart - 1, Math.Min(nLen, cText.Length - nStart + 1));
        }

        public static string Right(string cText, int nLen)
        {
            return cText.Length <= nLen ? cText : cText.Substring(cText.Length - nLen);
        }

        public static string StrZero(int nCis, int nDlzka)
        {
            return nCis.ToString(CultureInfo.InvariantCulture).PadLeft(nDlzka, '0');
        }

        public static int AT(string cHladaj, string cText)
        {
            return cText.IndexOf(cHladaj, StringComparison.Ordinal) + 1;
        }

        public static string O2S(object oVal)
        {
            return "'" + Convert.ToString(oVal).Trim().Replace("'", "''") + "'";
        }

        public static string N2S(object oVal)
        {
            if (oVal == null || oVal == DBNull.Value)
            {
                return "0";
            }
            return Convert.ToDecimal(oVal).ToString(CultureInfo.InvariantCulture);
        }

        public static string UniTo852(string cText)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            byte[] aBytes = Encoding.GetEncoding(852).GetBytes(cText);
            return new string(aBytes.Select(b => (char)b).ToArray());
        }

        public static decimal NetEkasaRound(decimal nSuma)
        {
            return Math.Round(nSuma * 20, MidpointRounding.AwayFromZero) / 20;
        }

        public static string WorkDir()
        {
            return gWD;
        }

        public static string GetCTID()
        {
            return gCPC + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        // 7. Pomocne funkcie pre okna
        public static string BXSW(DataGrid oGrid, string cStlpec)
        {
            DataRowView drv = oGrid.SelectedItem as DataRowView;
            if (drv == null || !drv.Row.Table.Columns.Contains(cStlpec) || drv[cStlpec] == DBNull.Value)
            {
                return "";
            }
            return drv[cStlpec].ToString();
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
            return MessageBox.Show(cOtazka, cTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes ? "Ano" : "Nie";
        }

        public static void InfoBox(string cTitle, string cText)
        {
            MessageBox.Show(cText, cTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void DoEvents()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
    }
}
