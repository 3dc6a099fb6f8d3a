/*
 * Estimates the internal pressure drop of a coil's fluid path, split into tubes, bends, legs,
 * headers and connections, and picks a circuit combination that keeps the total under a limit. A
 * constructor fixes geometry and fluid properties and converts mass flow to volumetric flow. Solve
 * then turns one CircuitCombination into velocities and Reynolds numbers and writes the five drop
 * properties, which TotalPressureDrop adds up. TryOptimizeCircuitNumber calls Solve on each
 * candidate in enumeration order, so the output properties hold the results of the last
 * combination solved, if any. ComputeCircuits splits the flow between two circuit lengths by
 * bisection before the per-circuit drops are read.
 */
using AlvaNix;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Renneren
{
	public class MonoPressureDropSolver
	{
		#region ========== Props ==========
		/// <summary>
		/// Candidate circuit layouts, tried in enumeration order. Every constructor replaces a null
		/// sequence with an empty one, so iteration never meets null.
		/// </summary>
		internal IEnumerable<CircuitCombination> PossibleCircs { get; }

		// Base geometry.
		internal double HeadersCount { get; }
		internal double ConnectionsCount { get; }

		// Header
		internal double HeaderInternalSection { get; }
		internal double HeaderID { get; }
		internal double HeaderLength { get; }
		internal double HeaderRugosity { get; }

		// Tube
		internal double TubeInternalSection { get; }
		internal double TubeID { get; }
		internal double TubeLength { get; }
		internal double TubeRugosity { get; }
		internal double TubeOD { get; }

		// Leg
		internal double LegInternalSection { get; }
		internal double LegLength { get; }
		internal double LegRugosity { get; }

		// Bend
		internal double BendInternalSection { get; }
		internal double BendID { get; }
		internal double BendLength { get; }
		internal double BendRugosity { get; }
		internal double BendThickness { get; }

		// Connexion.
		internal double ConnectionID { get; }
		internal double ConnectionLength { get; }
		internal double ConnectionRugosity { get; }

		internal double TubesPitch { get; }
		internal double FluidDensity { get; }
		internal double FluidViscosity { get; }
		internal double VolFlowRate { get; }

		// Output parameters.
		internal double TubesPressureDrop { get; private set; }
		internal double LegsPressureDrop { get; private set; }
		internal double BendsPressureDrop { get; private set; }
		internal double HeadersPressureDrop { get; private set; }
		internal double ConnectionsPressureDrop { get; private set; }
		/// <summary>
		/// Recomputed on each read from the five stored parts, so it matches whichever circuit
		/// Solve handled last. All parts are zero until Solve has run once.
		/// </summary>
		internal double TotalPressureDrop =>
			TubesPressureDrop + LegsPressureDrop + BendsPressureDrop +
			HeadersPressureDrop + ConnectionsPressureDrop;
		#endregion

		#region ========== Ctors ==========

		/// <summary>
		/// Copies dimensions from the geometry's inlet header, inlet connection, tube, leg and bend
		/// items, so each item's own ID and InternalSection rules apply. Volumetric flow is mass
		/// flow divided by density, and a zero density gives an infinite or NaN flow.
		/// </summary>
		internal MonoPressureDropSolver(
			GeometryCoil geometry,
			double fluidDensity,
			double fluidViscosity,
			double massFlowRate)
		{
			PossibleCircs = geometry.PossibleCircs ?? Enumerable.Empty<CircuitCombination>();

			HeadersCount = geometry.HeadersCount;
			ConnectionsCount = geometry.ConnectionsCount;

			HeaderInternalSection = geometry.InletHeader.InternalSection;
			HeaderID = geometry.InletHeader.ID;
			HeaderLength = geometry.InletHeader.Length;
			HeaderRugosity = geometry.InletHeader.Rugosity;

			TubeInternalSection = geometry.Tube.InternalSection;
			TubeID = geometry.Tube.ID;
			TubeLength = geometry.Tube.Length;
			TubeRugosity = geometry.Tube.Rugosity;
			TubeOD = geometry.Tube.OD;

			LegLength = geometry.Leg.Length;
			LegRugosity = geometry.Leg.Rugosity;
			LegInternalSection = geometry.Leg.InternalSection;

			BendInternalSection = geometry.Bend.InternalSection;
			BendID = geometry.Bend.ID;
			BendLength = geometry.Bend.Length;
			BendRugosity = geometry.Bend.Rugosity;
			BendThickness = geometry.Bend.Thickness;

			ConnectionID = geometry.InletConnection.ID;
			ConnectionLength = geometry.InletConnection.Length;
			ConnectionRugosity = geometry.InletConnection.Rugosity;

			TubesPitch = geometry.TubesPitch;
			FluidDensity = fluidDensity;
			FluidViscosity = fluidViscosity;

			VolFlowRate = massFlowRate / fluidDensity;
		}

		/// <summary>
		/// Builds the geometry from raw inputs instead of item objects. Every inner diameter is OD
		/// minus two wall thicknesses, and every section is the circle area of that diameter. Leg
		/// and bend diameters derive from the tube OD. The connection reuses the header's OD,
		/// thickness and rugosity.
		/// </summary>
		public MonoPressureDropSolver(
			IEnumerable<CircuitCombination> possibleCircs,
			ThermoInputs ti,
			double fluidDensity,
			double fluidViscosity)
		{
			PossibleCircs = possibleCircs ?? Enumerable.Empty<CircuitCombination>();

			HeadersCount = ti.HeadersCount;
			ConnectionsCount = ti.ConnectionsCount;
			TubesPitch = ti.TubesPitch;
			TubeOD = ti.TubeOD;
			TubeRugosity = ti.TubeRugosity;

			double ID(double od, double th) => od - 2.0 * th;
			double Area(double id) => Math.PI * id * id / 4.0;

			TubeID = ID(ti.TubeOD, ti.TubeThickness);
			TubeInternalSection = Area(TubeID);
			TubeLength = ti.FinnedLength;

			// Only the leg section is kept; no leg diameter is stored.
			var legID = ID(ti.TubeOD, ti.LegThickness);
			LegInternalSection = Area(legID);
			// Leg length is a fixed constant here, not taken from the inputs.
			LegLength = 0.08;
			LegRugosity = ti.LegRugosity;

			BendThickness = ti.BendThickness;
			BendRugosity = ti.BendRugosity;
			BendID = ID(ti.TubeOD, ti.BendThickness);
			BendInternalSection = Area(BendID);
			// A fixed straight part plus a quarter of the circumference of a circle whose diameter
			// is the tube pitch. With TubesPitch 0.05 the arc is π·0.025/2 ≈ 0.0393, so BendLength
			// ≈ 0.1193.
			BendLength = 0.08 + (Math.PI * (ti.TubesPitch / 2.0) / 2.0);

			HeaderRugosity = ti.InletHeaderRugosity;
			HeaderID = ID(ti.InletHeaderOD, ti.InletHeaderThickness);
			HeaderInternalSection = Area(HeaderID);
			HeaderLength = ti.InletHeaderLength;

			ConnectionLength = ti.InletConnectionLength;
			ConnectionID = ID(ti.InletHeaderOD, ti.InletHeaderThickness);
			ConnectionRugosity = ti.InletHeaderRugosity;

			FluidDensity = fluidDensity;
			FluidViscosity = fluidViscosity;

			VolFlowRate = ti.InternalMassFlowrate / fluidDensity;
		}

		/// <summary>
		/// Takes every dimension ready-made, with no derivation or checks. Only mass flow is
		/// converted, to volumetric flow, by dividing by density.
		/// </summary>
		internal MonoPressureDropSolver(
			IEnumerable<CircuitCombination> possibleCircs,
			double headersCount,
			double connectionsCount,

			double headerInternalSection,
			double headerID,
			double headerLength,
			double headerRugosity,

			double tubeInternalSection,
			double tubeID,
			double tubeLength,
			double tubeRugosity,
			double tubeOD,

			double legInternalSection,
			double legLength,
			double legRugosity,

			double bendInternalSection,
			double bendID,
			double bendLength,
			double bendRugosity,
			double bendThickness,

			double connectionID,
			double connectionLength,
			double connectionRugosity,

			double tubesPitch,
			double fluidDensity,
			double fluidViscosity,
			double massFlowRate)
		{
			PossibleCircs = possibleCircs ?? Enumerable.Empty<CircuitCombination>();

			HeadersCount = headersCount;
			ConnectionsCount = connectionsCount;

			HeaderInternalSection = headerInternalSection;
			HeaderID = headerID;
			HeaderLength = headerLength;
			HeaderRugosity = headerRugosity;

			TubeInternalSection = tubeInternalSection;
			TubeID = tubeID;
			TubeLength = tubeLength;
			TubeRugosity = tubeRugosity;
			TubeOD = tubeOD;

			LegInternalSection = legInternalSection;
			LegLength = legLength;
			LegRugosity = legRugosity;

			BendInternalSection = bendInternalSection;
			BendID = bendID;
			BendLength = bendLength;
			BendRugosity = bendRugosity;
			BendThickness = bendThickness;

			ConnectionID = connectionID;
			ConnectionLength = connectionLength;
			ConnectionRugosity = connectionRugosity;

			TubesPitch = tubesPitch;
			FluidDensity = fluidDensity;
			FluidViscosity = fluidViscosity;
			VolFlowRate = massFlowRate / fluidDensity;
		}

		#endregion

		#region ========== Solution ==========

		/// <summary>
		/// Returns true with the first combination whose total drop is at most maxPressDrop. Header
		/// and connection drops depend only on fixed fields, not on the circuit, so the early exit
		/// fires on the first candidate or never; it returns false with a null solution. If no
		/// candidate fits, it returns false with the last candidate (null when the sequence is
		/// empty), and the output properties then describe that last one.
		/// </summary>
		public bool TryOptimizeCircuitNumber(
			double maxPressDrop,
			out CircuitCombination solution)
		{
			foreach (var circ in PossibleCircs)
			{
				Solve(circ);

				if (HeadersPressureDrop + ConnectionsPressureDrop > maxPressDrop)
				{
					solution = null;
					return false;
				}

				if (TotalPressureDrop <= maxPressDrop)
				{
					solution = circ;
					return true;
				}
			}

			solution = PossibleCircs.LastOrDefault();
			return false;
		}

		internal void Solve(CircuitCombination circuit)
		{
			// The flow is split evenly over all circuits. With VolFlowRate 0.001, section 5e-5 and
			// 4 circuits, velocity is 0.001/5e-5/4 = 5.
			double tubeInternalVelocity =
				VolFlowRate / TubeInternalSection / circuit.TotalCircuitsCount;
			// Header flow is spread over half the connection count, but over no less than one
			// header section. One or two connections give a divisor of 1; six give 3.
			double headerInternalVelocity =
				VolFlowRate / (HeaderInternalSection * Math.Max(1.0, ConnectionsCount / 2.0));

			double headerReynolds = GetInternalReynolds(headerInternalVelocity, HeaderID);
			double tubeReynolds = GetInternalReynolds(tubeInternalVelocity, TubeID);

			HeadersPressureDrop = Correlations.ComputeStraightTubePressureDrop(
				HeadersCount,
				HeaderLength, HeaderID, HeaderRugosity,
				headerInternalVelocity, headerReynolds,
				FluidDensity);

			// Connections reuse the header velocity and Reynolds number, with their own length,
			// diameter and rugosity.
			ConnectionsPressureDrop = Correlations.ComputeBranchConnection(
				ConnectionsCount,
				ConnectionLength, ConnectionID, ConnectionRugosity,
				headerInternalVelocity, headerReynolds,
				FluidDensity);

			// The tube velocity passed in is the even split. ComputeCircuits may rebalance it
			// between the two circuit types and reports drops for the type-1 path only.
			var circRes = ComputeCircuits(
				circuit,
				tubeInternalVelocity,
				tubeReynolds);

			TubesPressureDrop = circRes.tubeDrop;
			BendsPressureDrop = circRes.bendDrop;
			LegsPressureDrop = circRes.legDrop;
		}

		#endregion

		#region ========== Utls ==========

		/// <summary>
		/// Reynolds number ρ·v·D/μ from the stored fluid density and viscosity.
		/// </summary>
		private double GetInternalReynolds(double fluidVelocity, double internalDiam)
		{
			return FluidDensity * fluidVelocity * internalDiam / FluidViscosity;
		}

		/// <summary>
		/// Bend drop for count bends at the given velocity. All bend geometry comes from the stored
		/// fields, together with tube pitch and OD.
		/// </summary>
		private double ComputeBend(double count, double velocity, double reynolds)
		{
			return Correlations.ComputeBendPressureDrop(count,
				TubesPitch, TubeOD,
				BendLength, BendID, BendThickness, BendRugosity,
				FluidDensity, velocity, reynolds);
		}

		/// <summary>
		/// Returns the tube, bend and leg drops of one type-1 circuit, plus the velocity used. When
		/// type-2 circuits exist, it bisects on the type-1 velocity while keeping the summed
		/// velocity over all circuits fixed. It stops once the tube-plus-bend drops of the two
		/// circuit types differ by at most 1000, or after 50 steps. Reynolds numbers scale linearly
		/// with velocity, so the incoming velocity must be nonzero for the ratio.
		/// </summary>
		private (
			double tubeDrop,
			double bendDrop,
			double legDrop,
			double internalVelocity) ComputeCircuits(
			CircuitCombination circuit,
			double velocity,
			double reynolds)
		{
			const double precision = 1E-6;
			const int attempts = 50;

			double tubeDrop = 0.0;

			// A circuit of n tubes has n − 1 bends joining them.
			int type1Bends = circuit.Type1CircuitTubesCount - 1;
			int type2Bends = circuit.Type2CircuitTubesCount - 1;

			double reynoldsToVelRatio = reynolds / velocity;
			double internalVelocity = velocity;
			double type2InternalVelocity = velocity;
			double tubeReynolds = reynolds;
			double type2TubeReynolds = reynolds;
			double bendDrop, legDrop;
			double delta;

			// Only layouts that mix two circuit lengths need balancing. With no type-2 circuits,
			// type-1 keeps the even-split velocity and Reynolds number unchanged.
			if (circuit.Type2CircuitsCount > 0)
			{
				int type1Count = circuit.Type1CircuitsCount;
				int type2Count = circuit.Type2CircuitsCount;

				double totalVelocity = (type1Count * internalVelocity) + (type2Count * type2InternalVelocity);
				double floor = precision;
				// The ceiling leaves each type-2 circuit at least precision of velocity. Example:
				// 2 type-1 circuits and 1 type-2 circuit at 1.0 give a total of 3.0 and a ceiling
				// of (3 − 1e−6)/2 ≈ 1.5. The first guess is then ≈ 0.75, and the type-2 velocity
				// is 3 − 1.5 = 1.5.
				double ceil = (totalVelocity - (type2Count * precision)) / type1Count;

				for (int i = 0; i < attempts; i++)
				{
					internalVelocity = (floor + ceil) / 2.0;
					// Type-2 velocity follows from keeping the summed velocity constant. Since all
					// circuits share the tube section, this keeps the total flow unchanged.
					type2InternalVelocity = (totalVelocity - type1Count * internalVelocity) / type2Count;

					tubeReynolds = internalVelocity * reynoldsToVelRatio;
					type2TubeReynolds = type2InternalVelocity * reynoldsToVelRatio;

					tubeDrop =
						Correlations.ComputeStraightTubePressureDrop(
							circuit.Type1CircuitTubesCount,
							TubeLength, TubeID, TubeRugosity,
							internalVelocity, tubeReynolds,
							FluidDensity)
						+
						ComputeBend(type1Bends,
							internalVelocity, tubeReynolds);

					// A positive delta means the type-2 path loses more pressure than the type-1
					// path.
					delta =
						Correlations.ComputeStraightTubePressureDrop(
							circuit.Type2CircuitTubesCount,
							TubeLength, TubeID, TubeRugosity,
							type2InternalVelocity, type2TubeReynolds,
							FluidDensity)
						+
						ComputeBend(type2Bends, type2InternalVelocity,
							type2TubeReynolds)
						-
						tubeDrop;

					if (Math.Abs(delta) <= 1000)
						break;

					// Then more flow must go to type-1, so the lower bound rises; otherwise the
					// upper bound falls.
					if (delta > 0) floor = internalVelocity;
					else           ceil = internalVelocity;
				}
			}

			// Recomputed after the loop so that the straight-tube part is reported separately from
			// the bends.
			tubeDrop =
				Correlations.ComputeStraightTubePressureDrop(
					circuit.Type1CircuitTubesCount,
					TubeLength, TubeID, TubeRugosity,
					internalVelocity, tubeReynolds,
					FluidDensity);

			bendDrop = ComputeBend(type1Bends,
				internalVelocity, tubeReynolds);

			// Two leg pieces per circuit, computed with the tube diameter and the leg length and
			// rugosity.
			legDrop = Correlations.ComputeBranchConnection(
				2.0, LegLength, TubeID, LegRugosity,
				internalVelocity, tubeReynolds,
				FluidDensity);

			return (tubeDrop, bendDrop, legDrop, internalVelocity);
		}

		#endregion

	}
}
