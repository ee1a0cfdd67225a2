using System;
using System.Collections.Generic;
using System.Data;

namespace eKasaRestV20
{
    // 5. Objednavky, ucty a tlac (TEMPORARY SKELETON: bodies to be written)
    public static partial class Functions
    {
        public static DataTable gListTl;

        public static void PripravUcet(string cTab) { throw new NotImplementedException(); }
        public static DataTable PripravUcetNP(string cTab) { throw new NotImplementedException(); }
        public static void UlozPUA(string cStol) { throw new NotImplementedException(); }
        public static void UlozPredajArchiv(string cStol, decimal nZlava, string cTyp, string cIdTransac, string cBarCode) { throw new NotImplementedException(); }
        public static void UlozPredajArchiv100P(string cStol, decimal nZlava, string cTyp, string cIdTransac, string cBarCode) { throw new NotImplementedException(); }
        public static void Zlava100p() { throw new NotImplementedException(); }
        public static void VypZlavaPUCET(decimal nZlava) { throw new NotImplementedException(); }
        public static List<string> SetZlava2Tl(decimal nSuma, decimal nZlava) { throw new NotImplementedException(); }
        public static void Uloz2OsUc(string cStol) { throw new NotImplementedException(); }
        public static string PDBUcetTl(DataTable oRows, string cDat, string cCas) { throw new NotImplementedException(); }
        public static List<string> InitgTlPDB() { throw new NotImplementedException(); }
        public static void PrintQRC(string cData, string cOKP, string cDatCas) { throw new NotImplementedException(); }
        public static void InitESCPOS() { throw new NotImplementedException(); }
        public static bool TestTlTsk() { throw new NotImplementedException(); }
        public static void TlacObjAll(DataTable oRows, string cTitle) { throw new NotImplementedException(); }
        public static DataTable InitTLOBJ() { throw new NotImplementedException(); }
        public static bool SpracujObjed(DataTable oOrder, string cTab, bool lTlac) { throw new NotImplementedException(); }
    }
}
