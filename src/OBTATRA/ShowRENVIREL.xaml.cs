using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace OBTATRA
{
	public partial class ShowRENVIREL : Window
	{
		protected DataTable oItems;

		protected string xPOPIS;

		public ShowRENVIREL()
		{
			this.InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			int nMes = DateTime.Today.Month;
			int rok = DateTime.Today.Year;
			this.InitMonth();
			// InitMonth must run first because it fills both lists. Year 2019 is index 0, so 2024
			// selects index 5, and a month index is month − 1.
			this.CBROK.SelectedIndex = rok - 2019;
			this.CBMES.SelectedIndex = nMes - 1;
			this.xPOPIS = "";
		}

		private void PBOK_Click(object sender, RoutedEventArgs e)
		{
			string cRok = this.CBROK.SelectedValue.ToString().Trim();
			string cMes = this.GetNumMonth(this.CBMES.SelectedValue.ToString());
			// The file name is year plus two-digit month, e.g. MDUREC202403.RENVIREL for March 2024,
			// the same pattern Write2RENVIREL appends to.
			string cPath = Directory.GetCurrentDirectory() + "\\MDUREC" + cRok + cMes + ".RENVIREL";
			if (!File.Exists(cPath))
			{
				MessageBox.Show("Mesiac " + cMes + " v roku " + cRok + " neobsahuje záznamy.");
			}
			else
			{
				this.NacitajMDUREC(cPath);
			}
		}

		private void NacitajMDUREC(string cPath)
		{
			string text = "";
			checked
			{
				DataTable dataTable = Functions.InitMDUREC();
				using (StreamReader cFile = new StreamReader(cPath))
				{
					// Peek returns −1 at end of file, which ends the loop.
					while (cFile.Peek() > 0)
					{
						DataRow dataRow = dataTable.NewRow();
						text = cFile.ReadLine();
						// Fields are tab-separated, in the order UhradaFa.Save2RENVIREL writes them. A
						// line with too few fields, or an unparsable date or amount, throws and
						// stops the whole load.
						string[] array = text.Split('\t');
						int num = ArrayHelper.FirstIndex(array);
						dataRow["DATUM"] = Convert.ToDateTime(array[num - 1]);
						dataRow["CAS"] = array[num + 1 - 1];
						dataRow["IDTRANSAC"] = array[num + 2 - 1];
						// Amounts are stored with a dot (item lines may hold a comma) and are
						// parsed with the invariant culture.
						dataRow["SUMA"] = Convert.ToDecimal(array[num + 3 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
						dataRow["HOTOVOST"] = Convert.ToDecimal(array[num + 4 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
						dataRow["KREDIT"] = Convert.ToDecimal(array[num + 5 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
						dataRow["SEK"] = Convert.ToDecimal(array[num + 6 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
						dataRow["FISUID"] = array[num + 7 - 1];
						dataRow["PKP"] = array[num + 8 - 1];
						dataRow["FISOKP"] = array[num + 9 - 1];
						dataRow["FISDAT"] = array[num + 10 - 1];
						dataRow["REGSTATUS"] = array[num + 11 - 1];
						dataRow["FISDOK"] = array[num + 12 - 1];
						dataTable.Rows.Add(dataRow);
					}
				}
				// oItems is refilled before the grid is rebound because BREC_SelectionChanged
				// reads it on every selection.
				this.NacitajItems();
				this.BREC.ItemsSource = dataTable.DefaultView;
			}
		}

		private void NacitajItems()
		{
			string cRok = this.CBROK.SelectedValue.ToString().Trim();
			string cMes = this.GetNumMonth(this.CBMES.SelectedValue.ToString());
			this.oItems = Functions.InitMDUITEMS();
			string cPath = Directory.GetCurrentDirectory() + "\\MDUITEMS" + cRok + cMes + ".RENVIREL";
			// Without an items file, oItems stays empty rather than null, so selecting a receipt
			// shows no items.
			if (File.Exists(cPath))
			{
				using (StreamReader streamReader = new StreamReader(Directory.GetCurrentDirectory() + "\\MDUITEMS" + cRok + cMes + ".RENVIREL"))
				{
					checked
					{
						while (streamReader.Peek() > 0)
						{
							DataRow dataRow = this.oItems.NewRow();
							string text3 = streamReader.ReadLine();
							string[] array = text3.Split('\t');
							int num = ArrayHelper.FirstIndex(array);
							// Fields follow the ITEMS line in Save2RENVIREL: ID, name, price, quantity,
							// tax id, unit, UID, OKP, date, status.
							dataRow["IDTRANSAC"] = array[num - 1];
							dataRow["NAZOV"] = array[num + 1 - 1];
							dataRow["PREDAJ"] = Convert.ToDecimal(array[num + 2 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
							dataRow["MNOZ"] = Convert.ToDecimal(array[num + 3 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
							dataRow["DAKO"] = Convert.ToDecimal(array[num + 4 - 1].Replace(",", "."), CultureInfo.InvariantCulture);
							dataRow["MJ"] = array[num + 5 - 1];
							dataRow["FISUID"] = array[num + 6 - 1];
							dataRow["FISOKP"] = array[num + 7 - 1];
							dataRow["FISDAT"] = array[num + 8 - 1];
							dataRow["REGSTATUS"] = array[num + 9 - 1];
							this.oItems.Rows.Add(dataRow);
						}
					}
				}
			}
		}

		/// <summary>
		/// Lists years 2019 to 2030. The month names must match GetNumMonth's cases exactly.
		/// </summary>
		private void InitMonth()
		{
			int num = 2019;
			while (num <= 2030)
			{
				this.CBROK.Items.Add(num.ToString());
				num++;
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

		private string GetNumMonth(string xMonth)
		{
			// Any name not listed falls back to "01".
			string result = "01";
			switch (xMonth)
			{
			case "Január":
				result = "01";
				break;
			case "Február":
				result = "02";
				break;
			case "Marec":
				result = "03";
				break;
			case "Apríl":
				result = "04";
				break;
			case "Máj":
				result = "05";
				break;
			case "Jun":
				result = "06";
				break;
			case "Jul":
				result = "07";
				break;
			case "August":
				result = "08";
				break;
			case "September":
				result = "09";
				break;
			case "Oktober":
				result = "10";
				break;
			case "November":
				result = "11";
				break;
			case "December":
				result = "12";
				break;
			}
			return result;
		}

		private void BREC_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			DataGridTextColumn dataGridTextColumn = new DataGridTextColumn();
			if (e.PropertyType == typeof(DateTime))
			{
				dataGridTextColumn = (DataGridTextColumn)e.Column;
				if (dataGridTextColumn != null)
				{
					// "/" is the culture's date separator, so 15 March 2024 shows as 15.03.2024
					// under a dot-separated culture.
					dataGridTextColumn.Binding.StringFormat = "{0:dd/MM/yyyy}";
				}
			}
		}

		/// <summary>
		/// Both grids use this handler, but it always reads the selected BREC row. Clicking in
		/// BITEMS reruns the lookup for the current receipt.
		/// </summary>
		private void BREC_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.BREC.Items.Count > 0)
			{
				string text = Functions.BXSW(this.BREC, "IDTRANSAC");
				// A FISUID longer than 20 characters is shown. Otherwise the document number
				// FISDOK is shown.
				if (Functions.BXSW(this.BREC, "FISUID").Trim().Length > 20)
				{
					this.XUID.Text = Functions.BXSW(this.BREC, "FISUID").Trim();
				}
				else
				{
					this.XUID.Text = Functions.BXSW(this.BREC, "FISDOK").Trim();
				}
				// Quotes are doubled so an ID containing ' still forms a valid filter expression.
				DataRow[] array = this.oItems.Select("IDTRANSAC='" + text.Replace("'", "''") + "'");
				// With no matching items, BITEMS and xPOPIS are cleared, so nothing of the previous
				// receipt is carried over.
				if (array.Length != 0)
				{
					DataTable dataTable = array.CopyToDataTable();
					this.xPOPIS = dataTable.Rows[0]["NAZOV"].ToString();
					this.BITEMS.ItemsSource = dataTable.DefaultView;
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
			string text = "";
			string xDel = "\t";
			string text2 = "";
			if (this.BREC.Items.Count > 0)
			{
				text = Functions.BXSW(this.BREC, "IDTRANSAC");
				if (text != string.Empty)
				{
					// gMessage is SUMA, FISUID and the first item's name, tab-separated, plus a
					// trailing tab and an always-empty field.
					Functions.gMessage = Functions.BXSW(this.BREC, "SUMA") + xDel + Functions.BXSW(this.BREC, "FISUID") + xDel + this.xPOPIS.Trim();
				}
				Functions.gMessage = Functions.gMessage + xDel + text2;
			}
			else
			{
				return;
			}
			// PRENOS.UID is overwritten even when the receipt has no items.
			File.WriteAllText(Functions.gWD + "PRENOS.UID", this.XUID.Text.Trim());
			DataView itemsView = this.BITEMS.ItemsSource as DataView;
			// Before any receipt is chosen, BITEMS has no source, so an empty table skips the XML
			// export.
			DataTable dataTable = itemsView != null ? itemsView.ToTable() : new DataTable();
			checked
			{
				if (dataTable.Rows.Count > 0)
				{
					DataTable dataTable2 = this.InitoRec();
					foreach (DataRow row in dataTable.Rows)
					{
						DataRow dataRow = dataTable2.NewRow();
						dataRow["NAZOV"] = row["NAZOV"].ToString().Trim();
						dataRow["MNOZ"] = Convert.ToDecimal(row["MNOZ"]);
						dataRow["PREDAJ"] = Convert.ToDecimal(row["PREDAJ"]);
						dataRow["DAKO"] = Convert.ToDecimal(row["DAKO"]);
						dataRow["MJ"] = row["MJ"].ToString().Trim();
						// Banker's rounding to 2 places, e.g. 3 × 1.335 = 4.005 → 4.00.
						dataRow["SPOLU"] = Math.Round(Convert.ToDecimal(row["MNOZ"]) * Convert.ToDecimal(row["PREDAJ"]), 2);
						dataTable2.Rows.Add(dataRow);
					}
					if (File.Exists(Functions.gWD + "GalteDorSR.XML"))
					{
						File.Delete(Functions.gWD + "GalteDorSR.XML");
					}
					dataTable2.TableName = "ITEMS";
					dataTable2.WriteXml(Functions.gWD + "GalteDorSR.XML");
				}
				// The window closes whether or not GalteDorSR.XML was written.
				this.Close();
			}
		}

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
