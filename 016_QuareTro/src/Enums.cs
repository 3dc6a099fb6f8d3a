using System;

namespace QuareTro
{
    // The engine's own enums, with the members its code names.

    public enum StockItemType { Fake = 0, Tube = 1, Fin = 2, CapillarSocket = 3 }

    public enum StockItemSubType
    {
        None, Undefined,
        Tube_Straight, Tube_Hairpin, Tube_Bending, Tube_Bending_STX_suitable,
        Pipe_Header, Pipe_Connection, Nozzle,
        CoverPlate_InletSide, CoverPlate_OutletSide,
        MetalSheet_HeadersPlate, MetalSheet_BendsPlate, MetalSheet_TopShoulder, MetalSheet_BottomShoulder,
        MetalSheet_VerticalSupport, MetalSheet_HorizontalSupport, MetalSheet_CornerStiffener, MetalSheet_BringBackFin,
        MetalSheet_HeadersCoverBox, MetalSheet_BendsCoverBox, MetalSheet_BottomTray, MetalSheet_IntermediateTray,
        MetalSheet_InnerCoverPlate, MetalSheet_OuterCoverPlate, MetalSheet_EliminatorFrame,
        MetalSheet_AngularsForFloat, MetalSheet_SupportsForFloat,
        Other_MetallicCoating, Other_PolymericCoating, Other_SensorSocket, Other_StainlessSteelLabel,
    }

    /// <summary>
    /// Price and SingleThermodynamic are the front door's names of PriceList and ThermCalc.
    /// </summary>
    public enum ProjectType { None, PriceList, ThermCalc, Recovery, Other, Invalid, Price = PriceList, SingleThermodynamic = ThermCalc }

    [Flags]
    public enum ProjectStatus
    {
        None = 0, Validated = 1, Uploaded = 2, T1000Locked = 4, PriceLocked = 8, Claim = 16,
        Invalid = 32, Invalidated = 64, Deprecated = 128, LogicallyDeleted = 256, Deleted = 512,
    }

    public enum BusinessType { Undefined, Offer, Order }

    /// <summary>
    /// The applications a data row serves: rows are read where Usage holds every bit of the
    /// running application.
    /// </summary>
    [Flags]
    public enum ApplicationTypes { ELTERIA = 1, Ipc = 2, T1000HVAC = 4, T1000Standard = 8, All = ELTERIA | Ipc | T1000HVAC | T1000Standard }

    [Flags]
    public enum SolverActions
    {
        // Accepting a solution is the absence of any further action.
        None = 0, NoAction = None, Default = None,
        Accept = None, AcceptSolution = Accept,
        // The solvers' loops adjust the design input (the outlet side) under either name; the
        // capacity solvers ask for it as AdjustFluidInletTemp (DecMassflow for the condenser) when
        // the capacity misses the design.
        AdjustDesingInput = 1 << 1, AdjustDesignInput = AdjustDesingInput, AdjustExtOut = AdjustDesingInput, AdjustFluidInletTemp = AdjustDesingInput,
        DecMassflow = AdjustDesingInput,
        AdjustInletTemp = 1 << 3,
        // The refrigerant mass flow is searched for the superheat or subcooling goal under each of
        // these names (the evaporator loop reads AdjustFluidMassFlow, the condenser loop OptimizeMassflow).
        AdjustFluidMassFlow = 1 << 4, AdjustMassFlow = AdjustFluidMassFlow, OptimizeMassflow = AdjustFluidMassFlow,
        IncCondensingTemp = AdjustFluidMassFlow, IncEvaporatingTemp = AdjustFluidMassFlow,
        AdjustTubesCircuits = 1 << 6,
        DecreaseCircuits = 1 << 10,
        IncreaseIterationCircuits = 1 << 11,
        IncreaseTubeCircuits = 1 << 12,
        // A capacity short of the design grows the coil: the capacity solvers, which start from
        // one row, ask for it as AdjustOutletTemp (IncMassflow for the condenser).
        IncreaseRows = 1 << 13, IncreaseRow = IncreaseRows, AdjustOutletTemp = IncreaseRows, IncMassflow = IncreaseRows,
        UpdateHeaderDiameter = 1 << 16,
    }

    public enum CalculationStatus
    {
        NotRunning, RunningPhase1, RunningPhase1Canceled, RunningPhase2, RunningPhase2Canceled,
        Calculated, Completed, Canceled, Suspended, Failed,
    }

    public enum OptimizationType
    {
        OptimizeNone, OptimizeBySize, OptimizeByPrice, OptimizeByWeight, OptimizeByAirPressureDrop, OptimizeByInternalVolume,
    }

    public enum ExtraCostType
    {
        Drawing2D, Drawing3D, OperatingManual, MaterialsCertificates, MaterialsOriginCertification, MechanicalCalculations,
        WeldingBook, QCP, VT, PT, RT, InspectionDay, InspectionSocket, ConstructionAsPerSample, OtherProcedures,
        LocalPickling, InternalPickling, LocalInternalPickling, InternalBathPickling, PicklingInAcidBath,
        PEDProjectApproval, PEDInspection, PEDCertificateCat_III_IV,
        ASME_U_StampProjectApproval, ASME_U_StampIntermInspec, ASME_U_StampFinalInpsection, ASME_U_Stamp_NameplateAfterCoating,
        AHRI410Certification,
    }

    public enum DimensioningType
    {
        // Automatic sizing keeps the finned length and height given.
        None, FinnedLengthHeihgt, FinnedLengthHeight = FinnedLengthHeihgt, Automatic = FinnedLengthHeihgt, OverallLengthHeight, OverallLengthOnly, OverallHeightOnly,
    }

    public enum HeCalculationGoal { Rating, Capacity, Temperature, HeadersInOut }

    public enum RsCalculationGoal { Rating, Efficiency, Temperature, CargeProgetto, TBD }

    public enum EfficiencyType { None, Sensibile, ERP, ERP_EN13053, ERP_EN16442 }

    public enum InputType
    {
        InletTemp, OutletTemp, TempDiff, FlowRate, FlowRateParent, VolumeFlow = 6, UnitFlowRate,
        VolumetricFlowRate = 9, MassFlowRateFromTemp, MaxPressureDrop, EvapCondTemp, EvapCondPress,
        TempinTempoutFlowrate, Evaporatingtemporpressure,
        // The mono solvers read the given mass flow under these names.
        MassFlow = FlowRate, MassFlowRate = FlowRate,
    }

    public enum HumidityInputType
    {
        RelHumidity, WetBulbTemp, WetBulbTemperature = WetBulbTemp, DewPointTemp, AbsHumidity, AbsoluteHumidity = AbsHumidity, HumidityRatio = AbsHumidity,
    }

    public enum AirFlowRateUnit
    {
        SetByModel, CubeMeterPerHour, CubeMeterPerMin, CubeMeterPerSec, CubeFeetPerHour, CubeFeetPerMin, CubeFeetPerSec,
        KgPerHour, KgPerSec, MeterPerSec,
    }

    public enum TubesFlowRateUnit
    {
        SetByModel, KgPerHour, KgPerSec, CubeDecimeterPerHour, CubeDecimeterPerSec, CubeFeetPerHour, CubeFeetPerMin,
        GallonPerHour, GallonPerMin,
    }

    public enum AirPressureUnit { Pa, kPa, mbar, bar, atm, PSI, mmH2O, mmHg, kgPerSquareCm, mtslm }

    public enum CapacityUnit { KW, Watt }

    public enum VolumTemperatureCondition { NotSet, None = NotSet, Standard, Normal, Effective, Outlet }

    public enum WorkingPointType { Fixed, Custom, RevMode, AntiFreezing }

    // A recovery system heats the supply air and regenerates on the exhaust side.
    public enum OperationalPurpose { Standalone, Conditioning, Supply = 3, SupplyFirstSection, Exhaust, HeatRecovery, Heating = Supply, Regeneration = Exhaust }

    // The interop's thermodynamic report (Managed.ExportLastProjectReport) is the Word report.
    public enum ReportExportMode { Docx, Pdf, Preview, Thermodynamic = Docx }

    [Flags]
    public enum ProductionCompanies { Nessuna = 0, IT = 1, DE = 2, MT = 4, All = IT | DE | MT }

    public enum DirtyStatus { NotChecked, NotDirty, NotDirtyRevision, MinorChange, NewRevision }

    public enum GlycolPercType { ByMass, ByVolume, Percentageinvolume = ByVolume }

    public enum MixingType { Pure, Liquid, ByMass, ByVolume }

    public enum TransportCode { None, Normal9300x2500x2900 }

    public enum ValidationOutcomeCode { Info, Warning, Error }

    public enum WpOrientation { Horizontal, Vertical, Fronte, Horiz_same_head, Horiz_opp_head, ReverseOrientation, ReverseOrientationOblique }

    public enum ComponentType { Skid, LoweredSkid, Slat, CrossSlat, Shim }

    public enum ConnectionEndGroup { NONE, External, Technological, Flange, Flanges, Valves, METRIC, RETURNBEND, Group1, Group2, Group3, Group4 }

    public enum FrameAssemblyType { WithFolders, Rolled, Casing, Gasket, CrossedForest, InternalAssembly }

    [Flags]
    public enum FinCollarTypes { None = 0, WithCollar = 1, WithStellar = 2, Plain = 4, Sinusoidal = 8 }

    public enum JointConfiguration { ALIGNED, Butt, Laped, Combined, Threaded }

    [Flags]
    public enum MetalSheetUsabilities
    {
        NONE = 0, Plates = 1, Shoulders = 2, Supports = 4, CoverBox = 8, CoverBoxUsable = CoverBox,
        VerticalSupport = 16, HorizontalSupport = 32, WorkingPositionUsable = 64,
    }

    public enum PackingStackingMode { None, DualLayerAllowed, Maximize }

    public enum PackingPressurizationType { None }

    public enum CalculationCategory { MonophaseCoil, Evaporator, Condenser, Freezer, Defrosting, FreeCooling, ByPass }

    public enum BiphaseStateKind { SubcooledLiquid, SaturationRegion, SuperheatedVapor }

    public enum CircuitGenType { SW, SSW, OLD_H, OLD_L, THIRD_ROW, ALVERIO, VERTICALAIRFLOW }

    public enum ThreadStandard { None }

    public enum WeldingNorm { }

    public enum VentType { }

    public enum CapType { }

    public enum DefrostResistorType { }

    public enum HairpinMakerWorkingMode { }

    public enum AirSidePressureDropCurveType { }
}
