/*
 * Keeps INI-style settings as rows of section, key and value in an XML DataTable file. The
 * constructor creates an empty file if it is missing, and GetString and WriteString reread the
 * whole file on every call and rewrite it when they add or change a key. Section and key are
 * trimmed and upper-cased before matching. GetString saves a missing key with its default, so
 * reading also fills the file.
 */
using System;
using System.Windows;
using System.Data;
using System.Windows.Controls;


public class GFIniFile
{
	private string cFileName;
	public GFIniFile(string FullFileName)
	{
		// Constructor
		cFileName= FullFileName;
		GFInit();
	}
	/// <summary>
	/// The same schema is used for reading, so ReadXml maps the stored columns; ID is an autonumber
	/// starting at 1.
	/// </summary>
	public DataTable CreateDt()
	{
		DataTable dt;
		dt=new DataTable("MyINI");
		DataColumn cid;
		cid=new DataColumn("ID",typeof(int));
		cid.AutoIncrement=true;
		cid.AutoIncrementSeed=1;
		cid.ReadOnly=true;
		dt.Columns.Add(cid);
		cid=new DataColumn("SEKCIA",typeof(string));
		dt.Columns.Add(cid);
		cid=new DataColumn("NAZOV",typeof(string));
		dt.Columns.Add(cid);
		cid=new DataColumn("OBSAH",typeof(string));
		dt.Columns.Add(cid);
		return dt;
	}
	public void GFInit()
	{if (!System.IO.File.Exists(cFileName))
		{
		DataTable dti;
		dti=CreateDt();
		dti.WriteXml(cFileName);
		}
	}
	public string GetString(string cSekcia,string cNazov,string cHodnota)
	{string cReturn;
		string pSek=cSekcia.Trim().ToUpper();
		string pNaz=cNazov.Trim().ToUpper();
	DataRow[] drArr;
	 DataTable dti;
	 dti=CreateDt();
		dti.Clear();
		dti.ReadXml(cFileName);
		cReturn="";
		// Exactly one match returns its value; a duplicate key shows an error and returns "".
		drArr=dti.Select("SEKCIA='"+pSek+"' and NAZOV='"+pNaz+"'");
		DataTable dtTmp=CreateDt();
		foreach (DataRow dr in drArr) 
		{dtTmp.Rows.Add(dr.ItemArray);}
		// A missing key is appended with the default and saved right away.
		if (dtTmp.Rows.Count==0)
		{
		DataRow drN;
		drN=dti.NewRow();
		drN["SEKCIA"]=pSek;
		drN["NAZOV"]=pNaz;
		drN["OBSAH"]=cHodnota;
		dti.Rows.Add(drN);
		cReturn=cHodnota;
		dti.WriteXml(cFileName);}
		else
			if (dtTmp.Rows.Count==1)
			{
				// Column 3 is OBSAH, the stored value.
				cReturn=drArr[0][3].ToString();
			}
		else
		{MessageBox.Show("Chyba "+pSek+" "+pNaz+","+cHodnota.Trim(),"GetString error..");
		cReturn="";}
		return cReturn;
	}
	public void WriteString(string cSekcia,string cNazov,string cHodnota)
	{
		string pSek=cSekcia.Trim().ToUpper();
		string pNaz=cNazov.Trim().ToUpper();
		DataRow[] drArr;
		DataRow drN;
		int intI;
		DataTable dti;
		dti=CreateDt();
		dti.Clear();
		dti.ReadXml(cFileName);
		drArr=dti.Select("SEKCIA='"+pSek+"' and NAZOV='"+pNaz+"'");
		DataTable dtTmp=CreateDt();
		foreach(DataRow dr in drArr)
		{dtTmp.Rows.Add(dr.ItemArray);}
		if (dtTmp.Rows.Count==0)
		{
		drN=dti.NewRow();
		drN["SEKCIA"]=pSek;
		drN["NAZOV"]=pNaz;
		drN["OBSAH"]=cHodnota;
			dti.Rows.Add(drN);
			GFSaveXML(dti);}
		else
			if (dtTmp.Rows.Count==1)
			{
				// The keys passed here are already upper-cased, matching how rows are stored.
				intI=SeekRowIndex(dti,pSek,pNaz);
				if (intI>=0){
				dti.Rows[intI][3]=cHodnota;
				dti.AcceptChanges();
				GFSaveXML(dti);
				}
			}
		else
		{MessageBox.Show("Chyba "+pSek+" "+pNaz+","+cHodnota.Trim(),"WriteString error...");}
	}
	public void GFSaveXML(DataTable oDt)
	{
		DataTable dtTmp;
		DataRow[] drArr;
		dtTmp=CreateDt();
		// Rows are saved sorted by section, so the keys of one section stay together in the file.
		drArr=oDt.Select("","SEKCIA");
		foreach(DataRow dr in drArr)
		{dtTmp.Rows.Add(dr.ItemArray);}
		dtTmp.WriteXml(cFileName);
	}
	/// <summary>
	/// Index of the first row with exactly this section and key, or -1.
	/// </summary>
	public int SeekRowIndex(DataTable oDt,string cSek,string cNaz)
	{
		int pos;
		int nPocet;
		string cs,cn;
		int nRow=-1;
		nPocet=oDt.Rows.Count;
		for (pos=0;pos<=nPocet-1;pos++)
		{
			DataRow dr =oDt.Rows[pos];
            cs=dr["SEKCIA"].ToString();
            cn=dr["NAZOV"].ToString();
			if (cs==cSek && cn==cNaz)
			{nRow=pos;break;}
		}
		return nRow;
	}
	public static void foo()
	{
	}
	public void bar()
	{
	}
}
