/*
 * Records payment of an invoice, identified by the variable symbol VS, as a one-item fiscal
 * receipt. PBOK_Click first checks the sum, the VS and the cash/card split. It then opens a
 * receipt through the GalteDor calls, sells one item at the invoice tax level, sends a total for
 * cash and/or card, and ends the receipt, logging each step to RESPONSE.TXT. It then loads the
 * last receipt info into Functions.gEKInfo. On success, Save2RENVIREL appends a receipt line and
 * an item line to this month's MDUREC and MDUITEMS files, the same files ShowRENVIREL reads.
 * Device state is shared through Functions._nHan, gTID, gEKInfo and gSaleOK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBTATRA
{
	public partial class UhradaFa : Window
	{
		public UhradaFa()
		{
			this.InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.SUMA.Text = "0.00";
			this.HOT.Text = "0.00";
			this.KAR.Text = "0.00";
		}

		private void PBOK_Click(object sender, RoutedEventArgs e)
		{
			int nHan = 0;
			int nRetVal = 0;
			string cLog = "";
			int nTaxID = 0;
			string cCRLF = Environment.NewLine;
			string xDel = "\t";
			string cPlatba = "";
			string cFiscalTxt = "0";
			bool lZavriet = false;
			// An existing handle is reused when Functions._nHan is at least 1; otherwise the port
			// is opened.
			if (Functions._nHan < 1)
			{
				nHan = Functions.GalteDorInitPort();
			}
			else
			{
				nHan = Functions._nHan;
			}
			nTaxID = Functions.GalteDorGetInvoiceID();
			// With no tax level for invoice payments, the window closes before any receipt is
			// started.
			if (nTaxID == 0)
			{
				MessageBox.Show("Nie je nastavená daňová hladina pre úhrady faktúr.");
				Close();
				return;
			}
			List<string> aPole = Functions.GalteDorGetProperty(nHan, 34);
			// When element 1 of property 34 is "1", the cash total is sent with payment code "1"
			// instead of a text label.
			if (aPole[1].ToString() == "1")
			{
				cFiscalTxt = "1";
			}
			try
			{
				// Here the dot is replaced by a comma and the text is parsed with the current
				// culture. Text that cannot be parsed resets SUMA to 0.00 and stops.
				if (Convert.ToDecimal(this.SUMA.Text.Replace(".", ",")) <= decimal.Zero)
				{
					MessageBox.Show("Nespráven zadaná suma");
					return;
				}
			}
			catch
			{
				this.SUMA.Text = "0.00";
				MessageBox.Show("Nespráven zadaná suma");
				return;
			}
			if (this.VS.Text.Trim() == string.Empty)
			{
				MessageBox.Show("Nie je zadaný variabilný symbol.");
				return;
			}
			try
			{
				// At least one of the cash and card amounts must be above zero.
				if (Convert.ToDecimal(this.HOT.Text.Replace(".", ",")) <= decimal.Zero && Convert.ToDecimal(this.KAR.Text.Replace(".", ",")) <= decimal.Zero)
				{
					MessageBox.Show("Nie je zadaná suma na úhradu, alebo nie je zadaná správne.");
					return;
				}
			}
			catch
			{
				this.HOT.Text = "0.00";
				this.KAR.Text = "0.00";
				MessageBox.Show("Nie je zadaná suma na úhradu, alebo nie je zadaná správne.");
				return;
			}
			try
			{
				// Cash plus card must equal SUMA exactly, parsed with the invariant culture. For
				// example, 10.00 + 5.50 passes for 15.50 and fails for 15.49.
				if (Convert.ToDecimal(this.HOT.Text, CultureInfo.InvariantCulture) + Convert.ToDecimal(this.KAR.Text, CultureInfo.InvariantCulture) != Convert.ToDecimal(this.SUMA.Text, CultureInfo.InvariantCulture))
				{
					MessageBox.Show("Nie je zadaná suma na úhradu, alebo nie je zadaná správne.");
					return;
				}
			}
			catch
			{
				this.HOT.Text = "0.00";
				this.KAR.Text = "0.00";
				MessageBox.Show("Nie je zadaná suma na úhradu, alebo nie je zadaná správne.");
				return;
			}
			Functions.gEKInfo = new GalteDorLRInfo();
			// A new transaction ID is taken before the receipt begins. It becomes IDTRANSAC in the
			// saved lines.
			Functions.gTID = Functions.GetCTID();
			nRetVal = GalteDor.BeginReceipt(nHan, 5, 1, Functions.gTID);
			if (nRetVal != 0)
			{
				Functions.GalteDorErrorBox(nRetVal, "");
				cLog += "beginFiskalReceipt\t" + nRetVal + cCRLF;
				File.WriteAllText(Directory.GetCurrentDirectory() + "\\RESPONSE.TXT", cLog);
				Functions.GalteDorRepair(nHan);
				GalteDor.Abort(nHan);
				Functions.GalteDorDisconnect(nHan);
				return;
			}
			cLog = cLog + "BeginReceipt " + Functions.gTID + xDel + "OK" + cCRLF;
			string cText = "Uhrada fakt. " + this.VS.Text.Trim();
			string cSuma = this.SUMA.Text.Replace(",", ".");
			string cMnoz = "1";
			string pcDepNmb = nTaxID.ToString().Trim();
			nRetVal = GalteDor.SaleItemTxt(nHan, 1, cText, cSuma, cMnoz, nTaxID, -1, "", "", "", "", "");
			// An item or subtotal error is shown and logged, but the receipt still continues to
			// the totals.
			if (nRetVal != 0)
			{
				cLog = cLog + "printRecItem\tERROR " + nRetVal + " " + cText + "," + cSuma + "," + cMnoz + "," + pcDepNmb + ",, " + cCRLF;
				Functions.GalteDorErrorBox(nRetVal, "printRecItem");
			}
			else
			{
				cLog += "printRecItem\tOK" + cCRLF;
			}
			nRetVal = GalteDor.PrintSubtotalTxt(nHan, cSuma, "");
			if (nRetVal != 0)
			{
				Functions.GalteDorErrorBox(nRetVal, "printSubtotal");
				cLog = cLog + "printSubtotal\tERROR " + nRetVal + "\t" + cSuma + cCRLF;
			}
			else
			{
				cLog = cLog + "pritSubtotasl\tOK\t1\t" + cPlatba + cCRLF;
			}
			// A split payment sends two pRT totals: cash first, then card with payment code "3".
			// Each carries the receipt sum, the paid amount, the type and two empty fields.
			if (Convert.ToDecimal(this.HOT.Text.Replace(".", ",")) > decimal.Zero)
			{
				cPlatba = this.HOT.Text.Replace(",", ".");
				if (cFiscalTxt == "1")
				{
					nRetVal = Functions.SendCommand(nHan, "pRT", cSuma + xDel + cPlatba + xDel + "1" + xDel + xDel);
				}
				else
				{
					nRetVal = Functions.SendCommand(nHan, "pRT", cSuma + xDel + cPlatba + xDel + "Hotovosť" + xDel + xDel);
				}
				if (nRetVal != 0)
				{
					cLog = cLog + "pritRecTotal\tERROR " + nRetVal + " 1" + cCRLF;
					Functions.GalteDorErrorBox(nRetVal, "PrintRecTotal");
				}
				else
				{
					cLog = cLog + "pritRecTotal\tOK\t1\t" + cPlatba + cCRLF;
				}
			}
			if (Convert.ToDecimal(this.KAR.Text.Replace(".", ",")) > decimal.Zero)
			{
				cPlatba = this.KAR.Text.Replace(",", ".");
				nRetVal = Functions.SendCommand(nHan, "pRT", cSuma + xDel + cPlatba + xDel + "3" + xDel + xDel);
				if (nRetVal != 0)
				{
					cLog = cLog + "pritRecTotal\tERROR " + nRetVal + " 1" + cCRLF;
					Functions.GalteDorErrorBox(nRetVal, "PrintRecTotal");
				}
				else
				{
					cLog = cLog + "pritRecTotal\tOK\t1\t" + cPlatba + cCRLF;
				}
			}
			nRetVal = GalteDor.EndFiscalReceipt(nHan, true);
			if (nRetVal != 0)
			{
				cLog = cLog + "endFiscalReceipt\tERROR " + nRetVal + cCRLF;
				File.WriteAllText(Directory.GetCurrentDirectory() + "\\RESPONSE.TXT", cLog);
			}
			else
			{
				cLog += "endFiscalReceipt\tOK" + cCRLF;
			}
			// WriteAllText overwrites RESPONSE.TXT, so it holds only this receipt's steps, whether
			// or not ending the receipt failed.
			File.WriteAllText(Directory.GetCurrentDirectory() + "\\RESPONSE.TXT", cLog);
			string cPay = this.HOT.Text.Trim() + xDel + this.KAR.Text.Trim();
			Functions.GalteDorLastTStatus(nHan);
			// gEKInfo is replaced by the last receipt's info, then given this window's sum and
			// transaction ID.
			Functions.gEKInfo = Functions.GalteDorLastRecInfo(nHan);
			Functions.gEKInfo.SUMA = Convert.ToDecimal(cSuma, CultureInfo.InvariantCulture);
			Functions.gEKInfo.IDTRANSAC = Functions.gTID;
			// REGSTATUS 1 counts as success. Any other status is judged by eKasaStatusInfo.
			if (Functions.gEKInfo.REGSTATUS == 1)
			{
				Functions.gSaleOK = true;
			}
			else
			{
				Functions.gSaleOK = Functions.eKasaStatusInfo(Functions.gEKInfo.REGSTATUS);
			}
			// Lines are saved and the window closes only on success. The device is disconnected in
			// both cases.
			if (Functions.gSaleOK)
			{
				this.Save2RENVIREL(cPay, nTaxID, this.VS.Text.Trim());
				lZavriet = true;
			}
			Functions.GalteDorDisconnect(nHan);
			if (lZavriet)
			{
				this.Close();
			}
		}

		private void SUMA_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			bool lBodka = false;
			// Allows digits and a single dot; a second dot or any other character is rejected.
			// Only the last character of e.Text is checked.
			if (e.Text == "." && !((TextBox)sender).Text.Contains("."))
			{
				lBodka = true;
			}
			if (!(char.IsDigit(e.Text, e.Text.Length - 1) | lBodka))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// A cPay of "R" stores cash as the negated sum, so 12.50 becomes "-12.50" and card stays
		/// "0". Any other cPay is split on tabs into cash and, when present, card.
		/// </summary>
		private void Save2RENVIREL(string cPay, int xTaxID, string xVS)
		{
			string cIDTRANSAC = Functions.gEKInfo.IDTRANSAC;
			string cDoklad = Functions.gEKInfo.DOKLAD.ToString();
			string cRecUID = Functions.gEKInfo.RECUID.Trim();
			string cPKP = Functions.gEKInfo.PKP.Trim();
			string cOKP = Functions.gEKInfo.OKP.Trim();
			string cFisDatum = Functions.gEKInfo.DATUM.Trim();
			string cRegStatus = Functions.gEKInfo.REGSTATUS.ToString();
			string cDatum = Functions.DTOCW(DateTime.Today);
			string cCas = Functions.Time();
			// Formats the sum with two decimals and a dot, so 15.5 becomes "15.50".
			string cSuma = Functions.gEKInfo.SUMA.ToString("F2").Replace(",", ".");
			string cRiadok = "";
			string xDel = "\t";
			string cHotovost = "0";
			string cKredit = "0";
			string cSek = "0";
			if (cPay != "R")
			{
				string[] aPay = cPay.Split('\t');
				cHotovost = aPay[ArrayHelper.FirstIndex(aPay) - 1];
				if (aPay.Length > 1)
				{
					cKredit = aPay[ArrayHelper.FirstIndex(aPay) + 1 - 1];
				}
			}
			else
			{
				cHotovost = "-" + cSuma;
			}
			// The field order must match ShowRENVIREL.NacitajMDUREC. The seventh field, SEK, is always "0".
			cRiadok = cDatum + xDel + cCas + xDel + cIDTRANSAC + xDel + cSuma + xDel + cHotovost + xDel + cKredit + xDel + cSek + xDel + cRecUID + xDel + cPKP + xDel + cOKP + xDel + cFisDatum + xDel + cRegStatus + xDel + cDoklad + Environment.NewLine;
			this.Write2RENVIREL("REC", cRiadok);
			cRiadok = "";
			// The item line records the whole sum as price, a quantity of 1, the tax ID as DAKO
			// and an empty unit.
			string cText = "Uhrada fak. " + xVS;
			string cPredaj = cSuma;
			string cMnoz = "1";
			string cDako = xTaxID.ToString();
			string cMJ = "";
			cRiadok = cRiadok + cIDTRANSAC + xDel + cText + xDel + cPredaj + xDel + cMnoz + xDel + cDako + xDel + cMJ + xDel + cRecUID + xDel + cOKP + xDel + cFisDatum + xDel + cRegStatus + Environment.NewLine;
			this.Write2RENVIREL("ITEMS", cRiadok);
		}

		private void Write2RENVIREL(string xTyp, string xStm)
		{
			string path = "";
			string cRok = DateTime.Today.Year.ToString().Trim();
			string cMes = DateTime.Today.Month.ToString().Trim();
			// The month is zero-padded so the name matches ShowRENVIREL, e.g. MDUITEMS202403.RENVIREL. The
			// file is chosen by today's date.
			if (cMes.Length == 1)
			{
				cMes = "0" + cMes;
			}
			if (xTyp == "REC")
			{
				path = "MDUREC" + cRok + cMes + ".RENVIREL";
			}
			if (xTyp == "ITEMS")
			{
				path = "MDUITEMS" + cRok + cMes + ".RENVIREL";
			}
			string path2;
			// The file sits in the application's base directory. AppendAllText creates it when it
			// does not exist.
			path2 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
			File.AppendAllText(path2, xStm);
		}
	}
}
