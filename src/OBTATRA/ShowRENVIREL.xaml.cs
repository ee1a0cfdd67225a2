/*
 * Lets the user pick a year and month, loads that month's MDUREC receipt file into the BREC grid
 * and its MDUITEMS file into oItems, and shows the items of whichever receipt is selected. The
 * selection handler reads oItems, so NacitajItems runs before BREC is given its rows. Choosing a
 * receipt also sets XUID and xPOPIS. PBPR_Click then builds a tab-separated summary in
 * Functions.gMessage, writes XUID to PRENOS.UID, writes the selected items to GalteDorSR.XML under
 * Functions.gWD, and closes the window.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBTATRA
{
	public partial class ShowRENVIREL : Window
	{
		/// <summary>
		/// All item rows of the loaded month. NacitajItems replaces it on each load, and
		/// BREC_SelectionChanged filters it by IDTRANSAC. It is null until a month has been loaded.
		/// </summary>
		protected DataTable oItems;

		/// <summary>
		/// Name of the first item of the selected receipt. PBPR_Click appends it to
		/// Functions.gMessage.
		/// </summary>
		protected string xPOPIS;

		public ShowRENVIREL()
		{
			this.InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			int nMes = DateTime.Today.Month;
			int nRok = DateTime.Today.Year;
			// InitMonth must fill the combos before the indexes are set. The year list starts at
			// 2019, so the index is year - 2019 (2024 gives 5), and the month index is month - 1.
			this.InitMonth();
			this.CBROK.SelectedIndex = nRok - 2019;
			this.CBMES.SelectedIndex = nMes - 1;
			this.xPOPIS = "";
		}

		private void PBOK_Click(object sender, RoutedEventArgs e)
		{
			string cRok = this.CBROK.SelectedValue.ToString().Trim();
			// GetNumMonth turns the displayed month name into a two-digit number such as "03".
			string cMes = this.GetNumMonth(this.CBMES.SelectedValue.ToString());
			// The file name is year plus two-digit month, e.g. MDUREC202403.RENVIREL for March 2024,
			// the same pattern Write2RENVIREL appends to.
			string cPath = Directory.GetCurrentDirectory() + "\\MDUREC" + cRok + cMes + ".RENVIREL";
			// When the month has no file, only a message is shown and the grid keeps its current
			// rows.
			if (!File.Exists(cPath))
			{
				MessageBox.Show("Mesiac " + cMes + " v roku " + cRok + " neobsahuje záznamy.");
			}
			else
			{
				this.NacitajMDUREC(cPath);
			}
		}

		/// <summary>
		/// Builds a fresh table from Functions.InitMDUREC on every call, so the rows of a
		/// previously loaded month are replaced, not added to.
		/// </summary>
		private void NacitajMDUREC(string cPath)
		{
			string cRiadok = "";
			DataTable oRec = Functions.InitMDUREC();
			using (StreamReader oRdr = new StreamReader(cPath))
			{
				// Peek returns -1 at the end of the stream, so the loop reads one receipt per line
				// until the file ends.
				while (oRdr.Peek() > 0)
				{
					DataRow oRi = oRec.NewRow();
					cRiadok = oRdr.ReadLine();
					// Fields are tab-separated, in the order UhradaFa.Save2RENVIREL writes them. A
					// line with too few fields, or an unparsable date or amount, throws and
					// stops the whole load.
					string[] aPole = cRiadok.Split('\t');
					// Field k (counting from 1) is read at aPole[nPole + k - 1], so aPole[nPole -
					// 1] is the first field, DATUM.
					int nPole = ArrayHelper.FirstIndex(aPole);
					oRi["DATUM"] = Convert.ToDateTime(aPole[nPole - 1]);
					oRi["CAS"] = aPole[nPole + 1 - 1];
					oRi["IDTRANSAC"] = aPole[nPole + 2 - 1];
					// Amounts are stored with a dot (item lines may hold a comma) and are
					// parsed with the invariant culture.
					oRi["SUMA"] = Convert.ToDecimal(aPole[nPole + 3 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
					oRi["HOTOVOST"] = Convert.ToDecimal(aPole[nPole + 4 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
					oRi["KREDIT"] = Convert.ToDecimal(aPole[nPole + 5 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
					oRi["SEK"] = Convert.ToDecimal(aPole[nPole + 6 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
					oRi["FISUID"] = aPole[nPole + 7 - 1];
					oRi["PKP"] = aPole[nPole + 8 - 1];
					oRi["FISOKP"] = aPole[nPole + 9 - 1];
					oRi["FISDAT"] = aPole[nPole + 10 - 1];
					oRi["REGSTATUS"] = aPole[nPole + 11 - 1];
					oRi["FISDOK"] = aPole[nPole + 12 - 1];
					oRec.Rows.Add(oRi);
				}
			}
			// Items are loaded before the grid gets its rows, so oItems is ready when BREC
			// selection handling reads it.
			this.NacitajItems();
			this.BREC.ItemsSource = oRec.DefaultView;
		}

		private void NacitajItems()
		{
			string cRok = this.CBROK.SelectedValue.ToString().Trim();
			string cMes = this.GetNumMonth(this.CBMES.SelectedValue.ToString());
			this.oItems = Functions.InitMDUITEMS();
			// If the items file is missing, oItems stays an empty table and receipts show without
			// items.
			string cPath = Directory.GetCurrentDirectory() + "\\MDUITEMS" + cRok + cMes + ".RENVIREL";
			if (File.Exists(cPath))
			{
				using (StreamReader oRdr = new StreamReader(cPath))
				{
					while (oRdr.Peek() > 0)
					{
						DataRow oRi = this.oItems.NewRow();
						string cRiadok = oRdr.ReadLine();
						string[] aPole = cRiadok.Split('\t');
						int nPole = ArrayHelper.FirstIndex(aPole);
						// Fields follow the ITEMS line in Save2RENVIREL: ID, name, price, quantity,
						// tax id, unit, UID, OKP, date, status.
						oRi["IDTRANSAC"] = aPole[nPole - 1];
						oRi["NAZOV"] = aPole[nPole + 1 - 1];
						oRi["PREDAJ"] = Convert.ToDecimal(aPole[nPole + 2 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
						oRi["MNOZ"] = Convert.ToDecimal(aPole[nPole + 3 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
						oRi["DAKO"] = Convert.ToDecimal(aPole[nPole + 4 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
						oRi["MJ"] = aPole[nPole + 5 - 1];
						oRi["FISUID"] = aPole[nPole + 6 - 1];
						oRi["FISOKP"] = aPole[nPole + 7 - 1];
						oRi["FISDAT"] = aPole[nPole + 8 - 1];
						oRi["REGSTATUS"] = aPole[nPole + 9 - 1];
						this.oItems.Rows.Add(oRi);
					}
				}
			}
		}

		/// <summary>
		/// Fills the years 2019 through 2030 and twelve month names. The names must match
		/// GetNumMonth's cases exactly, or the month falls back to "01".
		/// </summary>
		private void InitMonth()
		{
			int nRok = 2019;
			while (nRok <= 2030)
			{
				this.CBROK.Items.Add(nRok.ToString());
				nRok++;
			}
			this.CBMES.Items.Add("Január");
			this.CBMES.Items.Add("Február");
			this.CBMES.Items.Add("Marec");
			this.CBMES.Items.Add("Apríl");
			this.CBMES.Items.Add("Máj");
			this.CBMES.Items.Add("Jun");
			this.CBMES.Items.Add("Jul");
			this.CBMES.Items.Add("August");
			this.CBMES.Items.Add("September");
			this.CBMES.Items.Add("Oktober");
			this.CBMES.Items.Add("November");
			this.CBMES.Items.Add("December");
		}

		/// <summary>
		/// Any name not listed in the switch returns "01".
		/// </summary>
		private string GetNumMonth(string xMonth)
		{
			string cMes = "01";
			switch (xMonth)
			{
			case "Január":
				cMes = "01";
				break;
			case "Február":
				cMes = "02";
				break;
			case "Marec":
				cMes = "03";
				break;
			case "Apríl":
				cMes = "04";
				break;
			case "Máj":
				cMes = "05";
				break;
			case "Jun":
				cMes = "06";
				break;
			case "Jul":
				cMes = "07";
				break;
			case "August":
				cMes = "08";
				break;
			case "September":
				cMes = "09";
				break;
			case "Oktober":
				cMes = "10";
				break;
			case "November":
				cMes = "11";
				break;
			case "December":
				cMes = "12";
				break;
			}
			return cMes;
		}

		private void BREC_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			DataGridTextColumn dataGridTextColumn = new DataGridTextColumn();
			if (e.PropertyType == typeof(DateTime))
			{
				dataGridTextColumn = (DataGridTextColumn)e.Column;
				if (dataGridTextColumn != null)
				{
					dataGridTextColumn.Binding.StringFormat = "{0:dd/MM/yyyy}";
				}
			}
		}

		private void BREC_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Runs only when the grid has rows, since Functions.BXSW reads values from BREC.
			if (this.BREC.Items.Count > 0)
			{
				string cIDTRANSAC = Functions.BXSW(this.BREC, "IDTRANSAC");
				// A FISUID longer than 20 characters is shown in XUID. Otherwise FISDOK, the
				// stored document number, is shown.
				if (Functions.BXSW(this.BREC, "FISUID").Trim().Length > 20)
				{
					this.XUID.Text = Functions.BXSW(this.BREC, "FISUID").Trim();
				}
				else
				{
					this.XUID.Text = Functions.BXSW(this.BREC, "FISDOK").Trim();
				}
				// Apostrophes are doubled so an ID containing one still forms a valid Select
				// filter expression.
				DataRow[] aRows = this.oItems.Select("IDTRANSAC='" + cIDTRANSAC.Replace("'", "''") + "'");
				// With no matching items, BITEMS and xPOPIS are cleared, so nothing of the previous
				// receipt is carried over.
				if (aRows.Length != 0)
				{
					// CopyToDataTable gives BITEMS its own table holding only this receipt's
					// items.
					DataTable oTab = aRows.CopyToDataTable();
					this.xPOPIS = oTab.Rows[0]["NAZOV"].ToString();
					this.BITEMS.ItemsSource = oTab.DefaultView;
				}
				else
				{
					this.xPOPIS = "";
					this.BITEMS.ItemsSource = null;
				}
			}
		}

		private void BITEMS_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
		}

		private void PBPR_Click(object sender, RoutedEventArgs e)
		{
			string cIDTRANSAC = "";
			string xDel = "\t";
			string cPrazdne = "";
			if (this.BREC.Items.Count > 0)
			{
				// gMessage is rebuilt as SUMA, FISUID and xPOPIS only when an ID is present. A tab
				// and an empty field are appended in either case.
				cIDTRANSAC = Functions.BXSW(this.BREC, "IDTRANSAC");
				if (cIDTRANSAC != string.Empty)
				{
					Functions.gMessage = Functions.BXSW(this.BREC, "SUMA") + xDel + Functions.BXSW(this.BREC, "FISUID") + xDel + this.xPOPIS.Trim();
				}
				Functions.gMessage = Functions.gMessage + xDel + cPrazdne;
			}
			else
			{
				// With no receipts loaded, nothing is written and the window stays open.
				return;
			}
			File.WriteAllText(Functions.gWD + "PRENOS.UID", this.XUID.Text.Trim());
			DataView itemsView = this.BITEMS.ItemsSource as DataView;
			// When BITEMS has no DataView source, an empty table is used and the XML step is
			// skipped.
			DataTable oTab = itemsView != null ? itemsView.ToTable() : new DataTable();
			if (oTab.Rows.Count > 0)
			{
				DataTable oRec = this.InitoRec();
				foreach (DataRow row in oTab.Rows)
				{
					DataRow oRi = oRec.NewRow();
					oRi["NAZOV"] = row["NAZOV"].ToString().Trim();
					oRi["MNOZ"] = Convert.ToDecimal(row["MNOZ"]);
					oRi["PREDAJ"] = Convert.ToDecimal(row["PREDAJ"]);
					oRi["DAKO"] = Convert.ToDecimal(row["DAKO"]);
					oRi["MJ"] = row["MJ"].ToString().Trim();
					// SPOLU is quantity times price, rounded to two decimals with Math.Round's
					// default to-even rule. For example, 3 × 1.335 = 4.005 gives 4.00.
					oRi["SPOLU"] = Math.Round(Convert.ToDecimal(row["MNOZ"]) * Convert.ToDecimal(row["PREDAJ"]), 2);
					oRec.Rows.Add(oRi);
				}
				if (File.Exists(Functions.gWD + "GalteDorSR.XML"))
				{
					File.Delete(Functions.gWD + "GalteDorSR.XML");
				}
				oRec.TableName = "ITEMS";
				// WriteXml writes each row as an ITEMS element, because that is the table name.
				oRec.WriteXml(Functions.gWD + "GalteDorSR.XML");
			}
			// The window closes whether or not GalteDorSR.XML was written.
			this.Close();
		}

		/// <summary>
		/// Builds an empty ITEMS table with the same columns as InitoRec in a different order, plus
		/// a string column SPUHR.
		/// </summary>
		public DataTable InitDT()
		{
			DataTable dataTable = new DataTable("ITEMS");
			dataTable.Columns.Add(new DataColumn("NAZOV", typeof(string)));
			dataTable.Columns.Add(new DataColumn("MNOZ", typeof(decimal)));
			dataTable.Columns.Add(new DataColumn("PREDAJ", typeof(decimal)));
			dataTable.Columns.Add(new DataColumn("DAKO", typeof(decimal)));
			dataTable.Columns.Add(new DataColumn("MJ", typeof(string)));
			dataTable.Columns.Add(new DataColumn("SPUHR", typeof(string)));
			dataTable.Columns.Add(new DataColumn("SPOLU", typeof(decimal)));
			return dataTable;
		}

		/// <summary>
		/// Column layout written to GalteDorSR.XML.
		/// </summary>
		private DataTable InitoRec()
		{
			DataTable dataTable = new DataTable("ITEMS");
			dataTable.Columns.Add(new DataColumn("NAZOV", typeof(string)));
			dataTable.Columns.Add(new DataColumn("PREDAJ", typeof(decimal)));
			dataTable.Columns.Add(new DataColumn("MNOZ", typeof(decimal)));
			dataTable.Columns.Add(new DataColumn("DAKO", typeof(decimal)));
			dataTable.Columns.Add(new DataColumn("MJ", typeof(string)));
			dataTable.Columns.Add(new DataColumn("SPOLU", typeof(decimal)));
			return dataTable;
		}
	}
}
