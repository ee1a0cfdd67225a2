namespace System.Data.OleDb { public class OleDbConnection { public string ConnectionString; public void Open(){} public void Close(){} public System.Data.ConnectionState State; public System.Data.DataTable GetOleDbSchemaTable(System.Guid g, object[] r){return null;} }
public class OleDbCommand { public OleDbCommand(string s, OleDbConnection c){} public int ExecuteNonQuery(){return 0;} public OleDbParameterCollection Parameters = new OleDbParameterCollection(); }
public class OleDbParameterCollection { public object AddWithValue(string n, object v){return null;} }
public class OleDbDataAdapter { public OleDbDataAdapter(string s, OleDbConnection c){} public OleDbDataAdapter(OleDbCommand c){} public int Fill(System.Data.DataSet d){return 0;} }
public static class OleDbSchemaGuid { public static readonly System.Guid Tables = System.Guid.Empty; } }
namespace ADOX { public class Catalog { public object Create(string s){return null;} } public class CatalogClass : Catalog {} }
