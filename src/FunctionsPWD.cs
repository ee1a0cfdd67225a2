using System;

namespace eKasaRestV20
{
    // 6. Hesla a licencia (TEMPORARY SKELETON: bodies to be written)
    public static partial class Functions
    {
        public static void InitPWD() { throw new NotImplementedException(); }
        public static string GetPWD(string cUser) { throw new NotImplementedException(); }
        public static string MyDecrypt(string cText) { throw new NotImplementedException(); }
        public static bool CheckLicence(string cDate, string cSerial) { throw new NotImplementedException(); }
    }
}
