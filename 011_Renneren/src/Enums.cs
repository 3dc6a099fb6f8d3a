namespace Renneren
{
    public enum InternalFluidCategory { Monophase, Biphase }

    public enum InternalFlowType { Undefined, Laminar, Transition, Turbulent }

    public enum TubesArrangement { Inline, Staggered, Linear = Inline }

    /// <summary>Model: the empirical j factor from the fin coefficient table.</summary>
    public enum JFactorMethod { Empirical, Wang1996, Model = Empirical }

    public enum FinsShape { Flat, Corrugated, Crimped, Grilled, Louvered }

    /// <summary>Dry and humid air are both the moist-air model (Air).</summary>
    public enum ExternalFluidType { Undefined, Air, Nitrogen, Fluegas, Water, Glycol, Incondensable, DryAir = Air, HumidAir = Air }

    public enum FlowDirectionType { Undefined, Parallel, Counter, Cross, Cocurrent = Parallel, Counterflow = Counter, CrossFlow = Cross }

    public enum ProcessType { Monophase, Evaporation, Condensation }

    public enum MonophaseType { Undefined, Monophase, Subcooling, Superheating }

    public enum FinsEquivalentRadiusMethod { Inline, Staggered, ZellerGrewe }

    public enum FinEfficiencyMethod { Analytical, PerrotinClodic, HongWebb }

    /// <summary>
    /// Internal fluids. The names of AlvaNix.InternalVectorCode that stand for the same fluid are
    /// aliases here, so InternalFluids.ToInternalFluidType maps a vector code by its name.
    /// </summary>
    public enum InternalFluidType
    {
        Undefined, Water, SeaWater, WaterEthylene, WaterPropylene, UserDefined, Steam,
        Therminol54, Therminol66, TherminolD12, Essotherm500, WaterAmmonia,
        R22, R32, R134A, R290, R404A, R407C, R407F, R410A, R448A, R449A, R450A, R452A, R454B, R454C,
        R507A, R513A, R515B, R600A, R717, CO2, R1233ZD, R1234YF, R1234ZE, R1234ZEz, R1270, R1336MZZ,
        R134A_R290_75_25_ByMass, R410A_R290_96_4_ByMass, R32_R134A_25_75_ByMass, R32_R134A_50_50_ByMass,
        R32_R134A_60_40_ByMass, DimethylEther, FC72, Butane, Pentane,
        Glycol = WaterEthylene, EthilGlycol = WaterEthylene, PropilGlycol = WaterPropylene,
        WatEth = WaterEthylene, WatProp = WaterPropylene, Ethylene = WaterEthylene, ETHYLENE_GLYCOL = WaterEthylene, ACQUA_GLICOLATA = WaterEthylene,
        R744 = CO2, R507 = R507A, Ammonia = R717, R1234ZEe = R1234ZE, UserDefFluid = UserDefined,
    }
}
