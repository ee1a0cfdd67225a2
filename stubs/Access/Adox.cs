// Zastupuje ADOX (Catalog.Create) databazoveho stroja MS Access (ACE OLEDB) na systemoch inych ako Windows:
// vytvori novu prazdnu databazu SQLite (Microsoft.Data.Sqlite), s ktorou pracuje zastupca System.Data.OleDb.
using System.Data.OleDb;
using System.IO;
using Microsoft.Data.Sqlite;

namespace ADOX
{
    public class Catalog
    {
        public void Create(string cConnect)
        {
            string cSubor = AccessSql.Subor(cConnect);
            if (File.Exists(cSubor))
            {
                throw new IOException("Databáza " + cSubor + " už existuje.");
            }
            AccessSql.Otvor(cSubor, SqliteOpenMode.ReadWriteCreate).Dispose();
        }
    }
}
