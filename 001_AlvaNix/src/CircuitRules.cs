/*
 * Works out how a coil's tubes can be grouped into circuits from the row count, the tubes per row
 * and where the headers sit. GetAllowableCircuitsCombinations lazily lists the layouts that pass
 * three checks: leftover tubes, circuits per fed row, and circuit length. TryComputeCircuitData
 * builds the layout for one requested circuit count and reports whether it passes those same
 * checks. Both derive the usable tube count and the tubes per circuit the same way, so a change to
 * one must be mirrored in the other. AreLegsNecessary and IsHighEffCircuitsAvailable are separate
 * yes/no rules.
 */
using System;
using System.Collections.Generic;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

namespace AlvaNix
{
    public static class CircuitRules
    {
        public const double HIGH_EFFICIENCY_CIRCUIT_BEND_SIZE = 160;

        /// <summary>
        /// Uses integer division, so 11 tubes allow up to 5 circuits. A zero circuit count or row
        /// count also passes, while 1 to 3 rows fail.
        /// </summary>
        public static bool IsHighEffCircuitsAvailable(int tubes, int circs, int rows) =>
            ((circs <= tubes / 2 || circs == 0) && (rows > 3 || rows == 0));

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated, including the
        /// conversion and the exception checks. Each candidate count may yield a standard layout
        /// and then a layout with one extra, shorter circuit.
        /// </summary>
        public static IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(
            int rowsCount,
            int tubesPerRowCount,
            int maxFedLinesCount,
            double finnedLength,
            double maxCircuitLength,
            bool isSameSideHeaders,
            bool isBalancedCircuitsOnly = false)
        {
            finnedLength /= 1000.0;
            maxCircuitLength /= 1000.0;
            // With same-side headers each circuit needs an even tube count, so an odd total drops
            // one tube; opposite headers use every tube. For example, 3 rows of 7 tubes give 20
            // usable tubes with same-side headers and 21 otherwise.
            int totalTubes = rowsCount * tubesPerRowCount % 2 == 0 && isSameSideHeaders || !isSameSideHeaders
                    ? rowsCount * tubesPerRowCount
                    : rowsCount * tubesPerRowCount - 1;
            int fedLines;
            int maxNumCircuits;

            if (isSameSideHeaders)
            {
                // Same-side headers feed from half the rows, rounded up, so 5 rows give 3; the
                // result is capped by maxFedLinesCount.
                fedLines = Math.Min(
                    rowsCount % 2 == 0
                        ? rowsCount / 2
                        : (rowsCount + 1) / 2,
                    maxFedLinesCount);
                maxNumCircuits = Math.Min(
                    totalTubes / 2,
                    tubesPerRowCount * fedLines);
            }
            else
            {
                fedLines = Math.Min(rowsCount, maxFedLinesCount);
                maxNumCircuits = Math.Min(totalTubes, tubesPerRowCount * fedLines);
            }

            for (int circuitsNumber = 1; circuitsNumber < maxNumCircuits; circuitsNumber++)
            {
                int tubesForCircuit;
                if (isSameSideHeaders)
                {
                    // Tubes per circuit is totalTubes / circuitsNumber rounded down. One is then
                    // subtracted when needed to make it even for same-side headers, or odd for
                    // opposite headers.
                    tubesForCircuit = totalTubes / circuitsNumber % 2 == 0
                                          ? totalTubes / circuitsNumber
                                          : totalTubes / circuitsNumber - 1;
                }
                else
                {
                    tubesForCircuit = totalTubes / circuitsNumber % 2 == 1
                                          ? totalTubes / circuitsNumber
                                          : totalTubes / circuitsNumber - 1;
                }

                // Recomputes the circuit count from the tube count. The loop variable continues
                // from this value, which skips candidates that would repeat the same layout. For
                // example, with 22 tubes a candidate of 5 gives 4 tubes per circuit and 22 / 4 = 5
                // circuits.
                circuitsNumber = totalTubes / tubesForCircuit;
                // Because circuitsNumber is now a floor quotient, the first test always holds. The
                // other two tests limit circuits to the fed rows and cap tubes per circuit times
                // finned length at the maximum circuit length.
                if (totalTubes - circuitsNumber * tubesForCircuit < tubesForCircuit
                    && circuitsNumber / (double)tubesPerRowCount <= fedLines
                    && tubesForCircuit * finnedLength <= maxCircuitLength)
                {
                    int totalCircuits = circuitsNumber;
                    int fullCircuits, fullCircuitTubes, tubesForShortCircuit;
                    // Leftover tubes are added two per circuit, so shortCircuits counts circuits
                    // with tubesForCircuit + 2 tubes. For example, 22 tubes in 3 circuits of 6
                    // leave 4, giving 2 circuits of 8 and 1 of 6.
                    int shortCircuits =
                        isBalancedCircuitsOnly
                            ? 0
                            : totalTubes % tubesForCircuit / 2;

                    fullCircuits = circuitsNumber - shortCircuits;
                    fullCircuitTubes = tubesForCircuit;
                    tubesForShortCircuit = shortCircuits != 0
                                            ? tubesForCircuit + 2
                                            : 0;

                    // Counts the physical tubes left out of every circuit, including the tube
                    // dropped for an odd same-side total.
                    int tubesWithReturnCircuits = rowsCount * tubesPerRowCount
                                                   - fullCircuits * fullCircuitTubes
                                                   - shortCircuits * tubesForShortCircuit;
                    bool isStandardCircuit = true;
                    // The subtraction is zero by construction, so this throws only when the
                    // circuits need more tubes than exist. The exception appears during
                    // enumeration.
                    if (rowsCount * tubesPerRowCount - tubesWithReturnCircuits
                        - fullCircuits * tubesForCircuit - shortCircuits
                        * tubesForShortCircuit != 0
                        || tubesWithReturnCircuits < 0)
                    {
                        throw new ArgumentException("Total number of tubes does not match sum of circuits type and their number of tubes.");
                    }
                    yield return new CircuitCombination(
                        totalCircuits,
                        fullCircuits,
                        fullCircuitTubes,
                        shortCircuits,
                        tubesForShortCircuit,
                        tubesWithReturnCircuits,
                        isStandardCircuit);

                    // This variant uses one more circuit, with some circuits two tubes shorter to
                    // absorb the deficit. The deficit must be below one circuit length, and half
                    // of it rounded up must be below the new count. Balanced mode must be off, and
                    // the circuits must still fit the fed rows.
                    if ((circuitsNumber + 1) * tubesForCircuit - totalTubes < tubesForCircuit
                        && Math.Ceiling(
                            ((circuitsNumber + 1) * tubesForCircuit - totalTubes) / 2.0) < circuitsNumber + 1
                        && !isBalancedCircuitsOnly
                        && (circuitsNumber + 1) / (double)tubesPerRowCount <= fedLines)
                    {
                        totalCircuits = circuitsNumber + 1;
                        // The number of shorter circuits is the deficit divided by 2, rounded up.
                        // For 22 tubes and 3 circuits of 6, 4 × 6 − 22 = 2, giving 1 circuit of 4
                        // and 3 of 6. An odd deficit leaves one tube unassigned.
                        shortCircuits = ((circuitsNumber + 1) * tubesForCircuit - totalTubes) % 2 == 0
                                          ? ((circuitsNumber + 1) * tubesForCircuit - totalTubes) / 2
                                          : ((circuitsNumber + 1) * tubesForCircuit - totalTubes) / 2 + 1;
                        fullCircuits = circuitsNumber + 1 - shortCircuits;
                        fullCircuitTubes = tubesForCircuit;
                        tubesForShortCircuit = tubesForCircuit - 2;

                        tubesWithReturnCircuits = rowsCount * tubesPerRowCount
                                                  - fullCircuits * fullCircuitTubes
                                                  - shortCircuits * tubesForShortCircuit;
                        isStandardCircuit = false;
                        if (rowsCount * tubesPerRowCount - tubesWithReturnCircuits
                            - fullCircuits * fullCircuitTubes - shortCircuits
                            * tubesForShortCircuit != 0
                            || tubesWithReturnCircuits < 0)
                        {
                            throw new ArgumentException("Total number of tubes does not match sum of circuits type and their number of tubes.");
                        }
                        yield return new CircuitCombination(
                            totalCircuits,
                            fullCircuits,
                            fullCircuitTubes,
                            shortCircuits,
                            tubesForShortCircuit,
                            tubesWithReturnCircuits,
                            isStandardCircuit);
                    }
                }
            }
        }

        /// <summary>
        /// Always sets circuitCombination, even when the layout is infeasible, and returns the same
        /// feasibility flag it stores. A circuitsCount of zero throws DivideByZeroException.
        /// </summary>
        public static bool TryComputeCircuitData(
            int rowsCount,
            int tubesPerRowCount,
            int circuitsCount,
            int maxFedLinesCount,
            double finnedLength,
            double maxCircuitLength,
            bool isSameSideHeaders,
            bool isBalancedCircuitsOnly,
            out CircuitCombination circuitCombination)
        {
            finnedLength /= 1000.0;
            maxCircuitLength /= 1000.0;
            int halfCircuitLength;
            int totalTubes = rowsCount * tubesPerRowCount % 2 == 0 && isSameSideHeaders || !isSameSideHeaders
                    ? rowsCount * tubesPerRowCount
                    : rowsCount * tubesPerRowCount - 1;
            int maxFedRowsOnOneSide;

            if (isSameSideHeaders)
            {
                maxFedRowsOnOneSide = Math.Min(rowsCount % 2 == 0
                                                    ? rowsCount / 2
                                                    : (rowsCount + 1) / 2,
                    maxFedLinesCount);
            }
            else
            {
                maxFedRowsOnOneSide = Math.Min(rowsCount, maxFedLinesCount);
            }

            if (isSameSideHeaders)
            {
                halfCircuitLength = totalTubes / circuitsCount % 2 == 0
                                    ? totalTubes / circuitsCount
                                    : totalTubes / circuitsCount - 1;
            }
            else
            {
                halfCircuitLength = totalTubes / circuitsCount % 2 == 1
                                        ? totalTubes / circuitsCount
                                        : totalTubes / circuitsCount - 1;
            }

            int variant1Circuits, variant1CircuitsLength, variant2Circuits, tubesWithReturnCircuits;

            // In balanced mode every circuit gets halfCircuitLength tubes and any remainder is
            // left unassigned. Here tubesWithReturnCircuits holds the length of the longer
            // circuits, not a leftover count.
            if (isBalancedCircuitsOnly)
            {
                variant1Circuits = circuitsCount;
                variant1CircuitsLength = halfCircuitLength;
                variant2Circuits = 0;
                tubesWithReturnCircuits = 0;

            }
            else
            {
                // Otherwise the remainder becomes longer circuits of halfCircuitLength + 2 tubes,
                // so the divisor is always 2. For example, 2 rows of 11 tubes with same-side
                // headers and 3 circuits give one circuit of 6 and (22 − 18) / 2 = 2 circuits of
                // 8.
                variant1CircuitsLength = halfCircuitLength;
                tubesWithReturnCircuits = halfCircuitLength + 2;
                variant2Circuits = (totalTubes - circuitsCount * variant1CircuitsLength) / (tubesWithReturnCircuits - variant1CircuitsLength);
                variant1Circuits = circuitsCount - variant2Circuits;
            }

            int leftTubes = rowsCount * tubesPerRowCount - variant1Circuits * variant1CircuitsLength - variant2Circuits * tubesWithReturnCircuits;

            bool isFeasible = totalTubes - circuitsCount * halfCircuitLength < halfCircuitLength
                          && circuitsCount / (double)tubesPerRowCount <= maxFedRowsOnOneSide
                          && halfCircuitLength * finnedLength <= maxCircuitLength;

            if (rowsCount * tubesPerRowCount - leftTubes - variant1Circuits * halfCircuitLength -
                variant2Circuits * tubesWithReturnCircuits != 0 || leftTubes < 0)
            {
                throw new ArgumentException("Total number of tubes does not match sum of circuits type and their number of tubes.");
            }

            circuitCombination = new CircuitCombination(
                                circuitsCount,
                                variant1Circuits,
                                variant1CircuitsLength,
                                variant2Circuits,
                                tubesWithReturnCircuits,
                                leftTubes,
                                isFeasible);

            return isFeasible;
        }

        /// <summary>
        /// Throws ArgumentException for the material groups listed as unavailable for tubes. Any
        /// group not named in the switch returns false unless the group count already required
        /// legs.
        /// </summary>
        public static bool AreLegsNecessary(
            int rows,
            int numOfCircuits,
            bool headersOnTheOppositeSides,
            int tubes,
            double tubesThk,
            MaterialGroupType tubesMaterialGroup)
        {
            bool legsNeeded = false;
            // Ceiling of circuits over tubes, so 10 circuits over 4 tubes give 3 groups. A tubes
            // value of zero throws DivideByZeroException.
            int maxCircuitGroupsPerRow =
                numOfCircuits % tubes == 0
                    ? numOfCircuits / tubes
                    : numOfCircuits / tubes + 1;
            // Rounded to the nearest whole number, halves to even; for example, 11/4 gives 3 and
            // 10/4 gives 2.
            int tubesPerRow = (int)Math.Round((double)(rows * tubes) / numOfCircuits);

            // More than 2 groups with same-side headers, or more than 3 with opposite headers,
            // requires legs before any material rule is checked.
            if (maxCircuitGroupsPerRow > 2
                && !headersOnTheOppositeSides
                || maxCircuitGroupsPerRow > 3
                && headersOnTheOppositeSides != false)
            {
                legsNeeded = true;
            }
            else
            {
                switch (tubesMaterialGroup)
                {
                    case MaterialGroupType.StainlessSteel:
                        // Stainless tubes thinner than 1.0 always need legs. Thicker tubes need
                        // them with same-side headers at 3 or 4 rows when tubesPerRow is 2, or
                        // with opposite headers at exactly 3 groups.
                        if (tubesThk < 1.0)
                        {
                            legsNeeded = true;
                        }
                        else if (!headersOnTheOppositeSides)
                        {
                            legsNeeded = rows == 3
                                          && tubesPerRow == 2
                                          || rows == 4
                                          && tubesPerRow == 2;
                        }
                        else
                        {
                            legsNeeded = maxCircuitGroupsPerRow
                                          > 2;
                        }
                        break;
                    case MaterialGroupType.CuNi:
                    case MaterialGroupType.Titanium:
                    case MaterialGroupType.Aluminum:
                        legsNeeded = true;
                        break;
                    case MaterialGroupType.Undefined:
                    case MaterialGroupType.Brass:
                    case MaterialGroupType.Polymer:
                    case MaterialGroupType.Packaging:
                    case MaterialGroupType.Silver:
                        throw new ArgumentException("Material Group Type not correct. Exchange tubes are not available in selected material");

                    default:
                        break;
                }
            }


            return legsNeeded;
        }
    }
}
