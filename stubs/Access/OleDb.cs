// Zastupuje databazovy stroj MS Access (ACE OLEDB, System.Data.OleDb) na systemoch inych ako Windows:
// prikazy v SQL Accessu upravi a odovzda SQLite (Microsoft.Data.Sqlite). Obsahuje len to, co vola ACCK.
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection
    {
        public string ConnectionString;
        internal SqliteConnection oSqlite;

        public ConnectionState State
        {
            get { return oSqlite == null ? ConnectionState.Closed : oSqlite.State; }
        }

        public void Open()
        {
            // Only the Data Source value of the connection string is used, and it opens an already
            // existing SQLite file. The provider and all other keys are ignored, unlike
            // OleDbConnection, which requires a Provider.
            oSqlite = AccessSql.Otvor(AccessSql.Subor(ConnectionString), SqliteOpenMode.ReadWrite);
        }

        public void Close()
        {
            if (oSqlite != null)
            {
                oSqlite.Dispose();
                oSqlite = null;
            }
        }

        // Len zoznam tabuliek pouzivatela so stlpcom TABLE_NAME, alebo stlpce tabulky z obmedzenia TABLE_NAME (COLUMN_NAME)
        public DataTable GetOleDbSchemaTable(Guid oSchema, object[] aObmedzenia)
        {
            if (oSchema == OleDbSchemaGuid.Columns)
            {
                // Only aObmedzenia[2] is used and only COLUMN_NAME is returned. OleDb returns full
                // schema rows (catalog, schema, ordinal, type and more) filtered by every
                // restriction.
                OleDbCommand oCmd = new OleDbCommand("SELECT name AS COLUMN_NAME FROM pragma_table_info(?)", this);
                oCmd.Parameters.AddWithValue("?", aObmedzenia[2]);
                return AccessSql.Nacitaj(oCmd);
            }
            // Any Guid other than Columns gives this table list, and the restrictions are ignored.
            // OleDb returns the schema that was asked for.
            return AccessSql.Nacitaj(new OleDbCommand("SELECT name AS TABLE_NAME FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite%'", this));
        }
    }

    public class OleDbParameterCollection
    {
        internal List<object> aHodnoty = new List<object>();

        // Parametre su pozicne: n-ty parameter patri n-temu znaku ?
        public void AddWithValue(string cMeno, object oHodnota)
        {
            aHodnoty.Add(oHodnota);
        }
    }

    public class OleDbCommand
    {
        internal string cText;
        internal OleDbConnection oConn;
        public OleDbParameterCollection Parameters = new OleDbParameterCollection();

        public OleDbCommand(string cSql, OleDbConnection oConnection)
        {
            cText = cSql;
            oConn = oConnection;
        }

        public int ExecuteNonQuery()
        {
            return AccessSql.Vykonaj(this);
        }
    }

    public class OleDbDataAdapter
    {
        private OleDbCommand oCmd;

        public OleDbDataAdapter(string cSql, OleDbConnection oConnection)
        {
            oCmd = new OleDbCommand(cSql, oConnection);
        }

        public OleDbDataAdapter(OleDbCommand oCommand)
        {
            oCmd = oCommand;
        }

        public int Fill(DataSet oData)
        {
            DataTable oTab = AccessSql.Nacitaj(oCmd);
            if (oTab.Columns.Count > 0)
            {
                // A new table named Table is added on every Fill. If the set already holds one,
                // DataTableCollection.Add throws, whereas OleDbDataAdapter fills the existing
                // table.
                oData.Tables.Add(oTab);
            }
            return oTab.Rows.Count;
        }
    }

    // Preklad SQL Accessu do SQLite
    internal static class AccessSql
    {
        // Datum sa uklada ako text v tomto tvare, tak sa porovnava a triedi ako datum
        private const string cFormat = "yyyy-MM-dd HH:mm:ss";
        private const string cGlob = "[0-9][0-9][0-9][0-9]-[0-9][0-9]-[0-9][0-9] [0-9][0-9]:[0-9][0-9]:[0-9][0-9]";
        private const RegexOptions nVolby = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        internal static string Subor(string cConnect)
        {
            return new DbConnectionStringBuilder { ConnectionString = cConnect }["Data Source"].ToString();
        }

        internal static SqliteConnection Otvor(string cSubor, SqliteOpenMode nMode)
        {
            SqliteConnection oConn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = cSubor, Mode = nMode, Pooling = false }.ToString());
            oConn.Open();
            // Text sa porovnava bez ohladu na velke pismena a medzery na konci ('1 ' = '1'), funkcie Accesu
            oConn.CreateCollation("NOCASE", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), CultureInfo.CurrentCulture, CompareOptions.IgnoreCase));
            oConn.CreateFunction("DateValue", (object o) => o == null ? null : Text(Datum(o).Date));
            oConn.CreateFunction("AccDatum", (object o) => o == null ? null : Text(Datum(o)));
            oConn.CreateFunction("cStr", (object o) => o == null ? null : Convert.ToString(o, CultureInfo.CurrentCulture));
            oConn.CreateFunction("Len", (string c) => c == null ? null : (object)c.Length);
            oConn.CreateFunction("Left", (string c, int n) => c == null ? null : c.Substring(0, Math.Min(n, c.Length)));
            return oConn;
        }

        private static string Text(DateTime dDat)
        {
            return dDat.ToString(cFormat, CultureInfo.InvariantCulture);
        }

        // Datum z textu v tvare, ktory Access prijme, alebo z cisla (ako OLE datum)
        internal static DateTime Datum(object oHodnota)
        {
            if (oHodnota is long || oHodnota is double)
            {
                return DateTime.FromOADate(Convert.ToDouble(oHodnota));
            }
            string cDat = Convert.ToString(oHodnota, CultureInfo.InvariantCulture).Trim();
            DateTime dDat;
            if (DateTime.TryParseExact(cDat, new string[] { cFormat, "yyyy-MM-dd", "d.M.yyyy", "d.M.yyyy H:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dDat)
                || DateTime.TryParse(cDat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dDat))
            {
                return dDat;
            }
            throw new FormatException("Nezhoda typov údajov: '" + cDat + "' nie je dátum.");
        }

        // Znaky ? mimo textovych konstant su parametre $p0, $p1, ...
        private static string Parametre(string cSql)
        {
            StringBuilder oSb = new StringBuilder();
            bool lText = false;
            int nPar = 0;
            foreach (char c in cSql)
            {
                if (c == '\'')
                {
                    lText = !lText;
                }
                oSb.Append(c == '?' && !lText ? "$p" + nPar++ : c.ToString());
            }
            return oSb.ToString().Trim();
        }

        private static SqliteCommand Prikaz(OleDbCommand oCmd, string cSql, SqliteTransaction oTr)
        {
            SqliteCommand oPrikaz = oCmd.oConn.oSqlite.CreateCommand();
            oPrikaz.CommandText = cSql;
            oPrikaz.Transaction = oTr;
            List<object> aHodnoty = oCmd.Parameters.aHodnoty;
            for (int i = 0; i < aHodnoty.Count; i++)
            {
                object o = aHodnoty[i];
                // A decimal argument is bound as a double, while OleDb passes it as
                // OleDbType.Decimal.
                oPrikaz.Parameters.AddWithValue("$p" + i, o is DateTime ? Text((DateTime)o) : o is decimal ? Convert.ToDouble(o) : o);
            }
            return oPrikaz;
        }

        // Typy stlpcov z DDL Accessu
        private static string Ddl(string cSql)
        {
            if (Regex.IsMatch(cSql, @"^(CREATE|ALTER)\s+TABLE\b", nVolby))
            {
                cSql = Regex.Replace(cSql, @"\bCOUNTER\s+PRIMARY\s+KEY\b", "INTEGER PRIMARY KEY AUTOINCREMENT", nVolby);
                cSql = Regex.Replace(cSql, @"\b(CHAR|TEXT)\b(\s*\(\s*\d+\s*\))?", "$0 COLLATE NOCASE", nVolby);
            }
            return cSql;
        }

        internal static int Vykonaj(OleDbCommand oCmd)
        {
            string cSql = Parametre(oCmd.cText);
            int nPocet;
            using (SqliteTransaction oTr = oCmd.oConn.oSqlite.BeginTransaction())
            {
                // SELECT ... INTO: nova tabulka so stlpcami a deklarovanymi typmi vyberu
                Match oM = Regex.Match(cSql, @"^SELECT\s+(.+?)\s+INTO\s+(\w+)\s+(FROM\b.*)$", nVolby);
                if (oM.Success)
                {
                    string cSelect = "SELECT " + oM.Groups[1].Value + " " + oM.Groups[3].Value;
                    List<string> aStlpce = new List<string>();
                    using (SqliteDataReader oR = Prikaz(oCmd, cSelect, oTr).ExecuteReader())
                    {
                        for (int i = 0; i < oR.FieldCount; i++)
                        {
                            string cTyp = oR.GetDataTypeName(i);
                            bool lCounter = cTyp == "INTEGER" && !aStlpce.Exists(c => c.EndsWith("PRIMARY KEY"));
                            aStlpce.Add(oR.GetName(i) + " " + (lCounter ? "COUNTER PRIMARY KEY" : cTyp == "INTEGER" ? "INT" : cTyp == "BLOB" ? "" : cTyp));
                        }
                    }
                    Prikaz(oCmd, Ddl("CREATE TABLE " + oM.Groups[2].Value + " (" + string.Join(", ", aStlpce) + ")"), oTr).ExecuteNonQuery();
                    cSql = "INSERT INTO " + oM.Groups[2].Value + " " + cSelect;
                }
                // INSERT INTO t SELECT bez zoznamu stlpcov: Access priradi stlpce podla mien
                oM = Regex.Match(cSql, @"^INSERT\s+INTO\s+(\w+)\s+(SELECT\b.*)$", nVolby);
                if (oM.Success)
                {
                    List<string> aMena = new List<string>();
                    using (SqliteDataReader oR = Prikaz(oCmd, oM.Groups[2].Value, oTr).ExecuteReader())
                    {
                        for (int i = 0; i < oR.FieldCount; i++)
                        {
                            aMena.Add(oR.GetName(i));
                        }
                    }
                    cSql = "INSERT INTO " + oM.Groups[1].Value + " (" + string.Join(",", aMena) + ") " + oM.Groups[2].Value;
                }
                nPocet = Prikaz(oCmd, Ddl(cSql), oTr).ExecuteNonQuery();
                // Text zapisany do stlpca DATE sa ulozi ako datum, inak chyba ako v Accesse
                oM = Regex.Match(cSql, @"^(?:INSERT\s+INTO|UPDATE)\s+(\w+)", nVolby);
                if (oM.Success)
                {
                    string cTab = oM.Groups[1].Value;
                    foreach (DataRow oRow in Nacitaj(new OleDbCommand("SELECT name FROM pragma_table_info('" + cTab + "') WHERE upper(type)='DATE'", oCmd.oConn), oTr).Rows)
                    {
                        string cCol = oRow[0].ToString();
                        Prikaz(oCmd, "UPDATE " + cTab + " SET " + cCol + "=AccDatum(" + cCol + ") WHERE typeof(" + cCol + ") IN ('integer','real') OR (typeof(" + cCol + ")='text' AND " + cCol + " NOT GLOB '" + cGlob + "')", oTr).ExecuteNonQuery();
                    }
                }
                oTr.Commit();
            }
            return nPocet;
        }

        private static Type Typ(string cDekl)
        {
            switch (cDekl.ToUpperInvariant())
            {
                case "DATE": return typeof(DateTime);
                case "FLOAT": case "REAL": return typeof(double);
                case "INT": case "INTEGER": return typeof(int);
                case "BIT": return typeof(bool);
                case "CHAR": case "TEXT": return typeof(string);
            }
            return null;
        }

        // Vysledok vyberu s typmi stlpcov ako z Accesu: DATE -> DateTime, FLOAT -> Double, INT -> Int32, BIT -> Boolean
        internal static DataTable Nacitaj(OleDbCommand oCmd, SqliteTransaction oTr = null)
        {
            DataTable oTab = new DataTable("Table");
            List<object[]> aRiadky = new List<object[]>();
            Type[] aTypy;
            using (SqliteDataReader oR = Prikaz(oCmd, Parametre(oCmd.cText), oTr).ExecuteReader())
            {
                aTypy = new Type[oR.FieldCount];
                for (int i = 0; i < oR.FieldCount; i++)
                {
                    aTypy[i] = Typ(oR.GetDataTypeName(i));
                }
                while (oR.Read())
                {
                    object[] aRiadok = new object[oR.FieldCount];
                    oR.GetValues(aRiadok);
                    aRiadky.Add(aRiadok);
                }
                for (int i = 0; i < oR.FieldCount; i++)
                {
                    // Vyraz bez deklarovaneho typu (napr. SUM nad prazdnou tabulkou): podla prvej hodnoty
                    object oPrva = aRiadky.Select(a => a[i]).FirstOrDefault(o => o != DBNull.Value);
                    aTypy[i] = aTypy[i] ?? (oPrva is long ? typeof(int) : oPrva == null ? typeof(double) : oPrva.GetType());
                    oTab.Columns.Add(oR.GetName(i), aTypy[i]);
                }
            }
            foreach (object[] aRiadok in aRiadky)
            {
                for (int i = 0; i < aRiadok.Length; i++)
                {
                    object o = aRiadok[i];
                    aRiadok[i] = o == DBNull.Value ? o : aTypy[i] == typeof(DateTime) ? Datum(o) : aTypy[i] == typeof(bool) ? Convert.ToInt64(o) != 0 : Convert.ChangeType(o, aTypy[i], CultureInfo.InvariantCulture);
                }
                oTab.Rows.Add(aRiadok);
            }
            return oTab;
        }
    }
}
