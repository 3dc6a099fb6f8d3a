/*
 * Builds a BaseCircuitSolver from a HeatExchanger by copying its geometry, layout counts and
 * dimensions into the solver constructor in one call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using QuareTro;

namespace QuareTro
{
    public static class CircuitSolversFactory
    {
        /// <summary>
        /// Height is enlarged by 80 and depth by 40, the header count is taken from HeadersData,
        /// and counterflow comes from WorkingPosition; a null exchanger throws
        /// NullReferenceException.
        /// </summary>
        public static BaseCircuitSolver Create(HeatExchanger he) => new BaseCircuitSolver(he.Geometry, he.Type, he.WorkingPosition, he.FrameData, he.Sign, he.HeadersData.Count, he.RowsCount,he.TubesPerRowCount, he.CircuitsCount, he.WorkingPosition.IsCounterflow,he.FinnedHeight+80,he.FinnedDepth+40,1,he.FinnedLength);
    }
}
