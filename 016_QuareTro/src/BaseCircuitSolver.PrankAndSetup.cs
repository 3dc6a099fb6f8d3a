/*
 * Assigns heat-exchanger tubes to circuits. Tubes are read from the grid HePrimarySettings.Tubes,
 * which takes zero-based tube and row indexes, or from HePrimarySettings.TubesList, whose
 * TubePosition and RowPosition are one-based. Each tube taken gets IsAllocated set, and each
 * finished SingleCircuitDAKAR is appended to a caller-owned list. PrankCircuit and
 * PrankCircuitZeller fill a circuit by simple walks. SetCircuit builds one circuit of a requested
 * length, can retry a failed attempt kept in CurrentCircuit, and decides through changeType
 * whether the caller should switch circuit type. SetHeAndCircuitsAutoGen copies option flags and
 * resets counters before running CircuitsAutoGen, with CalcTubesInCircuits called before
 * SetStartHigh.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
	public partial class BaseCircuitSolver
	{
		/// <summary>
		/// Fa la prank tube a partire dalla tubo di Start ed aggiunge il circuito a result
		/// </summary>
		private void PrankCircuit(List<SingleCircuitDAKAR> result, ref int tubePos, ref int rowPos, ref int rowIncrement, int tubesNum)
		{
			SingleCircuitDAKAR ci = new SingleCircuitDAKAR
			{
				TubeSingleCircuit = new List<SingleTubeDAKAR>()
			};
			// yMax is the largest Y in the last tube column (row 0, and row 1 when there are at
			// least two rows); the single-circuit rule below compares tube Y against it.
			double yMax = HePrimarySettings.Tubes[TubesNumber - 1, 0].Y;
			if (RowsNumber > 1)
			{
				yMax = Math.Max(yMax, HePrimarySettings.Tubes[TubesNumber - 1, 1].Y);
			}//servono per mettere a specchio le tube quando siamo sulla fila centrale (caso linear One Row)

			// Each pass moves first and then takes the tube it lands on. Closed tubes are passed
			// over without being counted, so the loop keeps moving until tubesNum open tubes are
			// collected.
			while (ci.TubeSingleCircuit.Count < tubesNum)
			{
				// The next step would leave the grid, so the direction reverses and rowPos steps
				// one row back inside. Example with 3 rows, rowPos 2 and rowIncrement +1:
				// rowIncrement becomes -1 and rowPos becomes 1.
				if ((rowPos + rowIncrement) > RowsNumber - 1 || (rowPos + rowIncrement) < 0)//Sono arrivato all'ultima riga
				{
					rowIncrement = -rowIncrement;
					if (rowIncrement < 0)
					{
						// With a single row neither test passes and rowPos stays 0; only tubePos
						// moves.
						if (rowPos + 1 < RowsNumber)
						{
							rowPos++;
						}
						else if (rowPos - 1 >= 0)
						{
							rowPos--;
						}
					}
					else
					{
						if (rowPos - 1 < 0)
						{
							if (rowPos + 1 < RowsNumber)
							{
								rowPos++;
							}
						}
						else
						{
							rowPos--;
						}
					}
					// In a multi-row, non-linear layout the column advances only on a bounce off
					// row 0, when the increment turns positive. A linear or single-row layout
					// advances on every bounce.
					if (rowIncrement > 0 || Geometry.IsLinear || RowsNumber == 1)
					{
						tubePos++;
					}
				}
				else//sono ancora in mezzo
				{
					rowPos += rowIncrement;
				}
				if (!HePrimarySettings.Tubes[tubePos, rowPos].Closed)
				{
					// For a single circuit with more than 3 rows, reaching a tube at yMax past row
					// 1 sends the walk back to row 0, or to row 1 when row 0 of that column is
					// already taken, and reverses direction. Resetting yMax to 0 stops later tubes
					// from matching unless their Y is 0.
					if (CircuitsNumber == 1 && RowsNumber > 3)
					{
						if (HePrimarySettings.Tubes[tubePos, rowPos].Y == yMax && rowPos > 1)
						{
							if (HePrimarySettings.Tubes[tubePos, 0].IsAllocated)
							{
								rowPos = 1;
							}
							else
							{
								rowPos = 0;
							}

							rowIncrement = -rowIncrement;
							yMax = 0d;
						}

					}
					ci.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tubePos, rowPos]);
					// The flag is set only on tubes added here, so callers can see which tubes are
					// used.
					ci.TubeSingleCircuit.Last().IsAllocated = true;
				}
			}


			result.Add(ci);//ho aggiunto il circuito alla lista
		}

		private void PrankCircuitZeller(List<SingleCircuitDAKAR> result, int tubesNum)
		{
			List<SingleTubeDAKAR> tubesAvailibles = new List<SingleTubeDAKAR>();
			List<SingleTubeDAKAR> returnV = new List<SingleTubeDAKAR>();
			SingleCircuitDAKAR ci = new SingleCircuitDAKAR();
			SingleTubeDAKAR t = new SingleTubeDAKAR();
			int tubeP = 0;
			//limito l'ambito del circuito ad una determinata area
			t = HePrimarySettings.TubesList.FindAll(td => td.IsAllocated == false).OrderBy(td => td.Y).ThenBy(td => td.X).ToList()[0];

			// The seed is the free tube with the lowest Y, then the lowest X. Indexing [0] throws
			// ArgumentOutOfRangeException when no free tube is left.
			tubesAvailibles.Add(t);
			t.IsAllocated = true;

			// Whole columns of free tubes are gathered, starting at the seed's one-based
			// TubePosition, until at least tubesNum tubes are held. The seed is not added twice
			// because it is already flagged.
			tubeP = t.TubePosition;
			while (tubesAvailibles.Count < tubesNum)
			{
				tubesAvailibles.AddRange(HePrimarySettings.TubesList.FindAll(td => td.IsAllocated == false && td.TubePosition == tubeP));
				tubeP++;
			}

			// controllo se ho allocato tubi in più
			if (tubesAvailibles.Count > tubesNum)
			{
				// Surplus tubes are dropped from the highest Y down. Example: 10 gathered and
				// tubesNum 8 leaves out the two tubes with the largest Y.
				int diffe = tubesAvailibles.Count - tubesNum;

				tubesAvailibles = tubesAvailibles.OrderByDescending(td => td.Y)
					.ThenBy(td => td.X).ToList();

				for (int i = 0; i < diffe; i++)
				{
					tubesAvailibles.Remove(tubesAvailibles[0]);
				}
			}
			int rowCount = 0;

			int j = 1;
			// The tubes are ordered as a serpentine over pairs of one-based rows: pass 1 takes
			// rows 1–2 by ascending Y, pass 2 takes rows 3–4 by descending Y, and so on.
			while (returnV.Count < tubesAvailibles.Count)
			{
				if ((j) % 2 != 0)   // j dispari
				{
					returnV.AddRange(tubesAvailibles.FindAll(td => td.RowPosition > rowCount && td.RowPosition <= (rowCount + 2)).OrderBy(td => td.Y));
				}
				else // j pari
				{
					returnV.AddRange(tubesAvailibles.FindAll(td => td.RowPosition > rowCount && td.RowPosition <= (rowCount + 2)).OrderByDescending(td => td.Y));
				}
				// seleziono le righe in base al giro
				j++;
				rowCount += 2;
			}
			// Only the first tubesNum of the ordered list are flagged, so tubes trimmed above stay
			// free.
			for (int i = 0; i < tubesNum; i++)
			{
				ci.TubeSingleCircuit.Add(returnV[i]);
				ci.TubeSingleCircuit.Last().IsAllocated = true;
			}
			result.Add(ci);


		}

		private bool SetHeForAutoGen()
		{
			
			//Setting HL
			HePrimarySettings.CalcTubesInCircuits(Geometry);
			// The HighRow value is saved before any change so the branches below can compare
			// against it.
			bool setHl = HighRow;
			// Boiler positions and the "ED" sign are switched to Extended. With an even row count,
			// HighRow is inverted from its saved value.
			if (WpType.Type == WorkingPositionType.Boiler || HeType.Sign == "ED")//se è un sisterna a specchio no HL
			{
				WpType.Type = WorkingPositionType.Extended;
				if (RowsNumber % 2 == 0)
				{
					if (setHl)
					{
						HighRow = false;
					}
					else
					{
						HighRow = true;
					}
				}
			}
			else
			{
				
				SetStartHigh();
				//No setting high row
				if (RowsNumber % 2 != 0 && setHl != HighRow)
				{
					HePrimarySettings.CalcTubesInCircuits(Geometry);
					SetStartHigh();//Ho tolto la highRow
				}
			}

			// The result is decided only by GenerateGeometry.
			if (!HePrimarySettings.GenerateGeometry(Geometry, false, true))
			{
				return false;
			}

			return true;
		}

		public bool SetHeAndCircuitsAutoGen(bool generatePrank, bool testWithoutTimeOut)
		{
			// The default call turns every option off.
			return SetHeAndCircuitsAutoGen(generatePrank, testWithoutTimeOut, new bool[8] { false, false, false, false, false, false, false, false });
		}


		/// <summary>
		/// settings must have at least 8 entries because index 7 is read; index 6 is not read here.
		/// The method returns true whatever CircuitsAutoGen produces, and that result is kept in
		/// CircuitsData.
		/// </summary>
		public bool SetHeAndCircuitsAutoGen(bool generatePrank, bool testWithoutTimeOut, bool[] settings)
		{

			ShowCircuitOrderMsgBox = false;
			// Setting HL
			HePrimarySettings.CalcTubesInCircuits(Geometry);

			SetStartHigh();

			//Avoid super circuit (tutti abassadori eccetto non più di 2 di tipo 1 sul confine)
			this.FlyHigh = settings[0];
			//Avoid consecutive superheater circuit (super settore - primo circuito originale)
			this.AvoidSuperSuper = settings[1];

			//Avoid super heater circuit
			this.AvoidSuper = settings[2];

			this.AvoidMirrorCompletely = settings[3];

			//Priority to mirror circuits
			this.MirrorPriority = settings[4];

			//	avoid mirror circuit meaning moving up towards the inlet
			this.AvoidMirrorInRifa = settings[5];

			startWithType2 = settings[7];

			// The deletion counters and the second-row and critical-diagonal flags are reset so
			// each generation run starts clean.
			this.LastCircuitsDeleted = 0;
			this.LastCircuitsToBeDeleted = 0;
			this.AdmitSecondRowClosure = false;

			this.CriticalDiagActivated = false;

			this.CircuitsData = this.CircuitsAutoGen(generatePrank, testWithoutTimeOut);

			return true;
		}




		/// <summary>
		/// Builds one circuit of TubesCircuitTypeCurrent tubes and appends it to circs. When
		/// CurrentCircuit is set, this is a retry of a failed attempt that restarts from its first
		/// tube. When CurrentCircuit is null, a new start is chosen after the last circuit. A
		/// stalled walk or a wrong final length throws CircuitNotClosedException, and
		/// CurrentCircuit then holds the failed circuit for the next call.
		/// </summary>
		private void SetCircuit(int TubesCircuitTypeCurrent, ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr, List<SingleCircuitDAKAR> circs, ref int sectorCircuitsAlreadyDone, bool drawingCircuitInSector, ref bool changeType)
		{
			int rowIncrTemp = rowIncr;
			SingleCircuitDAKAR sctemp = new SingleCircuitDAKAR();
			if (CurrentCircuit != null)
			{
				// A mirror-made circuit is retried through its source circuit.
				if (CurrentCircuit.CreatedByMirror)
				{
					CurrentCircuit = CurrentCircuit.AssociatedCircuit;
				}
				CurrentCircuit.PrawnWalk = false;
				CurrentCircuit.TubeSingleCircuit[0].IsAllocated = true;
				// All tubes except the first are freed. PrawnWalk records whether any step went to
				// a lower RowPosition than the step before.
				for (int i = 1; i < CurrentCircuit.TubeSingleCircuit.Count; i++)
				{
					CurrentCircuit.TubeSingleCircuit[i].IsAllocated = false;
					if (CurrentCircuit.TubeSingleCircuit[i].RowPosition < CurrentCircuit.TubeSingleCircuit[i - 1].RowPosition)
					{
						CurrentCircuit.PrawnWalk = true;
					}
				}

				SetLastTubes(circs);
				sctemp = CurrentCircuit;
				// One-based positions are converted to grid indexes, and rowPos and tubePos
				// restart from the first tube.
				SingleTubeDAKAR tubStart = HePrimarySettings.Tubes[sctemp.TubeSingleCircuit[0].TubePosition - 1, sctemp.TubeSingleCircuit[0].RowPosition - 1];
				sctemp.TubeSingleCircuit.Clear();
				tubStart.IsAllocated = true;
				sctemp.TubeSingleCircuit.Add(tubStart);
				rowPos = tubStart.RowPosition - 1;
				tubePos = tubStart.TubePosition - 1;
			}
			else
			{
				SetLastTubes(circs);
				sctemp.TubeSingleCircuit = new List<SingleTubeDAKAR>();

				if (circs.Count > 0)
				{
					int circTemp = circs.Count - 1;
					// Only one trailing mirror circuit is skipped, so the next start follows the
					// last circuit that was generated directly.
					if (circs[circTemp].CreatedByMirror)
					{
						circTemp--;
					}
					SetNextStart(circs[circTemp].TubeSingleCircuit[0], rowIncr, tubeIncr, ref rowPos, ref tubePos); // mette alla riga wp type
				}
				else
				{

					// For the first circuit the start is the free tube with the lowest Y, then the
					// lowest X.
					SingleTubeDAKAR t = HePrimarySettings.TubesList.FindAll(td => td.IsAllocated == false).OrderBy(td => td.Y).ThenBy(td => td.X).ToList()[0];
					tubePos = t.TubePosition - 1;
					rowPos = t.RowPosition - 1;
				}

				// forzatura

				if (circs.Count == CircuitsNumber - 1 && TubesCircuitTypeCurrent == TubesCircuitsType1 && TubesCircuitTypeCurrent == RowsNumber / 2
					&& RowsNumber > 1 && rowPos == 0 && !HePrimarySettings.Tubes[tubePos, rowPos + 1].IsAllocated)
				{
					// For the last circuit, when type 1 length equals half the rows (for example 3
					// tubes with 6 rows) and the start lands on row 0 with row 1 free, the start
					// moves to row 1.
					rowPos++;
				}
				HePrimarySettings.Tubes[tubePos, rowPos].IsAllocated = true;
				sctemp.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tubePos, rowPos]);

				// Sector circuits compare tubePos with the end-of-sector diagonal recorded for the
				// row to set IsInSectorUp.
				if (CircuitForSector[0, 0] + CircuitForSector[1, 0] > 0 && !MirrorPriority)
				{
					//sono nel sottosettore, ma controllo che sia sotto e non sopra al diagonale di fine sottosettore
					if (DiagonalEndOfSector != null && tubePos > DiagonalEndOfSector[rowPos, 1])//sopra alla diag di fine, sono in alto
					{
						sctemp.IsInSectorUp = false;
					}
					else // sotto alla diag di fine, sono in basso
					{
						sctemp.IsInSectorUp = true;
					}
				}
				else if (tubePos == 0 && circs.Count == 0)
				{
					sctemp.IsInSectorUp = true;
				}

				// settore in basso ==> è in fondo
				if (tubePos >= TubesNumber - Math.Ceiling((double)RowsNumber / 2))
				{
					// The bottom sector covers the last ceil(RowsNumber/2) columns. Example: 20
					// tubes and 5 rows gives tubePos 17 or more.
					sctemp.IsInSectorDown = true;
				}
				else
				{
					sctemp.IsInSectorDown = false;
				}

				DiagonAlley(sctemp);
			}
			try
			{
				// twoSupStr true selects the step-by-step walk below. A retry keeps it true and so
				// always walks.
				bool twoSupStr = true;
				bool diagSuperOK = false;
				bool checkSuperSupForSingleTube = AvoidSuperSuper;
				List<SingleTubeDAKAR> listHTubes = new List<SingleTubeDAKAR>();
				SingleTubeDAKAR tubtemp = new SingleTubeDAKAR();
				if (CurrentCircuit == null)
				{
					twoSupStr = false;
					int maxStraightSupToSkip = 0;
					GetHorizontalTubes(sctemp, TubesCircuitTypeCurrent, CurrentLastTube, ref listHTubes, ref tubtemp);
					//Superheater diagonal emergency
					List<SingleTubeDAKAR> superSuperFrontierDiagonl = new List<SingleTubeDAKAR>();
					// This looks two one-based rows below tubtemp in its column.
					// checkSuperSupForSingleTube turns on when that diagonal has more than one
					// free tube at or below CurrentLastTube.Y, or when any of its tubes has a free
					// deeper tube in its column.
					if (tubtemp.RowPosition + 2 <= RowsNumber)
					{
						superSuperFrontierDiagonl = HePrimarySettings.Tubes[tubtemp.TubePosition - 1, tubtemp.RowPosition + 1].Diagonal;
						if (superSuperFrontierDiagonl.FindAll(td => td.IsAllocated == false && td.Y <= CurrentLastTube.Y).Count > 1)
						{
							checkSuperSupForSingleTube = true;//check super super = True
						}
						else
						{
							for (int i = 0; i < superSuperFrontierDiagonl.Count; i++)
							{

								if (HePrimarySettings.TubesList.Find(td => td.TubePosition == superSuperFrontierDiagonl[i].TubePosition
									&& td.Y <= CurrentLastTube.Y && td.IsAllocated == false && td.RowPosition > superSuperFrontierDiagonl[i].RowPosition) != null)
								{
									checkSuperSupForSingleTube = true;//check super super = True
									break;
								}

							}
						}
					}
					else
					{
						superSuperFrontierDiagonl = null;
					}

					// Free diagonal tubes within CurrentLastTube.Y are summed on every other row
					// below the start, stopping at the first empty diagonal. Example: type 4 with
					// sums 2 + 2 = 4 > 3 makes diagSuperOK true.
					for (int j = sctemp.TubeSingleCircuit[0].RowPosition + 1; j < RowsNumber; j += 2)
					{
						int diagCount = HePrimarySettings.Tubes[sctemp.TubeSingleCircuit[0].TubePosition - 1, j].Diagonal
							.FindAll(td => td.IsAllocated == false && td.Y <= CurrentLastTube.Y).Count;
						if (diagCount == 0)
						{
							break;
						}
						maxStraightSupToSkip += diagCount;
					}


					diagSuperOK = AvoidSuper || maxStraightSupToSkip > TubesCircuitTypeCurrent - 1;



					if (!twoSupStr)
					{
						if (checkSuperSupForSingleTube == true && diagSuperOK == true)
						{
							twoSupStr = true;
						}
						// Circuits no longer than ceil(RowsNumber/2) always take the walk.
						if (TubesCircuitTypeCurrent <= Math.Ceiling((double)RowsNumber / 2))
						{
							twoSupStr = true;//serve a forzare il circuito di tipo 1 a prendere successivo dispari
						}
					}
				}
				//il super in tuttalungo è consentito SOLO dove c'è il super in diagonale

				if (!twoSupStr)
				{
					// Otherwise SuperWonderfulWall builds the rest of the circuit.
					SuperWonderfulWall(sctemp, TubesCircuitTypeCurrent, circs.Count, checkSuperSupForSingleTube, ref listHTubes, ref tubtemp);
				}
				else
				{
					rowPosPrec = rowPos;
					tubePosPrec = tubePos;
					bool closeOnSecondRow = false;
					// Closing on the second row is allowed for mid-length types when the start
					// column's last row is taken and free last-row tubes are no more than
					// ceil(remaining circuits/2). Example: 3 free and 6 remaining gives 3 ≤ 3.
					if (TubesCircuitTypeCurrent > RowsNumber / 2 && TubesCircuitTypeCurrent < RowsNumber && sctemp.TubeSingleCircuit[0].RowPosition > 1
						&& HePrimarySettings.Tubes[sctemp.TubeSingleCircuit[0].TubePosition - 1, RowsNumber - 1].IsAllocated)
					{
						if (HePrimarySettings.TubesList.FindAll(td => td.RowPosition == RowsNumber && td.IsAllocated == false).Count
							<= Math.Ceiling((double)(CircuitsNumber - circs.Count) / 2))
						{
							closeOnSecondRow = true;
							AdmitSecondRowClosure = true;
						}
					}
					for (int i = 0; i < TubesCircuitTypeCurrent - 1; i++)
					{
						// OLD_H is the constrained stepping mode. It is used near the end of the
						// run, on retries, under critical-diagonal or second-row closure, and for
						// late circuits starting near the middle column.
						if (closeOnSecondRow || CriticalDiagActivated || circs.Count == CircuitsNumber - 1 || CurrentCircuit != null
							|| (circs.Count >= CircuitsNumber - 3 && Math.Abs(sctemp.TubeSingleCircuit[0].TubePosition - TubesNumber / 2) < TubesNumber / 6))
						{
							sctemp.Algorithm = "OLD_H";
							SetNext(sctemp, rowIncr, ref rowIncrTemp, tubeIncr, rowPosPrec, tubePosPrec, ref rowPos, ref tubePos, circs.Count, TubesCircuitTypeCurrent, true, sctemp.IsInSectorDown, sctemp.IsInSectorUp, false);
							sctemp.AlgorithmEnum = CircuitGenType.OLD_H;
						}
						else
						{
							sctemp.Algorithm = "OLD_L";
							sctemp.AlgorithmEnum = CircuitGenType.OLD_L;
							SetNext(sctemp, rowIncr, ref rowIncrTemp, tubeIncr, rowPosPrec, tubePosPrec, ref rowPos, ref tubePos, circs.Count, TubesCircuitTypeCurrent, false, sctemp.IsInSectorDown, sctemp.IsInSectorUp, false);
						}
						// If SetNext did not move, the walk is stuck. Its tubes are freed and it
						// is kept as CurrentCircuit before the throw.
						if (rowPosPrec == rowPos && tubePosPrec == tubePos)
						{
							this.LastCircuitsDeleted = 0;

							this.CurrentCircuit = sctemp;
							foreach (SingleTubeDAKAR singleTube in sctemp.TubeSingleCircuit)
							{
								singleTube.IsAllocated = false;
							}

							throw new CircuitNotClosedException();
						}
						HePrimarySettings.Tubes[tubePos, rowPos].IsAllocated = true;
						sctemp.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tubePos, rowPos]);
						rowPosPrec = rowPos;
						tubePosPrec = tubePos;
					}
				}
			}
			catch (Exception)
			{
				// Any failure keeps the partial circuit for a retry and leaves circs unchanged.
				CurrentCircuit = sctemp;
				throw;
			}


			changeType = false;// in base alla direzione verifica se è il caso di spezzare a specchio

			CurrentCircuit = sctemp;

			// Critical-diagonal mode without moreShortCircuits, or startWithType2, never asks for
			// a type change.
			if ((CriticalDiagActivated == true && moreShortCircuits == false) || startWithType2)
			{
				changeType = false;
			}
			else
			{
				if (changeType == false)
				{
					changeType = false;
					// For the shorter type, the first matching rule below decides changeType.
					if (TubesCircuitTypeCurrent < TubesCircuitsType2)
					{
						int doneCircuitsType2 = circs.FindAll(td => td.TubeSingleCircuit.Count == this.TubesCircuitsType2).Count;
						// cerco le condizioni per cui passare direttamente a tubesC2 se possibile
						if (
							doneCircuitsType2 >= CircuitsType2 ||
							(
								MirrorPriority == true
									&& MirrorFail == false
									&& ((CircuitsType2 - doneCircuitsType2) > 0
										&& ((CircuitsType2 - doneCircuitsType2) % 2) != 0)
							))
						{
							// Stay on this type when the type 2 quota is met, or when mirror
							// priority is on, no mirror has failed and an odd number of type 2
							// circuits remains.
							changeType = false;
						}
						// se sono su tubi1 = RowsNumber/2 e il tanto è già stato fatto in posizione verticale subito
						else if (TubesCircuitsType1 == TubesCircuitTypeCurrent && TubesCircuitTypeCurrent == RowsNumber / 2 && sctemp.TubeSingleCircuit[0].RowPosition == 2 && sctemp.TubeSingleCircuit.Find(td => td.TubePosition != sctemp.TubeSingleCircuit[0].TubePosition) == null)
						{
							changeType = false; // fa MT1 in posizione verticale
						} // se non ho rispettato il numero di tanti va subito a fare il secondo
						else if (sctemp.TubeSingleCircuit.Count != TubesCircuitTypeCurrent)
						{
							// A circuit that did not reach its length asks to switch type.
							changeType = true;
						} // se l'ultima non è l'ultima Tube del fasci (non bisogna cambiare anzi bisogna continuare)
						else if (sctemp.TubeSingleCircuit[TubesCircuitTypeCurrent - 1] == CurrentLastTube)
						{
							// Ending on CurrentLastTube means this type should continue.
							changeType = false;
						}
						// prima Diagonal cade sopra alla mezzeria e ci stanno ancora row da fare
						else if (sctemp.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].RowPosition < RowsNumber
							&& (Math.Ceiling((double)RowsNumber / 2) > sctemp.TubeSingleCircuit.Count))
						{
							changeType = true;
						} // per i circuiti corti di tipo 2 (+Busata) è importante finire in basso
						else if (sctemp.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].RowPosition < RowsNumber - 1)
						{
							// Short circuits ending above row RowsNumber-1 switch type so the next
							// one can finish lower.
							changeType = true;
						}
						// cerco di specchiare le Busate
						else if ((TubesCircuitsType1 == TubesCircuitTypeCurrent ? TubesCircuitsType2 : TubesCircuitsType1)
							- TubesCircuitTypeCurrent == RowsNumber - sctemp.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].RowPosition)
						{
							// Switch type when the length difference between the two types equals
							// the rows left below the last tube. Example: lengths 3 and 5, 6 rows
							// and a last tube on row 4 give 2 = 2.
							changeType = true;
						} // se ci sono ancora righe da sistemare e ho superato il numero di circuiti tubi max
						else if (sctemp.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].RowPosition < RowsNumber && circs.FindAll(sct => sct.TubeSingleCircuit.Count == TubesCircuitsType2).Count < CircuitsType2)
						{

							// caso in cui per terminare devo penetrare in mezzeria
							if (sctemp.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].RowPosition < RowsNumber && sctemp.TubeSingleCircuit[0].RowPosition == 1 && Math.Ceiling((double)RowsNumber / 2) == sctemp.TubeSingleCircuit.Count &&
								sctemp.TubeSingleCircuit.Find(td => td.Y != sctemp.TubeSingleCircuit[0].Y) != null && sctemp.TubeSingleCircuit.Count > 2 && sctemp.TubeSingleCircuit[2].Y > sctemp.TubeSingleCircuit[1].Y && sctemp.TubeSingleCircuit[2].X > sctemp.TubeSingleCircuit[1].X)
							{

								// To reach the middle, the row-2 tube half a pitch above the
								// second tube is inserted at index 2. The nearest free last-row
								// tube is then added, so the circuit grows by two tubes.
								SingleTubeDAKAR temp = HePrimarySettings.TubesList.Find(td => td.Y == sctemp.TubeSingleCircuit[1].Y + Geometry.HalfTubePitch && td.RowPosition == 2);
								if (temp != null && !temp.IsAllocated)
								{
									List<SingleTubeDAKAR> rowLast = HePrimarySettings.TubesList
										.FindAll(td => td.Y <= sctemp.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].Y + Geometry.HalfTubePitch && td.Y <= CurrentLastTube.Y && td.RowPosition == RowsNumber && !td.IsAllocated).OrderBy(td => td.Y).ToList();
									if (rowLast != null && rowLast.Count > 0)
									{
										sctemp.TubeSingleCircuit.Insert(2, temp);
										temp.IsAllocated = true;
										sctemp.TubeSingleCircuit.Add(rowLast[0]);
										rowLast[0].IsAllocated = true;
										sctemp.Algorithm += "_CT_NEW";
									}
								}
							}
							if (sctemp.TubeSingleCircuit.Count == TubesCircuitsType1)
							{
								SingleTubeDAKAR endT = sctemp.TubeSingleCircuit.Last();
								int le = 0;
								if (endT != null && endT.Diagonal != null)
								{
									foreach (SingleTubeDAKAR se in endT.Diagonal)
									{
										if (!se.IsAllocated && se.Y <= CurrentLastTube.Y)
										{
											le++;
										}
									}
									// Exactly two free diagonal tubes at the end of a type 1
									// circuit ask for a type change.
									if (le == 2)
									{
										changeType = true;
									}
								}

							}
						}
					}
					else
					{
						int doneCircuitsType1 = circs.FindAll(td => td.TubeSingleCircuit.Count == this.TubesCircuitsType1).Count;

						// For the longer type, keep it while mirror priority has an odd number of
						// type 1 circuits left. Otherwise switch when the tube at index
						// TubesCircuitsType2-3 lies on the last row.
						if (MirrorPriority == true && MirrorFail == false && ((CircuitsType1 - doneCircuitsType1) > 0 && ((CircuitsType1 - doneCircuitsType1) % 2) != 0))
						{
							changeType = false;
						}
						else if (TubesCircuitsType2 != 0
							&& circs.FindAll(td => td.TubeSingleCircuit.Count == this.TubesCircuitsType1).Count != CircuitsType1
							&& sctemp.TubeSingleCircuit[TubesCircuitsType2 - 3].RowPosition == RowsNumber)
						{
							changeType = true;
						}


					}
					if (moreShortCircuits == true && TubesCircuitTypeCurrent == TubesCircuitsType2)
					{
						SingleTubeDAKAR s = HePrimarySettings.TubesList.FindAll(tds => tds.IsAllocated == false && tds.Y > sctemp.TubeSingleCircuit[0].Y).OrderBy(tds => tds.Y).ThenBy(tds => tds.X).ToList()[0];
						SingleTubeDAKAR s1 = HePrimarySettings.TubesList.FindAll(tds => tds.IsAllocated == false && tds.Y > sctemp.TubeSingleCircuit.Last().Y).OrderBy(tds => tds.Y).ThenByDescending(tds => tds.X).ToList()[0];
						// A Y gap larger than half a pitch between the next free tubes past the
						// start and past the end asks for a type change.
						if (Math.Abs(s.Y - s1.Y) > Geometry.HalfTubePitch)
						{
							changeType = true;
						}
					}
				}
			}

			// The circuit is stored before the length check, so a throw below leaves it in circs
			// with its tubes still allocated.
			circs.Add(sctemp); // inserisco circuito
							   // AVOID SUPER SUPER
			if (!changeType)
			{
				if (sctemp.TubeSingleCircuit.Count != TubesCircuitsType1 && sctemp.TubeSingleCircuit.Count != TubesCircuitsType2)
				{
					throw new CircuitNotClosedException();
				}

			}

			// posssibili start per il prossimo circuito
			List<SingleTubeDAKAR> nextStarts = new List<SingleTubeDAKAR>();
			// Candidate starts for later circuits are free tubes in the first two one-based rows.
			nextStarts = HePrimarySettings.TubesList.FindAll(tds => tds.IsAllocated == false && tds.RowPosition <= 2).OrderBy(td => td.Y)
				.ThenBy(td => td.X).ToList();
			//Accorgimenti per il riordinamento circuiti
			if (nextStarts.Count < CircuitsNumber - circs.Count)
			{
				SingleCircuitDAKAR circToDelete = null;

				if (nextStarts.Count == 0) // elimino circuiti fatti dopo il circuito preso in eventuale considerazione tanto è fuori dal chino circolare
				{
					List<SingleCircuitDAKAR> circsTemp = circs.FindAll(scTemp => scTemp.TubeSingleCircuit[0].Y > sctemp.TubeSingleCircuit[0].Y).OrderBy(scTemp => scTemp.TubeSingleCircuit[0].Y).ToList();
					if (circsTemp != null && circsTemp.Count > 0)
					{
						circToDelete = circsTemp[0];
					}
				}
				else
				{
					circToDelete = circs.Find(scTemp => scTemp.TubeSingleCircuit.Contains(nextStarts[0]));
				}
				if (circToDelete != null)
				{
					foreach (SingleTubeDAKAR tbtemp in circToDelete.TubeSingleCircuit)
					{
						tbtemp.IsAllocated = false;
					}
					if (circToDelete.CreatedByMirror)
					{
						// Removing a mirror-made circuit sets MirrorFail, which disables the
						// mirror-parity rules above.
						MirrorFail = true;
					}
					circToDelete.CreatedByMirror = false;
					circs.Remove(circToDelete);
				}

			}

			if (!changeType && drawingCircuitInSector)
			{
				// Sector circuits are counted only when the type is kept.
				sectorCircuitsAlreadyDone++;
			}
		}
	}
}
