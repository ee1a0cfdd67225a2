using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using OBTATRA;

namespace eKasaRestV20
{
    // 4. eKasa GalteDor
    public static partial class Functions
    {
        public static string gcTP = "";
        public static int gnBR = 0;
        public static int gnLn = 0;
        public static int gnPort = 0;
        public static string gcIP = "";
        public static string gcCP = "N";
        public static string gcNP = "N";
        public static int _nHan = 0;
        public static List<GalteDorVR> oVRList = new List<GalteDorVR>();
        private static string cLastPay = "H";   // platba posledneho dokladu (pre eKasaLRI log)

        // nastavenia pripojenia zo SETUPEFOX.INI v aktualnom priecinku
        public static void GalteDorInit()
        {
            GFIniFile oSetup = new GFIniFile(Path.Combine(Directory.GetCurrentDirectory(), "SETUPEFOX.INI"));
            gcTP = oSetup.GetString("GALTEDOR", "PRIPOJENIE", "USB");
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
            if (_nHan > 0 && GalteDor.SendCommand(_nHan, "getProperty", "1") == 0)
            {
                return _nHan;
            }
            GalteDorInit();
            int nHan = 0;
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
            _nHan = nHan > 0 ? nHan : 0;
            if (_nHan > 0 && gcNP == "A")
            {
                GalteDorInitEN(_nHan);
            }
            return nHan;
        }

        public static int ConnectUSB(int nPort)
        {
            return GalteDor.ConnectUSB("COM" + nPort);
        }

        public static void GalteDorDisconnect(int nHan)
        {
            GalteDor.Disconnect(nHan);
            _nHan = 0;
        }

        public static int SendCommand(int nHan, string cCmd, string cArgs)
        {
            return GalteDor.SendCommand(nHan, cCmd, cArgs);
        }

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
            File.WriteAllText(gWD + "GalteDorLastErr.log", nRC + "\t" + cContext + "\t" + cText);
            MessageBox.Show(cText + Environment.NewLine + cContext, "eKasa chyba " + nRC);
        }

        // odpoved rozdelena podla TAB: [0] cislo vlastnosti, [1] hodnota
        public static List<string> GalteDorGetProperty(int nHan, int nId)
        {
            if (SendCommand(nHan, "getProperty", nId.ToString()) != 0)
            {
                return new List<string> { nId.ToString(), "" };
            }
            return new List<string>(GalteDorGetResponse(nHan).Split('\t'));
        }

        public static string GalteDorGetData(int nHan, string cId)
        {
            if (SendCommand(nHan, "getData", cId) != 0)
            {
                return "";
            }
            string[] aR = GalteDorGetResponse(nHan).Split('\t');
            return aR.Length > 1 ? aR[1] : "";
        }

        private static decimal GalteDorNum(string cText)
        {
            decimal nNum;
            return decimal.TryParse(cText, NumberStyles.Number, CultureInfo.InvariantCulture, out nNum) ? nNum : 0;
        }

        private static string GalteDorTxt(decimal nNum)
        {
            return nNum.ToString("0.###", CultureInfo.InvariantCulture);
        }

        // denne sumy eKasy
        public static GalteDorDataInfo galteDorGetDataInfo(int nHan)
        {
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
            if (!int.TryParse(GalteDorGetData(nHan, "10"), out nStat))
            {
                return new GalteDorLRInfo();
            }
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
            return GalteDorDoklad(1, oItems, cPay, "", -1);
        }

        public static int GalteDorRefund(DataTable oItems, string cOrigUID)
        {
            return GalteDorDoklad(2, oItems, "H", cOrigUID, -1);
        }

        public static int GalteDorRefundIndoice(string cText, decimal nSuma, string cOrigUID)
        {
            DataTable oItems = InitMDUITEMS();
            oItems.Rows.Add("", cText, nSuma, 1, 0, "");
            return GalteDorDoklad(2, oItems, "H", cOrigUID, GalteDorGetInvoiceID());
        }

        // doklad typu nTyp (1 predaj, 2 vratenie) z poloziek NAZOV, MNOZ, PREDAJ, DAKO, MJ; platba H/K;
        // nVatFa >= 0 = hladina DPH pre vsetky polozky; vrati cislo dokladu, <0 = chyba
        private static int GalteDorDoklad(int nTyp, DataTable oItems, string cPay, string cOrigUID, int nVatFa)
        {
            gEKInfo = new GalteDorLRInfo();
            int nHan = GalteDorInitPort();
            if (nHan < 1)
            {
                return -1;
            }
            if (oVRList.Count == 0)
            {
                galteDorTLInit(false);
            }
            gTID = GetCTID();
            decimal nSuma = 0;
            int nRC = GalteDor.BeginReceipt(nHan, nTyp, 1, gTID);
            foreach (DataRow oRow in oItems.Rows)
            {
                decimal nCena = Math.Round(Convert.ToDecimal(oRow["PREDAJ"]), 2);
                decimal nMnoz = Math.Round(Convert.ToDecimal(oRow["MNOZ"]), 3);
                int nVat = nVatFa >= 0 ? nVatFa : GalteDorVatID(Convert.ToDecimal(oRow["DAKO"]));
                string cMJ = oItems.Columns.Contains("MJ") ? oRow["MJ"].ToString().Trim() : "";
                nSuma += Math.Round(nCena * nMnoz, 2, MidpointRounding.AwayFromZero);
                if (nRC == 0)
                {
                    nRC = GalteDor.SaleItemTxt(nHan, nTyp == 2 ? 3 : 1, oRow["NAZOV"].ToString().Trim(), GalteDorTxt(nCena),
                        GalteDorTxt(nMnoz), nVat, 0, GalteDorTxt(nCena), cMJ, cOrigUID, "", "");
                }
            }
            if (nRC == 0)
            {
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
            if (nRC != 0)
            {
                gEKInfo.EKASAERROR = nRC;
                gEKInfo.EKASAERRORTEXT = GalteDorErrorText(nRC);
                GalteDor.Abort(nHan);
                GalteDorErrorBox(nRC, "Doklad " + gTID);
                return -1;
            }
            GalteDorLastTStatus(nHan);
            gEKInfo = GalteDorLastRecInfo(nHan);
            gEKInfo.IDTRANSAC = gTID;
            cLastPay = cPay;
            return gEKInfo.DOKLAD;
        }

        // hladina DPH eKasy pre koeficient DAKO (1.2 = 20 %), -1 = nie je
        private static int GalteDorVatID(decimal nDako)
        {
            decimal nSadzba;
            foreach (GalteDorVR oVR in oVRList)
            {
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
                galteDorTLInit(false);
            }
            GalteDorVR oVR = oVRList.Find(x => x.FLAG.Trim() == "N");
            return oVR == null ? 0 : oVR.ID;
        }

        // otvoreny doklad sa uzavrie alebo zrusi
        public static int GalteDorRepair(int nHan)
        {
            return GalteDorGetProperty(nHan, 3)[1] == "1" ? GalteDorCloseRec(nHan) : 0;
        }

        // uhradeny doklad sa ukonci, inak zrusi
        public static int GalteDorCloseRec(int nHan)
        {
            int nRC = GalteDor.EndFiscalReceipt(nHan, gcCP == "A");
            return nRC == 0 ? 0 : GalteDor.Abort(nHan);
        }

        // prikaz eKase; nHan 0 = vlastne spojenie
        private static int GalteDorPrikaz(int nHan, string cCmd, string cArgs)
        {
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

        public static int GaltedorOpenDrawer(int nDrawer)
        {
            return GalteDorPrikaz(0, "openDrawer", nDrawer.ToString());
        }

        // nazvy platidiel eKasy (nepouzite su NIL)
        public static List<string> GaltedorGetPaymentsList()
        {
            List<string> aList = new List<string>();
            int nHan = GalteDorInitPort();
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
            foreach (string cVl in new[] { "6=CENASDA", "34=ROZPISDANE", "35=PLATIDLA", "71=OTVORZAS", "22=FORMATUC" })
            {
                string[] aV = cVl.Split('=');
                string cHod = oSetup.GetString("GALTEDOR", aV[1], aV[0] == "22" ? "3" : "A");
                if (aV[0] != "22")
                {
                    cHod = cHod == "A" ? "1" : "0";
                }
                int nErr = SendCommand(nHan, "setProperty", aV[0] + "\t" + cHod);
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
            return nHan < 1 ? "eKasa nedostupná" : "eKasa vyr.čís.: " + GalteDorGetProperty(nHan, 11)[1];
        }

        // "3" = eKasa zaokruhluje (vlastnost 73)
        public static string TestActiveRound(int nHan)
        {
            return GalteDorGetProperty(nHan, 73)[1];
        }

        // hladiny DPH eKasy do oVRList; lInit aj texty paticky do gTL
        public static void galteDorTLInit(bool lInit)
        {
            int nHan = GalteDorInitPort();
            if (nHan < 1)
            {
                return;
            }
            oVRList.Clear();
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

        // gEKInfo do eKasaLRI<yyyyMM>.LOG v poradi, ktore cita ePrehlady
        public static void GalteDorSaveLRI2Log()
        {
            string cSuma = gEKInfo.SUMA.ToString("F2", CultureInfo.InvariantCulture);
            string cRiadok = string.Join("\t", DTOCW(DateTime.Today), Time(), gEKInfo.IDTRANSAC, cSuma,
                cLastPay == "K" ? "0" : cSuma, cLastPay == "K" ? cSuma : "0", "0", gEKInfo.RECUID, gEKInfo.PKP,
                gEKInfo.OKP, gEKInfo.DATUM, gEKInfo.REGSTATUS.ToString(), gEKInfo.DOKLAD.ToString());
            File.AppendAllText(gWD + "eKasaLRI" + DateTime.Today.ToString("yyyyMM") + ".LOG", cRiadok + Environment.NewLine);
        }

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
            int nHan = GalteDorInitPort();
            if (nHan < 1 || aTl.Count == 0)
            {
                return;
            }
            string[] aR = new string[9];
            for (int i = 0; i < 9; i++)
            {
                aR[i] = i < aTl.Count ? aTl[i].Trim() : "";
            }
            int nRC = SendCommand(nHan, "setTrailerLines", string.Join("\t", aR));
            if (nRC != 0)
            {
                GalteDorErrorBox(nRC, "setTrailerLines");
            }
        }
    }
}
