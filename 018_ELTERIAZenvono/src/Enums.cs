namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Fluid category: single phase (0), two-phase pure substance, two-phase binary mixture
    /// </summary>
    internal enum FluidCategory
    {
        SPPS = 0,
        TPPS = 1,
        TPBM = 2,
    }

    /// <summary>
    /// Gas category: dry gas (0) or wet gas
    /// </summary>
    internal enum GasCategory
    {
        DRYGAS = 0,
        WETGAS = 1,
    }

    /// <summary>
    /// Coil solver: dry or wet gas against a single-phase fluid, a two-phase pure substance or a
    /// two-phase binary mixture
    /// </summary>
    internal enum SolverType
    {
        DGPS,
        WGPS,
        DGTP,
        WGTP,
        DGBM,
        WGBM,
    }
}
