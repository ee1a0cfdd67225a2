using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using OBTATRA;

namespace eKasaRestV20
{
    // 5. Objednavky, ucty a tlac
    public static partial class Functions
    {
        public static DataTable gListTl;

        // Stlpce predajnej tabulky, ktore ma kazdy stol, osobny ucet aj PREDAJ<gCPC>
        private const string cStlpPU = "DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ,STOL,GCPC,MENO";
        // Stlpce archivu ZOPR/ZUCT (StructPredaj bez ID)
        private const string cStlpArch = "DATUM,CAS,DATUCT,CASUCT,TOSK,KOD,NAZOV,PREDAJ,MNOZ,DAKO,MJ,STOL,PSTOL,CPRESUN,KODKL,MENO,EAN,PPREDAJ,OSUCET,SPUHR,FISDOK,FISUID,IDTRANSAC";

        // PUCET znovu zo stola alebo osobneho uctu
        public static void PripravUcet(string cTab)
        {
            if (gSQL.IsTable("PUCET"))
            {
                gSQL.MSQ("DROP TABLE PUCET");
            }
            ZalPRedaj("PUCET");
            if (gSQL.IsTable(cTab))
            {
                gSQL.MSQ("INSERT INTO PUCET (" + cStlpPU + ") SELECT " + cStlpPU + " FROM " + cTab + " ORDER BY ID");
            }
        }

        // Polozky tabulky pre doklad bez PUCET
        public static DataTable PripravUcetNP(string cTab)
        {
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
            gSQL.ExecuteP("INSERT INTO UPATAB" + gRok + " (DATUM,CAS,IDTRANSAC,STOL,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO) SELECT ?,?,?,?,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO FROM PUCET",
                ToDay(), Time(), GetCTID(), cStol.Trim());
        }

        public static void UlozPredajArchiv(string cStol, decimal nZlava, string cTyp, string cIdTransac, string cBarCode)
        {
            Archivuj(cStol, cTyp, cIdTransac, cBarCode, gEKInfo);
        }

        // Ucet so 100 % zlavou: bez pokladnicneho dokladu, bez udajov eKasy
        public static void UlozPredajArchiv100P(string cStol, decimal nZlava, string cTyp, string cIdTransac, string cBarCode)
        {
            Archivuj(cStol, cTyp, cIdTransac, cBarCode, new GalteDorLRInfo(DTOC(ToDay()), 0, 0, "", "", "", 0, "", 0, cIdTransac));
        }

        // Ucet v PUCET do ZOPR, ZUCT a UCTY; zaplateny osobny ucet sa uzavrie
        private static void Archivuj(string cStol, string cTyp, string cIdTransac, string cBarCode, GalteDorLRInfo oInfo)
        {
            DateTime dDnes = ToDay();
            string cCas = Time();
            decimal nSuma = SumaStolu("PUCET");
            string cOsUcet = NazovOU(cStol);
            string cDok = oInfo.DOKLAD > 0 ? oInfo.DOKLAD.ToString() : "";

            gLastRecOK = false;
            gSQL.ExecuteP("UPDATE PUCET SET DATUM=?, CAS=? WHERE DATUM IS NULL", dDnes, cCas);
            gSQL.ExecuteP("UPDATE PUCET SET STOL=? WHERE STOL IS NULL", cStol.Trim());
            if (cBarCode.Trim().Length > 0)
            {
                gSQL.ExecuteP("UPDATE PUCET SET KODKL=?", cBarCode.Trim());
            }
            gSQL.ExecuteP("UPDATE PUCET SET DATUCT=?, CASUCT=?, SPUHR=?, FISDOK=?, FISUID=?, IDTRANSAC=?, OSUCET=?",
                dDnes, cCas, cTyp, cDok, oInfo.RECUID, cIdTransac, cOsUcet);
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
                gSQL.ExecuteP("UPDATE OSUCTYZ SET SUMAUCT=?, DATUCT=? WHERE NAZTAB=?", nSuma, dDnes, cStol.Trim());
            }
            gLastRecOK = true;
            gSaleOK = true;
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
            gSQL.MSQ("UPDATE PUCET SET PPREDAJ=PREDAJ WHERE PPREDAJ IS NULL OR PPREDAJ=0");
            gSQL.MSQ("UPDATE PUCET SET PREDAJ=0");
        }

        // Zlava v % na ceny v PUCET; polozky s TOVAR.ZLAVA='N' drzia cenu
        public static void VypZlavaPUCET(decimal nZlava)
        {
            DataTable oBez = gSQL.IsTable("TOVAR") ? gSQL.MSD("SELECT TOSK,KOD FROM TOVAR WHERE ZLAVA='N'") : null;
            List<string> aBez = oBez == null ? new List<string>() : oBez.Rows.Cast<DataRow>().Select(r => r["TOSK"].ToString().Trim() + "|" + r["KOD"].ToString().Trim()).ToList();
            foreach (DataRow dr in gSQL.MSD("SELECT ID,TOSK,KOD,PREDAJ,PPREDAJ FROM PUCET").Rows)
            {
                if (aBez.Contains(dr["TOSK"].ToString().Trim() + "|" + dr["KOD"].ToString().Trim()))
                {
                    continue;
                }
                decimal nCena = dr["PPREDAJ"] != DBNull.Value && Convert.ToDecimal(dr["PPREDAJ"]) > 0 ? Convert.ToDecimal(dr["PPREDAJ"]) : Convert.ToDecimal(dr["PREDAJ"]);
                gSQL.ExecuteP("UPDATE PUCET SET PREDAJ=?, PPREDAJ=? WHERE ID=?", Math.Round(nCena * (100 - nZlava) / 100, 2, MidpointRounding.AwayFromZero), nCena, dr["ID"]);
            }
        }

        // Riadky textu dokladu so zlavou: zlava, potom texty gTL (spolu najviac 9 riadkov)
        public static List<string> SetZlava2Tl(decimal nSuma, decimal nZlava)
        {
            List<string> aTl = new List<string> { "**********************", "Zľava na účet - " + nZlava.ToString().Trim() + "%", "v hodnote " + nSuma.ToString("F2") + " Eur", "**********************" };
            aTl.AddRange(gTL);
            return aTl.Take(9).ToList();
        }

        // Presun uctu na osobny ucet vybrany vo VyberOU ("nazov;naztab" v gMessage)
        public static void Uloz2OsUc(string cStol)
        {
            gMessage = "";
            new VyberOU().ShowDialog();
            string[] aVyber = gMessage.Split(';');
            if (aVyber.Length < 2 || aVyber[1].Trim().Length == 0)
            {
                return;
            }
            string cNazTab = aVyber[1].Trim();
            if (!gSQL.IsTable(cNazTab))
            {
                ZalPRedaj(cNazTab);
            }
            DateTime dDnes = ToDay();
            string cCas = Time();
            gSQL.ExecuteP("INSERT INTO " + cNazTab + " (DATUM,CAS,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ,STOL,MENO,PPREDAJ) SELECT ?,?,TOSK,KOD,NAZOV,MNOZ,PREDAJ,DAKO,MJ,STOL,MENO,PPREDAJ FROM PUCET ORDER BY ID", dDnes, cCas);
            // do archivu ako riadky osobneho uctu (PSTOL 'OU', bez platby)
            gSQL.ExecuteP("UPDATE PUCET SET DATUM=?, CAS=? WHERE DATUM IS NULL", dDnes, cCas);
            gSQL.ExecuteP("UPDATE PUCET SET DATUCT=?, CASUCT=?, PSTOL='OU', OSUCET=?, SPUHR=''", dDnes, cCas, aVyber[0].Trim());
            gSQL.MSQ("INSERT INTO ZOPR" + gRok + " (" + cStlpArch + ") SELECT " + cStlpArch + " FROM PUCET ORDER BY ID");
            gSQL.ExecuteP("UPDATE OSUCTYZ SET SUMA=? WHERE NAZTAB=?", SumaStolu(cNazTab), cNazTab);
            gLastRecOK = true;
            gSaleOK = true;
        }

        // Text informativneho (nefiskalneho) uctu v kodovani 852, zapisany aj do PDBUCET.TXT
        public static string PDBUcetTl(DataTable oRows, string cDat, string cCas)
        {
            string cCRLF = Environment.NewLine;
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
                nSuma += nMnoz * nCena;
                sb.Append(dr["NAZOV"].ToString().Trim().PadRight(20).Substring(0, 20) + nMnoz.ToString("F2").PadLeft(7) + nCena.ToString("F2").PadLeft(7) + (nMnoz * nCena).ToString("F2").PadLeft(8) + cCRLF);
            }
            sb.Append(cLin + cCRLF + "SPOLU EUR".PadRight(30) + Math.Round(nSuma, 2, MidpointRounding.AwayFromZero).ToString("F2").PadLeft(12) + cCRLF + cLin + cCRLF);
            string cText = UniTo852(sb.ToString());
            // volajuci posielaju za textom aj riadiace subory
            InitESCPOS();
            File.WriteAllText(gWD + "PDBUCET.TXT", cText, Encoding.Latin1);
            return cText;
        }

        // Texty dokladu (gTL) v kodovani 852 pre informativny ucet
        public static List<string> InitgTlPDB()
        {
            return gTL.Select(c => UniTo852(c)).ToList();
        }

        // QR kod (ESC/POS, model 2) s textami OKP a datum/cas na tlaciaren MAIN/PUCET
        public static void PrintQRC(string cData, string cOKP, string cDatCas)
        {
            byte[] aQR = Encoding.Latin1.GetBytes(cData);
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
            Tlac2Port("QRC.TXT", aData.ToArray(), oIni.GetString("MAIN", "PUCET", ""));
        }

        // Riadiace subory tlaciarne (ESC/POS) v gWD, ak chybaju
        public static void InitESCPOS()
        {
            string[] aSubory = { "NORMAL.TXT", "Latin2.TXT", "STRIH.TXT", "DOUBLE.TXT", "BOLDON.TXT" };
            byte[][] aKody = { new byte[] { 0x1B, 0x21, 0 }, new byte[] { 0x1B, 0x74, 0x12 }, new byte[] { 0x1B, 0x64, 5, 0x1D, 0x56, 1 }, new byte[] { 0x1B, 0x21, 0x30 }, new byte[] { 0x1B, 0x45, 1 } };
            for (int i = 0; i < aSubory.Length; i++)
            {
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
            List<string> aTsk = gSQL.MSD("SELECT TLTOSK FROM DTSETUP").Rows.Cast<DataRow>().SelectMany(r => TlTsk(r["TLTOSK"])).ToList();
            return gSQL.MSD("SELECT DISTINCT TOSK FROM PREDAJ" + gCPC).Rows.Cast<DataRow>().Any(r => aTsk.Contains(r["TOSK"].ToString().Trim()));
        }

        // Zoznam skupin TLTOSK "01,02"
        private static List<string> TlTsk(object oTlTosk)
        {
            return oTlTosk.ToString().Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
        }

        // Bon pre kazdu tlaciaren z DTSETUP so skupinami z jej TLTOSK, s poznamkou; zapis do ZTOBJ<gRok>
        public static void TlacObjAll(DataTable oRows, string cTitle)
        {
            string cCRLF = Environment.NewLine;
            foreach (DataRow dr in InitTLOBJ().Rows)
            {
                List<string> aTsk = TlTsk(dr["TLTOSK"]);
                int nSirka;
                if (!int.TryParse(dr["OWIDTH"].ToString().Trim(), out nSirka) || nSirka < 10)
                {
                    nSirka = 42;
                }
                StringBuilder sb = new StringBuilder();
                foreach (DataRow ri in oRows.Select("", "TOSK,KOD"))
                {
                    if (aTsk.Contains(ri["TOSK"].ToString().Trim()))
                    {
                        string cPol = Convert.ToDecimal(ri["MNOZ"]).ToString("0.##") + " x " + ri["NAZOV"].ToString().Trim();
                        sb.Append((cPol.Length > nSirka ? cPol.Substring(0, nSirka) : cPol) + cCRLF);
                    }
                }
                if (sb.Length == 0)
                {
                    continue;
                }
                string cNazov = dr["NAZOV"].ToString().Trim();
                string cPort = dr["PORT"].ToString().Trim();
                string cDW = dr["POZ"].ToString().Trim().ToUpper().StartsWith("DW") ? "DW" : "";
                string cPoz = (PozTlObj("OBJPOZ", "POZ", cNazov) + cCRLF + PozTlObj("POZ" + gCPC, "OBSAH", cNazov)).Trim();
                string cLin = new string('-', nSirka);
                string cText = cTitle.Trim() + cCRLF + DTOC(ToDay()) + " " + Time() + "  " + cNazov + cCRLF + cLin + cCRLF + sb + cLin + cCRLF + (cPoz.Length > 0 ? cPoz + cCRLF : "");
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
            DataRow oRow = gSQL.MSD("SELECT NAZOV," + cStlpec + " FROM " + cTab).Rows.Cast<DataRow>().FirstOrDefault(r => r["NAZOV"].ToString().Trim().ToUpper() == cNazov.ToUpper());
            return oRow == null ? "" : oRow[cStlpec].ToString().Trim();
        }

        // Posle data na port/tlaciaren (alebo subor) kopiou suboru ako ostatne tlace
        private static void Tlac2Port(string cSubor, byte[] aData, string cPort)
        {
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
                    TlacObjAll(oOrder, cTab);
                }
                catch (Exception ex)
                {
                    InfoBox("Tlač objednávky", "Chyba pri tlači objednávky. " + ex.Message);
                    return false;
                }
                if (gSQL.IsTable("POZ" + gCPC))
                {
                    gSQL.MSQ("UPDATE POZ" + gCPC + " SET OBSAH=''");
                }
            }
            if (!gSQL.IsTable(cTab))
            {
                ZalPRedaj(cTab);
            }
            foreach (DataRow dr in oOrder.Rows)
            {
                // riadky s kodom 00 su len pre bon
                if (dr["KOD"].ToString().Trim() == "00")
                {
                    continue;
                }
                object[] aHod = { dr["TOSK"], dr["KOD"], dr["NAZOV"], dr["MNOZ"], dr["PREDAJ"], dr["DAKO"], dr["MJ"], dr["STOL"], gCPC,
                    dr["DATUM"] == DBNull.Value ? (object)ToDay() : dr["DATUM"], dr["CAS"] == DBNull.Value ? Time() : dr["CAS"], dr["MENO"] == DBNull.Value ? gMenoC : dr["MENO"] };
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
    }
}
