/*
 * Numeric and data helpers: unit constants, tolerance comparisons, rounding to integer multiples,
 * inch-to-text formatting, a guarded secant root finder restricted to positive x, and typed
 * conversion of data-reader values. The secant solver accepts either a plain function or a
 * try-style evaluator. The plain form wraps its function in an evaluator that always succeeds and
 * delegates to the try-style form, which holds all of the iteration logic. Both ConvertTo
 * overloads funnel into one helper and differ only in whether a caller default replaces null,
 * DBNull and empty-string input.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AlvaNix
{
    public static class Utils
    {
        public const double HOUR_TO_SECOND = 3600.0;
        public const double KW_TO_W = 1000.0;
        public const double BAR_TO_PA = 100000.0;
        /// <summary>
        /// Alias of BAR_TO_PA, so one bar reads as 100000 Pa.
        /// </summary>
        public const double OneBar = BAR_TO_PA;
        public const double FlowRatePrecision = 1e-6;

        /// <summary>
        /// Two values match when they differ by at most threshold, inclusive, and two nulls match.
        /// A null against a value never matches. For example, 1.005 and 1.014 differ by 0.009 and
        /// match at the default 0.01.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AreSimilar(this decimal? d1, decimal? d2, decimal threshold = 0.01M)
        {
            // if both nullable hold values, return the evaluation of their values
            if (d1 is not null && d2 is not null)
                return Math.Abs(d1.Value - d2.Value) <= threshold;

            // if both are null, return true
            if (d1 is null && d2 is null)
                return true;

            // otherwise return false
            return false;
        }

        /// <summary>
        /// Inclusive absolute-difference test. With the defaults, any two infinities match,
        /// including +Infinity against -Infinity. NaN fails the difference test, so two NaNs match
        /// only through isNaNSimilar.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AreSimilar(this double d1, double d2, double threshold = 0.01, bool isInfinitySimilar = true, bool isNaNSimilar = true)
        {
            return Math.Abs(d1 - d2) <= threshold
                || (isInfinitySimilar && double.IsInfinity(d1) && double.IsInfinity(d2))
                || (isNaNSimilar && double.IsNaN(d1) && double.IsNaN(d2));
        }

        /// <summary>
        /// Same test as above; when the values are not similar, the relative and/or absolute
        /// percentage difference is written to the trace.
        /// </summary>
        public static bool AreSimilar(this double d1, double d2, double threshold, bool reportRelPercDiff, bool reportAbsPercDiff, bool isInfinitySimilar = true, bool isNaNSimilar = true)
        {
            // The trace output is written only after the test fails.
            bool similar = AreSimilar(d1, d2, threshold, isInfinitySimilar, isNaNSimilar);
            if (!similar && reportRelPercDiff)
                Trace.WriteLine($"AreSimilar({d1}, {d2}): relative difference {100.0 * Math.Abs(d1 - d2) / Math.Max(Math.Abs(d1), Math.Abs(d2))}%");
            if (!similar && reportAbsPercDiff)
                Trace.WriteLine($"AreSimilar({d1}, {d2}): absolute difference {100.0 * Math.Abs(d1 - d2)}%");
            return similar;
        }

        /// <summary>
        /// Widens the closed interval by threshold on each side. With bounds 0 and 10 and the
        /// default threshold, 10.005 passes and 10.02 fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsBetween(this double value, double min, double max, double threshold = 0.01)
        {
            return value >= min - threshold
                && value <= max + threshold;
        }

        /// <summary>
        /// Rounds to the nearest multiple, with halves moving away from zero: 25 with factor 10
        /// gives 30, and -25 gives -30. A factor of 0 returns 0 instead of dividing by zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double RoundToMultiple(double value, int factor)
            => factor == 0
                ? 0
                : Math.Round(value / factor, MidpointRounding.AwayFromZero) * factor;

        /// <summary>
        /// The quotient is rounded to 6 decimals before the ceiling is taken, so 20.0000000001 with
        /// factor 10 stays 20 instead of becoming 30. A factor of 0 returns the value rounded to 6
        /// decimals, not 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double CeilingToMultiple(double value, int factor)
            => factor == 0
                ? Math.Round(value, 6)
                : Math.Ceiling(Math.Round(value / factor, 6)) * factor;

        /// <summary>
        /// Floors the quotient with no pre-rounding: 29.9 with factor 10 gives 20, and -5 gives -10
        /// because floor moves toward negative infinity. A factor of 0 returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double FloorToMultiple(double value, int factor)
            => factor == 0
                ? 0
                : Math.Floor(value / factor) * factor;

        /// <summary>
        /// Creates an imperial measure format based on the inch input value
        /// </summary>
        /// <param name="inch">The provided inch</param>
        /// <returns>A return string that can at maximum have 5 chars</returns>
        public static string InchFormatter(double inch, bool useFractionChars = true)
        {
            int inchIntegerPart = (int)Math.Truncate(inch);
            // The fraction is scaled to thousandths and rounded to 6 decimals before truncation.
            // For 2.3 the fraction is 0.2999999999999998, which lands on 300 instead of 299.
            int inchDecimalPart = (int)Math.Truncate(Math.Round((inch - inchIntegerPart) * 1000, 6));

            // Only 1/8, 1/4, 1/2 and 3/4 get fraction text, and useFractionChars affects the last
            // three only. Any other fraction becomes a dot and two truncated digits, so 0.375
            // gives .37.
            string decimalStr = inchDecimalPart switch
            {
                0 => "",
                125 => "1/8",
                250 => useFractionChars ? "¼" : "1/4",
                500 => useFractionChars ? "½" : "1/2",
                750 => useFractionChars ? "¾" : "3/4",
                _ => "." + (inchDecimalPart / 10).ToString("00")
            };

            // A zero integer part drops the leading 0, so 0.5 prints ½ and 0.3 prints .30. Whole
            // numbers print with no fraction, and 2.25 prints 2¼.
            return inchIntegerPart switch
            {
                0 when inchDecimalPart == 0 => "0",
                0 => decimalStr,
                _ => inchDecimalPart != 0 ? inchIntegerPart.ToString() + decimalStr : inchIntegerPart.ToString(),
            };
        }

        /// <summary>
        /// Outcome of a solve: the last point and its function value, how many secant updates ran,
        /// whether |f| fell below tolerance, and a status message naming the stop reason.
        /// </summary>
        public class SecantSolverResult
        {
            /// <summary>
            /// On early rejection this holds x0 or x1, depending on which check failed, and FinalFx
            /// is NaN. A null function leaves both values NaN.
            /// </summary>
            public double FinalX { get; set; }
            public double FinalFx { get; set; }
            /// <summary>
            /// 0 on early rejection or when the first x1 already meets tolerance. maxIter on
            /// exhaustion. iter + 1 on divergence, because the worsening step was already taken.
            /// </summary>
            public int Iterations { get; set; }
            public bool Converged { get; set; }
            public string Message { get; set; }
        }

        public static class SecantSolver
        {
            /// <summary>
            /// Returning false marks x as not evaluable. The solver then shrinks its step or skips
            /// that probe instead of stopping, except at the two starting points.
            /// </summary>
            public delegate bool TryEvaluateFunction(double x, out double fx);

            public const int MAX_ITERATIONS_COUNT = 30;
            public const double TOLERANCE = 0.001;

            /// <summary>
            /// For functions that cannot report failure. A null function is rejected first;
            /// otherwise f is wrapped so every evaluation succeeds, and all settings pass through
            /// unchanged. Exceptions thrown by f propagate out.
            /// </summary>
            public static SecantSolverResult Solve(
                Func<double, double> f,
                double x0,
                double x1,
                double tolerance = TOLERANCE,
                int maxIter = MAX_ITERATIONS_COUNT,
                double maxJumpFactor = 200.0,
                int maxBadSteps = 3,
                int maxBacktracks = 30,
                int plateauBreakerMaxTries = 20,
                double flatRelTol = 1e-12,
                double flatAbsTol = 0.0)
            {
                if (f is null)
                {
                    return new SecantSolverResult()
                    {
                        FinalX = double.NaN,
                        FinalFx = double.NaN,
                        Iterations = 0,
                        Converged = false,
                        Message = "Funzione nulla"
                    };
                }

                return Solve(
                    tryEvaluate: (double x, out double fx) => { fx = f(x); return true; },
                    x0, x1,
                    tolerance, maxIter, maxJumpFactor, maxBadSteps, maxBacktracks,
                    plateauBreakerMaxTries, flatRelTol, flatAbsTol);
            }

            /// <summary>
            /// Secant iteration confined to x &gt; 0. Each pass takes the secant step from the last
            /// two points and backtracks until the candidate is positive, within the jump cap,
            /// evaluable, and changes f by more than the flat tolerance. If backtracking fails,
            /// halving probes toward zero look for any change in f. It stops on |f| &lt; tolerance,
            /// maxBadSteps consecutive worsening steps, an unbreakable plateau, or maxIter passes.
            /// </summary>
            public static SecantSolverResult Solve(
                TryEvaluateFunction tryEvaluate,
                double x0,
                double x1,
                double tolerance = TOLERANCE,
                int maxIter = MAX_ITERATIONS_COUNT,
                double maxJumpFactor = 200.0,
                int maxBadSteps = 3,
                int maxBacktracks = 30,
                int plateauBreakerMaxTries = 20,
                double flatRelTol = 1e-12,
                double flatAbsTol = 0.0)
            {
                if (tryEvaluate is null)
                {
                    return new SecantSolverResult()
                    {
                        FinalX = double.NaN,
                        FinalFx = double.NaN,
                        Iterations = 0,
                        Converged = false,
                        Message = "Funzione nulla"
                    };
                }

                // Both starting points must be positive, and zero is rejected, because every later
                // candidate is also kept above zero.
                if (x0 <= 0.0 || x1 <= 0.0)
                {
                    return new SecantSolverResult()
                    {
                        FinalX = x1,
                        FinalFx = double.NaN,
                        Iterations = 0,
                        Converged = false,
                        Message = "Vincolo fisico violato: x0 e x1 devono essere > 0"
                    };
                }

                // Identical points give a zero secant difference and a zero-length fallback step.
                if (x0 == x1)
                {
                    return new SecantSolverResult()
                    {
                        FinalX = x1,
                        FinalFx = double.NaN,
                        Iterations = 0,
                        Converged = false,
                        Message = "x0 e x1 non possono essere uguali"
                    };
                }

                // A start point that cannot be evaluated ends the run at once, with no iterations
                // counted.
                if (!tryEvaluate(x0, out var f0))
                {
                    return new SecantSolverResult()
                    {
                        FinalX = x0,
                        FinalFx = double.NaN,
                        Iterations = 0,
                        Converged = false,
                        Message = "x0 non valutabile"
                    };
                }

                if (!tryEvaluate(x1, out var f1))
                {
                    return new SecantSolverResult()
                    {
                        FinalX = x1,
                        FinalFx = double.NaN,
                        Iterations = 0,
                        Converged = false,
                        Message = "x1 non valutabile"
                    };
                }

                // Reference for the jump cap, set once and not updated in the loop. With x0 = 1,
                // x1 = 2 and the default factor of 200, no candidate may land more than 200 away
                // from the current x1.
                double lastJump = Math.Abs(x1 - x0);
                if (lastJump == 0.0)
                    lastJump = Math.Abs(x1);

                int badSteps = 0;

                for (int iter = 0; iter < maxIter; iter++)
                {
                    // Checked before stepping, so a first x1 already within tolerance returns at
                    // once with 0 iterations and Converged true.
                    if (Math.Abs(f1) < tolerance)
                    {
                        return new SecantSolverResult()
                        {
                            FinalX = x1,
                            FinalFx = f1,
                            Iterations = iter,
                            Converged = true,
                            Message = "Convergenza raggiunta"
                        };
                    }

                    // The flatness threshold scales with the larger |f|, with a floor of 1. With
                    // f0 = 5000 and f1 = 4000, any difference up to 5e-9 counts as flat.
                    double scale = Math.Max(1.0, Math.Max(Math.Abs(f0), Math.Abs(f1)));
                    double fEps = 1e-12 * scale;

                    double diff = f1 - f0;

                    double delta;
                    if (Math.Abs(diff) > fEps)
                    {
                        // Example: x0 = 1, f0 = -3, x1 = 2, f1 = 1 gives diff = 4 and delta =
                        // -0.25, so the candidate is 1.75.
                        delta = -f1 * (x1 - x0) / diff;
                    }
                    else
                    {
                        // Plateau in linea retta: direzione conservativa verso zeri positivi
                        delta = -Math.Abs(x1 - x0);
                    }

                    // These start at the current point, so they stay unchanged when no candidate
                    // is accepted.
                    bool accepted = false;
                    double xNew = x1;
                    double fNew = f1;

                    // Each pass restarts from the full secant step; only the backtracking below
                    // shrinks or grows it.
                    double step = 1.0;

                    for (int bt = 0; bt < maxBacktracks; bt++)
                    {
                        // For a leftward step, the step is capped below x1 / |delta|. With x1 = 2
                        // and delta = -5 the limit is 0.4, so a step of 1 becomes 0.2 and the
                        // candidate is 1.
                        if (delta < 0.0)
                        {
                            double safeStepDenom = x1 / (-delta);
                            if (step >= safeStepDenom)
                                step = safeStepDenom * 0.5;
                        }

                        xNew = x1 + step * delta;

                        if (xNew <= 0.0)
                        {
                            step *= 0.5;
                            continue;
                        }

                        // Candidates beyond maxJumpFactor times the initial gap are pulled back by
                        // halving.
                        if (Math.Abs(xNew - x1) > maxJumpFactor * lastJump)
                        {
                            step *= 0.5;
                            continue;
                        }

                        // A failed evaluation uses up one of maxBacktracks attempts and halves the
                        // step.
                        if (!tryEvaluate(xNew, out fNew))
                        {
                            step *= 0.5;
                            continue;
                        }

                        // With the defaults flatAbsTol 0 and flatRelTol 1e-12, f1 = 1000 gives a
                        // tolerance of 1e-9.
                        double sameTol = Math.Max(flatAbsTol, flatRelTol * Math.Max(1.0, Math.Abs(f1)));

                        // A candidate whose f barely differs from f1 is treated as a plateau.
                        // Rightward steps are halved. Leftward steps are doubled to reach further
                        // toward zero, though the cap at the top of the next attempt still limits
                        // them.
                        if (Math.Abs(fNew - f1) <= sameTol)
                        {
                            if (delta > 0.0)
                                step *= 0.5;
                            else
                                step *= 2.0;

                            continue;
                        }

                        accepted = true;
                        break;
                    }

                    if (!accepted)
                    {
                        // Probes x1/2, x1/4 and so on, taking the first evaluable probe whose f
                        // moves past the flat tolerance. Probes that cannot be evaluated are
                        // skipped but still use up a try.
                        bool broke = false;
                        double probe = x1;

                        for (int k = 0; k < plateauBreakerMaxTries; k++)
                        {
                            probe = probe * 0.5;

                            // Halving a positive number reaches zero only through underflow.
                            if (probe <= 0.0)
                                break;

                            if (!tryEvaluate(probe, out var fProbe))
                                continue;

                            double sameTol = Math.Max(flatAbsTol, flatRelTol * Math.Max(1.0, Math.Abs(f1)));

                            if (Math.Abs(fProbe - f1) > sameTol)
                            {
                                xNew = probe;
                                fNew = fProbe;
                                broke = true;
                                break;
                            }
                        }

                        // No probe changed f, so the run ends unconverged at the current point.
                        if (!broke)
                        {
                            return new SecantSolverResult()
                            {
                                FinalX = x1,
                                FinalFx = f1,
                                Iterations = iter,
                                Converged = false,
                                Message = "Plateau: impossibile trovare un punto (x>0) dove f cambi, anche riducendo x in modo moltiplicativo"
                            };
                        }
                    }

                    // A step that raises |f| counts as bad but is still adopted. After maxBadSteps
                    // consecutive bad steps (3 by default), the run ends with the worsened point
                    // as its result.
                    if (Math.Abs(fNew) > Math.Abs(f1))
                    {
                        badSteps++;
                        if (badSteps >= maxBadSteps)
                        {
                            return new SecantSolverResult()
                            {
                                FinalX = xNew,
                                FinalFx = fNew,
                                Iterations = iter + 1,
                                Converged = false,
                                Message = $"Divergenza: |f(x)| peggiora da {maxBadSteps} iterazioni consecutive"
                            };
                        }
                    }
                    else
                    {
                        // A step that keeps or lowers |f| resets the streak.
                        badSteps = 0;
                    }

                    // The newest point becomes x1, and the previous x1 becomes the second secant
                    // point.
                    x0 = x1;
                    f0 = f1;
                    x1 = xNew;
                    f1 = fNew;
                }

                // The loop ran out of passes, so the last adopted point is returned unconverged.
                return new SecantSolverResult()
                {
                    FinalX = x1,
                    FinalFx = f1,
                    Iterations = maxIter,
                    Converged = false,
                    Message = "Numero massimo di iterazioni raggiunto"
                };
            }
        }

        /// <summary>
        /// Returns true if data reader has column <paramref name="columnName"/>.
        /// </summary>
        /// <param name="dr">Data reader to check.</param>
        /// <param name="columnName">Column name to search for (not case sensitive).</param>
        /// <returns>
        /// True if reader includes column, false otherwise.
        /// </returns>
        public static bool HasColumn(this IDataReader dr, string columnName)
        {
            // Scans every field name with an invariant-culture, case-insensitive comparison, so
            // "Name" matches a column named "NAME". A null reader throws on FieldCount.
            for (int i = 0; i < dr.FieldCount; i++)
            {
                if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts a type to a target type. It handles the System.DBNull type and returns the default value for T.
        /// </summary>
        /// <typeparam name="T">The target type to convert value to.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <returns>Converts the type into the target type, if null values are found they are converted to the target type's default.</returns>
        public static T ConvertTo<T>(this object value)
        {
            // With no caller default, null or DBNull becomes default(T) for reference and nullable
            // types and throws for non-nullable value types. An empty string throws for any T
            // other than string.
            return ConversionHelper(value, default(T), false);
        }

        /// <summary>
        /// Converts a type to a target type, if the value is null or cannot be converted then it is set to the default value provided.
        /// </summary>
        /// <typeparam name="T">The target type to convert value to.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <param name="defaultValue">The default to set if value cannot be converted.</param>
        /// <returns>Converts the type into the target type, if null values are found they are converted to the target type's default.</returns>
        public static T ConvertTo<T>(this object value, T defaultValue)
        {
            // Null, DBNull and the empty string (for non-string T) return defaultValue. Any other
            // input still goes through the Convert calls, so text that fails to parse throws
            // instead of falling back.
            return ConversionHelper(value, defaultValue, true);
        }

        /// <summary>
        /// Converts a type to a target type.
        /// </summary>
        /// <typeparam name="T">The target type to convert value to.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <param name="defaultValue">The default to set if value cannot be converted.</param>
        /// <param name="useDefault">True if to use a default value when conversion fails, otherwise the target type's default is used.</param>
        /// <returns></returns>
        private static T ConversionHelper<T>(object value, T defaultValue, bool useDefault)
        {
            // Nullable targets such as int? have TypeCode Object, so they skip the typed cases and
            // reach the default branch.
            TypeCode ttype = Type.GetTypeCode(typeof(T));
            if (value == null || value == DBNull.Value)
            {
                if (useDefault)
                    return defaultValue;
                else if (typeof(T).IsValueType && !object.Equals(null, default(T)))
                    throw new NullReferenceException("Conversion of a null value to a non nullable type.");
                // Reached for reference and nullable targets, where default(T) is null.
                return default(T);
            }
            else if (string.Empty.Equals(value) && ttype != TypeCode.String)
            {
                // Only the exact empty string lands here; whitespace text goes on to the
                // converters.
                if (useDefault)
                    return defaultValue;
                else
                    throw new InvalidCastException(string.Format("Unable to convert a value of {0} of type {1} to {2}", value, value.GetType(), typeof(T)));
            }

            // Each case uses the matching Convert method, which parses strings with the current
            // culture and throws on bad format or overflow; Convert.ToInt32(2.5) gives 2, since
            // halves round to even. The cast through object is needed because a concrete type
            // cannot be cast to T directly.
            switch (ttype)
            {
                case TypeCode.Boolean:
                    return (T)(object)Convert.ToBoolean(value);
                case TypeCode.Byte:
                    return (T)(object)Convert.ToByte(value);
                case TypeCode.Char:
                    return (T)(object)Convert.ToChar(value);
                case TypeCode.DateTime:
                    return (T)(object)Convert.ToDateTime(value);
                case TypeCode.Decimal:
                    return (T)(object)Convert.ToDecimal(value);
                case TypeCode.Double:
                    return (T)(object)Convert.ToDouble(value);
                case TypeCode.Int16:
                    return (T)(object)Convert.ToInt16(value);
                case TypeCode.Int32:
                    return (T)(object)Convert.ToInt32(value);
                case TypeCode.Int64:
                    return (T)(object)Convert.ToInt64(value);
                case TypeCode.SByte:
                    return (T)(object)Convert.ToSByte(value);
                case TypeCode.Single:
                    return (T)(object)Convert.ToSingle(value);
                case TypeCode.String:
                    return (T)(object)Convert.ToString(value);
                case TypeCode.UInt16:
                    return (T)(object)Convert.ToUInt16(value);
                case TypeCode.UInt32:
                    return (T)(object)Convert.ToUInt32(value);
                case TypeCode.UInt64:
                    return (T)(object)Convert.ToUInt64(value);
                default:
                    // Guid and Guid? share this branch. Text that fails to parse yields Guid.Empty
                    // instead of an error, and for Guid? the boxed Guid unboxes into the nullable.
                    if (typeof(T) == typeof(Guid) || typeof(T) == typeof(Guid?))
                    {
                        if (Guid.TryParse(value.ToString(), out Guid resultGuid))
                            return (T)(object)resultGuid;
                        return (T)(object)Guid.Empty;
                    }

                    // T is any other Convertible type
                    if (value is IConvertible)
                    {
                        // Nullable targets first convert to the underlying type, then wrap the
                        // result: for int?, the string "42" becomes 42 through ChangeType.
                        Type nullableUnderlyingType = Nullable.GetUnderlyingType(typeof(T));
                        if (nullableUnderlyingType != null)
                        {
                            value = Convert.ChangeType(value, nullableUnderlyingType);
                            return (T)Activator.CreateInstance(typeof(T), value);
                        }

                        return (T)Convert.ChangeType(value, typeof(T));
                    }

                    // T can't be converted.
                    return (T)value;
            }
        }
    }
}
