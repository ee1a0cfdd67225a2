/*
 * ACCK wraps one OleDb connection to an Access file through the ACE provider. Connect closes any
 * previous connection first, and the query methods return null, -1 or "" instead of throwing,
 * logging the message beside the executable and keeping it in ErrorMessage. ExecuteP and MSDP bind
 * ? placeholders in argument order, while MSQ, MSD and MSX run finished SQL text. ZalTab turns a
 * Struct* description table into CREATE TABLE. acDataTable and acDataRecord give 1-based access
 * and typed reads that return defaults and set LastError.
 */
using System.Data.OleDb;

using System;
using System.IO;
using System.Text;
using System.Data;
using System.Globalization;

using System.Diagnostics;
using System.Windows;

namespace eKasaRestV20
{
// Trieda pre pracu s MS Access
public class ACCK
{
    #region Protected Data Fields

    /// <summary>
    /// The live connection; null after Close.
    /// </summary>
    protected OleDbConnection _oConnection;

    #endregion
    #region Diverse Public
    public OleDbConnection oConn;
    protected bool _lConnected;

    public string ErrorMessage
    {
        get { return _cErrorMessage; }
    }

    /// <summary>
    /// True for any state other than Closed; it is checked live rather than taken from _lConnected.
    /// </summary>
    public bool Connected
    {
        get
        {
            if (_oConnection == null || _oConnection.State == ConnectionState.Closed)
                return (false);
            else
                return true;
        }
    }

    protected string _cErrorMessage;
    /// <summary>
    /// Set only by the bool constructor and false otherwise, so errors go only to the log and debug
    /// output.
    /// </summary>
    protected bool _ShowErrorBox;

    /// <summary>
    /// The last statement, kept for the error log.
    /// </summary>
    protected string _Statement;
    public string _Server;
    public string _Database;
    #endregion


    #region Constructors
    public ACCK()
    {
        _cErrorMessage = "";
        _lConnected = false;
    }

    public ACCK(bool lShowErr)
    {
        _cErrorMessage = "";
        _lConnected = false;
        _ShowErrorBox = lShowErr;
    }

    #endregion
    #region Public Methods

    public bool Connect(string cFilePath)
    {
        string cConnectString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + cFilePath + ";";

        // Any earlier connection is closed first, so one ACCK holds one file at a time.
        this.Close();

        try
        {
            _oConnection = new OleDbConnection();
            _oConnection.ConnectionString = cConnectString;
            _oConnection.Open();
            _lConnected = this.Connected;
        }
        catch (Exception ex)
        {
            // A failed open returns false and leaves the message in ErrorMessage.
            _lConnected = false;
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage);
        }
        return (_lConnected);
    }

    // Metoda Execute vracia integer
    public int Execute(string cSQLCommand)
    {

        // Returns the number of affected rows, or -1 both on error and when not connected.
        int nRetVal = -1;           // -1 znamena error

        _cErrorMessage = "";
        _Statement = cSQLCommand;

        try
        {
            if (this.Connected)
            {
                OleDbCommand oCmd = new OleDbCommand(cSQLCommand, _oConnection);
                nRetVal = oCmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            nRetVal = -1;           // -1 znamena error
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage + "  " + _Statement);
        }

        return (nRetVal);
    }


    // Prikaz s parametrami: hodnoty za znaky ? v poradi aParams
    public int ExecuteP(string cSQLCommand, params object[] aParams)
    {
        int nRetVal = -1;
        _cErrorMessage = "";
        _Statement = cSQLCommand;
        try
        {
            if (this.Connected)
            {
                // The command is built by _CommandP, so each ? takes the next argument.
                nRetVal = _CommandP(cSQLCommand, aParams).ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            nRetVal = -1;
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage + "  " + _Statement);
        }
        return (nRetVal);
    }

    /// <summary>
    /// Returns the first result table, or null when not connected or when the query fails.
    /// </summary>
    public DataTable MSDP(string cSelect, params object[] aParams)
    {
        DataTable oDataTable = null;
        try
        {
            if (this.Connected)
            {
                DataSet oData = new DataSet();
                new OleDbDataAdapter(_CommandP(cSelect, aParams)).Fill(oData);
                oDataTable = oData.Tables[0];
            }
        }
        catch (Exception ex)
        {
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage);
        }
        return oDataTable;
    }

    protected OleDbCommand _CommandP(string cSQLCommand, object[] aParams)
    {
        OleDbCommand oCmd = new OleDbCommand(cSQLCommand, _oConnection);
        foreach (object oPar in aParams)
        {
            // OleDb binds by position, not by name, so the argument order must follow the ? order;
            // null is sent as DBNull.
            oCmd.Parameters.AddWithValue("?", oPar ?? DBNull.Value);
        }
        return oCmd;
    }

    public int MSQ(string xStm)
    {
        return this.Execute(xStm);
    }

    public DataTable MSX(string xStm)
    {
        DataTable dt;

        dt = null;

        string cSel = xStm.ToUpper();
        // Statements that start with SELECT and contain no INTO anywhere in the text return a
        // table; anything else runs as a command and returns null. The text needs at least six
        // characters.
        if (cSel.Substring(0, 6) == "SELECT" && cSel.IndexOf("INTO") < 0)
        {
            dt = this.MSD(xStm);
        }
        else
        {
            this.MSQ(xStm);
        }
        return dt;
    }
    /// <summary>
    /// Same query as MSD, with the result wrapped in an acDataTable.
    /// </summary>
    public acDataTable GetDataTable(string cSelect)
    {
        DataSet oData;
        DataTable oDataTable;
        OleDbDataAdapter oAdapter;
        acDataTable oResult = null;
        try
        {
            if (this.Connected)
            {
                oAdapter = new OleDbDataAdapter(cSelect, _oConnection);
                oData = new DataSet();
                oAdapter.Fill(oData);
                oDataTable = oData.Tables[0];
                oData = null;
                oResult = new acDataTable(oDataTable);
            }
        }
        catch (Exception ex)
        {
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage);
        }

        return oResult;
    }
    public acDataTable acMSD(string xStm)
    {
        return this.GetDataTable(xStm);
    }
    /// <summary>
    /// Callers must test for null, which comes back when not connected or when the query fails.
    /// </summary>
    public DataTable MSD(string cSelect)
    {
        DataSet oData;
        DataTable oDataTable;
        OleDbDataAdapter oAdapter;
        oDataTable = null;
        try
        {
            if (this.Connected)
            {
                oAdapter = new OleDbDataAdapter(cSelect, _oConnection);
                oData = new DataSet();
                oAdapter.Fill(oData);
                oDataTable = oData.Tables[0];
                oData = null;
            }
        }
        catch (Exception ex)
        {
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage);
        }

        return oDataTable;
    }

    /// <summary>
    /// Builds delimited text. The header names are joined with ";", and each value is wrapped in
    /// the two characters backslash and quote. Records end in the four characters \r\n, not in a
    /// real line break, so columns A and B with the row 1, x give A;B\r\n\"1\";\"x\"\r\n.
    /// </summary>
    public string GetData(string cSelect)
    {
        DataSet oData;
        DataTable oDataTable;
        OleDbDataAdapter oAdapter;
        string cResult = "";
        StringBuilder stringBuilder;
        string cColumSepa, cTextSepa, cEndRecord;
        int cols;
        int i;
        string cValue;

        cColumSepa = ";";
        cTextSepa = "\\\"";
        cEndRecord = "\\r\\n";
        try
        {
            if (this.Connected)
            {
                oAdapter = new OleDbDataAdapter(cSelect, _oConnection);
                oData = new DataSet();
                oAdapter.Fill(oData);
                oDataTable = oData.Tables[0];
                oData = null;

                stringBuilder = new StringBuilder();

                cols = oDataTable.Columns.Count;
                i = 0;
                foreach (DataColumn item in oDataTable.Columns)
                {
                    i++;
                    if (i == cols)
                        stringBuilder.Append(item.ColumnName + cEndRecord);
                    else
                        stringBuilder.Append(item.ColumnName + cColumSepa);
                }
                // From here on, cols is the index of the last column.
                cols--;
                foreach (DataRow row in oDataTable.Rows)
                {
                    i = 0;
                    while (i <= cols)
                    {
                        cValue = row[i].ToString();
                        if (!cValue.Contains(cTextSepa))
                            cValue = cTextSepa + cValue + cTextSepa;
                        else
                        {
                            // Any backslash-quote already in a value gets two more backslashes in
                            // front.
                            cValue = cTextSepa + cValue.Replace(cTextSepa, "\\\\" + cTextSepa) + cTextSepa;
                        }
                        if (cValue.Contains(cEndRecord) && !string.IsNullOrEmpty(cValue) && cValue.Length > 2)
                            cValue = cValue.Replace(cEndRecord, "\\\\n");
                        if (i == cols)
                            stringBuilder.Append(cValue + cEndRecord);
                        else
                            stringBuilder.Append(cValue + cColumSepa);
                        i++;
                    }
                }
                cResult = stringBuilder.ToString();
                stringBuilder = null;
            }

        }
        catch (Exception ex)
        {
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage);
        }

        return cResult;
    }

    public DataTable GetTables()
    {
        DataTable dt;
        // Restricting the type to TABLE leaves out views and system tables.
        var restrictions = new Object[4] { null, null, null, "TABLE" };
        if (_oConnection == null)
            this.Connect(Functions.gMDBFullNaz);
        dt = _oConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions);
        return dt;
    }

    public bool IsTable(string cTable)
    {
        bool lRetVal;
        DataTable dt;
        DataRow[] oRow;

        lRetVal = false;
        dt = this.GetTables();
        // DataTable.Select compares case-insensitively by default, so "ucty" also finds UCTY.
        oRow = dt.Select("TABLE_NAME='" + cTable + "'");
        if (oRow.Length > 0)
        {
            lRetVal = true;
        }
        return lRetVal;
    }

    public bool IsColumn(string cTable, string cColumn)
    {
        bool lRetVal;
        DataTable dt;

        lRetVal = false;
        // Needs an open connection; it lists only the columns of the named table.
        dt = _oConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new Object[4] { null, null, cTable, null });
        if (dt.Select("COLUMN_NAME='" + cColumn + "'").Length > 0)
        {
            lRetVal = true;
        }
        return lRetVal;
    }

    public bool Close()
    {
        // Can be called when already closed, and always returns true.
        if (_oConnection != null)
        {
            if (_oConnection.State != ConnectionState.Closed)
                _oConnection.Close();
            _oConnection = null;
            _lConnected = false;
        }
        return true;
    }




    public void ZalTab(string cNazTab, DataTable aStru, bool lAutoIncrement)
    {
        string cSql;
        int nPocetID;
        string cField;
        string cTyp;
        string cTmp;

        cSql = "";
        cTyp = "";
        nPocetID = 0;
        foreach (DataRow dr in aStru.Rows)
        {
            cField = dr["NAZOV"].ToString().Trim();
            // A field named TEXT is renamed TEXT_, because TEXT is also a column type word in this
            // SQL.
            if (cField == "TEXT")
            {
                cField = "TEXT_";
            }
            cTmp = "";
            // The first N column with 0 decimals becomes COUNTER PRIMARY KEY, or INT without
            // autoincrement. Later N columns become INT with 0 decimals and FLOAT with decimals,
            // where the length is ignored.
            if (nPocetID == 0 && dr["TYP"].ToString().Trim() == "N" && Convert.ToInt16(dr["DEC"]) == 0)
            {
                nPocetID++;
                if (lAutoIncrement)
                {
                    cTyp = "COUNTER PRIMARY KEY";
                }
                else
                {
                    cTyp = "INT";
                }
            }
            else
                if (dr["TYP"].ToString().Trim() == "C")
            {
                cTmp = dr["LEN"].ToString().Trim();
                cTyp = "CHAR(" + cTmp + ")";
            }
            else
                    if (dr["TYP"].ToString().Trim() == "N")
            {
                if (Convert.ToInt16(dr["DEC"]) > 0)
                {
                    cTyp = "FLOAT";
                    cTmp = dr["LEN"].ToString().Trim();
                }
                else
                {
                    cTyp = "INT";
                }
            }
            else
                        if (dr["TYP"].ToString().Trim() == "L")
            { cTyp = "BIT"; }
            else
                            if (dr["TYP"].ToString().Trim() == "D")
            { cTyp = "DATE"; }
            else
                                if (dr["TYP"].ToString().Trim() == "M")
            { cTyp = "TEXT"; }
            // The definitions are joined with ", ". StructPredaj gives "create table ... (ID
            // COUNTER PRIMARY KEY, DATUM DATE, CAS CHAR(8), ...)". A type letter not listed keeps
            // the type of the previous column.
            if (cSql.Trim().Length == 0)
            {
                cSql = cField + " " + cTyp;
            }
            else
            {
                cSql = cSql + ", " + cField + " " + cTyp;
            }
        }

        cSql = "create table " + cNazTab + " (" + cSql + ")";
        // The result is not checked; a failure appears only in the log.
        this.MSQ(cSql);


    }

    public bool SetCultureInfo(string cCultureInfo)
    {
        bool lTmp = true;
        try
        {
            // Applies to threads that have not set their own culture. An unknown culture name
            // returns false.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture =
                  new System.Globalization.CultureInfo(cCultureInfo);
        }
        catch (Exception ex)
        {
            _cErrorMessage = ex.Message;
            _LogError(_cErrorMessage);
            lTmp = false;
        }
        return lTmp;
    }

    public string GetCultureInfo()
    {
        // Falls back to the current thread's culture when no default is set.
        return (System.Globalization.CultureInfo.DefaultThreadCurrentCulture ?? System.Globalization.CultureInfo.CurrentCulture).Name;
    }
    #endregion

    #region Protected Methods

    protected void _LogError(string cErrorText)
    {
        // The time is followed directly by the text, without a separator.
        string cLine = "Error: " + DateTime.Now.ToString() + cErrorText;
        // The log file is the path of the executing assembly with ".log" added.
        string cLogFile = System.Reflection.Assembly.GetExecutingAssembly().Location + ".log";
        try
        {
            File.AppendAllText(cLogFile, cLine + "\r\n");
        }
        catch (Exception)
        {
            // Chyba zapisu logu (napr. priecinok bez prava zapisu) nesmie zrusit osetrenie chyby
        }
        Debug.WriteLine(cErrorText);
        if (_ShowErrorBox)
        {
            MessageBox.Show(cErrorText);
        }
    }
    #endregion
}
// ACCK otvoreny na inom .MDB subore (import osobnych uctov)
public class MDBServer : ACCK
{
    /// <summary>
    /// A failed open leaves the object unconnected with ErrorMessage set, so callers check
    /// Connected.
    /// </summary>
    public MDBServer(string cFilePath)
    {
        this.Connect(cFilePath);
    }
}
public class acDataTable
{
    protected DataTable _oDataTable;
    protected string _cLastError;

    public int NumRows
    {
        // Gives 0 instead of throwing when no table is held.
        get
        {
            int nResult = 0;
            try
            {
                nResult = _oDataTable.Rows.Count;

            }
            catch (Exception ex)
            {
                _cLastError = ex.Message;
            }

            return nResult;
        }

    }

    public int NumCols
    {
        get
        {
            int nResult = 0;
            try
            {
                nResult = _oDataTable.Columns.Count;

            }
            catch (Exception ex)
            {
                _cLastError = ex.Message;
            }

            return nResult;
        }
    }
    public string LastError
    {
        get { return _cLastError; }
    }

    public acDataTable(DataTable oDataTable)
    {
        _oDataTable = oDataTable;
    }

    public acDataRecord GetRow(int nRow)
    {
        acDataRecord oResult = null;
        _cLastError = "";
        try
        {
            // Rows are numbered from 1: GetRow(1) is the first row, and any number outside 1 to
            // NumRows gives null.
            if (nRow > 0 && nRow <= _oDataTable.Rows.Count)
            {
                oResult = new acDataRecord(_oDataTable.Rows[nRow - 1]);
            }
        }
        catch (Exception ex)
        {
            _cLastError = nRow.ToString() + ":" + ex.Message;
        }
        return oResult;
    }
    public string GetColumnName(int nCol)
    {
        string cResult = "";
        _cLastError = "";
        try
        {
            if (nCol > 0 && nCol <= _oDataTable.Columns.Count)
            {
                cResult = _oDataTable.Columns[nCol - 1].ColumnName;

            }
        }
        catch (Exception ex)
        {
            _cLastError = nCol.ToString() + ":" + ex.Message;
        }
        return cResult;
    }
    public string GetColumnType(int nCol)
    {
        string cResult = "";
        _cLastError = "";
        try
        {
            if (nCol > 0 && nCol <= _oDataTable.Columns.Count)
            {
                cResult = _oDataTable.Columns[nCol - 1].DataType.ToString();
                // "System.Decimal" becomes "Decimal".
                if (cResult.StartsWith("System."))
                {
                    cResult = cResult.Substring("System.".Length);
                }
            }
        }
        catch (Exception ex)
        {
            _cLastError = nCol.ToString() + ":" + ex.Message;
        }
        return cResult;
    }
}

public class acDataRecord
{
    protected DataRow _oDataRow;
    protected string _cLastError;

    public string LastError
    {
        get { return _cLastError; }
    }

    public acDataRecord(DataRow oDataRow)
    {
        _oDataRow = oDataRow;
    }

    public string GetString(string cFieldName)
    {
        String cResult = "";
        _cLastError = "";
        try
        {
            object oField = _oDataRow[cFieldName];
            if (oField is string)
            {
                cResult = (string)oField;
            }
            else
            {
                // DBNull gives "" through ToString. An unknown field gives "" with LastError set.
                cResult = oField.ToString();
            }
        }
        catch (Exception ex)
        {
            _cLastError = cFieldName + ":" + ex.Message;
        }
        return cResult;
    }

    public DateTime? GetDate(string cFieldName)
    {
        DateTime? dResult = null;
        _cLastError = "";
        try
        {
            object oField = _oDataRow[cFieldName];
            // A boxed DateTime is returned as is, and a string is parsed under the current
            // culture. DBNull, other types and unparsable text give null.
            if (oField is DateTime)
            {
                dResult = (DateTime)oField;
            }
            else if (oField is DateTime?)
            {
                dResult = (DateTime?)oField;
            }
            else
            {
                if (oField == null)
                {
                    dResult = null;
                }
                else if (oField is string)
                {
                    string cField = (string)oField;
                    try
                    {
                        dResult = Convert.ToDateTime(cField);
                    }
                    catch
                    {
                        dResult = null;
                    }
                }
                else
                    dResult = null;
            }
        }
        catch (Exception ex)
        {
            _cLastError = cFieldName + ":" + ex.Message;
        }
        return dResult;
    }

    public int GetInt(string cFieldName)
    {
        int nResult = 0;
        _cLastError = "";
        try
        {
            object oField = _oDataRow[cFieldName];
            if (oField is string)
            {
                try
                {
                    // A string goes through Convert.ToInt64 and is then cast to int, so "1.5"
                    // fails and gives 0 with LastError set. Other values go through
                    // Convert.ToInt32, which rounds half to even, so 2.5 gives 2. DBNull gives 0
                    // with LastError set.
                    nResult = (int)Convert.ToInt64(oField);
                }
                catch (Exception ex)
                {
                    _cLastError = cFieldName + ":" + ex.Message;
                }
            }
            else
            {
                nResult = oField is int ? ((int)oField) : Convert.ToInt32(oField);
            }

        }
        catch (Exception ex)
        {
            _cLastError = cFieldName + ":" + ex.Message;
        }
        return nResult;
    }

    public bool GetLogic(string cFieldName)
    {
        bool lResult = false;
        _cLastError = "";
        try
        {
            object oField = _oDataRow[cFieldName];
            // Convert.ToBoolean accepts only "True" or "False" as text. DBNull and other text give
            // false with LastError set.
            lResult = oField is bool ? ((bool)oField) : Convert.ToBoolean(oField);
        }
        catch (Exception ex)
        {
            _cLastError = cFieldName + ":" + ex.Message;
        }
        return lResult;
    }

    public double GetReal8(string cFieldName)
    {
        double nResult = 0.0;
        _cLastError = "";
        try
        {
            object oField = _oDataRow[cFieldName];
            if (oField is string)
            {
                try
                {
                    // Strings are parsed through decimal under the current culture before being
                    // converted to double.
                    nResult = (double)Convert.ToDecimal(oField);
                }
                catch (Exception ex)
                {
                    _cLastError = cFieldName + ":" + ex.Message;
                }
            }
            else
            {
                nResult = oField is double ? ((double)oField) : Convert.ToDouble(oField);
            }
        }
        catch (Exception ex)
        {
            _cLastError = cFieldName + ":" + ex.Message;
        }
        return nResult;
    }

    public decimal GetDecimal(string cFieldName)
    {
        decimal nResult = 0;
        _cLastError = "";
        try
        {
            object oField = _oDataRow[cFieldName];
            if (oField is string)
            {
                // Text that cannot be parsed gives 0 without setting LastError.
                decimal.TryParse((string)oField, out nResult);
            }
            else
            {
                if (oField is decimal)
                {
                    nResult = (decimal)oField;
                }
                else
                {
                    nResult = Convert.ToDecimal(oField);
                }
            }

        }
        catch (Exception ex)
        {
            _cLastError = cFieldName + ":" + ex.Message;
        }
        return nResult;
    }

    public byte[] GetBinary(string cFieldName)
    {
        byte[] arrResult = null;
        return arrResult;
    }
}
}
