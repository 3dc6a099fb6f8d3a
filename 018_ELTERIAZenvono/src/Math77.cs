/*
 * Evaluates besi0, besi1, besk0 and besk1 from fixed rational approximations. Each public wrapper
 * calls a private calc routine with jint = 1. Each routine picks a formula by argument range,
 * evaluates coefficient tables with Horner's rule, and returns fixed values for tiny, huge or
 * non-positive arguments. jint = 2 selects a variant scaled by an exponential, which the wrappers
 * never request. The only state is read-only static tables, so the methods have no side effects
 * and can be called in any order.
 */
using System;

namespace ELTERIA.Zenvono
{
    internal static class Math77
    {
        /// <summary>
        /// The routines read every coefficient table from index 1. Slot 0 holds NaN and is never
        /// read, so an off-by-one read would make the result NaN rather than a plausible wrong
        /// number.
        /// </summary>
        private static readonly double[] calci0_p = { double.NaN,
            -5.24878666279457e-18,
            -1.5982226675653185e-14,
            -2.6843448573468484e-11,
            -3.051722645045107e-08,
            -2.5172644670688976e-05,
            -0.01545397779178685,
            -7.093534744921055,
            -2412.51958760419,
            -595456.2601984789,
            -1.0313066708737981e+08,
            -1.1912746104985237e+10,
            -8.492510124711416e+11,
            -3.294008762740775e+13,
            -5.5050369673018425e+14,
            -2.2335582639474375e+15 };

        /// <summary>
        /// Used as the denominator in calci0's |x| &lt; 15 branch. It is applied to x*x - 225 with
        /// an implied leading coefficient of 1.
        /// </summary>
        private static readonly double[] calci0_q = { double.NaN,
            -3727.7560179962775,
            6.515850641865517e+06,
            -6.562656074083387e+09,
            3.7604188704092954e+12,
            -9.708794617959402e+14 };

        /// <summary>
        /// Numerator for calci0 when |x| &gt;= 15, applied to 1/x - 1/15. Entry 1 is used a second
        /// time, as an additive term after the ratio is formed.
        /// </summary>
        private static readonly double[] calci0_pp = { double.NaN,
            -0.3984375,
            2.920538459633679,
            -2.4708469169133953,
            0.47914889422856816,
            -0.0037384991926068967,
            -0.0026801520353328637,
            9.916877767098368e-05,
            -2.1877128189032725e-06 };

        private static readonly double[] calci0_qq = { double.NaN,
            -31.44669027513549,
            85.53956325801293,
            -60.22800206674334,
            13.982595353892851,
            -1.1151759188741313,
            0.03254769759481962,
            -0.0005519433023100548 };

        /// <summary>
        /// These play the same roles for calci1 as the calci0 tables above: p and q below 15, pp
        /// and qq at 15 and above.
        /// </summary>
        private static readonly double[] calci1_p = { double.NaN,
            -1.970529180253514e-19,
            -6.52455155831519e-16,
            -1.192878890360324e-12,
            -1.4831904935994647e-09,
            -1.3466829827635153e-06,
            -0.000917464432878175,
            -0.4720709082731016,
            -182.25946631657317,
            -51894.09198230802,
            -1.0588550724769346e+07,
            -1.4828267606612365e+09,
            -1.3357437682275493e+11,
            -6.987677964801009e+12,
            -1.773203784079159e+14,
            -1.4577180278143462e+15 };

        private static readonly double[] calci1_q = { double.NaN,
            -4007.686467990419,
            7.4810580356655065e+06,
            -8.005951899861977e+09,
            4.854471425827362e+12,
            -1.3218168307321442e+15 };

        private static readonly double[] calci1_pp = { double.NaN,
            -0.0604371590561376,
            0.4574812290193346,
            -0.4284376690330481,
            0.0973560001508866,
            -0.0032457723974465566,
            -0.00036395264712121795,
            1.6258661867440838e-05,
            -3.634757840460822e-07 };

        private static readonly double[] calci1_qq = { double.NaN,
            -3.8806586721556595,
            3.2593714889036995,
            -0.8501747646321792,
            0.07421201081318653,
            -0.0022835624489492513,
            3.751043311192282e-05 };

        /// <summary>
        /// Used by calck0 for 0 &lt; x &lt;= 1 as a ratio in x*x. Entry 6 divided by calck0_q[2] is
        /// also the constant term of the tiny-argument shortcut.
        /// </summary>
        private static readonly double[] calck0_p = { double.NaN,
            0.000585992214128261,
            0.13166052564989572,
            11.999463724910713,
            468.50901201934835,
            5916.905985227051,
            2470.8152720399553 };

        /// <summary>
        /// The ratio of calck0_f to calck0_g multiplies the log(x) term in calck0's x &lt;= 1
        /// branch.
        /// </summary>
        private static readonly double[] calck0_f = { double.NaN,
            -1.6414452837299065,
            -296.01657892958843,
            -17733.784684952985,
            -403203.40761145484 };

        private static readonly double[] calck0_g = { double.NaN,
            -250.64972445877993,
            29865.713163054024,
            -1.6128136304458193e+06 };

        /// <summary>
        /// Numerator and monic denominator for calck0 when x &gt; 1, both evaluated in 1/x.
        /// </summary>
        private static readonly double[] calck0_pp = { double.NaN,
            113.94980557384778,
            3683.258995734027,
            31075.40898068439,
            105770.68948034022,
            173988.67902565686,
            150976.46353289916,
            71557.06278376403,
            18321.525870183537,
            2344.4738764199315,
            116.00249425076035 };

        private static readonly double[] calck0_q = { double.NaN,
            -249.94418972832304,
            21312.71430384912 };

        private static readonly double[] calck0_qq = { double.NaN,
            200.13443064949243,
            4432.962888974641,
            31474.65575029528,
            97418.82976226807,
            151446.44673520158,
            126898.39587977598,
            58824.616785857026,
            14847.228371802361,
            1882.1890840982715,
            92.55659917730485 };

        /// <summary>
        /// calck1 uses these like the calck0 tables, with different polynomial degrees.
        /// </summary>
        private static readonly double[] calck1_f = { double.NaN,
            -0.22795590826955003,
            -53.10391333518027,
            -4505.162376343609,
            -147580.69205414222,
            -1.353116149278542e+06 };

        private static readonly double[] calck1_g = { double.NaN,
            -305.07151578787597,
            43117.65321135108,
            -2.706232298557084e+06 };

        private static readonly double[] calck1_p = { double.NaN,
            0.4812707045687844,
            99.9913735674293,
            7188.53826040848,
            177333.24035147016,
            719389.2006542059 };

        private static readonly double[] calck1_pp = { double.NaN,
            0.06425774585917314,
            7.558458463117603,
            131.8260991856994,
            810.9425614653741,
            2312.374220916887,
            3454.0675585544586,
            2859.0657697910287,
            1331.9486433183222,
            341.2295348680131,
            44.137176114230414,
            2.219679249687455 };

        private static readonly double[] calck1_q = { double.NaN,
            -281.4391575453873,
            37264.2986720677,
            -2.2149374878243306e+06 };

        private static readonly double[] calck1_qq = { double.NaN,
            36.00106930686152,
            330.31020088765393,
            1208.269231600235,
            2118.1000487171946,
            1944.8440788918006,
            969.2916572680265,
            259.51223655579054,
            34.55222845275891,
            1.7710478032601087 };

        /// <summary>
        /// With jint = 1, calci0 takes its unscaled branches, including the 1.79e+308 cap above
        /// 713.986.
        /// </summary>
        internal static double besi0(double x)
        {
            int jint = 1;
            double result = 0;
            calci0(x, ref result, jint);
            return result;
        }

        internal static double besi1(double x)
        {
            int jint = 1;
            double result = 0;
            calci1(x, ref result, jint);
            return result;
        }

        /// <summary>
        /// With jint = 1, calck0 multiplies by exp(-x) for x &gt; 1 and returns 0.0 above 705.342.
        /// </summary>
        internal static double besk0(double x)
        {
            int jint = 1;
            double result = 0;
            calck0(x, ref result, jint);
            return result;
        }

        internal static double besk1(double x)
        {
            int jint = 1;
            double result = 0;
            calck1(x, ref result, jint);
            return result;
        }

        /// <summary>
        /// Works on Math.Abs(arg), so calci0(-x) equals calci0(x). The value is written into
        /// result.
        /// </summary>
        static private void calci0(double arg, ref double result, int jint)
        {
            double x = Math.Abs(arg);
            double z, a, b, f, ex;

            // Below 5.55e-17 the result is fixed at 1.0 and the tables are not evaluated.
            if (x < 5.55e-17)
            {
                result = 1.0;
                return;
            }

            if (x < 15.0)
            {
                // For |x| < 15, z = x*x is fed through 15 coefficients, which gives degree 14 in
                // z. The denominator uses z - 225, that is x*x - 15*15, so it is negative
                // throughout this branch. Example: x = 3 gives z = 9 and z - 225 = -216.
                z = x * x;
                a = calci0_p[1];
                for (int i = 2; i <= 15; i++)
                {
                    a = a * z + calci0_p[i];
                }
                z = z - 2.25e+02;
                b = (((((z + calci0_q[1]) * z + calci0_q[2]) * z + calci0_q[3]) * z + calci0_q[4]) * z + calci0_q[5]);
                result = a / b;
                // jint = 2 multiplies by exp(-x). The wrappers pass 1, so they never take this
                // path.
                if (jint == 2)
                {
                    result = result * Math.Exp(-x);
                }
            }
            else
            {
                // This test holds for every x that failed the test above, except NaN. A NaN
                // argument fails both tests and leaves result at the value the caller passed in.
                if (x >= 15.0)
                {
                    // With jint = 1, any x above 713.986 returns 1.79e+308, just under
                    // double.MaxValue, instead of letting Math.Exp overflow to infinity.
                    if ((jint == 1) && (x > 713.986))
                    {
                        result = 1.79e+308;
                        return;
                    }
                    // z = 1/x - 1/15 is 0 at x = 15 and moves toward -1/15 as x grows, which keeps
                    // the polynomial argument small. Example: x = 30 gives z = -1/30.
                    z = 1.0 / x - (1.0 / 15.0);
                    a = ((((((calci0_pp[1] * z + calci0_pp[2]) * z + calci0_pp[3]) * z + calci0_pp[4]) * z +
                         calci0_pp[5]) * z + calci0_pp[6]) * z + calci0_pp[7]) * z + calci0_pp[8];

                    b = ((((((z + calci0_qq[1]) * z + calci0_qq[2]) * z + calci0_qq[3]) * z + calci0_qq[4]) * z +
                        calci0_qq[5]) * z + calci0_qq[6]) * z + calci0_qq[7];

                    result = a / b;
                    if (jint == 2)
                    {
                        // In the scaled form, calci0_pp[1] is subtracted from the ratio and the
                        // difference is divided by sqrt(x), with no exponential.
                        result = (result - calci0_pp[1]) / Math.Sqrt(x);
                    }
                    else
                    {
                        // Up to 698.986, Math.Exp(x) is used directly. Beyond that, the exponent
                        // is lowered by 40 and the factor f is applied after dividing by sqrt(x),
                        // so no intermediate value leaves the double range before the 713.986 cap.
                        if (x <= 698.986)
                        {
                            ex = Math.Exp(x);
                            f = 1.0;
                        }
                        else
                        {
                            ex = Math.Exp(x - 4.0000000000000000e+01);
                            f = 2.3538526683702000e+17;
                        }
                        // With f = 1 this reduces to (result - calci0_pp[1]) * exp(x) / sqrt(x).
                        result = (result * ex - calci0_pp[1] * ex) / Math.Sqrt(x) * f;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same range split as calci0 on |arg|, then negates the result for negative arg,
        /// so calci1(-x) = -calci1(x).
        /// </summary>
        static private void calci1 (double arg, ref double result, int jint)
        {
            double x = Math.Abs(arg);

            double a, b, f, ex, z;

            // Below 5.55e-17 the result is 0.5 * x, with no table lookup.
            if (x < 5.55e-17)
            {
                result = 0.5 * x;
            }
            else
            {
                if (x < 15.00)
                {
                    z = x * x;
                    a = calci1_p[1];
                    for (int i = 2; i <= 15; i++)
                    {
                        a = a * z + calci1_p[i];
                    }
                    z = z - 2.25e+02;
                    b = (((((z + calci1_q[1]) * z + calci1_q[2]) * z + calci1_q[3]) * z + calci1_q[4]) * z + calci1_q[5]);
                    // Multiplying by x makes this branch x times an even rational function of x.
                    result = a / b * x;
                    if (jint == 2)
                    {
                        result = result * Math.Exp(-x);
                    }
                }
                else
                {
                    // The cap here is 713.987, and the switch to the reduced exponent is at
                    // 698.987. Both are 0.001 above calci0's values.
                    if (jint == 1 && x > 713.987)
                    {
                        result = 1.79e+308;
                    }
                    else
                    {
                        z = 1.0 / x - (1.0 / 15.0);
                        a = ((((((calci1_pp[1] * z + calci1_pp[2]) * z + calci1_pp[3]) * z + calci1_pp[4]) *
                             z + calci1_pp[5]) * z + calci1_pp[6]) * z + calci1_pp[7]) * z + calci1_pp[8];
                        b = (((((z + calci1_qq[1]) * z + calci1_qq[2]) * z + calci1_qq[3]) * z + calci1_qq[4]) *
                            z + calci1_qq[5]) * z + calci1_qq[6];
                        result = a / b;
                        // Any jint other than 1 takes the scaled form here, whereas the
                        // small-argument branch tests for jint == 2 specifically.
                        if (jint != 1)
                        {
                            // 0.3984375 is added after the ratio is formed, in both the scaled and
                            // the unscaled form.
                            result = (result + 3.98437500e-01) / Math.Sqrt(x);
                        }
                        else
                        {
                            if (x > 698.987)
                            {
                                ex = Math.Exp(x - 4.00000000e+01);
                                f = 2.35385266837020e+17;
                            }
                            else
                            {
                                ex = Math.Exp(x);
                                f = 1.0;
                            }

                            result = (result * ex + 3.98437500e-01 * ex) / Math.Sqrt(x) * f;
                        }
                    }
                }
            }

            // The sign is restored after every branch, including the cap, so a very negative arg
            // returns -1.79e+308.
            if (arg < 0.0) result = -result;

        }

        static private void calck0(double arg, ref double result, int jint)
        {

            double x = arg;
            // !(0.0 < x) catches zero, negative values and NaN alike, and all of them return
            // 1.79e+308.
            if (!(0.0 < x))
            {
                result = 1.79e+308;
                return;
            }

            double y, z, a, b, f, g;
            if (x <= 1.0)
            {
                // The log is taken before the tiny-argument test because both paths use it.
                y = Math.Log(x);
                if (x < 1.11e-16)
                {
                    // Below 1.11e-16 only calck0_p[6] / calck0_q[2] - log(x) is kept. Example: x =
                    // 1e-20 gives that constant plus about 46.05.
                    result = calck0_p[6] / calck0_q[2] - y;
                    return;
                }
                z = x * x;
                a = ((((calck0_p[1] * z + calck0_p[2]) * z + calck0_p[3]) * z + calck0_p[4]) * z +
                     calck0_p[5]) * z + calck0_p[6];

                b = (z + calck0_q[1]) * z + calck0_q[2];
                f = ((calck0_f[1] * z + calck0_f[2]) * z + calck0_f[3]) * z + calck0_f[4];
                g = ((z + calck0_g[1]) * z + calck0_g[2]) * z + calck0_g[3];
                // Sums the rational term a/b, a correction weighted by log(x), and -log(x).
                // Because y = 0 at x = 1, both log parts vanish there and the result is a/b.
                result = a / b - z * f * y / g - y;
                if (jint == 2)
                {
                    // The scaled form multiplies by exp(x), the inverse of the factor applied for
                    // x > 1.
                    result = result * Math.Exp(x);
                }
            }
            else
            {
                // With jint = 1, any x above 705.342 returns 0.0 without evaluating the tables.
                if (jint == 1 && x > 705.342)
                {
                    result = 0.0;
                    return;
                }

                // For x > 1, z = 1/x lies in (0, 1). The loop over 10 coefficients gives a
                // degree-9 polynomial in z.
                z = 1.0 / x;
                a = calck0_pp[1];
                for (int i = 2; i <= 10; i++)
                {
                    a = a * z + calck0_pp[i];
                }

                // Builds a monic degree-10 polynomial. Starting from b = z, each step adds a
                // coefficient and then multiplies by z. Two steps would give z^3 + qq1*z^2 +
                // qq2*z. After nine steps, calck0_qq[10] is added as the constant term.
                b = z;
                for (int i = 1; i <= 9; i++)
                {
                    b = (b + calck0_qq[i]) * z;
                }

                b = b + calck0_qq[10];
                result = a / b / Math.Sqrt(x);
                // Only the unscaled form multiplies by exp(-x).
                if (jint == 1)
                {
                    result = result * Math.Exp(-x);
                }
            }
        }

        static private void calck1(double arg, ref double result, int jint)
        {
            double z, a, b, f, g;

            double x = arg;
            // Zero, every negative value, and anything below 2.23e-308 (near the smallest normal
            // double) return 1.79e+308.
            if (x < 2.23e-308)
            {
                result = 1.79e+308;
                return;
            }

            if (x <= 1.0)
            {
                // Below 1.11e-16 the result is 1/x. Example: x = 1e-20 gives 1e20.
                if (x < 1.11e-16)
                {
                    result = 1.0 / x;
                    return;
                }

                z = x * x;
                a = ((((calck1_p[1] * z + calck1_p[2]) * z + calck1_p[3]) * z + calck1_p[4]) * z + calck1_p[5]) * z +
                     calck1_q[3];

                b = ((z + calck1_q[1]) * z + calck1_q[2]) * z + calck1_q[3];
                f = (((calck1_f[1] * z + calck1_f[2]) * z + calck1_f[3]) * z + calck1_f[4]) * z + calck1_f[5];
                g = ((z + calck1_g[1]) * z + calck1_g[2]) * z + calck1_g[3];

                // The log-weighted term and a/b are summed and then divided by x.
                result = (z * Math.Log(x) * f / g + a / b) / x;

                if (jint == 2) result = result * Math.Exp(x);
            }
            else
            {
                // With jint = 1, any x above 705.343 returns 0.0 directly.
                if ((jint == 1) && (x > 705.343))
                {
                    result = 0.0;
                    return;
                }
                z = 1.0 / x;
                a = calck1_pp[1];
                for (int i = 2; i <= 11; i++)
                {
                    a = a * z + calck1_pp[i];
                }

                // Same construction as calck0, but with eight steps. This gives a monic degree-9
                // polynomial in z, with calck1_qq[9] as the constant term.
                b = z;
                for (int i = 1; i <= 8; i++)
                {
                    b = (b + calck1_qq[i]) * z;
                }

                b = b + calck1_qq[9];
                result = a / b / Math.Sqrt(x);
                if (jint == 1) result = result * Math.Exp(-x);
                return;
            }
        }
    }
}
