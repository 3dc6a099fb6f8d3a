/*
 * Loads a coil heat-exchanger case into shared static state, runs the coil calculation, and
 * answers single gas or fluid property queries. SetCoil reads a flat input array into
 * Common.HXDATA, the gas and fluid property objects and the flue and water settings. It picks a
 * solver from the gas and fluid categories and reports its status in arr[99]. CalCoil must run
 * after SetCoil, because it reads fields SetCoil computed (pitches, W, p, Amin, inlet states). It
 * builds loop elements from the circuit array cnf, iterates fluid update, network solve and gas
 * update, and fills outval. GetGasProp and GetFldProp replace Common.pGAS and Common.pFLD, so
 * calling them between SetCoil and CalCoil changes the property objects CalCoil uses.
 */
using System;

namespace ELTERIA.Zenvono
{

	internal static class Methods
	{
		/// <summary>
		/// Status in arr[99] is 0 while running, 1000 for an unsupported gas and fluid category
		/// pair, 984 for a two-phase fluid whose mode arr[50] is neither 1 nor 2, and 1 on success.
		/// An early return leaves the later HXDATA fields holding values from an earlier call.
		/// </summary>
		internal static void SetCoil(double[] arr)
		{
			// Cleared first, so an exception partway through leaves 0 instead of a stale success
			// code.
			arr[99] = 0.0;
			Fluids.SetGAS(ref Common.pGAS, (int) arr[17]);
			Fluids.SetFLD(ref Common.pFLD, (int) arr[18]);
			Common.HXDATA.GAShfCorr = (int) arr[33];
			// The six branches cover gas category 0 or WETGAS paired with fluid category 0, TPPS
			// or TPBM. Any other pair returns 1000 after only the gas, the fluid and GAShfCorr
			// have been written.
			if ((int) Common.pGAS.Category == 0 && (int) Common.pFLD.Category == 0)
			{
				Solvers.SetSolver(SolverType.DGPS);
			}
			else if (Common.pGAS.Category == GasCategory.WETGAS && (int) Common.pFLD.Category == 0)
			{
				Solvers.SetSolver(SolverType.WGPS);
			}
			else if ((int) Common.pGAS.Category == 0 && Common.pFLD.Category == FluidCategory.TPPS)
			{
				Solvers.SetSolver(SolverType.DGTP);
			}
			else if (Common.pGAS.Category == GasCategory.WETGAS && Common.pFLD.Category == FluidCategory.TPPS)
			{
				Solvers.SetSolver(SolverType.WGTP);
			}
			else if ((int) Common.pGAS.Category == 0 && Common.pFLD.Category == FluidCategory.TPBM)
			{
				Solvers.SetSolver(SolverType.DGBM);
			}
			else if (Common.pGAS.Category == GasCategory.WETGAS && Common.pFLD.Category == FluidCategory.TPBM)
			{
				Solvers.SetSolver(SolverType.WGBM);
			}
			else
			{
				arr[99] = 1000.0;
				return;
			}
			// Only glycol codes 1 and 2 set VolX; other codes keep the VolX from an earlier call.
			// With arr[62] nonzero, arr[32] is rescaled through GlycolSG. For example, arr[32]=30
			// with SG 1.1 gives 3000/(30+77)=28.04.
			TYPE_WATER.D_WATER.GlycolCode = (int) Math.Round(arr[49]);
			if (TYPE_WATER.D_WATER.GlycolCode == 1 || TYPE_WATER.D_WATER.GlycolCode == 2)
			{
				if ((int) Math.Round(arr[62]) == 0)
				{
					TYPE_WATER.D_WATER.VolX = arr[32];
				}
				else
				{
					TYPE_WATER.D_WATER.VolX = 100.0 * arr[32] / (arr[32] + TYPE_WATER.D_WATER.GlycolSG[TYPE_WATER.D_WATER.GlycolCode] * (100.0 - arr[32]));
				}
			}
			// Flue composition is stored for every gas code. It matters for code 3, where rFLUE
			// and XofTPr run on it.
			TYPE_FLUE.D_Flue.nO2 = arr[51];
			TYPE_FLUE.D_Flue.nN2 = arr[52];
			TYPE_FLUE.D_Flue.nCO2 = arr[53];
			TYPE_FLUE.D_Flue.nH2O = arr[54];
			Common.HXDATA.flowType = (int) arr[3];
			Common.HXDATA.FldInlet = (int) arr[24];
			Common.HXDATA.NH = (int) arr[20];
			Common.HXDATA.NW = (int) arr[42];
			Common.HXDATA.T_gas_i = Units.T_C2K(arr[26]);
			// Humidity input is a percentage, so 60 becomes 0.6.
			Common.HXDATA.r_gas_i = arr[27] / 100.0;
			Common.HXDATA.P_gas_i = Units.P_bar2kPa(arr[30]);
			// For gas code 3 the humidity input is ignored and replaced by rFLUE at inlet T and P,
			// capped at 1.0.
			if ((int) arr[17] == 3)
			{
				Common.HXDATA.r_gas_i = Math.Min(TYPE_FLUE.Flue.rFLUE(Common.HXDATA.T_gas_i, Common.HXDATA.P_gas_i), 1.0);
			}
			Common.HXDATA.X_gas_i = Common.pGAS.XofTPr(Common.HXDATA.T_gas_i, Common.HXDATA.P_gas_i, Common.HXDATA.r_gas_i);
			// For gas code 3, arr[25] is divided by (1+X), so m_gas_i excludes the water part. For
			// example, X=0.05 stores arr[25]/1.05 after conversion. Gmax below multiplies by (1+X)
			// again.
			if ((int) arr[17] == 3)
			{
				Common.HXDATA.m_gas_i = Units.m_h2s(arr[25]) / (1.0 + Common.HXDATA.X_gas_i);
			}
			else
			{
				Common.HXDATA.m_gas_i = Units.m_h2s(arr[25]);
			}
			// Outlet states start equal to the inlet. If nothing changes X_gas_o, the condensate
			// output outval[18] in CalCoil is zero.
			Common.HXDATA.T_gas_o = Common.HXDATA.T_gas_i;
			Common.HXDATA.r_gas_o = Common.HXDATA.r_gas_i;
			Common.HXDATA.X_gas_o = Common.HXDATA.X_gas_i;
			Common.HXDATA.P_gas_o = Common.HXDATA.P_gas_i;
			Common.HXDATA.P_fld_i = Units.P_bar2kPa(arr[46]);
			Common.HXDATA.X_fld_i = arr[48];
			Common.HXDATA.q_fld_i = arr[47];
			// For two-phase fluids, arr[50] decides how arr[28] is read. In mode 1 it is the
			// degrees above the dew temperature, unless the quality lies strictly between 0 and 1,
			// in which case GetTeq gives the temperature. In mode 2 it is the degrees below the
			// bubble temperature.
			if (Common.pFLD.Category == FluidCategory.TPPS || Common.pFLD.Category == FluidCategory.TPBM)
			{
				if (arr[50] == 1.0)
				{
					if (Common.HXDATA.q_fld_i > 0.0 && Common.HXDATA.q_fld_i < 1.0)
					{
						Common.HXDATA.T_fld_i = TpMethod.GetTeq(Common.HXDATA.P_fld_i, Common.HXDATA.X_fld_i, Common.HXDATA.q_fld_i);
					}
					else
					{
						Common.HXDATA.T_fld_i = Common.pFLD.Td(Common.HXDATA.P_fld_i, Common.HXDATA.X_fld_i) + arr[28];
					}
				}
				else if (arr[50] == 2.0)
				{
					double refEnthalpy;
					double auxOut1 = 0.0;
					double auxOut2 = 0.0;
					// A positive arr[60] defines a reference state: bubble temperature at arr[60]
					// bar, minus arr[61]. Its liquid enthalpy goes to the TPBM or TPPS routine
					// with P_fld_i, which fills T_fld_i and q_fld_i.
					if (arr[60] > 0.0)
					{
						double refPressure = Units.P_bar2kPa(arr[60]);
						double refBubbleTemp = Common.pFLD.Tb(refPressure, Common.HXDATA.X_fld_i);
						refEnthalpy = Common.pFLD.hL(refBubbleTemp - arr[61], refPressure, Common.HXDATA.X_fld_i);
						if (Common.pFLD.Category == FluidCategory.TPBM)
						{
							TpMethod.TPBMsetTout(0.0, refBubbleTemp, Common.HXDATA.X_fld_i, refEnthalpy, Common.HXDATA.P_fld_i, out Common.HXDATA.T_fld_i, out auxOut1, out auxOut2, out Common.HXDATA.q_fld_i, out _);
						}
						else if (Common.pFLD.Category == FluidCategory.TPPS)
						{
							TpMethod.TPPSsetTout(0.0, refBubbleTemp, refEnthalpy, Common.HXDATA.P_fld_i, out Common.HXDATA.T_fld_i, out Common.HXDATA.q_fld_i, out _);
						}
					}
					else if (Common.HXDATA.q_fld_i > 0.0 && Common.HXDATA.q_fld_i < 1.0)
					{
						Common.HXDATA.T_fld_i = TpMethod.GetTeq(Common.HXDATA.P_fld_i, Common.HXDATA.X_fld_i, Common.HXDATA.q_fld_i);
					}
					else
					{
						Common.HXDATA.T_fld_i = Common.pFLD.Tb(Common.HXDATA.P_fld_i, Common.HXDATA.X_fld_i) - arr[28];
					}
				}
				else
				{
					arr[99] = 984.0;
					return;
				}
			}
			else
			{
				// Single-phase fluids read arr[28] as an absolute inlet temperature, not as an
				// offset.
				Common.HXDATA.T_fld_i = Units.T_C2K(arr[28]);
			}
			Common.HXDATA.T_fld_o = Common.HXDATA.T_fld_i;
			Common.HXDATA.q_fld_o = Common.HXDATA.q_fld_i;
			Common.HXDATA.X_fld_o = Common.HXDATA.X_fld_i;
			Common.HXDATA.P_fld_o = Common.HXDATA.P_fld_i;
			// Inlet enthalpy is set only for two-phase fluids. Single-phase cases keep the earlier
			// h_fld_i.
			if (Common.pFLD.Category == FluidCategory.TPPS || Common.pFLD.Category == FluidCategory.TPBM)
			{
				Common.HXDATA.h_fld_i = Common.pFLD.hLG(Common.HXDATA.T_fld_i, Common.HXDATA.P_fld_i, Common.HXDATA.X_fld_i, Common.HXDATA.q_fld_i);
			}
			Common.HXDATA.tubeArr = (int) arr[2];
			// Geometry inputs are in millimetres and are scaled to metres.
			Common.HXDATA.p = arr[21] * 0.001;
			Common.HXDATA.t = arr[8] * 0.001;
			Common.HXDATA.W = arr[22] * 0.001;
			Common.HXDATA.XH = arr[0] * 0.001;
			Common.HXDATA.XL = arr[1] * 0.001;
			// This is a double division, so NW=0 gives infinity rather than an exception.
			Common.HXDATA.XW = Common.HXDATA.W / (double) Common.HXDATA.NW;
			Common.HXDATA.d0 = arr[5] * 0.001;
			Common.HXDATA.s = arr[6] * 0.001;
			// For example, d0=9.52 mm and s=0.35 mm give di=8.82 mm. Roughness e is fixed at 1e-4
			// of di.
			Common.HXDATA.di = Common.HXDATA.d0 - 2.0 * Common.HXDATA.s;
			Common.HXDATA.e = 0.0001 * Common.HXDATA.di;
			// Collar thickness follows arr[45]: 0 gives the full fin thickness, 1 gives half, 2
			// gives none. Any other value keeps sc from an earlier call. sc uses t before the ice
			// layer is added below.
			switch ((int) arr[45])
			{
			case 0:
				Common.HXDATA.sc = Common.HXDATA.t;
				break;
			case 1:
				Common.HXDATA.sc = 0.5 * Common.HXDATA.t;
				break;
			case 2:
				Common.HXDATA.sc = 0.0;
				break;
			}
			Common.HXDATA.A_corr = arr[19] * 0.01;
			Common.HXDATA.ice_t = arr[31] * 0.001;
			// Ice on both fin faces thickens the fin, and dc adds collar and ice around the tube.
			// For example, d0=9.52, sc=0.12 and no ice give dc=9.76 mm.
			Common.HXDATA.t += 2.0 * Common.HXDATA.ice_t;
			Common.HXDATA.ice_lam = 2.2;
			Common.HXDATA.dc = Common.HXDATA.d0 + 2.0 * Common.HXDATA.sc + 2.0 * Common.HXDATA.ice_t;
			Common.HXDATA.lam_t = arr[13];
			Common.HXDATA.lam_p = arr[14];
			Common.HXDATA.Rfi = arr[15];
			Common.HXDATA.Rfo = arr[16];
			Common.HXDATA.jColbAdry = arr[34];
			Common.HXDATA.jColbBdry = arr[35];
			Common.HXDATA.DpCdry = arr[36];
			Common.HXDATA.DpDdry = arr[37];
			Common.HXDATA.jColbAwet = arr[38];
			Common.HXDATA.jColbBwet = arr[39];
			Common.HXDATA.DpCwet = arr[40];
			Common.HXDATA.DpDwet = arr[41];
			// maxPitch is declared outside the branches because curveR at the end needs it from
			// whichever branch ran.
			double maxPitch;
			// With GAShfCorr -1, re uses the larger and smaller pitch. For example, XH=25.4 and
			// XL=22 give 1.28*11*sqrt(25.4/22-0.2)=13.76 mm. Amin takes the smaller open fraction
			// of the straight gap across a row and the diagonal gap, each reduced by fin blockage
			// t/p.
			if (Common.HXDATA.GAShfCorr == -1)
			{
				maxPitch = Math.Max(Common.HXDATA.XH, Common.HXDATA.XL);
				double minPitch = Math.Min(Common.HXDATA.XH, Common.HXDATA.XL);
				Common.HXDATA.re = 1.28 * minPitch / 2.0 * Math.Pow(maxPitch / minPitch - 0.2, 0.5);
				double gapStraight = Common.HXDATA.XH - (Common.HXDATA.d0 + Common.HXDATA.sc) - Common.HXDATA.t / Common.HXDATA.p * (Common.HXDATA.XH - Common.HXDATA.d0);
				double halfDiagonal = Math.Pow(0.25 * (Common.HXDATA.XH * Common.HXDATA.XH) + 0.25 * (Common.HXDATA.XL * Common.HXDATA.XL), 0.5);
				double pathDiagonal = Common.HXDATA.XH + (2.0 * halfDiagonal - 0.5 * Common.HXDATA.XH);
				double gapDiagonal = pathDiagonal - (2.0 * Common.HXDATA.d0 + Common.HXDATA.sc) - Common.HXDATA.t / Common.HXDATA.p * (pathDiagonal - 2.0 * Common.HXDATA.d0);
				double minRatio = Math.Min(gapStraight / Common.HXDATA.XH, gapDiagonal / pathDiagonal);
				Common.HXDATA.Amin = Common.HXDATA.XH * (double) Common.HXDATA.NH * Common.HXDATA.W * minRatio;
			}
			else
			{
				// For other correlations, tubeArr 0 takes the diagonal pitch sqrt(XL²+XH²/4) with
				// constants 1.27 and 0.3. Any other tubeArr uses the rectangular pitches with 1.28
				// and 0.2.
				if (Common.HXDATA.tubeArr == 0)
				{
					maxPitch = Math.Max(Common.HXDATA.XH, Math.Pow(Common.HXDATA.XL * Common.HXDATA.XL + 0.25 * (Common.HXDATA.XH * Common.HXDATA.XH), 0.5));
					double minPitch = Math.Min(Common.HXDATA.XH, Math.Pow(Common.HXDATA.XL * Common.HXDATA.XL + 0.25 * (Common.HXDATA.XH * Common.HXDATA.XH), 0.5));
					Common.HXDATA.re = 1.27 * minPitch / 2.0 * Math.Pow(maxPitch / minPitch - 0.3, 0.5);
				}
				else
				{
					maxPitch = Math.Max(Common.HXDATA.XH, Common.HXDATA.XL);
					double minPitch = Math.Min(Common.HXDATA.XH, Common.HXDATA.XL);
					Common.HXDATA.re = 1.28 * minPitch / 2.0 * Math.Pow(maxPitch / minPitch - 0.2, 0.5);
				}
				// The narrowest gap, min(XH-dc, 2*(diagonal-dc)), is multiplied by
				// NH+0.5*(tubeArr-1) gaps and by the open fin fraction. With tubeArr 1 that is NH
				// gaps and the second term vanishes. With tubeArr 0 it is NH-0.5 gaps plus one
				// full XH-wide strip.
				Common.HXDATA.Amin = Math.Min(Common.HXDATA.XH - Common.HXDATA.dc, 2.0 * (Math.Pow(0.25 * (Common.HXDATA.XH * Common.HXDATA.XH) + Common.HXDATA.XL * Common.HXDATA.XL, 0.5) - Common.HXDATA.dc)) * ((double) Common.HXDATA.NH + 0.5 * ((double) Common.HXDATA.tubeArr - 1.0)) * Common.HXDATA.W * (1.0 - Common.HXDATA.t / Common.HXDATA.p) + (1.0 - (double) Common.HXDATA.tubeArr) * Common.HXDATA.XH * Common.HXDATA.W * (1.0 - Common.HXDATA.t / Common.HXDATA.p);
			}
			// Gmax uses the total gas flow, dry part times (1+X), over the minimum free area.
			Common.HXDATA.Gmax = Common.HXDATA.m_gas_i * (1.0 + Common.HXDATA.X_gas_i) / Common.HXDATA.Amin;
			Common.HXDATA.curveNofD = 12.0;
			// The bend radius is half the larger pitch, computed in whichever branch ran above.
			Common.HXDATA.curveR = 0.5 * maxPitch;
			arr[99] = 1.0;
		}

		/// <summary>
		/// val carries loop, manifold and pipe dimensions. cnf[0] is the last index of the circuit
		/// list, and entries from index 10 hold tube codes. A negative entry starts an element, and
		/// one or two manifold numbers follow it. outval holds totals in 0..20, then five values
		/// per loop.
		/// </summary>
		internal static void CalCoil(double[] val, int[] cnf, double[] outval)
		{
			// State is cleared before the run and again in finally, so a thrown exception leaves
			// no GAS or FLD data behind.
			ClearCalculationState();
			try
			{
				// array is an untouched copy of cnf. Reversals read from it, so writing cnf in
				// place cannot read already swapped entries.
				int[] array = new int[cnf.Length];
				bool flag = false;
				Common.MAX_ITER = 200;
				// outval[20] stays 0 unless the run reaches the end and writes the status.
				outval[20] = 0.0;
				Common.HXDATA.NL = (int) val[0];
				// A single-row coil is treated as tubeArr 1 from here on.
				if (Common.HXDATA.NL == 1) Common.HXDATA.tubeArr = 1;
				Common.LOOPS.NL = (int) val[1];
				Common.HXDATA.NMI = (int) val[7];
				Network.NTW.n_of_strings = Common.HXDATA.NMI;
				Common.HXDATA.NMO = (int) val[8];

				// Inner diameters are outer diameter minus two walls, in millimetres, scaled to
				// metres. For example, 22 mm with a 1 mm wall gives 0.020 m.
				Common.HXDATA.dMi = 0.001 * (val[3] - 2.0 * val[11]);
				Common.HXDATA.dMo = 0.001 * (val[5] - 2.0 * val[12]);
				Common.HXDATA.dPipei = 0.001 * (val[4] - 2.0 * val[15]);
				Common.HXDATA.dPipeo = 0.001 * (val[6] - 2.0 * val[16]);
				Network.NTW.manyfold_in_type = (int) val[9];
				Network.NTW.manyfold_out_type = (int) val[10];
				Network.NTW.n_of_inlets_per_string = (int) val[13];
				Network.NTW.n_of_outlets_per_string = (int) val[14];

				Common.HXDATA.I_Pipe_Len[1] = 0.001 * val[17];
				Common.HXDATA.I_Pipe_Len[2] = 0.001 * val[18];
				Common.HXDATA.I_Pipe_Len[3] = 0.001 * val[19];
				Common.HXDATA.O_Pipe_Len[1] = 0.001 * val[20];
				Common.HXDATA.O_Pipe_Len[2] = 0.001 * val[21];
				Common.HXDATA.O_Pipe_Len[3] = 0.001 * val[22];
				Common.HXDATA.zPipes = val[23];

				// With equal inlet and outlet manifold counts, one number after the marker serves
				// both. Otherwise two numbers follow, and segStart skips past both.
				int separateManyfolds = 1;
				if (Common.HXDATA.NMI == Common.HXDATA.NMO) separateManyfolds = 0;
				Common.HXDATA.m_fld_i = Units.m_h2s(val[2]);

				Common.HXDATA.evenRow = cnf[2];
				int configLength = cnf[0];
				Array.Copy(cnf, array, cnf.Length);
				int segStart = 0;
				int segEnd = 0;
				// The first pass finds each element's tube run and reverses it when the thousands
				// part of the codes points the wrong way for flowType. With flowType 1,
				// [1001,2001,3001] becomes [3001,2001,1001]. configLength+1 acts as an end
				// sentinel. A run with one tube has segEnd equal to segStart and is never
				// reversed.
				int pos = 10;
				while (pos <= configLength + 1)
				{
					if (pos == configLength + 1 || cnf[pos] < 0)
					{
						if (segStart > 0 && segEnd > segStart &&
							((Common.HXDATA.flowType == 1 && cnf[segEnd] / 1000 > cnf[segStart] / 1000) ||
							(Common.HXDATA.flowType == 2 && cnf[segEnd] / 1000 < cnf[segStart] / 1000)))
						{
							for (int idx = segStart; idx <= segEnd; idx++)
							{
								cnf[idx] = array[segStart + segEnd - idx];
							}
						}
						flag = true;
						segStart = pos + 2 + separateManyfolds;
					}
					else if (flag)
					{
						flag = false;
					}
					else
					{
						segEnd = pos;
					}
					pos++;
				}
				// The second pass builds the loop elements from the reordered cnf.
				Common.LOOPS.FirstLoop = true;
				bool first = true; //Положение первого элемента петли
				for (pos = 10; pos <= configLength + 1; pos++)
				{
					// Если конец конфигурации то замкнём петлю и выйдем из цикла
					if (pos == configLength + 1)
					{
						Common.LOOPS.CloseLoop(Common.LOOPS.Active);
					} 
					// Если очередное значение конфигурации отрицательное, то создаём новый элемент
					else if (cnf[pos] < 0)
					{
						//Новый элемент петли
						Common.LOOPS.NewElement(Math.Abs(cnf[pos]));
						flag = true;
						Common.isFirstTube = true;
					}
					else if (flag)
					{
						// Manifold numbers are set by position after the marker. Outlet manifolds
						// are numbered after the NMI inlet ones. String_Id follows the inlet
						// manifold.
						if (cnf[pos - 1] < 0.0 && separateManyfolds == 0)
						{
							Common.LOOPS.Element[Common.LOOPS.Active].ManyfoldI = cnf[pos]; // Общий коллектор входа
							Common.LOOPS.Element[Common.LOOPS.Active].String_Id = cnf[pos]; // Номер струны
							Common.LOOPS.Element[Common.LOOPS.Active].ManyfoldO = Common.HXDATA.NMI + cnf[pos]; // коллектор выхода
							flag = false;
						}
						else if (cnf[pos - 2] < 0.0 && separateManyfolds == 1)
						{
							// With separate manifolds, the first number after the marker matches
							// neither branch, so flag stays set. At the second number, the inlet
							// is read from pos-1. For example, -3, 2, 5 with NMI 4 gives ManyfoldI
							// 2, String_Id 2 and ManyfoldO 9.
							Common.LOOPS.Element[Common.LOOPS.Active].ManyfoldI = cnf[pos - 1];
							Common.LOOPS.Element[Common.LOOPS.Active].String_Id = cnf[pos - 1];
							Common.LOOPS.Element[Common.LOOPS.Active].ManyfoldO = Common.HXDATA.NMI + cnf[pos];
							flag = false;
						}
					}
					else
					{
						// first is passed by reference, so AddNodes can carry the first-tube state
						// across the calls for one element.
						Common.LOOPS.Element[Common.LOOPS.Active].AddNodes(cnf[pos], Common.HXDATA.NW, ref first);
					}
				}
				// The ±1e10 sentinels let the first Min or Max below take the node coordinate.
				for (int idx = 1; idx < Network.NTW.xMinIn.Length; idx++)
				{
					Network.NTW.xMinIn[idx] = 1.0E+10;
					Network.NTW.yMinIn[idx] = 1.0E+10;
					Network.NTW.xMaxIn[idx] = -1.0E+10;
					Network.NTW.yMaxIn[idx] = -1.0E+10;
					Network.NTW.xMinOut[idx] = 1.0E+10;
					Network.NTW.yMinOut[idx] = 1.0E+10;
					Network.NTW.xMaxOut[idx] = -1.0E+10;
					Network.NTW.yMaxOut[idx] = -1.0E+10;
				}
				// Per string, inlet extents come from each element's first node and outlet extents
				// from its last node NN. The manifold length is the larger span, and its start is
				// the minimum along that axis. A tie, including a zero span, chooses y.
				for (pos = 1; pos <= Common.LOOPS.NL; pos++)
				{
					Network.NTW.xMinIn[Common.LOOPS.Element[pos].String_Id] = Math.Min(Network.NTW.xMinIn[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[1].x);
					Network.NTW.xMaxIn[Common.LOOPS.Element[pos].String_Id] = Math.Max(Network.NTW.xMaxIn[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[1].x);
					Network.NTW.xMinOut[Common.LOOPS.Element[pos].String_Id] = Math.Min(Network.NTW.xMinOut[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[Common.LOOPS.Element[pos].NN].x);
					Network.NTW.xMaxOut[Common.LOOPS.Element[pos].String_Id] = Math.Max(Network.NTW.xMaxOut[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[Common.LOOPS.Element[pos].NN].x);
					Network.NTW.yMinIn[Common.LOOPS.Element[pos].String_Id] = Math.Min(Network.NTW.yMinIn[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[1].y);
					Network.NTW.yMaxIn[Common.LOOPS.Element[pos].String_Id] = Math.Max(Network.NTW.yMaxIn[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[1].y);
					Network.NTW.yMinOut[Common.LOOPS.Element[pos].String_Id] = Math.Min(Network.NTW.yMinOut[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[Common.LOOPS.Element[pos].NN].y);
					Network.NTW.yMaxOut[Common.LOOPS.Element[pos].String_Id] = Math.Max(Network.NTW.yMaxOut[Common.LOOPS.Element[pos].String_Id], Common.LOOPS.Element[pos].Node[Common.LOOPS.Element[pos].NN].y);

					double spanX = Math.Abs(Network.NTW.xMinIn[Common.LOOPS.Element[pos].String_Id] - Network.NTW.xMaxIn[Common.LOOPS.Element[pos].String_Id]);
					double spanY = Math.Abs(Network.NTW.yMinIn[Common.LOOPS.Element[pos].String_Id] - Network.NTW.yMaxIn[Common.LOOPS.Element[pos].String_Id]);
					if (spanX > spanY)
					{
						Network.NTW.MILen[Common.LOOPS.Element[pos].String_Id] = spanX;
						Network.NTW.MIX0[Common.LOOPS.Element[pos].String_Id] = Network.NTW.xMinIn[Common.LOOPS.Element[pos].String_Id];
					}
					else
					{
						Network.NTW.MILen[Common.LOOPS.Element[pos].String_Id] = spanY;
						Network.NTW.MIX0[Common.LOOPS.Element[pos].String_Id] = Network.NTW.yMinIn[Common.LOOPS.Element[pos].String_Id];
					}

					spanX = Math.Abs(Network.NTW.xMinOut[Common.LOOPS.Element[pos].String_Id] - Network.NTW.xMaxOut[Common.LOOPS.Element[pos].String_Id]);
					spanY = Math.Abs(Network.NTW.yMinOut[Common.LOOPS.Element[pos].String_Id] - Network.NTW.yMaxOut[Common.LOOPS.Element[pos].String_Id]);
					if (spanX > spanY)
					{
						Network.NTW.MOLen[Common.LOOPS.Element[pos].String_Id] = spanX;
						Network.NTW.MOX0[Common.LOOPS.Element[pos].String_Id] = Network.NTW.xMinOut[Common.LOOPS.Element[pos].String_Id];
					}
					else
					{
						Network.NTW.MOLen[Common.LOOPS.Element[pos].String_Id] = spanY;
						Network.NTW.MOX0[Common.LOOPS.Element[pos].String_Id] = Network.NTW.yMinOut[Common.LOOPS.Element[pos].String_Id];
					}
				}
				// Fin area counts both fin faces minus the tube holes of diameter dc. Tube area
				// counts only the tube surface between fins.
				Common.HXDATA.Np = Common.HXDATA.W / Common.HXDATA.p;
				Common.HXDATA.L = (double)Common.HXDATA.NL * Common.HXDATA.XL;
				Common.HXDATA.H = (double)Common.HXDATA.NH * Common.HXDATA.XH;
				Common.HXDATA.Ap = 2.0 * Common.HXDATA.Np * (Common.HXDATA.H * Common.HXDATA.L - (double)Common.HXDATA.NH * (double)Common.HXDATA.NL * Common.Pi / 4.0 * Common.HXDATA.dc * Common.HXDATA.dc);
				Common.HXDATA.Ab = (double)Common.HXDATA.NH * (double)Common.HXDATA.NL * Common.HXDATA.W * (1.0 - Common.HXDATA.t / Common.HXDATA.p) * Common.Pi * Common.HXDATA.dc;
				Common.HXDATA.A0 = Common.HXDATA.Ab + Common.HXDATA.Ap;

				// These capacity rates use inlet temperature, pressure and humidity.
				Common.GAS.mC = Common.HXDATA.m_gas_i * Common.pGAS.CpG(Common.HXDATA.T_gas_i, Common.HXDATA.P_gas_i, Common.HXDATA.X_gas_i);
				Common.FLD.m = Common.HXDATA.m_fld_i;
				Common.FLD.mC = Common.FLD.m * Common.pFLD.CpL(Common.HXDATA.T_fld_i, Common.HXDATA.P_fld_i, Common.HXDATA.X_fld_i);

				// The starting duty is 70% of the smaller capacity rate times the inlet
				// temperature difference. It is positive when the fluid is warmer than the gas,
				// and its sign later picks the bubble or dew temperature.
				Common.HXDATA.Q_ex = Math.Min(Common.GAS.mC, Common.FLD.mC) * 0.7 * (Common.HXDATA.T_fld_i - Common.HXDATA.T_gas_i);
				Common.HXDATA.DP_gas = 0.0;
				Common.HXDATA.DP_gas_dry = 0.0;
				Common.HXDATA.DP_fld = 0.0;
				Common.HXDATA.GASv = 0.0;
				Common.HXDATA.FLDv = 0.0;
				Common.HXDATA.KA = 0.0;
				Common.GAS.Initialize(Common.GAS);
				Common.FLD.Initialize(Common.FLD);
				Network.NTW.setup();

				// Status is 1 for convergence, -2 when the network halts and -1 when the iteration
				// limit is hit.
				int status = 1;
				Common.nIter = 1;
				// Each pass updates the fluid, solves the network and then updates the gas. It
				// stops once both errors fall below 0.01.
				while (Common.nIter <= Common.MAX_ITER)
				{
					Common.FLD.Update(Common.FLD);
					Network.NTW.solve(Common.nIter);
					if (Network.NTW.halt)
					{
						status = -2;
						break;
					}
					Common.GAS.Update(Common.GAS);
					if (Math.Max(Common.FLD.Err, Common.GAS.Err) < 0.01)
					{
						break;
					}
					Common.nIter++;
				}
				// Exhausting the loop leaves nIter at MAX_ITER+1, so this check detects it and
				// brings nIter back to 200. Converging on pass 200 breaks with nIter 200 and keeps
				// status 1.
				if (Common.nIter - 1 == Common.MAX_ITER)
				{
					Common.nIter--;
					status = -1;
				}

				// Outlet relative humidity uses the inlet gas pressure. It is clamped to 0..1 and
				// reported in percent.
				double rhOut = Common.pGAS.rofTPX(Common.GAS.Tout(), Common.HXDATA.P_gas_i, Common.GAS.Xout());
				if (Common.pFLD.Category == FluidCategory.TPBM || Common.pFLD.Category == FluidCategory.TPPS)
				{
					double tBubble = Common.pFLD.Tb(Common.HXDATA.P_fld_o, Common.HXDATA.X_fld_o);
					double tDew = Common.pFLD.Td(Common.HXDATA.P_fld_o, Common.HXDATA.X_fld_o);
					// T_sat_o is the bubble temperature when Q_ex is positive and the dew
					// temperature otherwise. Both subcooling and superheat are always written, so
					// either may be negative.
					if (Common.HXDATA.Q_ex > 0.0)
					{
						Common.HXDATA.T_sat_o = tBubble - 273.15;
					}
					else
					{
						Common.HXDATA.T_sat_o = tDew - 273.15;
					}
					Common.HXDATA.DT_sc_o = tBubble - Common.HXDATA.T_fld_o;
					Common.HXDATA.DT_sh_o = Common.HXDATA.T_fld_o - tDew;
				}
				else
				{
					Common.HXDATA.T_sat_o = 0.0;
					Common.HXDATA.DT_sc_o = 0.0;
					Common.HXDATA.DT_sh_o = 0.0;
				}
				// Outputs are rescaled: duty by 1/1000, temperatures from K to °C, gas pressure
				// drop by 1000 and fluid pressure by 1/100. outval[18] is the gas water removed
				// per hour.
				outval[0] = Common.HXDATA.Q_ex / 1000.0;
				outval[1] = Common.HXDATA.Q_sens / 1000.0;
				outval[2] = Common.GAS.Tout() - 273.15;
				outval[3] = Math.Min(1.0, Math.Max(0.0, rhOut)) * 100.0;
				outval[4] = Common.HXDATA.T_fld_o - 273.15;
				outval[5] = Common.HXDATA.DP_gas * 1000.0;
				outval[6] = Common.HXDATA.DP_fld;
				outval[7] = Common.HXDATA.DP_gas_dry * 1000.0;
				outval[8] = Common.HXDATA.FLDv;
				outval[9] = Common.HXDATA.hGAS_dry;
				outval[10] = Common.HXDATA.hGAS_wet;
				outval[11] = Common.HXDATA.hFLD;
				outval[12] = Common.HXDATA.q_fld_o;
				outval[13] = Common.HXDATA.P_fld_o / 100.0;
				outval[14] = Common.HXDATA.T_sat_o;
				outval[15] = Common.HXDATA.DT_sc_o;
				outval[16] = Common.HXDATA.DT_sh_o;
				outval[17] = Common.HXDATA.A0;
				outval[18] = Common.HXDATA.m_gas_i * (Common.HXDATA.X_gas_i - Common.HXDATA.X_gas_o) * 3600.0;
				outval[19] = Common.nIter;
				outval[20] = status;
				// Loop n fills outval[16+5n..20+5n], so loop 1 uses 21..25. outval must hold at
				// least 21+5*NL entries.
				for (pos = 1; pos <= Common.LOOPS.NL; pos++)
				{
					outval[20 + (pos - 1) * 5 + 1] = Common.LOOPS.Element[pos].m_fld_i * 3600.0;
					outval[20 + (pos - 1) * 5 + 2] = Common.LOOPS.Element[pos].DP_inlet;
					outval[20 + (pos - 1) * 5 + 3] = Common.LOOPS.Element[pos].DP_straight;
					outval[20 + (pos - 1) * 5 + 4] = Common.LOOPS.Element[pos].DP_curves;
					outval[20 + (pos - 1) * 5 + 5] = Common.LOOPS.Element[pos].DP_outlet;
				}
			}
			finally
			{
				ClearCalculationState();
			}
		}

		/// <summary>
		/// Clears the shared GAS and FLD calculation objects through the Common helpers. Both ends
		/// of CalCoil rely on this.
		/// </summary>
		private static void ClearCalculationState()
		{
			Common.WG_GAS_Clear(Common.GAS);
			Common.BM_FLD_Clear(Common.FLD);
		}

		/// <summary>
		/// inp[0] selects the gas, and for code 3 inp[1..4] set the flue composition. inp[11] picks
		/// the property, which is computed from inp[12..14]. An unknown selector leaves outval[0]
		/// at 0.
		/// </summary>
		internal static void GetGasProp(double[] inp, double[] outval)
		{
			Fluids.SetGAS(ref Common.pGAS, (int) inp[0]);
			if ((int) inp[0] == 3)
			{
				TYPE_FLUE.D_Flue.nO2 = inp[1];
				TYPE_FLUE.D_Flue.nN2 = inp[2];
				TYPE_FLUE.D_Flue.nCO2 = inp[3];
				TYPE_FLUE.D_Flue.nH2O = inp[4];
			}
			outval[0] = 0.0;
			switch ((int) inp[11])
			{
				case 1:
					outval[0] = Common.pGAS.CpG(inp[12], inp[13], inp[14]);
					return;
				case 2:
					outval[0] = Common.pGAS.muG(inp[12], inp[13], inp[14]);
					return;
				case 3:
					outval[0] = Common.pGAS.lamG(inp[12], inp[13], inp[14]);
					return;
				case 4:
					outval[0] = Common.pGAS.PrG(inp[12], inp[13], inp[14]);
					return;
				case 5:
					outval[0] = Common.pGAS.rhoG(inp[12], inp[13], inp[14]);
					return;
				case 6:
					outval[0] = Common.pGAS.betaG(inp[12], inp[13], inp[14]);
					return;
				case 7:
					outval[0] = Common.pGAS.XofTPr(inp[12], inp[13], inp[14]);
					return;
				case 8:
					outval[0] = Common.pGAS.XofTPh(inp[12], inp[13], inp[14]);
					return;
				case 9:
					outval[0] = Common.pGAS.rofTPX(inp[12], inp[13], inp[14]);
					return;
				case 10:
					outval[0] = Common.pGAS.dhsdT(inp[12], inp[13]);
					return;
				case 11:
					outval[0] = Common.pGAS.hG(inp[12], inp[13], inp[14]);
					return;
				case 12:
					outval[0] = Common.pGAS.Tdp(inp[12], inp[13]);
					return;
				case 13:
					outval[0] = Common.pGAS.TofhPX(inp[12], inp[13], inp[14]);
					return;
				case 14:
					outval[0] = Common.pGAS.TofhsP(inp[12], inp[13]);
					return;
				case 15:
					outval[0] = Common.pGAS.hfg();
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// array[0] selects the fluid category. For category 1, the glycol code is clamped to 1..2
		/// and VolX to 0..100, so code 5 becomes 2 and -10 becomes 0. The saturation selectors 22
		/// to 27 take array[12] and array[13] positionally. An unknown selector returns 0.
		/// </summary>
		public static void GetFldProp(double[] inputValues, double[] outputValues)
		{
			double[] array = inputValues;
			int category = (int) array[0];
			int glycolCode = (int) array[1];
			double volX = array[2];// контрольное значение присваиваемой глобальной переменной
			int property = (int) array[11];
			double t = array[12];
			Fluids.SetFLD(ref Common.pFLD, category);
			double p = array[13];
			if (category == 1)
			{
				TYPE_WATER.D_WATER.GlycolCode = Math.Min(Math.Max(glycolCode, 1), 2);
				TYPE_WATER.D_WATER.VolX = Math.Min(Math.Max(volX, 0.0), 100.0);
			}
			double x = array[14];
			double q = array[15];
			double result;
			switch (property)
			{
				case 1:
					result = Common.pFLD.CpL(t, p, x);
					break;
				case 2:
					result = Common.pFLD.CpG(t, p, x);
					break;
				case 3:
					result = Common.pFLD.muL(t, p, x);
					break;
				case 4:
					result = Common.pFLD.muG(t, p, x);
					break;
				case 5:
					result = Common.pFLD.lamL(t, p, x);
					break;
				case 6:
					result = Common.pFLD.lamG(t, p, x);
					break;
				case 7:
					result = Common.pFLD.PrL(t, p, x);
					break;
				case 8:
					result = Common.pFLD.PrG(t, p, x);
					break;
				case 9:
					result = Common.pFLD.rhoL(t, p, x);
					break;
				case 10:
					result = Common.pFLD.rhoG(t, p, x);
					break;
				case 11:
					result = Common.pFLD.betaL(t, p, x);
					break;
				case 12:
					result = Common.pFLD.betaG(t, p, x);
					break;
				case 13:
					result = Common.pFLD.hL(t, p, x);
					break;
				case 14:
					result = Common.pFLD.hG(t, p, x);
					break;
				case 15:
					result = Common.pFLD.hLG(t, p, x, q);
					break;
				case 16:
					result = Common.pFLD.XL(t, p);
					break;
				case 17:
					result = Common.pFLD.XG(t, p);
					break;
				case 18:
					result = Common.pFLD.sL(t, p, x);
					break;
				case 19:
					result = Common.pFLD.sG(t, p, x);
					break;
				case 20:
					result = Common.pFLD.vL(t, p, x);
					break;
				case 21:
					result = Common.pFLD.vG(t, p, x);
					break;
				case 22:
					result = Common.pFLD.Tb(t, p);
					break;
				case 23:
					result = Common.pFLD.Td(t, p);
					break;
				case 24:
					result = Common.pFLD.Pb(t, p);
					break;
				case 25:
					result = Common.pFLD.Pd(t, p);
					break;
				case 26:
					result = Common.pFLD.sigma(t, p);
					break;
				case 27:
					result = Common.pFLD.Pcr(t);
					break;
				default:
					result = 0.0;
					break;
			}
			outputValues[0] = result;
		}
	}
}
