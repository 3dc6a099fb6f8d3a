/*
 * Packs integer lengths into bins whose total, counting CutGap between neighbouring elements,
 * stays within BinHeight. The caller sets Elements, BinHeight, CutGap, Algorithm and Decreasing,
 * calls Go, then reads Result. Go dispatches to one of four private strategies. Each strategy
 * copies Elements, sorts the copy descending when Decreasing is true, and rebuilds the jagged Bins
 * array that Result returns. Bins grow through Utils.CopyArray, which keeps existing entries. If
 * Elements is null, Bins is left as it was.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace braretia.Eng.Renrorix
{
    // Row cutting based on bin packing algorithms
    public class RowOptimizer
    {

        #region "Algorithm Enum"
        // Algorithem
        public enum BinPackingAlgorithm : int
        {
            /// <summary>
            /// Fills only the current bin and closes it for good once an element does not fit.
            /// </summary>
            NextFit,
            /// <summary>
            /// Places each element in the lowest-index bin that can take it.
            /// </summary>
            FirstFit,
            /// <summary>
            /// Places each element in the fullest bin that can still take it.
            /// </summary>
            BestFit,
            /// <summary>
            /// Places each element in the least-full bin that can take it.
            /// </summary>
            WorstFit
        }
        #endregion

        // Private Fields
        private int _CutGap;
        private int _BinHeight;
        private int[] _Elements;
        private BinPackingAlgorithm _Algorithm;
        private bool _Decreasing;

        // Rückgabeparameter
        private int[][] Bins;

        #region "Constructor"
        /// <summary>
        /// Defaults: no gap, zero height, NextFit and descending order. BinHeight must be set
        /// before Go, because with height 0 every positive element overflows.
        /// </summary>
        public RowOptimizer()
        {
            _CutGap = 0;
            _BinHeight = 0;
            _Algorithm = BinPackingAlgorithm.NextFit;
            _Decreasing = true;
        }
        #endregion

        #region "Go"
        // Main function called to use the specific algorithm.
        public void Go()
        {
            // Values outside the four enum members match no case, and Go does nothing.
            switch (_Algorithm)
            {
                case BinPackingAlgorithm.NextFit:
                    {
                        NextFit();
                        break;
                    }

                case BinPackingAlgorithm.FirstFit:
                    {
                        FirstFit();
                        break;
                    }

                case BinPackingAlgorithm.BestFit:
                    {
                        BestFit();
                        break;
                    }

                case BinPackingAlgorithm.WorstFit:
                    {
                        WorstFit();
                        break;
                    }
            }
        }
        #endregion

        #region "Main Functions"
        // NextFitt
        private void NextFit()
        {

            int[] Arr;
            {
                int i;
                int iCBins;
                int iCBinElements;
                int iSum = default;
                // Create the bined array(jagged)
                if (Elements != null)
                {
                    Arr = new int[Elements.GetUpperBound(0) + 1];
                    Bins = new int[1][];

                    // Assign Elements
                    DeepCopyArray(Elements, Arr);

                    // If decreasing - sort it
                    if (Decreasing)
                    {
                        Array.Sort(Arr);
                        Array.Reverse(Arr); // reverse so the array gets sorted from high value to low!
                    }

                    // Create first bin
                    Bins[0] = new int[1];

                    iCBins = 0;
                    iCBinElements = 0;
                    int loopTo = Arr.GetUpperBound(0);
                    // iSum counts the elements plus one gap between each neighbouring pair.
                    // Example: height 10, gap 1, elements {6, 4, 3}. 6 goes into bin 0; 6+1+4 = 11
                    // overflows, so 4 opens bin 1; 4+1+3 = 8 fits. The result is {{6}, {4, 3}}.
                    for (i = 0; i <= loopTo; i++)
                    {

                        // If we hit our max in the bin array
                        if (iSum + Conversions.ToInteger(Interaction.IIf(iSum == 0, 0, _CutGap)) + Arr[i] > BinHeight)
                        {
                            // Set the array to the correct Size
                            {
                                var withBlock = Bins;
                                ref var withBlock1 = ref withBlock[iCBins];
                                // Trims the closed bin to exactly the elements it received. If the
                                // very first element exceeds BinHeight, bin 0 is trimmed to an
                                // empty array.
                                withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[iCBinElements - 1 + 1]);
                            }

                            // Resize jagged array
                            {
                                ref var withBlock1 = ref Bins;
                                // Grows the outer array by one slot for the new bin.
                                withBlock1 = (int[][])Utils.CopyArray(withBlock1, new int[iCBins + 1 + 1][]);
                            }

                            // Assign the new bin element
                            iCBins += 1;
                            Bins[iCBins] = new int[1];
                            iCBinElements = 0;
                            iSum = 0;
                        }

                        // Assign the element to the array
                        Bins[iCBins][iCBinElements] = Arr[i];
                        // A gap is added only between elements, never before the first one.
                        if (iSum > 0)
                            iSum = iSum + CutGap;
                        iSum = iSum + Arr[i];
                        // The bin is grown one slot ahead for the next element, except after the
                        // last element, so the final bin needs no trim.
                        if (i < Arr.GetUpperBound(0))
                        {
                            // Resize
                            {
                                var withBlock = Bins;
                                ref var withBlock1 = ref withBlock[iCBins];
                                withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[iCBinElements + 1 + 1]);
                            }
                            iCBinElements += 1;
                        }
                    }

                    // Collect Memory
                    System.GC.Collect();
                }
            }
        }

        // FirstFit
        private void FirstFit()
        {

            int[] Arr;
            int i, j, k, l;
            int iCBins;
            int iCBinElements;
            int iSumtmp = default;
            bool boInserted;
            if (Elements != null)
            {
                Arr = new int[Elements.GetUpperBound(0) + 1];
                Bins = new int[1][];
                DeepCopyArray(Elements, Arr);
                if (Decreasing)
                {
                    Array.Sort(Arr);
                    Array.Reverse(Arr); // reverse
                }

                Bins[0] = new int[1];
                iCBins = 0; iCBinElements = 0;
                int loopTo = Arr.GetUpperBound(0);
                for (i = 0; i <= loopTo; i++)
                {
                    boInserted = false;
                    int loopTo1 = iCBins;
                    for (j = 0; j <= loopTo1; j++) // Go through all Bins
                    {
                        // Each bin keeps one spare zero slot at its end, so the upper bound equals
                        // the number of stored elements.
                        k = Bins[j].GetUpperBound(0);
                        iSumtmp = 0;
                        int loopTo2 = k - 1;
                        // Sums the stored elements with a gap before every element except the
                        // first, excluding the spare slot.
                        for (l = 0; l <= loopTo2; l++) // Go through all elements in the bin
                            iSumtmp = iSumtmp + (Conversions.ToInteger(Interaction.IIf(l == 0, 0, _CutGap)) + Bins[j][l]); // Cut´s not the last elements

                        // The empty-bin case adds no gap. The first bin that fits wins, and break
                        // stops the search.
                        if (iSumtmp + Conversions.ToInteger(Interaction.IIf(iSumtmp == 0, 0, _CutGap)) + Arr[i] <= BinHeight) // found a place
                        {
                            {
                                var withBlock = Bins;
                                ref var withBlock1 = ref withBlock[j];
                                // Grows the bin by one. The new element goes into the old spare
                                // slot, and a new spare appears at the end.
                                withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[k + 1 + 1]);
                            }

                            Bins[j][k] = Arr[i];
                            boInserted = true;
                            break;
                        }
                    }
                    // Store the left over in a new bin
                    if (boInserted == false)
                    {
                        {
                            ref var withBlock1 = ref Bins;
                            withBlock1 = (int[][])Utils.CopyArray(withBlock1, new int[iCBins + 1 + 1][]);
                        }
                        iCBins += 1;
                        // A new bin starts as two slots: the element plus its spare.
                        Bins[iCBins] = new int[2];
                        iCBinElements = 0;
                        Bins[iCBins][iCBinElements] = Arr[i];
                    }
                }

                int loopTo3 = iCBins;
                // Trims each bin at its first zero, which removes the trailing spare. Bin 0 stays
                // empty if nothing was placed in it.
                for (i = 0; i <= loopTo3; i++)
                {
                    int loopTo4 = Bins[i].GetUpperBound(0);
                    for (j = 0; j <= loopTo4; j++)
                    {
                        if (Bins[i][j] == 0)
                        {
                            {
                                var withBlock = Bins;
                                ref var withBlock1 = ref withBlock[i];
                                withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[j - 1 + 1]);
                            }
                        }
                    }
                }

                System.GC.Collect();
            }
        }
        private void BestFit()
        {

            int[] Arr;
            int i, j, k, l;
            int iCBins;
            int iCBinElements;
            int iSum = default, iSumMax = default;
            int iFoundBin;
            if (Elements != null)
            {
                Arr = new int[Elements.GetUpperBound(0) + 1];
                Bins = new int[1][];
                DeepCopyArray(Elements, Arr);
                if (Decreasing)
                {
                    Array.Sort(Arr);
                    Array.Reverse(Arr); // reverse
                }

                Bins[0] = new int[1];
                iCBins = 0; iCBinElements = 0;
                int loopTo = Arr.GetUpperBound(0);
                for (i = 0; i <= loopTo; i++)
                {
                    // Starting at -1 lets an empty bin (sum 0) qualify as a candidate.
                    iFoundBin = -1; iSumMax = -1;
                    int loopTo1 = iCBins;
                    for (j = 0; j <= loopTo1; j++) // Go through all Bins
                    {
                        k = Bins[j].GetUpperBound(0);
                        iSum = 0;
                        int loopTo2 = k - 1;
                        for (l = 0; l <= loopTo2; l++) // Go through all elements in the bin
                            iSum = iSum + (Bins[j][l] + Conversions.ToInteger(Interaction.IIf(l == 0, 0, _CutGap))); // Cut´s not the last elements

                        // The strict comparison keeps the lowest index on ties. Example: height
                        // 10, gap 0, bins summing {7, 4}, element 3: both fit, and bin 0 is
                        // chosen, ending at 10.
                        if (iSum > iSumMax)
                        {
                            if (iSum + Conversions.ToInteger(Interaction.IIf(iSum == 0, 0, _CutGap)) + Arr[i] <= BinHeight)
                            {
                                iSumMax = iSum;
                                iFoundBin = j; // bin found
                            }
                        }
                    }
                    if (iFoundBin == -1) // no bin found
                    {
                        {
                            ref var withBlock1 = ref Bins;
                            withBlock1 = (int[][])Utils.CopyArray(withBlock1, new int[iCBins + 1 + 1][]);
                        }
                        iCBins += 1;
                        Bins[iCBins] = new int[2];
                        iCBinElements = 0;
                        Bins[iCBins][iCBinElements] = Arr[i];
                    }
                    else
                    {
                        // The upper bound is the spare slot's index, so the element lands there
                        // after the bin grows.
                        iCBinElements = Bins[iFoundBin].GetUpperBound(0);
                        {
                            var withBlock = Bins;
                            ref var withBlock1 = ref withBlock[iFoundBin];
                            withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[iCBinElements + 1 + 1]);
                        }
                        Bins[iFoundBin][iCBinElements] = Arr[i];
                    }
                }

                // Same trim pass as FirstFit: drops each bin's spare zero slot.
                int loopTo3 = iCBins;
                for (i = 0; i <= loopTo3; i++)
                {
                    int loopTo4 = Bins[i].GetUpperBound(0);
                    for (j = 0; j <= loopTo4; j++)
                    {
                        if (Bins[i][j] == 0)
                        {
                            {
                                var withBlock = Bins;
                                ref var withBlock1 = ref withBlock[i];
                                withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[j - 1 + 1]);
                            }
                        }
                    }
                }

                System.GC.Collect();
            }
        }
        private void WorstFit()
        {

            int[] Arr;
            int i, j, k, l;
            int iCBins;
            int iCBinElements;
            int iSum = default, iSumMax = default;
            int iFoundBin;
            if (Elements != null)
            {
                Arr = new int[Elements.GetUpperBound(0) + 1];
                Bins = new int[1][];
                DeepCopyArray(Elements, Arr);
                if (Decreasing)
                {
                    Array.Sort(Arr);
                    Array.Reverse(Arr); // reverse
                }

                Bins[0] = new int[1];
                iCBins = 0; iCBinElements = 0;
                int loopTo = Arr.GetUpperBound(0);
                for (i = 0; i <= loopTo; i++)
                {
                    // Starting above BinHeight means any bin that fits can become the candidate.
                    iFoundBin = -1; iSumMax = BinHeight + 1;
                    int loopTo1 = iCBins;
                    for (j = 0; j <= loopTo1; j++) // Go through all Bins
                    {
                        k = Bins[j].GetUpperBound(0);
                        iSum = 0;
                        int loopTo2 = k - 1;
                        for (l = 0; l <= loopTo2; l++) // Go through all elements in the bin
                            iSum = iSum + (Bins[j][l] + Conversions.ToInteger(Interaction.IIf(l == 0, 0, _CutGap))); // Cut´s not the last elements

                        // Picks the smallest fill that still fits; ties keep the lowest index. In
                        // the BestFit example, element 3 goes into the bin summing 4 instead.
                        if (iSum < iSumMax)
                        {
                            if (iSum + Conversions.ToInteger(Interaction.IIf(iSum == 0, 0, _CutGap)) + Arr[i] <= BinHeight)
                            {
                                iSumMax = iSum;
                                iFoundBin = j; // bin found
                            }
                        }
                    }
                    if (iFoundBin == -1) // no bin found
                    {
                        {
                            ref var withBlock1 = ref Bins;
                            withBlock1 = (int[][])Utils.CopyArray(withBlock1, new int[iCBins + 1 + 1][]);
                        }
                        iCBins += 1;
                        Bins[iCBins] = new int[2];
                        iCBinElements = 0;
                        Bins[iCBins][iCBinElements] = Arr[i];
                    }
                    else
                    {
                        // Places the element into the chosen bin's spare slot after growing the
                        // bin by one.
                        iCBinElements = Bins[iFoundBin].GetUpperBound(0);
                        {
                            var withBlock = Bins;
                            ref var withBlock1 = ref withBlock[iFoundBin];
                            withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[iCBinElements + 1 + 1]);
                        }
                        Bins[iFoundBin][iCBinElements] = Arr[i];
                    }
                }

                // Same trim pass as the other Fit strategies.
                int loopTo3 = iCBins;
                for (i = 0; i <= loopTo3; i++)
                {
                    int loopTo4 = Bins[i].GetUpperBound(0);
                    for (j = 0; j <= loopTo4; j++)
                    {
                        if (Bins[i][j] == 0)
                        {
                            {
                                var withBlock = Bins;
                                ref var withBlock1 = ref withBlock[i];
                                withBlock1 = (int[])Utils.CopyArray(withBlock1, new int[j - 1 + 1]);
                            }
                        }
                    }
                }

                System.GC.Collect();
            }
        }
        #endregion
        #region "Functions"
        // Copys the array from A -> B.
        private void DeepCopyArray(int[] ArrayStart, int[] ArrayEnd)
        {
            {
                int I;
                // Copies by index up to the source's upper bound, so ArrayEnd must be at least as
                // long as ArrayStart.
                int loopTo = ArrayStart.GetUpperBound(0);
                for (I = 0; I <= loopTo; I++)
                    ArrayEnd[I] = ArrayStart[I];
            }
        }
        #endregion

        // Properties
        #region "BinHeight"
        public int BinHeight
        {
            // Capacity that each bin's element sum plus gaps must not exceed.
            get
            {
                return _BinHeight;
            }

            set
            {
                _BinHeight = value;
            }
        }
        #endregion
        #region "CutGap"
        /// <summary>
        /// Added between consecutive elements inside a bin, never before the first element or after
        /// the last.
        /// </summary>
        public int CutGap
        {
            get
            {
                return _CutGap;
            }

            set
            {
                _CutGap = value;
            }
        }
        #endregion
        #region "Elements"
        /// <summary>
        /// Stored by reference. The strategies sort their own copy, so Go does not reorder the
        /// caller's array.
        /// </summary>
        public int[] Elements
        {
            get
            {
                return _Elements;
            }

            set
            {
                _Elements = value;
            }
        }
        #endregion
        #region "Algorithm"
        public BinPackingAlgorithm Algorithm
        {
            get
            {
                return _Algorithm;
            }

            set
            {
                _Algorithm = value;
            }
        }
        #endregion
        #region "Decceasing"
        /// <summary>
        /// When true (the default), elements are processed largest first.
        /// </summary>
        public bool Decreasing
        {
            get
            {
                return _Decreasing;
            }

            set
            {
                _Decreasing = value;
            }
        }
        #endregion
        #region "Results"
        /// <summary>
        /// Returns the internal Bins array itself. It is null until Go has run with non-null
        /// Elements.
        /// </summary>
        public int[][] Result
        {
            get
            {
                return Bins;
            }
        }
        #endregion
    }
}
