using System;
using System.IO;
using Xunit;
using eKasaRestV20;

// The tests share Functions' static state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A new empty database in its own temporary working folder, connected as gSQL.
public static class TestDb
{
    private static string cLast;

    public static string Nova()
    {
        string cDir = Path.Combine(Path.GetTempPath(), "ekasatest_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(cDir);
        Functions.gWD = cDir + Path.DirectorySeparatorChar;
        Functions.gMDBFullNaz = Functions.gWD + "EKASAREST.MDB";
        Functions.gRok = DateTime.Today.Year.ToString();
        Functions.gCPC = "01";
        new ADOX.Catalog().Create("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Functions.gMDBFullNaz + ";");
        Functions.InitAccgSQL();
        if (cLast != null)
        {
            Directory.Delete(cLast, true);    // the previous test's folder, its database now closed
        }
        cLast = cDir;
        return cDir;
    }
}
