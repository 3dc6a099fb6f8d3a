namespace AlvaNix
{
    /// <summary>
    /// Property selector for internal fluids (functionChoice, slot 11 of the fluid layout read by
    /// ELTERIA.Zenvono.Methods.GetFldProp)
    /// </summary>
    public enum IntVectPropertyId
    {
        CpL = 1,
        CpG = 2,
        muL = 3,
        muG = 4,
        lamL = 5,
        lamG = 6,
        PrL = 7,
        PrG = 8,
        rhoL = 9,
        rhoG = 10,
        betaL = 11,
        betaG = 12,
        hL = 13,
        hG = 14,
        hLG = 15,
        XL = 16,
        XG = 17,
        sL = 18,
        sG = 19,
        vL = 20,
        vG = 21,
        Tb = 22,
        Td = 23,
        Pb = 24,
        Pd = 25,
        sigma = 26,
        Pcr = 27,

        RhoLiq = rhoL,
    }

    /// <summary>
    /// Property selector for external gases (functionChoice, slot 11 of the gas layout read by
    /// ELTERIA.Zenvono.Methods.GetGasProp)
    /// </summary>
    public enum ExtVectPropertyId
    {
        Cp = 1,
        mu = 2,
        lam = 3,
        Pr = 4,
        rho = 5,
        beta = 6,
        XofTPr = 7,
        XofTPh = 8,
        rofTPX = 9,
        dhsdT = 10,
        hG = 11,
        Tdp = 12,
        TofhPX = 13,
        TofhsP = 14,
        hfg = 15,

        Enthalpy = hG,
        XBH = XofTPr,
        X = XofTPh,
        XBHSat = XofTPh,
        DensityDry = XofTPr,
    }

    /// <summary>
    /// Fluid code of the property library (ELTERIA.Zenvono.Fluids.SetFLD)
    /// </summary>
    public enum DLLFluidCode
    {
        Undefined = 0,
        WaterGlycol = 1,
        Essotherm500 = 2,
        Therminol66 = 3,
        TherminolD12 = 4,
        Therminol54 = 11,
        R407C = 21,
        R134A = 22,
        R410A = 23,
        R404A = 25,
        R717 = 27,
        R22 = 28,
        R407F = 29,
        WaterAmmonia = 41,
    }

    /// <summary>
    /// Internal (tube side) fluid codes
    /// </summary>
    public enum InternalVectorCode
    {
        Water = 0,
        EthilGlycol = 1,
        PropilGlycol = 2,
        ThermalOil = 3,
        Brine = 5,
        R407C = 6,
        R134A = 7,
        R410A = 8,
        R404A = 9,
        R22 = 10,
        R407F = 11,
        Ammonia = 12,
        Essotherm500 = 13,
        Therminol66 = 14,
        TherminolD12 = 15,
        WaterAmmonia = 16,
        Therminol54 = 17,
        VOID = 18,
        VOID2 = 19,
        VOID3 = 20,
        VOID4 = 21,

        // Water and ethylene / propylene glycol under the names the front door, QuareTro and the
        // property functions use.
        ACQUA_GLICOLATA = EthilGlycol,
        Glycol = EthilGlycol,
        ETHYLENE_GLYCOL = EthilGlycol,
        Ethylene = EthilGlycol,
        WaterEthylene = EthilGlycol,
        WatEth = EthilGlycol,
        WaterPropylene = PropilGlycol,
        WatProp = PropilGlycol,
        WatEg = 22,
        Glypnol,
        MonophaseLiquid,
        CO2,
        R744,
        R32,
        R290,
        R448A,
        R449A,
        R450A,
        R452A,
        R507,
        R513A,
        R600A,
        R1233ZD,
        R1234YF,
        R1234ZEe,
        R1234ZEz,
        R1270,
        R1336MZZ,
        R134A_R290_75_25_ByMass,
        R410A_R290_96_4_ByMass,
        R32_R134A_25_75_ByMass,
        R32_R134A_50_50_ByMass,
        R32_R134A_60_40_ByMass,
        DimethylEther,
        FC72,
        Butane,
        Pentane,
        UserDefined,
        UserDefFluid,
        InsertLocallyDuringEdit,
        None,
        NONE,
        UNDEFINED,
    }

    /// <summary>
    /// External (fin side) fluid codes; 1 to 3 are the gases of the property library
    /// (ELTERIA.Zenvono.Fluids.SetGAS)
    /// </summary>
    public enum ExternalVectorCode
    {
        _undefined = 0,
        Air = 1,
        HumidAir = 2,
        FlueGas = 3,

        ARIA,
        // Air under the name QuareTro's fluid map uses.
        DryAir = Air,
        Exhaust = 5,
        Water,
        AirEthilenGlycol30p,
        AirEthilenGlycol50p,
        PG23,
        PG40,
        PG50,
        NoFluxOrMachineInside,
        None,
        // An unset external fluid (0): the type's default fluid is taken.
        UNDEFINED = _undefined,
    }
}
