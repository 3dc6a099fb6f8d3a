using System;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Solver for a system of n nonlinear equations in n unknowns, FCN(x) = 0, with the calling
    /// convention of MINPACK's hybrd1: a Powell dogleg trust-region step on a forward-difference
    /// Jacobian. Arrays are 0-based.
    /// </summary>
    internal static class SMinPack
    {
        internal delegate void FcnHybrd(int n, double[] x, double[] fvec, ref int iflag);

        /// <summary>
        /// Solves fcn(x) = 0 starting from x; on return x holds the solution and fvec the
        /// residuals. info: 0 improper input, 1 relative change of x below tol, 2 more than
        /// 200*(n+1) function calls, 3 tol too small, 4 iteration not making progress.
        /// </summary>
        internal static void hybrd1(FcnHybrd fcn, int n, double[] x, double[] fvec, double tol, ref int info, double[] wa, int lwa)
        {
            info = 0;
            if (n <= 0 || tol < 0.0 || lwa < n * (3 * n + 13) / 2)
            {
                return;
            }

            int iflag = 1;
            int maxfev = 200 * (n + 1);
            int nfev = 0;
            int nslow = 0;
            double epsmch = 2.220446049250313E-16;
            double[] jac = new double[n * n];
            double[] fTrial = new double[n];
            double[] xTrial = new double[n];
            double[] pGN = new double[n];
            double[] g = new double[n];
            double[] p = new double[n];

            fcn(n, x, fvec, ref iflag); nfev++;
            double fnorm = Norm(fvec, n);
            double delta = 100.0 * Math.Max(Norm(x, n), 1.0);

            while (true)
            {
                if (fnorm == 0.0)
                {
                    info = 1;
                    return;
                }

                // Forward-difference Jacobian, jac[i * n + j] = dF_i/dx_j.
                for (int j = 0; j < n; j++)
                {
                    double h = Math.Sqrt(epsmch) * Math.Max(Math.Abs(x[j]), 1.0);
                    double xj = x[j];
                    x[j] = xj + h;
                    fcn(n, x, fTrial, ref iflag); nfev++;
                    x[j] = xj;
                    for (int i = 0; i < n; i++)
                    {
                        jac[i * n + j] = (fTrial[i] - fvec[i]) / h;
                    }
                }

                // Steepest-descent direction g = J'F and the Cauchy step length along -g.
                for (int j = 0; j < n; j++)
                {
                    g[j] = 0.0;
                    for (int i = 0; i < n; i++) g[j] += jac[i * n + j] * fvec[i];
                }
                double gnorm = Norm(g, n);
                double jgnorm = 0.0;
                for (int i = 0; i < n; i++)
                {
                    double s = 0.0;
                    for (int j = 0; j < n; j++) s += jac[i * n + j] * g[j];
                    jgnorm += s * s;
                }
                bool hasGN = SolveLinear(jac, fvec, pGN, n);

                bool accepted = false;
                while (!accepted)
                {
                    // Dogleg step inside the trust region of radius delta.
                    if (hasGN && Norm(pGN, n) <= delta)
                    {
                        Array.Copy(pGN, p, n);
                    }
                    else
                    {
                        double tau = jgnorm > 0.0 ? gnorm * gnorm / jgnorm : 0.0;
                        double cauchyNorm = tau * gnorm;
                        if (!hasGN || cauchyNorm >= delta)
                        {
                            double scale = gnorm > 0.0 ? -Math.Min(tau, delta / gnorm) : 0.0;
                            for (int j = 0; j < n; j++) p[j] = scale * g[j];
                        }
                        else
                        {
                            // Point on the segment from the Cauchy point to the Gauss-Newton point
                            // at distance delta.
                            double a = 0.0, b = 0.0, c = cauchyNorm * cauchyNorm - delta * delta;
                            for (int j = 0; j < n; j++)
                            {
                                double d = pGN[j] + tau * g[j];
                                a += d * d;
                                b += 2.0 * (-tau * g[j]) * d;
                            }
                            double t = a > 0.0 ? (-b + Math.Sqrt(Math.Max(b * b - 4.0 * a * c, 0.0))) / (2.0 * a) : 0.0;
                            for (int j = 0; j < n; j++) p[j] = -tau * g[j] + t * (pGN[j] + tau * g[j]);
                        }
                    }

                    double pnorm = Norm(p, n);
                    for (int j = 0; j < n; j++) xTrial[j] = x[j] + p[j];
                    fcn(n, xTrial, fTrial, ref iflag); nfev++;
                    double fnormTrial = Norm(fTrial, n);

                    // Predicted residual of the linear model J p + F.
                    double predNorm = 0.0;
                    for (int i = 0; i < n; i++)
                    {
                        double s = fvec[i];
                        for (int j = 0; j < n; j++) s += jac[i * n + j] * p[j];
                        predNorm += s * s;
                    }
                    predNorm = Math.Sqrt(predNorm);
                    double actred = 1.0 - (fnormTrial / fnorm) * (fnormTrial / fnorm);
                    double prered = 1.0 - (predNorm / fnorm) * (predNorm / fnorm);
                    double ratio = prered > 0.0 ? actred / prered : (actred > 0.0 ? 1.0 : 0.0);

                    if (double.IsNaN(ratio) || ratio < 0.1)
                    {
                        delta = 0.5 * Math.Min(delta, pnorm);
                    }
                    else if (ratio >= 0.5)
                    {
                        delta = Math.Max(delta, 2.0 * pnorm);
                    }

                    if (!double.IsNaN(fnormTrial) && fnormTrial < fnorm)
                    {
                        nslow = actred >= 0.001 ? 0 : nslow + 1;
                        Array.Copy(xTrial, x, n);
                        Array.Copy(fTrial, fvec, n);
                        fnorm = fnormTrial;
                        accepted = true;
                    }

                    double xnorm = Norm(x, n);
                    if (delta <= tol * xnorm || fnorm == 0.0 || (accepted && pnorm <= tol * xnorm))
                    {
                        info = 1;
                        return;
                    }
                    if (nfev >= maxfev)
                    {
                        info = 2;
                        return;
                    }
                    if (delta <= 10.0 * epsmch * xnorm)
                    {
                        info = 3;
                        return;
                    }
                    if (nslow >= 10)
                    {
                        info = 4;
                        return;
                    }
                }
            }
        }

        private static double Norm(double[] v, int n)
        {
            double s = 0.0;
            for (int i = 0; i < n; i++) s += v[i] * v[i];
            return Math.Sqrt(s);
        }

        /// <summary>
        /// Solves jac * p = -f by Gaussian elimination with partial pivoting; false when jac is
        /// singular.
        /// </summary>
        private static bool SolveLinear(double[] jac, double[] f, double[] p, int n)
        {
            double[] a = (double[])jac.Clone();
            for (int i = 0; i < n; i++) p[i] = -f[i];
            for (int k = 0; k < n; k++)
            {
                int piv = k;
                for (int i = k + 1; i < n; i++)
                {
                    if (Math.Abs(a[i * n + k]) > Math.Abs(a[piv * n + k])) piv = i;
                }
                if (a[piv * n + k] == 0.0 || double.IsNaN(a[piv * n + k])) return false;
                if (piv != k)
                {
                    for (int j = 0; j < n; j++)
                    {
                        double t = a[k * n + j]; a[k * n + j] = a[piv * n + j]; a[piv * n + j] = t;
                    }
                    double tp = p[k]; p[k] = p[piv]; p[piv] = tp;
                }
                for (int i = k + 1; i < n; i++)
                {
                    double m = a[i * n + k] / a[k * n + k];
                    for (int j = k; j < n; j++) a[i * n + j] -= m * a[k * n + j];
                    p[i] -= m * p[k];
                }
            }
            for (int i = n - 1; i >= 0; i--)
            {
                for (int j = i + 1; j < n; j++) p[i] -= a[i * n + j] * p[j];
                p[i] /= a[i * n + i];
            }
            for (int i = 0; i < n; i++)
            {
                if (double.IsNaN(p[i]) || double.IsInfinity(p[i])) return false;
            }
            return true;
        }
    }
}
