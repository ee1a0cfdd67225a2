/*
 * Tests password storage and licence checks in Functions. A password set for ADMIN survives a
 * reload by InitPWD and is not stored as plain text. CheckLicence refuses bad licences and leaves
 * a message.
 */
using System;
using System.Security.Cryptography;
using eKasaRestV20;
using Xunit;

public class PasswordTests
{
    [Fact]
    public void ChangedPasswordIsWhatGetPWDReturns()
    {
        TestDb.Nova();
        Functions.InitPWD();
        Assert.Equal("", Functions.GetPWD("ADMIN"));
        Assert.True(Functions.SetPWD("ADMIN", "4711"));
        // Reloading from PWDS shows that SetPWD saved the value, not only cached it.
        Functions.InitPWD();
        Assert.Equal("4711", Functions.GetPWD("ADMIN"));
        Assert.Equal("", Functions.GetPWD("ZLAVY"));
        // The raw PWD column must not hold the plain password.
        Assert.DoesNotContain("4711", Functions.gSQL.MSD("SELECT PWD FROM PWDS WHERE USNAME='ADMIN'").Rows[0]["PWD"].ToString());
    }

    [Theory]
    [InlineData("", "14122026", "A1")]              // ziadna licencia
    [InlineData("B2;31122099;{sig}", "14122026", "A1")] // licencia inej eKasy
    [InlineData("A1;31122099;{sig}", "14122026", "A1")] // nahodny podpis
    [InlineData("A1;31122099;{sig}", "32132026", "A1")] // zly datum eKasy
    public void LicenceRefused(string cLic, string cDate, string cSerial)
    {
        // The {sig} placeholder becomes 64 random bytes in Base64, so no case carries a genuine
        // signature. The last case also has an impossible date, day 32 of month 13.
        Functions.gLicencia = cLic.Replace("{sig}", Convert.ToBase64String(RandomNumberGenerator.GetBytes(64)));
        Functions.gMessage = "";
        Assert.False(Functions.CheckLicence(cDate, cSerial));
        Assert.True(Functions.gMessage.Length > 10);
    }
}
