/*
 * Runs checks and lookups against the current input record in ModInterfaccia.dataInp. One check
 * tests which side the bypass damper is on, one checks bypass length and returns an error code,
 * and one decides whether the unit may ship in one piece based on external height. Three methods
 * pass straight through to mdlFunctions.DB. The checks read dataInp as it stands when called, so
 * it must be filled first.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace RecuBox
{
	internal sealed class ModCheck
	{
		/// <summary>
		/// True only when the bypass type is not NO_BP, BS_BP or BZ_BP, LatoBypass equals
		/// OPTION_BP_ESPULSA, and the damper material code is at most ALL_VERNICIATO. Example:
		/// TipoByPass 2, LatoBypass 1 and material 0 give true; material 2 gives false.
		/// </summary>
		public static bool Check_SerraLatoEspulsa()
		{

			bool functionReturnValue = false;

			// False - Non utile
			// true  - si caso code in SpostaSerranda
			object TipoBypass = ModInterfaccia.dataInp.TipoByPass;


			if (Conversions.ToBoolean(Operators.CompareObjectEqual(TipoBypass, ModConst.NO_BP, false)) || Conversions.ToBoolean(Operators.CompareObjectEqual(TipoBypass, ModConst.BS_BP, false)) || Conversions.ToBoolean(Operators.CompareObjectEqual(TipoBypass, ModConst.BZ_BP, false)))
			{
				functionReturnValue = false;
			}
			else if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectEqual(ModInterfaccia.dataInp.LatoBypass, ModConst.OPTION_BP_ESPULSA, false), Operators.CompareObjectLessEqual(ModInterfaccia.dataInp.CodiceMaterialeSerranda, ModConst.ALL_VERNICIATO, false))))
			{
				functionReturnValue = true;
			}
			else
			{
				functionReturnValue = false;
			}
			return functionReturnValue;
		}










		public static string TornaID_SerieInGeometria()
		{
			// Passes the fixed tag "SERIE" and the input series to the DB lookup, and returns its
			// result unchanged.
			return mdlFunctions.DB.TornaID_DaTipoEToPLT("SERIE", ModInterfaccia.dataInp.Serie);
		}




		public static int TornoModelloFissato()
		{


			return mdlFunctions.DB.TornoModelloFissato();
		}














		public static int TornoTaglio_SerieE()
		{
			return mdlFunctions.DB.TornoTaglio_SerieE();
		}





		/// <summary>
		/// Returns 0, or the ERR_LUNG_BP code, if any bypass is set and its nonzero length is
		/// outside 80 to 999 or is at least LunghezzaEsterna. Example: length 500 with external
		/// length 400 fails.
		/// </summary>
		public static int VerificaLunghezzaBypass( ref string StrErr)
		{

			StrErr = string.Empty;
			// Ritorna
			int functionReturnValue = 0;
			double LMINBYPASSE = 80.0;
			double LMAXBYPASSE = 999.0;

			// Non devo fare il controllo se il by-pass è libero
			if (Conversions.ToBoolean(Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.TipoByPass, ModConst.NO_BP, false)))
			{
				// Lunghezza Bypass to  mm 80 ?
				if (!(ModInterfaccia.dataInp.LunghezzaByPass == 0.0))
					if ((ModInterfaccia.dataInp.LunghezzaByPass < LMINBYPASSE) | (ModInterfaccia.dataInp.LunghezzaByPass > LMAXBYPASSE))
						functionReturnValue = Conversions.ToInteger(ModServ.ERR_LUNG_BP);
				//' ERR_LUNG_BP - Lunghezza Bypass minore 80 o maggiore 999


				// Lunghezza Bypass maggiore di lunghezza esterna ?                                      
				if (!(ModInterfaccia.dataInp.LunghezzaByPass == 0.0))
					if ((ModInterfaccia.dataInp.LunghezzaByPass >= ModInterfaccia.dataInp.LunghezzaEsterna))
						functionReturnValue = Conversions.ToInteger(ModServ.ERR_LUNG_BP);
			}

			// StrErr gets the same text whatever the outcome, so callers must read the returned
			// code.
			StrErr = "*;" + Conversions.ToString(ModServ.ERR_LUNG_BP);

			return functionReturnValue;
		} // VerificaLunghezzaBypass





		// Torna vero se è permessa la spedizione della serranda nove moduli in un colpo solo
		public static bool ControllaSpedizioneSeNonuplo(string Modello = "")
		{
			// Ritorna
			int seNonuplo = ModInterfaccia.dataInp.InfoSpedModuli;

			// Returns false only when the height is above 2410 and InfoSpedModuli is 0. Example:
			// height 2500 with 0 gives false, but height 2400 always gives true.
			if ((ModInterfaccia.dataInp.AltezzaEsterna > 2410.0))
			{
				if (seNonuplo == 0)
				{
					return false;
				}
			}

			return true;
		}
	}
}
