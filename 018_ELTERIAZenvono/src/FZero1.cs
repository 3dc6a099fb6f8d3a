using System;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Bracketing root finder that mixes secant steps with forced bisection. On return, b holds the
    /// estimate. iflag values: 1 means converged; 2 means f(b) is exactly 0; 3 means converged but
    /// |f(b)| exceeds the larger starting |f|; 4 means no sign change was found; 5 means 500
    /// evaluations were used.
    /// </summary>
    internal static class FZero1
    {
        internal delegate void FZero1fn(ref double a, double b);
        internal static void fzerol1(FZero1fn f, ref double b,ref double c,double r,double re, double ae, ref int iflag)
        {
            double aw = 0; double e = 0; double g = 0; double h = 0.0; int i = 0; double j = 0; double k = 0; double m = 0; double p = 0; int s = 0; double u = 0; double v = 0; double w = 0; double x = 0;
            double y = 0; double z = 0; double t = 0; double q = 0; double fmax = 0;
            aw = 1e-9;

            // The guess r is used only if it lies strictly inside (b, c). Otherwise c is the
            // second starting point.
            e = r;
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
            // re is floored at 1e-9 above and ae at 0.
            h = Math.Max(ae, 0.0);
            i = 0;

            j = e;
            f(ref k, j);
            m = k;
            j = b;
            f(ref p, j);
            s = 2;

            // Math.Sign returns 0 for an exact zero, which counts as a sign change.
            if (Math.Sign(k) != Math.Sign(p))
            {
                c = e;
            }
            else
            {
                // If e equals c, f(c) was already computed as k and is held in m.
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
            z = 0;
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

                // Secant step from the previous point u, expressed as z/x with z kept nonnegative.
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
                // Every fourth step, if the bracket has not shrunk below an eighth of w, bisect.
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
                    // A step of at least the tolerance toward c, so the point always moves.
                    b = b + Math.Sign(y) * q;
                }
                else
                {
                    /*
                    *   INTERPOLATION CAN BE TRIED
                    */
                    if (!(z >= y * x))
                    {
                        // The secant step is taken only if it lands short of the midpoint.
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
                // Keeps the sign change: if the new value matches f(c), the previous b becomes c.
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
