using System;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace eKasaRestV20
{
    // 6. Hesla a licencia
    public static partial class Functions
    {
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
                return null;    // bez riadku nesuhlasi ziadne zadane heslo
            }
            return MyDecrypt(dt.Rows[0]["PWD"].ToString().Trim());
        }

        // Ulozi nove heslo zakodovane, prazdne ako NULL (ChangePWD); false ked sa nezmesti do PWDS.PWD alebo chyba SQL
        public static bool SetPWD(string cUser, string cPWD)
        {
            string cKod = MyEncrypt(cPWD);
            if (cKod.Length > 50 || gSQL.ExecuteP("UPDATE PWDS SET PWD=? WHERE USNAME=?", cKod == "" ? null : cKod, cUser) < 1)
            {
                return false;
            }
            if (cUser == "ZLAVY")
            {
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
                aBajty[i] ^= (byte)(cPWDKluc[i % cPWDKluc.Length] + i);
            }
            return aBajty;
        }

        // Licencia plati pre vyrobne cislo eKasy do datumu platnosti podla datumu eKasy (ddMMyyyy);
        // podpis ECDSA P-256, SHA-256 (IEEE P1363, 64 bajtov) nad "vyr.cislo;ddMMyyyy"
        public static bool CheckLicence(string cDate, string cSerial)
        {
            DateTime dDnes, dPlatnost;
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
                    lPodpis = oKluc.VerifyData(Encoding.UTF8.GetBytes(aLic[0] + ";" + aLic[1]), Convert.FromBase64String(aLic[2]), HashAlgorithmName.SHA256);
                }
            }
            catch (FormatException)
            {
                lPodpis = false;
            }
            if (!lPodpis)
            {
                gMessage = "Licencia programu je neplatná (nesprávny podpis).";
                return false;
            }
            if (dPlatnost < dDnes)
            {
                gMessage = "Platnosť licencie programu skončila " + DTOC(dPlatnost) + ".";
                return false;
            }
            return true;
        }
    }
}
