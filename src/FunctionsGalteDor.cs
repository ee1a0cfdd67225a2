using System;
using System.Collections.Generic;
using System.Data;
using OBTATRA;

namespace eKasaRestV20
{
    // 4. eKasa GalteDor (TEMPORARY SKELETON: bodies to be written)
    public static partial class Functions
    {
        public static string gcTP = "";
        public static int gnBR = 0;
        public static int gnLn = 0;
        public static string gcIP = "";
        public static string gcCP = "N";
        public static string gcNP = "N";
        public static int _nHan = 0;
        public static List<GalteDorVR> oVRList = new List<GalteDorVR>();

        public static void GalteDorInit() { throw new NotImplementedException(); }
        public static int GalteDorInitPort() { throw new NotImplementedException(); }
        public static int ConnectUSB(int nPort) { throw new NotImplementedException(); }
        public static void GalteDorDisconnect(int nHan) { throw new NotImplementedException(); }
        public static int SendCommand(int nHan, string cCmd, string cArgs) { throw new NotImplementedException(); }
        public static string GalteDorGetResponse(int nHan) { throw new NotImplementedException(); }
        public static void GalteDorErrorBox(int nRC, string cContext) { throw new NotImplementedException(); }
        public static List<string> GalteDorGetProperty(int nHan, int nId) { throw new NotImplementedException(); }
        public static string GalteDorGetData(int nHan, string cId) { throw new NotImplementedException(); }
        public static GalteDorDataInfo galteDorGetDataInfo(int nHan) { throw new NotImplementedException(); }
        public static int GalteDorLastTStatus(int nHan) { throw new NotImplementedException(); }
        public static GalteDorLRInfo GalteDorLastRecInfo(int nHan) { throw new NotImplementedException(); }
        public static bool eKasaStatusInfo(int nRegStatus) { throw new NotImplementedException(); }
        public static int GalteDorReceipt(DataTable oItems, string cPay) { throw new NotImplementedException(); }
        public static int GalteDorRefund(DataTable oItems, string cOrigUID) { throw new NotImplementedException(); }
        public static int GalteDorRefundIndoice(string cText, decimal nSuma, string cOrigUID) { throw new NotImplementedException(); }
        public static int GalteDorGetInvoiceID() { throw new NotImplementedException(); }
        public static int GalteDorRepair(int nHan) { throw new NotImplementedException(); }
        public static int GalteDorCloseRec(int nHan) { throw new NotImplementedException(); }
        public static int GalteDorResetPrinter(int nHan) { throw new NotImplementedException(); }
        public static int GalteDorPrintDuplicate() { throw new NotImplementedException(); }
        public static int GalteDorXReport() { throw new NotImplementedException(); }
        public static int GalteDorZReport() { throw new NotImplementedException(); }
        public static int GaltedorOpenDrawer(int nDrawer) { throw new NotImplementedException(); }
        public static List<string> GaltedorGetPaymentsList() { throw new NotImplementedException(); }
        public static int GalteDorInitEN(int nHan) { throw new NotImplementedException(); }
        public static string GalteDorNetStatus() { throw new NotImplementedException(); }
        public static string TestActiveRound(int nHan) { throw new NotImplementedException(); }
        public static void galteDorTLInit(bool lInit) { throw new NotImplementedException(); }
        public static void GalteDorSaveLRI2Log() { throw new NotImplementedException(); }
        public static DataTable InitMDUREC() { throw new NotImplementedException(); }
        public static DataTable InitMDUITEMS() { throw new NotImplementedException(); }
        public static void SetTl(List<string> aTl) { throw new NotImplementedException(); }
    }
}
