/*
 * Describes one tube: its row and column index, its X and Y coordinates, its tube and circuit ids,
 * and whether it is taken. A closed tube always counts as allocated. The explicit allocation flag
 * and the Diagonal list are marked NonSerialized, so with formatter-based serialization they come
 * back as false and null, because field initializers do not run during that deserialization.
 */
using System;
using System.Collections.Generic;

namespace QuareTro
{
    [Serializable]
    public class SingleTubeDAKAR
    {
        #region private fields
        private int idTube;
        private int idSingleCircuit;
        [NonSerialized]
        private bool _isAllocated = false;
        private bool closed;
        private int rowPosition;
        private int tubePosition;
        private double x;
        private double y;
        #endregion

        #region properties
        public bool IsAllocated
        {
            // Setting false does not free a closed tube, because the getter also returns true
            // whenever closed is set.
            get => _isAllocated || closed;
            set => _isAllocated = value;
        }
        #endregion

        #region public fields
        [NonSerialized]
        public List<SingleTubeDAKAR> Diagonal = new List<SingleTubeDAKAR>();
        #endregion

        #region ctor
        public SingleTubeDAKAR() { }
        public SingleTubeDAKAR(double xCoord, double yCoord, int tube, int row, bool Closed)
        {
            x = xCoord;
            y = yCoord;
            rowPosition = row;
            tubePosition = tube;
            closed = Closed;
        }
        /// <summary>
        /// The ids and the Diagonal list are not copied, so the copy starts with ids of 0 and an
        /// empty Diagonal list.
        /// </summary>
        public SingleTubeDAKAR(SingleTubeDAKAR original)
        {
            x = original.x;
            y = original.y;
            rowPosition = original.rowPosition;
            tubePosition = original.tubePosition;
            closed = original.closed;
            // This reads through the getter, so a closed original with _isAllocated false gives a
            // copy whose _isAllocated is true.
            IsAllocated = original.IsAllocated;
        }
        #endregion

        #region properties

        public int IdTube { get => idTube; set => idTube = value; }
        public int IdSingleCircuit { get => idSingleCircuit; set => idSingleCircuit = value; }
        public bool Closed { get => closed; set => closed = value; }
        public int RowPosition { get => rowPosition; set => rowPosition = value; }    // Coordinata in indici (riga)
        public int TubePosition { get => tubePosition; set => tubePosition = value; } // Coordinata in indici (colonna)
        public double X { get => x; set => x = value; }
        public double Y { get => y; set => y = value; }

        #endregion

        #region object override

        public override string ToString()
        {
            // Uses only _isAllocated, so a closed tube that was never marked shows "Free" even
            // though IsAllocated returns true.
            return $"TubePosBase1: {tubePosition}; RowPosBase1: {rowPosition}{(_isAllocated ? " Allocated" : " Free")}";
        }

        #endregion
    }
}
