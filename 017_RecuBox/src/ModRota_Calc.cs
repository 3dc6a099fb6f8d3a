/*
 * Converts a group index into a rate relative to the euro, plus a small helper that picks the
 * smaller of two doubles. CambioDallEuro asks LeggeCodiceValuta for the group's currency code,
 * then looks that code up in the rate array that Set_DallEuro fills. LeggeCodiceValuta rebuilds
 * the whole group table on every call: Set_DatiGrup writes one semicolon-separated text row per
 * group and SetMatrice parses those rows into a numeric grid. No state is kept between calls, so
 * the calls need no set order.
 */
using Microsoft.VisualBasic;

namespace RecuBox
{
	[global::Microsoft.VisualBasic.CompilerServices.StandardModule]
	internal sealed class ModRota_Calc
	{
		/// <summary>
		/// When the values are equal, Valo2 is returned, which is the same number. If either
		/// argument is NaN the comparison is false, so Valo2 is returned.
		/// </summary>
		public static double min_D(double Valo1, double Valo2)
		{
			double num2 = 0.0;
			double num3;
			if (Valo1 < Valo2)
			{
				num3 = Valo1;
			}
			else
			{
				num3 = Valo2;
			}
			num2 = num3;
			return num2;
		}

		/// <summary>
		/// A code of 0, which also comes from any group row that was never filled, yields 1.0 with
		/// no lookup. Otherwise code n reads index n-1, so the row starting "6" gives euroRates[5]
		/// = 1.5815. A code above 16 or below 0 throws IndexOutOfRangeException.
		/// </summary>
		public static double CambioDallEuro(int kgr)
		{
			int currencyCode = 0;
			double[] euroRates = new double[16];
			// The code is stored as a double in the table, so it is rounded before use as an
			// index. The checked cast throws on values outside the int range.
			currencyCode = checked((int)System.Math.Round(RecuBox.ModRota_Calc.LeggeCodiceValuta(kgr)));
			if (currencyCode == 0)
			{
				return 1.0;
			}
			RecuBox.ModRota_Calc.Set_DallEuro(euroRates);
			// Code 1 maps to index 0, which is why the code is reduced by one here.
			return euroRates[checked(currencyCode - 1)];
		}

		/// <summary>
		/// Only column 0 of the parsed table is read here. kgr must lie in 0 to 30 or the array
		/// access throws.
		/// </summary>
		public static double LeggeCodiceValuta(int kgr)
		{
			int Nrighe = 0;
			int Ncol = 0;
			string[] groupRows = new string[31];
			double[,] groupTable = new double[31, 11];
			RecuBox.ModRota_Calc.Set_DatiGrup(groupRows, ref Nrighe, ref Ncol);
			RecuBox.ModRota_Calc.SetMatrice(Nrighe, Ncol, groupRows, groupTable);
			return groupTable[kgr, 0];
		}

		/// <summary>
		/// Rows 1 through Nrighe are parsed, so row 0 and any row above Nrighe keep 0 in every
		/// column. A null row is skipped and also stays all zero.
		/// </summary>
		public static void SetMatrice(int Nrighe, int Ncol, string[] MyMtx, double[,] Matrix)
		{
			int lastRow = Nrighe;
			int row = 1;
			while (true)
			{
				if (row <= lastRow)
				{
					string text = MyMtx[row];
					string text2 = text;
					if (text2 != null)
					{
						// Every row must split into at least Ncol fields, or fields[column] throws.
						string[] fields = Strings.Split(text2, ";", -1, CompareMethod.Binary);
						int lastColumn = checked(Ncol - 1);
						int column = 0;
						while (true)
						{
							if (column <= lastColumn)
							{
								// Conversion.Val ignores the padding spaces around each field and
								// gives 0 for text that does not start with a number. It always
								// reads a period as the decimal point, so "1432.8398" parses the
								// same under any culture.
								Matrix[row, column] = Conversion.Val(fields[column]);
								column = checked(column + 1);
								continue;
							}
							break;
						}
					}
					row = checked(row + 1);
					continue;
				}
				break;
			}
		}

		/// <summary>
		/// Indices 0 to 13 and 15 are set here, and any entry not set keeps the 0.0 the array was
		/// created with. Code 16 is the same currency as code 6.
		/// </summary>
		public static void Set_DallEuro(double[] MyMtx)
		{
			MyMtx[0] = 1.0;
			MyMtx[1] = 0.9;
			MyMtx[2] = 1.25;
			MyMtx[3] = 1.0;
			MyMtx[4] = 1.0;
			MyMtx[5] = 1.5815;
			MyMtx[6] = 1.0;
			MyMtx[7] = 7.4432;
			MyMtx[8] = 8.747;
			MyMtx[9] = 9.14;
			MyMtx[10] = 1.0;
			MyMtx[11] = 1.0;
			MyMtx[12] = 1.0;
			MyMtx[13] = 1.0;
			MyMtx[15] = 1.5815;
		}

		/// <summary>
		/// Each row has exactly seven fields, matching Ncol. Rows are placed at the index that each
		/// ModConst constant converts to, and any index above 30 throws. Nrighe is the highest row
		/// index that SetMatrice reads, not a count of the rows written here.
		/// </summary>
		public static void Set_DatiGrup(string[] MyMtx, ref int Nrighe, ref int Ncol)
		{
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_ITALIA)] = "0;      1;      2;  1;  1;          3.675;      1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_INGHILTERRA)] = "2;      2900;   1;  2;  2400;       1.1025;     1.3125";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_CANADA)] = "3;      1600;   2;  3;  1600;       1.1025;     1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_GERMANIA)] = "0;      980;    1;  4;  680;        1.05;       1.44375";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_AUSTRIA)] = "0;      135;    1;  5;  106;        1.05;       1.3125";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_SVIZZERA)] = "6;      1200;   1;  6;  900;        1.05;       1.3125";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_FRANCIA_PD)] = "0;      290;    2;  7;  220;        2.3625;     1.26";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_FRANCIA_SOLVIRIA)] = "0;      290;    2;  7;  220;        1.05;       1.4175";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_DANIMARCA)] = "8;      250;    2;  8;  220;        1.05;       1.4175";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_NORVEGIA_AGENTE)] = "0;      290;    1;  7;  220;        2.3625;     1.26";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_NORVEGIA_CLIENTI)] = "9;     230;    2;  9;  185;        1.155;      1.4175";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_SVEZIA_AGENTE)] = "0;     1;      1;  1;  1;          3.675;      1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_SVEZIA_CLIENTI)] = "10;    220;    2;  10; 215;        1.2705;     1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_DANIMARCA_EURO)] = "0;     1;      2;  1;  1;          3.675;      1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_FINLANDIA)] = "0;     300;    2;  13; 300;        1.05;       1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_OLANDA)] = "0;     870;    1;  11; 612;        1.05;       1.3125";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_SPAGNA)] = "0;     1;      2;  1;  1;          3.675;      1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_GERMANIA_NEW)] = "0;     980;    1;  4;  680;        1;          1.375";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_SVIZZERA_NEW)] = "16;    980;    1;  16; 680;        1;          1.375";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_CANADA_EURO)] = "0;     1;      1;  1;  1;          3.675;      1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_SVEZIA_EURO)] = "0;     1;      2;  1;  1;          3.675;      1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_POLONIA)] = "0;     980;    2;  4;  680;        1.05;       1.44375";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_TURCHIA)] = "0;     1;      3;  1;  1;          1.017345;   1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_NEW_ENGLAND)] = "2;     2900;   1;  2;  2400;       1.764;      1.3125";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_IRELAND)] = "0;     2500;   1;  14; 2150;       1.764;      1.3125";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_NORVEGIA_EURO)] = "0;     230;    2;  9;  1432.8398;  1.155;      1.4175";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_TURCHIA_NEW)] = "0;     1;      2;  1;  1;          1.017345;   1.785";
			MyMtx[global::Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(ModConst.GR_RUSSIA)] = "0;     1;      1;  1;  1;          3.675;      1.785";
			// A group whose constant converts to 0 or to more than 28 is stored but never parsed,
			// so it reads as code 0.
			Nrighe = 28;
			Ncol = 7;
		}
	}
}
