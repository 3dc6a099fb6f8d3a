/*
 * Computes drop eliminator pressure drop in Pa from air velocity and density. Polymer eliminators
 * use their own cubic curve; all other materials use a three-fold quadratic curve shifted per fold
 * and limited to 1 to 5 folds. Both curves scale linearly with density relative to 1.17, and a
 * non-positive velocity or density gives 0.
 */
using System;

namespace AlvaNix;

public static class DropEliminatorRules
{
    /// <summary>
    /// Recommended maximum superficial air velocity for drop eliminators, in m/s.
    /// </summary>
    public const double RECOMMENDED_MAX_AIR_VELOCITY = 3.0;

    /// <summary>
    /// Density the curves are scaled against: passing 1.17 returns the curve value unchanged.
    /// </summary>
    private const double REFERENCE_AIR_DENSITY = 1.17;

    // Static pressure curve for three folds, pressure in Pa and velocity in m/s.
    private const double DP3_A = 16.1089523712;
    private const double DP3_B = -2.356892928;
    private const double VELOCITY_SHIFT_PER_FOLD = 0.1341139785;
    private const double PRESSURE_SHIFT_PER_FOLD = 16.9501091;

    // Polymer eliminator curve, Pa as function of velocity m/s.
    private const double REHAU_C1 = -20.62958660866417;
    private const double REHAU_C2 = 18.0509292099168;
    private const double REHAU_C3 = -1.294598312177314;

    public static double GetPressureDrop(MaterialType material, int folds, double velocity, double airDensity)
    {
        return material == MaterialType.Polymer
            ? GetRehauPressureDrop(velocity, airDensity)
            : GetPressureDrop(folds, velocity, airDensity);
    }

    private static double GetRehauPressureDrop(double velocity, double airDensity)
    {
        if (velocity <= 0.0 || airDensity <= 0.0)
        {
            return 0.0;
        }

        // The cubic is used only between 1.7 and 5.0 m/s; outside that range it scales by velocity
        // squared, so 6 m/s gives the 5 m/s value times 36/25.
        var fittedVelocity = Math.Min(5.0, Math.Max(1.7, velocity));
        var referencePressure = fittedVelocity * (REHAU_C1 + fittedVelocity * (REHAU_C2 + fittedVelocity * REHAU_C3));

        if (velocity != fittedVelocity)
        {
            referencePressure *= velocity * velocity / (fittedVelocity * fittedVelocity);
        }

        return referencePressure * airDensity / REFERENCE_AIR_DENSITY;
    }

    public static double GetPressureDrop(int folds, double velocity, double airDensity)
    {
        if (folds < 1 || folds > 5)
        {
            throw new ArgumentOutOfRangeException(nameof(folds), folds, "Drop eliminator pressure drop correlation is available only for 1 to 5 folds.");
        }

        if (velocity <= 0.0 || airDensity <= 0.0)
        {
            return 0.0;
        }

        // Example: 3 folds at 2 m/s gives 16.109*4 - 2.357*2, about 59.7 Pa.
        var foldShift = folds - 3;
        var equivalentVelocity = velocity + foldShift * VELOCITY_SHIFT_PER_FOLD;
        var staticPressure = DP3_A * equivalentVelocity * equivalentVelocity + DP3_B * equivalentVelocity + foldShift * PRESSURE_SHIFT_PER_FOLD;

        // Few folds at low velocity make the curve negative, such as 1 fold at 0.5 m/s, and that
        // result is returned as 0.
        if (staticPressure <= 0.0)
        {
            return 0.0;
        }

        return staticPressure * airDensity / REFERENCE_AIR_DENSITY;
    }
}
