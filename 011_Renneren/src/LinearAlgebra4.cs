/*
 * Solves a 4x4 linear system by Gauss-Jordan elimination with partial pivoting, and computes
 * Euclidean norms. Solve checks the shapes and copies the inputs into a 4x5 augmented array, so
 * the caller's arrays are never written. For each column it finds the row with the largest
 * magnitude, moves it up with SwapRows, scales it and clears that column from every other row,
 * which leaves the solution in the last column.
 */
namespace Renneren {

  using System;

  internal static class LinearAlgebra4 {

    /// <summary>
    /// Solves a 4x4 linear system with Gaussian elimination and partial pivoting.
    /// </summary>
    public static double[] Solve(double[,] matrix, double[] rightSide) {

      if (matrix is null) {
        throw new ArgumentNullException(nameof(matrix));
      }

      if (rightSide is null) {
        throw new ArgumentNullException(nameof(rightSide));
      }

      if (matrix.GetLength(0) != 4 || matrix.GetLength(1) != 4) {
        throw new ArgumentException("The matrix must be 4x4.", nameof(matrix));
      }

      if (rightSide.Length != 4) {
        throw new ArgumentException("The right side vector must have length 4.", nameof(rightSide));
      }

      // Column 4 holds the right side, so every row operation applies to it too.
      var augmented = new double[4, 5];

      for (int i = 0; i < 4; i++) {
        for (int j = 0; j < 4; j++) {
          augmented[i, j] = matrix[i, j];
        }

        augmented[i, 4] = rightSide[i];
      }

      for (int pivotRow = 0; pivotRow < 4; pivotRow++) {
        int bestRow = pivotRow;
        double bestMagnitude = Math.Abs(augmented[pivotRow, pivotRow]);

        for (int candidateRow = pivotRow + 1; candidateRow < 4; candidateRow++) {
          double candidateMagnitude = Math.Abs(augmented[candidateRow, pivotRow]);

          if (candidateMagnitude > bestMagnitude) {
            bestMagnitude = candidateMagnitude;
            bestRow = candidateRow;
          }
        }

        // The bound is absolute. Any column whose largest remaining entry is below 1e-20 in
        // magnitude throws, whatever the scale of the rest of the matrix.
        if (bestMagnitude < 1.0E-20) {
          throw new InvalidOperationException("The linear system is singular or ill-conditioned.");
        }

        if (bestRow != pivotRow) {
          SwapRows(augmented, pivotRow, bestRow);
        }

        double pivot = augmented[pivotRow, pivotRow];

        // Columns left of pivotRow are already zero in this row, so the loop starts at the pivot.
        for (int column = pivotRow; column < 5; column++) {
          augmented[pivotRow, column] /= pivot;
        }

        // Rows above the pivot are cleared as well as rows below, so no back substitution is
        // needed.
        for (int row = 0; row < 4; row++) {
          if (row == pivotRow) {
            continue;
          }

          double factor = augmented[row, pivotRow];

          if (factor == 0.0) {
            continue;
          }

          for (int column = pivotRow; column < 5; column++) {
            augmented[row, column] -= factor * augmented[pivotRow, column];
          }
        }
      }

      return new[] {
        augmented[0, 4],
        augmented[1, 4],
        augmented[2, 4],
        augmented[3, 4],
      };
    }

    /// <summary>
    /// Square root of the sum of squares, e.g. {3, 4} gives 5. An empty array gives 0.
    /// </summary>
    public static double L2Norm(double[] values) {

      if (values is null) {
        throw new ArgumentNullException(nameof(values));
      }

      double sumOfSquares = 0.0;

      foreach (double value in values) {
        sumOfSquares += value * value;
      }

      return Math.Sqrt(sumOfSquares);
    }

    /// <summary>
    /// Every column is swapped, including the right side column.
    /// </summary>
    private static void SwapRows(double[,] values, int firstRow, int secondRow) {

      for (int column = 0; column < values.GetLength(1); column++) {
        double temp = values[firstRow, column];

        values[firstRow, column] = values[secondRow, column];
        values[secondRow, column] = temp;
      }
    }

  }

}
