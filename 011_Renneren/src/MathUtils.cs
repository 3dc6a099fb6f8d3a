namespace Renneren {

  using System;
  using System.Runtime.CompilerServices;

  /// <summary>
  /// A collection of utility functions for common math operations.
  /// </summary>
  internal static class MathUtils {

    /// <summary>
    /// Raises a double to the power of 2 (x^2).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow2(this double x) {
      return x * x;
    }

    /// <summary>
    /// Raises a double to the power of 3 (x^3).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow3(double x) {
      return x * x * x;
    }

    /// <summary>
    /// Raises a double to the power of 4 (x^4).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow4(double x) {
      return x * x * x * x;
    }

    /// <summary>
    /// Raises a double to the power of 5 (x^5).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow5(double x) {
      return x * x * x * x * x;
    }

    /// <summary>
    /// Raises a double to the power of 6 (x^6).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow6(double x) {
      return x * x * x * x * x * x;
    }

    /// <summary>
    /// Raises a double to the power of 7 (x^7).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow7(double x) {
      return x * x * x * x * x * x * x;
    }

    /// <summary>
    /// Raises a double to the power of 8 (x^8).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow8(double x) {
      return x * x * x * x * x * x * x * x;
    }

    /// <summary>
    /// Raises a double to the power of 9 (x^9).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow9(double x) {
      return x * x * x * x * x * x * x * x * x;
    }

    /// <summary>
    /// Raises a double to the power of 10 (x^10).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Pow10(double x) {
      return x * x * x * x * x * x * x * x * x * x;
    }

    /// <summary>
    /// Efficiently raises a double to the power of another.
    /// </summary>
    /// <remarks>
    /// Should be faster when the exponent is between
    /// 0 and 10, since it uses multiplications instead
    /// of performing a call to Math.Pow. Should also be
    /// faster at calculating integer exponents.
    /// </remarks>
    internal static double FastPow(this double x, double y) {
      // Matching is exact, so an exponent such as 2.0000001 goes to PowImpl.
      return y switch {
        10 => Pow10(x),
        9 => Pow9(x),
        8 => Pow8(x),
        7 => Pow7(x),
        6 => Pow6(x),
        5 => Pow5(x),
        4 => Pow4(x),
        3 => Pow3(x),
        2 => Pow2(x),
        1 => x,
        0 => 1.0,
        _ => PowImpl(x, y),
      };
    }

    /// <summary>
    /// The slowpath implementation of the FastPow method. This accelerates the
    /// calculation if the exponent is an integer, and otherwise defaults to
    /// Math.Pow.
    /// </summary>
    /// <remarks>
    /// The reason why I check for a static equality instead of any type of
    /// threshold is because round-off errors. If 0.1 + 0.2 evaluates to NOT
    /// exactly 0.3 because of round-off errors, but to 0.3000000001, then
    /// a threshold comparison for integer equality would accept this as
    /// an integer for the exponent, while in reality it is not.
    /// </remarks>
    internal static double PowImpl(double x, double y) {
      // The cast truncates toward zero. For example, 2.5 becomes 2, fails the equality check and
      // goes to Math.Pow, while -3.0 goes to IntegerPow.
      long intExponent = (long)y;

      // Check if the exponent is an integer.
      if (intExponent == y) {
        return IntegerPow(x, intExponent);
      }

      // The exponent cannot be represented as a long, or it is not an integer.
      return Math.Pow(x, y);
    }

    /// <summary>
    /// Calculates the value of any real number raised to an integer power.
    /// It uses binary exponentiation to efficiently calculates the value.
    /// </summary>
    internal static double IntegerPow(double x, long y) {
      // Worked example for x = 3, y = 5: y is odd, so value = 3 and y = 4; then x = 9, y = 2; then
      // x = 81, y = 1; the result is 3 * 81 = 243.
      double value = 1.0;

      // If the exponent is negative, we take the reciprocal of x.
      // Then, we loop until y becomes one, squaring x at every iteration.
      // If we encounter an odd value for y, we multiply value with x.
      if (y < 0) {
        // For x = 4, y = -2: x becomes 0.25 and y becomes 2, and the loop gives 0.0625. An x of 0
        // becomes infinity here.
        x = 1.0 / x;
        y = -y;
      }

      while (y > 1) {
        // If y is odd, we need to account for it, since the after the while loop
        // we just multiply the value with x. Multiplying with x in an odd y amount
        // would consume an extra x. To make up for this, we multiply the value
        // with x and decrement y by one.
        if ((y & 1) != 0) {
          value *= x;
          y--;
        }

        x = x * x;
        y = y >> 1;
      }

      // After the while loop, we have y = 1, which means we
      // can just multiply the value with x once.
      return value * x;
    }

    /// <summary>
    /// A method that checks if a number is similar to another
    /// with a certain threshold.
    /// </summary>
    /// <remarks>
    /// If threshold is negative, the d1 and d2 will basically have
    /// to have the same value in order to be deemed similar.
    /// </remarks>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool AreSimilar(
        this double d1,
        double d2,
        double threshold = 0.01,
        bool isInfinitySimilar = true,
        bool isNaNSimilar = true) {
      // If the difference between the two numbers is smaller than the threshold,
      // it counts as similar. If the two numbers are both infinity or both NaN, it
      // counts as similar, this behaviour depends on the user.
      return Math.Abs(d1 - d2) <= threshold ||
              (isInfinitySimilar && double.IsInfinity(d1) && double.IsInfinity(d2)) ||
              (isNaNSimilar && double.IsNaN(d1) && double.IsNaN(d2));
    }

    /// <summary>
    /// Rounds to the nearest multiple of the step, so 7.3 with step 0.5 gives 7.5. Math.Round
    /// defaults to round-half-to-even, so 1.25 with step 0.5 gives 1.0. A zero step returns the
    /// value unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double RoundToMultipleOf(double value, double roundingValue) {
      if (roundingValue == 0) {
        return value;
      }
      return Math.Round(value / roundingValue) * roundingValue;
    }

    /// <summary>
    /// Linearly interpolates between two values.
    /// Weight is clamped and should in range [0, 1].
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Lerp(double a, double b, double factor) {
      // Clamping keeps the result between a and b. A NaN factor passes through Clamp unchanged.
      return a + (b - a) * Clamp(factor);
    }

    /// <summary>
    /// Clamps a value to the interval [min, max].
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static double Clamp(double value, double min = 0.0, double max = 1.0) {
      // The lower bound is tested first. NaN fails both comparisons and is returned as is.
      if (value <= min) {
        return min;
      }

      return value >= max ? max : value;
    }

    /// <summary>
    /// Finds the root of a user-defined function using the Brent-Dekker
    /// root finding method. See the documentation of FindRoot with more parameters
    /// for more information.
    /// </summary>
    internal static double FindRoot(
        Func<double, double> objFunct,
        double leftBound, double rightBound,
        double epsilon = 1e-10,
        double k1 = 0.2,
        double k2 = 2.0,
        int n0 = 1) {
      // Discards the iteration count and the precision estimate.
      return FindRoot(objFunct, leftBound, rightBound, out _, out _, epsilon, k1, k2, n0);
    }

    /// <summary>
    /// Finding the root of a user-defined function using the Brent-Decker
    /// method (https://en.wikipedia.org/wiki/Brent%27s_method), but with extra sauce
    /// (https://en.wikipedia.org/wiki/ITP_Method ; Interpolation, Truncation, Projection).
    /// The usage of arguments are similar to what is written on the wiki page.
    /// </summary>
    internal static double FindRoot(
        Func<double, double> func,
        double start, double end,
        out int iterations, out double estimatedPrecision,
        double epsilon = 1e-10,
        double k1 = 0.2,
        double k2 = 2.0,
        int n0 = 1) {
      // start == end passes this check and returns through the width test below.
      if (start > end) {
        throw new ArgumentException("start must be less than end.");
      }

      // The upper bound is 1 plus the golden ratio, about 2.618; the default of 2.0 lies inside.
      if (k2 < 1 || k2 >= 1 + (1 + 2.236067977499789) / 2) {
        throw new ArgumentException("k2 must be in [ 1, 1 + (1 + sqrt(5)) / 2 ).");
      }

      if (n0 < 0) {
        throw new ArgumentException("n0 must be non-negative.");
      }

      double a = func(start);
      double b = func(end);
      // A non-positive k1 is replaced by a value scaled to the bracket width, e.g. [0, 4] gives
      // 0.05.
      double k1Value = k1 <= 0.0 ? 0.2 / (end - start) : k1;
      double twiceEpsilon = epsilon * 2.0;

      if (Double.IsInfinity(a) || Double.IsInfinity(b) || Double.IsNaN(a) || Double.IsNaN(b)) {
        throw new ArgumentException("f(start) and f(end) must be finite.");
      }

      // A bracket already within twice epsilon returns its midpoint without iterating.
      if (end - start <= twiceEpsilon) {
        iterations = 0;
        estimatedPrecision = (end - start) * 0.5;

        return (start + end) * 0.5;
      }

      // An exact zero at an endpoint is returned directly; NaN precision marks that no estimate
      // was made.
      if (a == 0.0) {
        iterations = 0;
        estimatedPrecision = double.NaN;

        return start;
      }

      if (b == 0.0) {
        iterations = 0;
        estimatedPrecision = double.NaN;

        return end;
      }

      // Only the sign at the end point is used inside the loop to decide which side to replace.
      double signOfA = Math.Sign(a);
      double signOfB = Math.Sign(b);

      if (signOfA * signOfB > 0.0) {
        throw new ArgumentException("f() values at end points not of opposite sign.");
      }

      double nHalf = Math.Log(epsilon) * 1.4426950408889634;
      double n1_2 = Math.Log(end - start) * 1.4426950408889634;
      double n1_2Minusn0 = Math.Ceiling(n1_2 - nHalf);
      // epsScaled is halved once per iteration, so the allowed projection radius shrinks as the
      // bracket narrows.
      double epsScaled = Math.Pow(2.0, n0 - 1.0 + nHalf + n1_2Minusn0);
      int totalIterations = 0;

      double xTruncated = start;
      double xBisected = end;
      double currentRoot = Double.NaN;

      // Stops once the width is at most twice epsilon, so the midpoint lies within epsilon of both
      // ends.
      while (xBisected - xTruncated > twiceEpsilon) {
        double xF = (b * xTruncated - a * xBisected) / (b - a);
        double xHalf = (xTruncated + xBisected) * 0.5;
        // The sign of xHalf - xF, which is -1, 0 or 1, gives the direction toward the midpoint.
        double sigma = (xHalf > xF ? 1.0 : 0.0) - (xHalf < xF ? 1.0 : 0.0);
        double delta = k1Value * Math.Pow(xBisected - xTruncated, k2);
        double rho;

        // Nudges the interpolated point toward the midpoint by delta, or uses the midpoint itself
        // when delta exceeds their distance.
        if (delta <= Math.Abs(xHalf - xF)) {
          rho = xF + sigma * delta;
        }
        else {
          rho = xHalf;
        }

        // Keeps the step inside this radius around the midpoint; beyond it, the step is pulled
        // back to the edge of the radius.
        double rTruncationRadius = epsScaled - (xBisected - xTruncated) * 0.5;

        double xITP;
        if (Math.Abs(rho - xHalf) <= rTruncationRadius) {
          xITP = rho;
        }
        else {
          xITP = xHalf - sigma * rTruncationRadius;
        }

        double yITP = func(xITP);

        // A value with the sign of f(end) replaces the end side, and the opposite sign replaces
        // the start side. An exact zero collapses both sides, which ends the loop.
        if (yITP * signOfB > 0.0) {
          xBisected = xITP;
          b = yITP;
        }
        else if (yITP * signOfB < 0.0) {
          xTruncated = xITP;
          a = yITP;
        }
        else {
          xTruncated = xITP;
          a = yITP;
          xBisected = xITP;
          b = yITP;
        }

        // The loop always runs at least once because of the width check above, so NaN is never
        // returned.
        currentRoot = (xTruncated + xBisected) * 0.5;
        epsScaled *= 0.5;
        totalIterations++;
      }

      estimatedPrecision = (xBisected - xTruncated) * 0.5;
      iterations = totalIterations;

      return currentRoot;
    }

  }

}
