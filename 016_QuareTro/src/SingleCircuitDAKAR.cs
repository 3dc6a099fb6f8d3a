/*
 * Groups the data of one circuit into public fields and auto-properties; apart from ToString it
 * has no logic, and each member is set by its callers. ToString reads the private tubesData list,
 * not the TubeSingleCircuit property.
 */
using System;
using System.Collections.Generic;

namespace QuareTro
{
    [Serializable]
    public class SingleCircuitDAKAR
    {
        #region fields

        public SingleTubeDAKAR LastChooseTwo;
        public bool PrawnWalk;
        public string Algorithm;
        public CircuitGenType AlgorithmEnum;
        public SingleCircuitDAKAR AssociatedCircuit;
        private readonly List<SingleTubeDAKAR> tubesData = new List<SingleTubeDAKAR>();
        /// <summary>
        /// Starts at -1 rather than 0.
        /// </summary>
        public int DiagonalForTriangolIndex = -1;

        #endregion

        #region properties

        public bool CreatedByMirror { get; set; }
        public bool IsInSectorUp { get; set; }
        public bool IsInSectorDown { get; set; }
        public int IdCircuit { get; set; }
        public int IdHeatExchanger { get; set; }
        public List<SingleTubeDAKAR> TubeSingleCircuit { get; set; }
		public int[,] DiagonalCouple { get; set; }
        public int IdHeader { get; set; }

		#endregion

        #region ctor

        public SingleCircuitDAKAR() { }

        #endregion

		#region object override

		public override string ToString()
        {
            // With an empty list the text falls back to the default from object, which is the type
            // name.
            if (tubesData != null && tubesData.Count > 0)
            {
                // With three tubes this gives the count, the Algorithm text and the first tube's
                // own text, separated by "||", for example "3 || name || ...".
                return $"{tubesData.Count} || {Algorithm} || {tubesData[0]}";
            }
            else
            {
                return base.ToString();
            }
        }

        #endregion
    }
}
