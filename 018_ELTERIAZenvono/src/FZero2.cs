using System;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Same algorithm and iflag meanings as fzerol1. On return, b holds the estimate: 1 converged,
    /// 2 exact zero, 3 residual grew, 4 no sign change, 5 evaluation limit reached.
    /// </summary>
    internal static class FZero2
    {
        internal delegate void FZero2fn(ref double a, double b);
        internal static void FZEROL2(FZero2fn f, ref double b, ref double c, double r, double re, double ae, ref int iflag)
        {
            double aw = 0; double e = 0; double g = 0; double h = 0.0; int i = 0; double j = 0; double k = 0; double m = 0; double p = 0; int s = 0; double u = 0; double v = 0; double w = 0; double x = 0;
            double y = 0; double z = 0; double t = 0; double q = 0; double fmax = 0;
            aw = 1e-9;

            e = r;
            // r serves as a starting point only strictly between b and c. Otherwise c is used.
            if (r <= Math.Min(b, c) || r >= Math.Max(b, c))
            {
                e = c;
            }
            /*
             *   THE FIRST STEP IS TO DETERMINE IF B HAS THE SAME SIGN AS A OR C OR WHETHER
             *   A THE SAME SIGN AS C. SINCE THE ALGORITHM ASSUMES THAT F(B) AND F(C) HAVE
             *   OPPOSITE SIGNS A BISECTION IS PERFORMED, IF NECESSARY, TO ACHIEVE THIS.
             */

            g = Math.Max(re, aw);
            // re is floored at 1e-9 above, and ae is not allowed below 0.
            h = Math.Max(ae, 0.0);
            i = 0;

            j = e;
            f(ref k, j);
            m = k;
            j = b;
            f(ref p, j);
            s = 2;

            // A zero from Math.Sign differs from both signs, so an exact root counts as bracketed.
            if (Math.Sign(k) != Math.Sign(p))
            {
                c = e;
            }
            else
            {
                // If e equals c, m already holds f(c) from k.
                if (e != c)
                {
                    j = c;
                    f(ref m, j);
                    s = 3;

                    if (Math.Sign(k) != Math.Sign(m))
                    {
                        b = e;
                        p = k;
                    }
                }
            }

            u = c;
            v = m;
            w = Math.Abs(b - c);
            fmax = Math.Max(Math.Abs(p), Math.Abs(m));

            while (true)
            {
                /*
                *   MAKE SURE THAT B IS THE BETTER OF THE TWO BRACKETING POINTS.
                */
                if (!(Math.Abs(m) >= Math.Abs(p)))
                {
                    u = b;
                    v = p;
                    b = c;
                    p = m;
                    c = u;
                    m = v;
                }

                /*
                *   THE NEXT STEP IS TO CHECK IF THE ERROR TOLERANCE IS SATISFIED.  IF IT IS,
                *   NORMAL RETURN WITH B THE COMPUTED ROOT.  ALSO CHECK IF MORE THAN 500
                *   FUNCTION EVAULATIONS HAVE BEEN USED.
                */
                y = 0.5 * (c - b);
                t = Math.Abs(y);
                // Tolerance example: b=300, g=1e-7 and h=1e-9 give about 3.0e-5.
                q = g * Math.Abs(b) + h;

                if (t <= q)
                {
                    break;
                }
                if (p == 0.0)
                {
                    iflag = 2;
                    return;
                }
                if (s >= 500)
                {
                    iflag = 5;
                    return;
                }

                // The secant step is z/x. Flipping both signs keeps z nonnegative for the tests
                // below.
                z = (b - u) * p;
                x = v - p;
                if (!(z >= 0.0))
                {
                    z = -z;
                    x = -x;
                }
                u = b;
                v = p;
                i = i + 1;

                /*
                *   IS BISECTION NECESSARY ?
                */
                bool bisect = false;
                // If four steps have not cut the bracket below w/8, bisect instead.
                if (i >= 4)
                {
                    if (8.0 * t >= w)
                    {
                        bisect = true;
                    }
                    else
                    {
                        i = 0;
                        w = t;
                    }
                }

                if (bisect)
                {
                    b = b + y;
                }
                else if (!(z > Math.Abs(x) * q))
                {
                    // Moves at least the tolerance toward c when the secant step would be smaller.
                    b = b + Math.Sign(y) * q;
                }
                else
                {
                    /*
                    *   INTERPOLATION CAN BE TRIED
                    */
                    if (!(z >= y * x))
                    {
                        // Interpolates only when the step stays short of the midpoint.
                        b = b + z / x;
                    }
                    else
                    {
                        /*
                        *   USE BISECTION
                        */
                        b = b + y;
                    }
                }

                j = b;
                f(ref p, j);

                s = s + 1;
                // Replaces c with the previous b so that f(b) and f(c) keep opposite signs.
                if (Math.Sign(p) == Math.Sign(m))
                {
                    c = u;
                    m = v;
                }
            }

            if (Math.Sign(p) == Math.Sign(m))
            {
                iflag = 4;
                return;
            }
            if (Math.Abs(p) > fmax)
            {
                iflag = 3;
                return;
            }

            iflag = 1;
        }
    }
}
