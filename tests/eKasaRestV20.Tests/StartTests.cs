/*
 * Runs the start-up steps on a new database. It checks that the ZLAVY password decrypts to empty,
 * reads the date and serial number from the device over handle _nHan, and confirms that an empty
 * licence is refused with a message.
 */
using System.Data;
using eKasaRestV20;
using OBTATRA;
using Xunit;

// The start-up sequence of WPFWindow1 (Window_Loaded, eKasaInit) where it runs without WPF.
public class StartTests
{
    [Fact]
    public void StartOnNewDatabaseReadsPrinterAndRefusesLicence()
    {
        TestDb.Nova();
        Functions.InitGSQL();
        Functions.InitPWD();
        DataTable vDT = Functions.gSQL.MSD("SELECT * FROM PWDS WHERE USNAME='ZLAVY'");
        Assert.Equal("", Functions.MyDecrypt(vDT.Rows[0]["PWD"].ToString().Trim()));

        int lHandle = Functions._nHan = GalteDor.ConnectUSB("COM1");
        Assert.Equal(0, GalteDor.SendCommand(lHandle, "gDT", "4"));
        // The date is the 8 characters from position 2 of the response to gDT.
        string lDate = Functions.GalteDorGetResponse(lHandle).Substring(2, 8);
        Assert.Equal(0, GalteDor.SendCommand(lHandle, "gP", "11"));
        // The serial number is everything from position 3 of the response to gP.
        string lSerialNum = Functions.GalteDorGetResponse(lHandle).Substring(3);
        Assert.Matches("^[0-9]{8}$", lDate);
        Assert.NotEqual("", lSerialNum);

        Functions.gLicencia = "";
        Functions.gMessage = "";
        // gLicencia is empty, so CheckLicence must refuse and fill gMessage.
        Assert.False(Functions.CheckLicence(lDate, lSerialNum));
        Assert.True(Functions.gMessage.Trim().Length > 10);
    }
}
