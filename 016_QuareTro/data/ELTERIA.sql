-- The reference data of the engine (QuareTro), read by BaseDataManager.LoadImmutableData through
-- SerializedDataManager. One table per table or view the loaders query, with the columns their
-- readers read; the build turns this file into Resources/ELTERIA.db. Enum columns hold the
-- enums' numbers as the code defines them; Usage is the ApplicationTypes mask (15: every application).
-- The seed covers a P40 geometry (9.52 mm copper tube, wavy aluminium fin) for the water and DX coils,
-- an R27 geometry (flat fin, the recovery solver's own fin table) for recovery coils, their stock
-- items, joints and norms, the machineries and generic items the bill of materials prices with,
-- one extra cost per ExtraCostType, and the packing types (17 is the demo customer's).
-- The wizard's "any geometry" (-1, Not set) and the Smooth round 19/38/51 geometries the optimizer
-- expands it into repeat P40 with an interlocked-wavy fin (S02AL012W, shape 32).

CREATE TABLE SYS_METADATA_VIEW (
    DbVersion TEXT,
    LastImmutableTablesUpdate TEXT,
    LastPriceUpdate TEXT
);
INSERT INTO SYS_METADATA_VIEW (DbVersion, LastImmutableTablesUpdate, LastPriceUpdate) VALUES ('1.0.0.0', '2026-01-01T00:00:00', '2026-01-01T00:00:00');

CREATE TABLE PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (
    StockCode TEXT,
    idNorm INTEGER,
    Usage INTEGER
);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S13MS0015', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S13SS0015', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S13SX0015', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S13AM0015', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S02AL012', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S02AL012W', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S01CU9535', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S20CU9525', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S20CU9532', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S21CU9560', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S03CU9530', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU2210', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU2810', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU3510', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU4210', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU5410', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU2210', 2, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU2810', 2, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU3510', 2, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU4210', 2, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S22CU5410', 2, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S23CU3510', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S24FE0001', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S24CU3500', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S25AG0015', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S26CU0407', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S26CU0607', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S27CU1204', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S27CU1222', 1, 15);
INSERT INTO PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW (StockCode, idNorm, Usage) VALUES ('S02AL012F', 1, 15);

CREATE TABLE PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (
    FirstStockCode TEXT,
    SecondStockCode TEXT,
    JointWpsBps TEXT,
    Usage INTEGER
);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S01CU9535', 'S20CU9525', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S01CU9535', 'S20CU9532', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S01CU9535', 'S21CU9560', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S01CU9535', 'S03CU9530', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S21CU9560', 'S22CU2210', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2210', 'S23CU3510', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2210', 'S24FE0001', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2210', 'S24CU3500', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2210', 'S22CU2210', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S21CU9560', 'S22CU2810', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2810', 'S23CU3510', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2810', 'S24FE0001', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2810', 'S24CU3500', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU2810', 'S22CU2810', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S21CU9560', 'S22CU3510', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU3510', 'S23CU3510', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU3510', 'S24FE0001', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU3510', 'S24CU3500', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU3510', 'S22CU3510', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S21CU9560', 'S22CU4210', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU4210', 'S23CU3510', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU4210', 'S24FE0001', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU4210', 'S24CU3500', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU4210', 'S22CU4210', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S21CU9560', 'S22CU5410', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU5410', 'S23CU3510', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU5410', 'S24FE0001', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU5410', 'S24CU3500', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S22CU5410', 'S22CU5410', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S03CU9530', 'S26CU0407', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S26CU0407', 'S27CU1204', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S03CU9530', 'S26CU0607', 'BPS-001', 15);
INSERT INTO PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW (FirstStockCode, SecondStockCode, JointWpsBps, Usage) VALUES ('S26CU0607', 'S27CU1222', 'BPS-001', 15);

CREATE TABLE ASM_DISTRIBUTORS_HEIGHT (
    ODCapillars REAL,
    FedLinesCount INTEGER,
    Height REAL
);
INSERT INTO ASM_DISTRIBUTORS_HEIGHT (ODCapillars, FedLinesCount, Height) VALUES (4.76, 12, 80.0);
INSERT INTO ASM_DISTRIBUTORS_HEIGHT (ODCapillars, FedLinesCount, Height) VALUES (6.35, 12, 80.0);

CREATE TABLE PIVOT_COMPATIBILITY_STOCK_ITEM_TYPES_MATERIALS (
    FirstStockItemType INTEGER,
    FirstMaterialType INTEGER,
    SecondStockItemType INTEGER,
    SecondMaterialType INTEGER
);

CREATE TABLE BIZ_TRANSPORT_VECTOR_TYPE (
    IdTransportVectorType INTEGER,
    Usage INTEGER,
    Sign TEXT,
    Length REAL,
    Height REAL,
    Depth REAL,
    EntranceHeight REAL
);
INSERT INTO BIZ_TRANSPORT_VECTOR_TYPE (IdTransportVectorType, Usage, Sign, Length, Height, Depth, EntranceHeight) VALUES (1, 15, 'TRUCK', 9300.0, 2500.0, 2900.0, 2500.0);

CREATE TABLE BIZ_PACKING_TYPES (
    IdPackingType INTEGER,
    Sign TEXT,
    Usage INTEGER,
    MaxWeight REAL,
    MaxHeight REAL,
    MaxDepth REAL,
    MinDepth REAL,
    BaseAxisPitch REAL,
    VerticalAxisPitch REAL,
    FirstBaseBarDistance REAL,
    BaseBarsPitch REAL,
    SidesAxisPitch REAL,
    IsLowered INTEGER,
    BaseBarSectionH REAL,
    BaseBarSectionB REAL,
    LatBarSectionH REAL,
    LatBarSectionB REAL,
    MaterialDensity REAL,
    Cost REAL
);
INSERT INTO BIZ_PACKING_TYPES (IdPackingType, Sign, Usage, MaxWeight, MaxHeight, MaxDepth, MinDepth, BaseAxisPitch, VerticalAxisPitch, FirstBaseBarDistance, BaseBarsPitch, SidesAxisPitch, IsLowered, BaseBarSectionH, BaseBarSectionB, LatBarSectionH, LatBarSectionB, MaterialDensity, Cost) VALUES (23, 'Standard', 15, 2000.0, 2500.0, 1200.0, 100.0, 800.0, 800.0, 100.0, 400.0, 600.0, 0, 100.0, 100.0, 25.0, 100.0, 500.0, 30.0);
INSERT INTO BIZ_PACKING_TYPES (IdPackingType, Sign, Usage, MaxWeight, MaxHeight, MaxDepth, MinDepth, BaseAxisPitch, VerticalAxisPitch, FirstBaseBarDistance, BaseBarsPitch, SidesAxisPitch, IsLowered, BaseBarSectionH, BaseBarSectionB, LatBarSectionH, LatBarSectionB, MaterialDensity, Cost) VALUES (1, 'PALLET', 15, 2000.0, 2500.0, 1200.0, 100.0, 800.0, 800.0, 100.0, 400.0, 600.0, 0, 100.0, 100.0, 25.0, 100.0, 500.0, 30.0);
INSERT INTO BIZ_PACKING_TYPES (IdPackingType, Sign, Usage, MaxWeight, MaxHeight, MaxDepth, MinDepth, BaseAxisPitch, VerticalAxisPitch, FirstBaseBarDistance, BaseBarsPitch, SidesAxisPitch, IsLowered, BaseBarSectionH, BaseBarSectionB, LatBarSectionH, LatBarSectionB, MaterialDensity, Cost) VALUES (2, 'CRATE', 15, 2000.0, 2500.0, 1200.0, 100.0, 800.0, 800.0, 100.0, 400.0, 600.0, 0, 100.0, 100.0, 25.0, 100.0, 500.0, 30.0);
INSERT INTO BIZ_PACKING_TYPES (IdPackingType, Sign, Usage, MaxWeight, MaxHeight, MaxDepth, MinDepth, BaseAxisPitch, VerticalAxisPitch, FirstBaseBarDistance, BaseBarsPitch, SidesAxisPitch, IsLowered, BaseBarSectionH, BaseBarSectionB, LatBarSectionH, LatBarSectionB, MaterialDensity, Cost) VALUES (17, 'Standard', 15, 2000.0, 2500.0, 1200.0, 100.0, 800.0, 800.0, 100.0, 400.0, 600.0, 0, 100.0, 100.0, 25.0, 100.0, 500.0, 30.0);

CREATE TABLE BIZ_CUSTOMERS_VIEW (
    IdCustomer TEXT,
    CustomerName TEXT,
    ReferenceCompanies INTEGER,
    PaymentType TEXT,
    WarrantyType TEXT,
    IdPackingType INTEGER,
    PackingPressurizationType INTEGER,
    IsPackingHeatTreated INTEGER,
    CostFactor REAL,
    CostReduction REAL,
    OfferValidity TEXT,
    GoodsRendered TEXT,
    Delivery TEXT,
    Reference TEXT,
    Notes TEXT,
    IsCEE INTEGER,
    HasUnlockedCostFactor INTEGER,
    IssueDate TEXT,
    PriceExpirationDate TEXT,
    ValidityExpirationDate TEXT,
    CertificateSign TEXT
);

CREATE TABLE ASM_MATERIALS (
    IdMaterial INTEGER,
    MaterialGroup INTEGER,
    Sign TEXT,
    Description TEXT,
    Conductivity REAL,
    Density REAL
);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (5, 10, 'CU', 'Copper', 390.0, 8940.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (10, 4, 'AL', 'Aluminium', 237.0, 2700.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (8, 12, 'FEZN', 'Galvanized steel', 50.0, 7850.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (27, 1, 'AISI304', 'Stainless steel AISI 304', 16.0, 7900.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (4, 11, 'CS', 'Carbon steel', 50.0, 7850.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (2, 1, 'SS304L', 'Stainless steel AISI 304L', 16.0, 7900.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (3, 1, 'SS316L', 'Stainless steel AISI 316L', 16.0, 8000.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (6, 4, 'ALMG', 'Aluminium magnesium alloy', 140.0, 2660.0);
INSERT INTO ASM_MATERIALS (IdMaterial, MaterialGroup, Sign, Description, Conductivity, Density) VALUES (9, 6, 'PP', 'Polymer', 0.2, 950.0);

CREATE TABLE BIZ_MOI (
    MOI TEXT,
    MaterialType INTEGER
);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('CU', 5);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('AL', 10);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('FEZN', 8);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('AISI304', 27);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('CS', 4);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('SS304L', 2);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('SS316L', 3);
INSERT INTO BIZ_MOI (MOI, MaterialType) VALUES ('ALMG', 6);

-- IdFluidForCalculations and IdGlycolForCalculations are the property library's own codes
-- (ELTERIA.Zenvono.Fluids.SetFLD, as AlvaNix.DLLFluidCode and Renneren's CyreLix fluids name them:
-- 1 water and glycols, 3/4/11 Therminol 66/D12/54, 21 R407C, 22 R134A, 23 R410A, 24 R507A,
-- 25 R404A, 26 CO2, 27 R717, 29 R407F; 0 for a fluid the library lacks; glycol 1 ethylene,
-- 2 propylene).
-- One row for each fluid Renneren computes; CO2 is R744 (26), the code the engine rates.
-- Signs are the resource keys of the fluids' texts.
CREATE TABLE THERM_INTERNAL_FLUIDS (
    IdFluid INTEGER,
    Sign TEXT,
    Description TEXT,
    Usage INTEGER,
    PedFluidGroup INTEGER,
    FlashPoint REAL,
    VaporTensionLimit REAL,
    IdFluidForCalculations INTEGER,
    IdGlycolForCalculations INTEGER,
    IsMonoPhase INTEGER,
    MixingType INTEGER,
    SpecificGravity REAL,
    MaxTemperatureDropEvap REAL,
    MaxTubeVaporVelocityCond REAL
);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (0, 'H2O', 'Water', 15, 1, 0.0, 0.0, 1, 0, 1, 0, 1.0, 0.0, 0.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (1, 'MEG', 'Water and ethylene glycol', 15, 1, 111.0, 0.0, 1, 1, 1, 2, 1.11, 0.0, 0.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (8, 'R410A', 'R410A', 15, 1, 0.0, 0.5, 23, 0, 0, 0, 1.08, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (2, 'WaterPropylene', 'Water and propylene glycol', 15, 1, 99.0, 0.0, 1, 2, 1, 2, 1.04, 0.0, 0.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (14, 'Therminol66', 'Therminol 66', 15, 1, 170.0, 0.0, 3, 0, 1, 0, 1.01, 0.0, 0.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (15, 'TherminolD12', 'Therminol D12', 15, 1, 56.0, 0.0, 4, 0, 1, 0, 0.76, 0.0, 0.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (17, 'Therminol54', 'Therminol 54', 15, 1, 186.0, 0.0, 11, 0, 1, 0, 0.87, 0.0, 0.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (6, 'R407C', 'R407C', 15, 1, 0.0, 0.5, 21, 0, 0, 0, 1.16, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (7, 'R134A', 'R134A', 15, 1, 0.0, 0.5, 22, 0, 0, 0, 1.23, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (9, 'R404A', 'R404A', 15, 1, 0.0, 0.5, 25, 0, 0, 0, 1.07, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (11, 'R407F', 'R407F', 15, 1, 0.0, 0.5, 29, 0, 0, 0, 1.12, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (12, 'R717', 'R717 (ammonia)', 15, 0, 0.0, 0.5, 27, 0, 0, 0, 0.61, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (26, 'CO2', 'R744 (carbon dioxide)', 15, 1, 0.0, 0.5, 26, 0, 0, 0, 0.93, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (27, 'R32', 'R32', 15, 0, 0.0, 0.5, 0, 0, 0, 0, 0.98, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (28, 'R290', 'R290 (propane)', 15, 0, 0.0, 0.5, 0, 0, 0, 0, 0.50, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (29, 'R448a', 'R448A', 15, 1, 0.0, 0.5, 0, 0, 0, 0, 1.13, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (30, 'R449a', 'R449A', 15, 1, 0.0, 0.5, 0, 0, 0, 0, 1.12, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (33, 'R507A', 'R507A', 15, 1, 0.0, 0.5, 24, 0, 0, 0, 1.07, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (34, 'R513a', 'R513A', 15, 1, 0.0, 0.5, 0, 0, 0, 0, 1.14, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (37, 'R1234YF', 'R1234yf', 15, 0, 0.0, 0.5, 0, 0, 0, 0, 1.11, 2.0, 15.0);
INSERT INTO THERM_INTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, PedFluidGroup, FlashPoint, VaporTensionLimit, IdFluidForCalculations, IdGlycolForCalculations, IsMonoPhase, MixingType, SpecificGravity, MaxTemperatureDropEvap, MaxTubeVaporVelocityCond) VALUES (38, 'R1234ze', 'R1234ze(E)', 15, 1, 0.0, 0.5, 0, 0, 0, 0, 1.18, 2.0, 15.0);

CREATE TABLE THERM_EXTERNAL_FLUIDS (
    IdFluid INTEGER,
    Sign TEXT,
    Description TEXT,
    Usage INTEGER,
    IsFlueGas INTEGER,
    MolarFractionO2 REAL,
    MolarFractionN2 REAL,
    MolarFractionCO2 REAL,
    MolarFractionH2O REAL
);
INSERT INTO THERM_EXTERNAL_FLUIDS (IdFluid, Sign, Description, Usage, IsFlueGas, MolarFractionO2, MolarFractionN2, MolarFractionCO2, MolarFractionH2O) VALUES (1, 'Air', 'Moist air', 15, 0, 0.2095, 0.7809, 0.0004, 0.0);

CREATE TABLE PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (
    IdRule INTEGER,
    Usage INTEGER,
    IdHeatExchType INTEGER,
    IdIntFluid INTEGER,
    IdConnEndType INTEGER,
    VentType INTEGER,
    MinOpTemp REAL,
    MaxOpTemp REAL,
    MaxAllowedPressure REAL,
    TestPressure REAL
);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (1, 15, 2, 0, 24, 0, -10.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (2, 15, 2, 1, 24, 0, -25.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (3, 15, 8, 0, 24, 0, -10.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (4, 15, 8, 1, 24, 0, -25.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (5, 15, 7, 8, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (6, 15, 1, 0, 24, 0, -10.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (7, 15, 1, 1, 24, 0, -25.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (8, 15, 1, 2, 24, 0, -25.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (9, 15, 2, 2, 24, 0, -25.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (10, 15, 8, 2, 24, 0, -25.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (11, 15, 3, 0, 24, 0, -10.0, 180.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (12, 15, 3, 1, 24, 0, -25.0, 180.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (13, 15, 3, 2, 24, 0, -25.0, 180.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (14, 15, 2, 14, 24, 0, -10.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (15, 15, 2, 15, 24, 0, -10.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (16, 15, 2, 17, 24, 0, -10.0, 110.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (17, 15, 3, 14, 24, 0, -10.0, 180.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (18, 15, 3, 15, 24, 0, -10.0, 180.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (19, 15, 3, 17, 24, 0, -10.0, 180.0, 16.0, 24.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (20, 15, 7, 6, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (21, 15, 7, 7, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (22, 15, 7, 9, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (23, 15, 7, 11, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (24, 15, 7, 12, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (25, 15, 7, 26, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (26, 15, 7, 27, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (27, 15, 7, 28, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (28, 15, 7, 29, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (29, 15, 7, 30, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (30, 15, 7, 33, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (31, 15, 7, 34, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (32, 15, 7, 37, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (33, 15, 7, 38, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (34, 15, 5, 8, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (35, 15, 5, 6, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (36, 15, 5, 7, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (37, 15, 5, 9, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (38, 15, 5, 11, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (39, 15, 5, 12, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (40, 15, 5, 26, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (41, 15, 5, 27, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (42, 15, 5, 28, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (43, 15, 5, 29, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (44, 15, 5, 30, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (45, 15, 5, 33, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (46, 15, 5, 34, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (47, 15, 5, 37, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (48, 15, 5, 38, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (49, 15, 40, 8, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (50, 15, 40, 6, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (51, 15, 40, 7, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (52, 15, 40, 9, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (53, 15, 40, 11, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (54, 15, 40, 12, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (55, 15, 40, 26, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (56, 15, 40, 27, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (57, 15, 40, 28, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (58, 15, 40, 29, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (59, 15, 40, 30, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (60, 15, 40, 33, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (61, 15, 40, 34, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (62, 15, 40, 37, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (63, 15, 40, 38, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (64, 15, 6, 8, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (65, 15, 6, 6, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (66, 15, 6, 7, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (67, 15, 6, 9, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (68, 15, 6, 11, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (69, 15, 6, 12, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (70, 15, 6, 26, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (71, 15, 6, 27, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (72, 15, 6, 28, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (73, 15, 6, 29, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (74, 15, 6, 30, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (75, 15, 6, 33, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (76, 15, 6, 34, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (77, 15, 6, 37, 13, 0, -30.0, 120.0, 45.0, 50.0);
INSERT INTO PIVOT_DEFAULT_TEMP_PRESS_CONN_VIEW (IdRule, Usage, IdHeatExchType, IdIntFluid, IdConnEndType, VentType, MinOpTemp, MaxOpTemp, MaxAllowedPressure, TestPressure) VALUES (78, 15, 6, 38, 13, 0, -30.0, 120.0, 45.0, 50.0);

CREATE TABLE BIZ_PRODUCT_NORMS (
    IdNorm INTEGER,
    NormCode TEXT,
    GoverningLaws INTEGER,
    PedCategory INTEGER,
    DesignCode INTEGER
);
INSERT INTO BIZ_PRODUCT_NORMS (IdNorm, NormCode, GoverningLaws, PedCategory, DesignCode) VALUES (1, 'EN-STD', 7, -1, 63);
INSERT INTO BIZ_PRODUCT_NORMS (IdNorm, NormCode, GoverningLaws, PedCategory, DesignCode) VALUES (2, 'EN-PED-IV', 7, 6, 63);

-- Working positions: WpType 1 Vertical_Lyinglength, 6 Ver, 14 GeometryVertical (the one the wizard
-- infers); WpHeadersOrientation 2 Horizontal, 34 RightStraight; group 22 WATER_COIL, 2 Evaporator,
-- 4 Condenser, 24 Reversible. The parallel-flow condenser rows are the reversible coil's condensing
-- side (its evaporating position with the inlet and the flow reversed).
CREATE TABLE ASM_WORKING_POSITIONS (
    WpCode TEXT,
    WpType INTEGER,
    Usage INTEGER,
    HeatExchangerGroup INTEGER,
    WpHeadersOrientation INTEGER,
    XAir INTEGER,
    YInlet INTEGER,
    IsCounterflow INTEGER,
    IsStandardPosition INTEGER,
    IsForThermodynamics INTEGER
);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('01110111', 6, 15, 22, 34, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('02110111', 6, 15, 2, 34, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('01010201', 1, 15, 22, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('01010200', 1, 15, 22, 2, 0, 0, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('02010201', 1, 15, 2, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('02010200', 1, 15, 2, 2, 0, 0, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('01140201', 14, 15, 22, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('02140201', 14, 15, 2, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03110111', 6, 15, 4, 34, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03010201', 1, 15, 4, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03010200', 1, 15, 4, 2, 0, 0, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03140201', 14, 15, 4, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('04110111', 6, 15, 24, 34, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('04010201', 1, 15, 24, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('04010200', 1, 15, 24, 2, 0, 0, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('04140201', 14, 15, 24, 2, 0, 1, 1, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03110110', 6, 15, 4, 34, 0, 0, 0, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03010210', 1, 15, 4, 2, 0, 0, 0, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03010211', 1, 15, 4, 2, 0, 1, 0, 1, 1);
INSERT INTO ASM_WORKING_POSITIONS (WpCode, WpType, Usage, HeatExchangerGroup, WpHeadersOrientation, XAir, YInlet, IsCounterflow, IsStandardPosition, IsForThermodynamics) VALUES ('03140210', 14, 15, 4, 2, 0, 0, 0, 1, 1);

CREATE TABLE ASM_COATING_TYPES (
    idItem INTEGER,
    Usage INTEGER,
    Applicability INTEGER,
    Sign TEXT,
    IsMetallic INTEGER,
    MaxTemp REAL,
    MinTemp REAL,
    MaxFTA REAL,
    MaxFTB REAL,
    MaxS REAL,
    MaxWeight REAL,
    MaxFinDepth REAL,
    MinFinSpacing REAL,
    Cost REAL,
    HTReductionFactor REAL
);

CREATE TABLE BIZ_EXTRA_COST_TYPES (
    IdExtraCost INTEGER,
    Description TEXT,
    Cost REAL,
    AppliedToQuantity INTEGER
);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (0, 'Drawing2D', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (1, 'Drawing3D', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (2, 'OperatingManual', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (3, 'MaterialsCertificates', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (4, 'MaterialsOriginCertification', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (5, 'MechanicalCalculations', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (6, 'WeldingBook', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (7, 'QCP', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (8, 'VT', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (9, 'PT', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (10, 'RT', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (11, 'InspectionDay', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (12, 'InspectionSocket', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (13, 'ConstructionAsPerSample', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (14, 'OtherProcedures', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (15, 'LocalPickling', 20.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (16, 'InternalPickling', 20.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (17, 'LocalInternalPickling', 20.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (18, 'InternalBathPickling', 20.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (19, 'PicklingInAcidBath', 20.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (20, 'PEDProjectApproval', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (21, 'PEDInspection', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (22, 'PEDCertificateCat_III_IV', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (23, 'ASME_U_StampProjectApproval', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (24, 'ASME_U_StampIntermInspec', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (25, 'ASME_U_StampFinalInpsection', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (26, 'ASME_U_Stamp_NameplateAfterCoating', 50.0, 1);
INSERT INTO BIZ_EXTRA_COST_TYPES (IdExtraCost, Description, Cost, AppliedToQuantity) VALUES (27, 'AHRI410Certification', 50.0, 1);

-- Coil types by AlvaNix.HeatExchangerCode: 1 water coil for heating and cooling (ACQUA, the recovery
-- coil), 2 hot water coil (WaterGlycoCoil / AIR_HTD_COIL), 3 superheated water coil (AIR_HGW_COIL),
-- 8 chilled water coil, 7 DX cooling coil (DX_CLG_COIL_A), 5 and 40 DX condensing coils
-- (DX_HTD_COIL_A / _B), 6 reversible coil (REVERSIBLE_HP). Groups by HeatExchangerGroup:
-- 22 WATER_COIL, 2 Evaporator (direct expansion), 4 Condenser, 24 Reversible.
CREATE TABLE ASM_HEATEXCHANGER_TYPES (
    IdHeatExchangerType INTEGER,
    Usage INTEGER,
    TubesMaxPdrop INTEGER,
    DefaultFinsPitch REAL,
    Sign TEXT,
    Description TEXT,
    HeatExchangerGroup INTEGER,
    IdDefaultExternalFluid INTEGER,
    IdDefaultInternalFluid INTEGER
);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (2, 15, 50, 2.1, 'HW', 'Water heating coil', 22, 1, 0);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (8, 15, 50, 2.1, 'CW', 'Chilled water cooling coil', 22, 1, 0);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (1, 15, 50, 2.1, 'RW', 'Water coil for heating and cooling (recovery)', 22, 1, 1);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (7, 15, 100, 2.1, 'ED', 'Direct expansion cooling coil', 2, 1, 8);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (3, 15, 50, 2.1, 'HS', 'Superheated water heating coil', 22, 1, 0);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (5, 15, 100, 2.1, 'DC', 'Direct expansion condensing coil', 4, 1, 8);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (40, 15, 100, 2.1, 'DC2', 'Direct expansion condensing coil, second kind', 4, 1, 8);
INSERT INTO ASM_HEATEXCHANGER_TYPES (IdHeatExchangerType, Usage, TubesMaxPdrop, DefaultFinsPitch, Sign, Description, HeatExchangerGroup, IdDefaultExternalFluid, IdDefaultInternalFluid) VALUES (6, 15, 100, 2.1, 'REV', 'Reversible heat pump coil', 24, 1, 8);

CREATE TABLE PIVOT_COMPATIBILITY_CONNECTIONS_HETYPES_VIEW (
    IdHEType INTEGER,
    ConnectionEndType INTEGER,
    Usage INTEGER
);

CREATE TABLE STOCK_GENERIC_ITEMS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT
);
INSERT INTO STOCK_GENERIC_ITEMS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy) VALUES ('0990030000001', 8, 'FEZN', 7, 'Generic material', -40.0, 200.0, 0.0, 1.0, 15, 0, 1, 1, NULL, NULL);
INSERT INTO STOCK_GENERIC_ITEMS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy) VALUES ('0990030000002', 8, 'FEZN', 7, 'Coating material', -40.0, 200.0, 0.0, 8.0, 15, 0, 1, 1, NULL, NULL);
INSERT INTO STOCK_GENERIC_ITEMS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy) VALUES ('0990030000007', 8, 'FEZN', 7, 'Stainless steel caption', -40.0, 200.0, 0.0, 2.0, 15, 0, 1, 1, NULL, NULL);
INSERT INTO STOCK_GENERIC_ITEMS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy) VALUES ('0990030000020', 8, 'FEZN', 7, 'PED documentation', -40.0, 200.0, 0.0, 50.0, 15, 0, 1, 1, NULL, NULL);
INSERT INTO STOCK_GENERIC_ITEMS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy) VALUES ('2990030000001', 8, 'FEZN', 7, 'Testing gas', -40.0, 200.0, 0.0, 5.0, 15, 0, 1, 1, NULL, NULL);

CREATE TABLE STOCK_FILLER_METALS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT
);
INSERT INTO STOCK_FILLER_METALS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin) VALUES ('S25AG0015', 5, 'CU', 7, 'Silver brazing alloy 15%', -40.0, 200.0, 0.05, 40.0, 15, 0, 1, 1);

CREATE TABLE AS400_STOCK_ITEMS_VIEW (
    Code TEXT,
    Description TEXT
);
INSERT INTO AS400_STOCK_ITEMS_VIEW (Code, Description) VALUES ('S99GEN001', 'Spare coil support');

CREATE TABLE STOCK_BENDS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    Weight REAL,
    Thickness REAL,
    Size REAL,
    Tolerance REAL,
    Volume REAL,
    minHeight REAL,
    stdHeight REAL
);
INSERT INTO STOCK_BENDS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, Weight, Thickness, Size, Tolerance, Volume, minHeight, stdHeight) VALUES ('S20CU9525', 5, 'CU', 7, 'Copper return bend 25 mm', -40.0, 200.0, 0.05, 0.15, 15, 0, 1, 1, 0.012, 0.35, 25.0, 0.5, 2e-06, 12.0, 18.0);
INSERT INTO STOCK_BENDS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, Weight, Thickness, Size, Tolerance, Volume, minHeight, stdHeight) VALUES ('S20CU9532', 5, 'CU', 7, 'Copper return bend 31.75 mm', -40.0, 200.0, 0.05, 0.15, 15, 0, 1, 1, 0.012, 0.35, 31.75, 0.5, 2e-06, 12.0, 18.0);

CREATE TABLE STOCK_CAPILLARS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    OD REAL,
    Thickness REAL
);
INSERT INTO STOCK_CAPILLARS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy, OD, Thickness) VALUES ('S26CU0407', 5, 'CU', 7, 'Copper capillary 4.76x0.7', -40.0, 200.0, 0.05, 1.5, 15, 0, 1, 1, NULL, NULL, 4.76, 0.7);
INSERT INTO STOCK_CAPILLARS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy, OD, Thickness) VALUES ('S26CU0607', 5, 'CU', 7, 'Copper capillary 6.35x0.7', -40.0, 200.0, 0.05, 2.0, 15, 0, 1, 1, NULL, NULL, 6.35, 0.7);

CREATE TABLE STOCK_CAPS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    CapType INTEGER,
    CylHeight REAL,
    Height REAL,
    Weight REAL,
    OD REAL,
    SchThk REAL
);
INSERT INTO STOCK_CAPS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, CapType, CylHeight, Height, Weight, OD, SchThk) VALUES ('S23CU3510', 5, 'CU', 7, 'Copper cap 35 mm', -40.0, 200.0, 0.05, 1.0, 15, 0, 1, 1, 0, 10.0, 15.0, 0.03, 35.0, 1.0);

CREATE TABLE STOCK_CONNECTION_ENDS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    ConnectionEndGroup INTEGER,
    ConnectionEndType INTEGER,
    ThreadStandard INTEGER,
    PN INTEGER,
    OD REAL,
    ODmm REAL,
    Thickness REAL,
    Volume REAL,
    Weight REAL,
    MaxPressure REAL,
    Schedule TEXT
);
INSERT INTO STOCK_CONNECTION_ENDS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, ConnectionEndGroup, ConnectionEndType, ThreadStandard, PN, OD, ODmm, Thickness, Volume, Weight, MaxPressure, Schedule) VALUES ('S24FE0001', 4, 'CS', 7, 'Threaded connection G1', -40.0, 200.0, 0.05, 3.0, 15, 0, 1, 1, 1, 24, 0, 16, 35.0, 33.7, 3.2, 2e-05, 0.25, 16.0, '');
INSERT INTO STOCK_CONNECTION_ENDS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, ConnectionEndGroup, ConnectionEndType, ThreadStandard, PN, OD, ODmm, Thickness, Volume, Weight, MaxPressure, Schedule) VALUES ('S24CU3500', 5, 'CU', 7, 'Copper plain end 35 mm', -40.0, 200.0, 0.05, 1.0, 15, 0, 1, 1, 1, 13, 0, 45, 35.0, 35.0, 1.0, 1e-05, 0.1, 45.0, '');

CREATE TABLE STOCK_DEFROST_RESISTORS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    Type INTEGER,
    BatchSize INTEGER,
    MinPairsCount INTEGER,
    MinLength REAL,
    MaxLength REAL,
    OD REAL,
    Voltage REAL,
    Power REAL,
    MinFinPitch REAL,
    MinFinThk REAL,
    BendsMinHeight REAL,
    Weight REAL
);

CREATE TABLE BIZ_DEFROST_RESISTORS_PRICES (
    ResistorType INTEGER,
    LengthForPrices REAL,
    Cost REAL
);

CREATE TABLE STOCK_DISTRIBUTORS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    CapillarHolesCount INTEGER,
    OD REAL,
    ODcapillar REAL,
    ODconn REAL,
    Length REAL,
    Weight REAL,
    Volume REAL
);
INSERT INTO STOCK_DISTRIBUTORS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy, CapillarHolesCount, OD, ODcapillar, ODconn, Length, Weight, Volume) VALUES ('S27CU1204', 5, 'CU', 7, 'Copper distributor 12 x 4.76', -40.0, 200.0, 0.05, 12.0, 15, 0, 1, 1, NULL, NULL, 12, 22.0, 4.76, 22.0, 60.0, 0.15, 1.5e-05);
INSERT INTO STOCK_DISTRIBUTORS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DeprecationDate, SupersededBy, CapillarHolesCount, OD, ODcapillar, ODconn, Length, Weight, Volume) VALUES ('S27CU1222', 5, 'CU', 7, 'Copper distributor 12 x 6.35', -40.0, 200.0, 0.05, 12.0, 15, 0, 1, 1, NULL, NULL, 12, 22.0, 6.35, 22.0, 60.0, 0.15, 1.5e-05);

CREATE TABLE STOCK_DROP_ELIMINATORS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    CombStockCode TEXT,
    IsRemovable INTEGER,
    Folders INTEGER,
    Pitch REAL,
    ExtraDepth REAL,
    AirSidePressureDropCurveId INTEGER,
    MaxAirSpeed REAL,
    BladeThickness REAL,
    BladeWeight REAL,
    MaxHeight REAL,
    MaxLength REAL
);

CREATE TABLE STOCK_METAL_SHEETS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    Usability INTEGER,
    HasCollars INTEGER,
    Thickness REAL,
    MaxLength REAL,
    MaxWidth REAL,
    MinCounterFolder REAL,
    DefaultHeadersPlateCounterFolderLength REAL,
    DefaultBendsPlateCounterFolderLength REAL,
    DefaultTopFolderLength REAL,
    DefaultTopCounterFolderLength REAL,
    DefaultBottomFolderLength REAL,
    DefaultBottomCounterFolderLength REAL
);
INSERT INTO STOCK_METAL_SHEETS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, Usability, HasCollars, Thickness, MaxLength, MaxWidth, MinCounterFolder, DefaultHeadersPlateCounterFolderLength, DefaultBendsPlateCounterFolderLength, DefaultTopFolderLength, DefaultTopCounterFolderLength, DefaultBottomFolderLength, DefaultBottomCounterFolderLength) VALUES ('S13MS0015', 8, 'FEZN', 7, 'Galvanized sheet 1.5 mm', -40.0, 200.0, 0.05, 1.2, 15, 0, 1, 1, 127, 1, 1.5, 3000.0, 1500.0, 10.0, 15.0, 15.0, 30.0, 10.0, 30.0, 10.0);
INSERT INTO STOCK_METAL_SHEETS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, Usability, HasCollars, Thickness, MaxLength, MaxWidth, MinCounterFolder, DefaultHeadersPlateCounterFolderLength, DefaultBendsPlateCounterFolderLength, DefaultTopFolderLength, DefaultTopCounterFolderLength, DefaultBottomFolderLength, DefaultBottomCounterFolderLength) VALUES ('S13SS0015', 2, 'SS304L', 7, 'Stainless sheet AISI 304L 1.5 mm', -40.0, 200.0, 0.05, 4.5, 15, 0, 1, 1, 127, 1, 1.5, 3000.0, 1500.0, 10.0, 15.0, 15.0, 30.0, 10.0, 30.0, 10.0);
INSERT INTO STOCK_METAL_SHEETS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, Usability, HasCollars, Thickness, MaxLength, MaxWidth, MinCounterFolder, DefaultHeadersPlateCounterFolderLength, DefaultBendsPlateCounterFolderLength, DefaultTopFolderLength, DefaultTopCounterFolderLength, DefaultBottomFolderLength, DefaultBottomCounterFolderLength) VALUES ('S13SX0015', 3, 'SS316L', 7, 'Stainless sheet AISI 316L 1.5 mm', -40.0, 200.0, 0.05, 6.0, 15, 0, 1, 1, 127, 1, 1.5, 3000.0, 1500.0, 10.0, 15.0, 15.0, 30.0, 10.0, 30.0, 10.0);
INSERT INTO STOCK_METAL_SHEETS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, Usability, HasCollars, Thickness, MaxLength, MaxWidth, MinCounterFolder, DefaultHeadersPlateCounterFolderLength, DefaultBendsPlateCounterFolderLength, DefaultTopFolderLength, DefaultTopCounterFolderLength, DefaultBottomFolderLength, DefaultBottomCounterFolderLength) VALUES ('S13AM0015', 6, 'ALMG', 7, 'Aluminium magnesium sheet 1.5 mm', -40.0, 200.0, 0.05, 5.0, 15, 0, 1, 1, 127, 1, 1.5, 3000.0, 1500.0, 10.0, 15.0, 15.0, 30.0, 10.0, 30.0, 10.0);

CREATE TABLE STOCK_FINS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    BringBackFinStockCode TEXT,
    Thickness REAL,
    Width REAL,
    MinPitch REAL,
    MaxPitch REAL
);
INSERT INTO STOCK_FINS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, BringBackFinStockCode, Thickness, Width, MinPitch, MaxPitch) VALUES ('S02AL012', 10, 'AL', 7, 'Aluminium fin 0.12 mm', -40.0, 200.0, 0.05, 6.5, 15, 0, 1, 1, NULL, 0.12, 1250.0, 1.6, 4.0);
INSERT INTO STOCK_FINS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, BringBackFinStockCode, Thickness, Width, MinPitch, MaxPitch) VALUES ('S02AL012W', 10, 'AL', 7, 'Aluminium interlocked wavy fin 0.12 mm', -40.0, 200.0, 0.05, 6.5, 15, 0, 1, 1, NULL, 0.12, 1250.0, 1.6, 4.0);
INSERT INTO STOCK_FINS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, BringBackFinStockCode, Thickness, Width, MinPitch, MaxPitch) VALUES ('S02AL012F', 10, 'AL', 7, 'Aluminium flat fin 0.12 mm', -40.0, 200.0, 0.05, 6.5, 15, 0, 1, 1, NULL, 0.12, 1250.0, 1.6, 4.0);

CREATE TABLE STOCK_TUBES_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    DefaultFrameStockCode TEXT,
    BareTubesBringBackFin TEXT,
    HETypeUsage INTEGER,
    OD REAL,
    ODAfterExpansion REAL,
    Thickness REAL,
    MaxLength REAL,
    MaxPressure REAL,
    Shortening REAL,
    ExtraLength REAL,
    NeedsBringBackFin INTEGER,
    SupportsBareTubes INTEGER,
    IsRifled INTEGER,
    IsCoil INTEGER
);
INSERT INTO STOCK_TUBES_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, DefaultFrameStockCode, BareTubesBringBackFin, HETypeUsage, OD, ODAfterExpansion, Thickness, MaxLength, MaxPressure, Shortening, ExtraLength, NeedsBringBackFin, SupportsBareTubes, IsRifled, IsCoil) VALUES ('S01CU9535', 5, 'CU', 7, 'Copper tube 9.52x0.35', -40.0, 200.0, 0.05, 9.0, 15, 0, 1, 1, 'S13MS0015', NULL, 2, 9.52, 9.92, 0.35, 6000.0, 45.0, 0.01, 10.0, 0, 0, 0, 0);

CREATE TABLE STOCK_PIPES_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    HETypeUsage INTEGER,
    ConvexClosureLength REAL,
    OD REAL,
    ODInch REAL,
    DN_PED REAL,
    Thickness REAL,
    MaxPressure REAL,
    Schedule TEXT
);
INSERT INTO STOCK_PIPES_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, HETypeUsage, ConvexClosureLength, OD, ODInch, DN_PED, Thickness, MaxPressure, Schedule) VALUES ('S22CU2210', 5, 'CU', 7, 'Copper header 22x1', -40.0, 200.0, 0.05, 16.0, 15, 0, 1, 1, 2, 20.0, 22.0, 0.875, 20.0, 1.0, 45.0, '');
INSERT INTO STOCK_PIPES_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, HETypeUsage, ConvexClosureLength, OD, ODInch, DN_PED, Thickness, MaxPressure, Schedule) VALUES ('S22CU2810', 5, 'CU', 7, 'Copper header 28x1', -40.0, 200.0, 0.05, 20.0, 15, 0, 1, 1, 2, 20.0, 28.0, 1.125, 25.0, 1.0, 45.0, '');
INSERT INTO STOCK_PIPES_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, HETypeUsage, ConvexClosureLength, OD, ODInch, DN_PED, Thickness, MaxPressure, Schedule) VALUES ('S22CU3510', 5, 'CU', 7, 'Copper header 35x1', -40.0, 200.0, 0.05, 25.0, 15, 0, 1, 1, 2, 20.0, 35.0, 1.375, 32.0, 1.0, 45.0, '');
INSERT INTO STOCK_PIPES_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, HETypeUsage, ConvexClosureLength, OD, ODInch, DN_PED, Thickness, MaxPressure, Schedule) VALUES ('S22CU4210', 5, 'CU', 7, 'Copper header 42x1.2', -40.0, 200.0, 0.05, 32.0, 15, 0, 1, 1, 2, 20.0, 42.0, 1.625, 40.0, 1.2, 45.0, '');
INSERT INTO STOCK_PIPES_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, HETypeUsage, ConvexClosureLength, OD, ODInch, DN_PED, Thickness, MaxPressure, Schedule) VALUES ('S22CU5410', 5, 'CU', 7, 'Copper header 54x1.5', -40.0, 200.0, 0.05, 45.0, 15, 0, 1, 1, 2, 20.0, 54.0, 2.125, 50.0, 1.5, 45.0, '');

CREATE TABLE STOCK_VENTS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    VentType INTEGER,
    OD REAL,
    HoleD REAL,
    Projection REAL
);

CREATE TABLE STOCK_LEGS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    OriginatingTubeStockCode TEXT,
    Weight REAL,
    Volume REAL,
    StraightSectionHeight REAL,
    OverallHeight REAL
);
INSERT INTO STOCK_LEGS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, OriginatingTubeStockCode, Weight, Volume, StraightSectionHeight, OverallHeight) VALUES ('S21CU9560', 5, 'CU', 7, 'Copper leg 60 mm', -40.0, 200.0, 0.05, 0.2, 15, 0, 1, 1, 'S01CU9535', 0.015, 3e-06, 40.0, 60.0);

CREATE TABLE STOCK_CAPILLAR_SOCKETS_VIEW (
    StockCode TEXT,
    MaterialType INTEGER,
    MOI TEXT,
    CompanyAvailability INTEGER,
    Description TEXT,
    MinTemp REAL,
    MaxTemp REAL,
    Waste REAL,
    Cost REAL,
    Usage INTEGER,
    IsCustom INTEGER,
    IsOnStock INTEGER,
    HasCertificateOfOrigin INTEGER,
    DeprecationDate TEXT,
    SupersededBy TEXT,
    OriginatingTubeStockCode TEXT,
    Weight REAL,
    Volume REAL,
    Height REAL
);
INSERT INTO STOCK_CAPILLAR_SOCKETS_VIEW (StockCode, MaterialType, MOI, CompanyAvailability, Description, MinTemp, MaxTemp, Waste, Cost, Usage, IsCustom, IsOnStock, HasCertificateOfOrigin, OriginatingTubeStockCode, Weight, Volume, Height) VALUES ('S03CU9530', 5, 'CU', 7, 'Copper capillary socket', -40.0, 200.0, 0.05, 0.2, 15, 0, 1, 1, 'S01CU9535', 0.01, 2e-06, 30.0);

CREATE TABLE ASM_JOINT_TYPES (
    WpsBps TEXT,
    FillerMetalStockCode TEXT,
    Description TEXT,
    Time REAL,
    Speed REAL,
    Cost REAL,
    TackWeldsTime REAL,
    ThicknessForRun REAL,
    MinTemp REAL,
    MaxTemp REAL,
    JointConfiguration INTEGER,
    JointType INTEGER,
    JointTechnology INTEGER
);
INSERT INTO ASM_JOINT_TYPES (WpsBps, FillerMetalStockCode, Description, Time, Speed, Cost, TackWeldsTime, ThicknessForRun, MinTemp, MaxTemp, JointConfiguration, JointType, JointTechnology) VALUES ('BPS-001', 'S25AG0015', 'Torch brazing copper to copper', 20.0, NULL, 0.5, 0.0, 1.0, -196.0, 200.0, 2, 2, 1);

CREATE TABLE BIZ_JOINTS_NORMS (
    WpsBps TEXT,
    WeldingNorm INTEGER,
    GoverningLaws INTEGER,
    MaxPedCategory INTEGER,
    DesignCode INTEGER
);
INSERT INTO BIZ_JOINTS_NORMS (WpsBps, WeldingNorm, GoverningLaws, MaxPedCategory, DesignCode) VALUES ('BPS-001', 0, 7, -1, 63);

CREATE TABLE ASM_GEOMETRY_TYPES (
    IdGeometry INTEGER,
    Usage INTEGER,
    Name TEXT,
    DefaultFinStockCode TEXT,
    DefaultTubeStockCode TEXT,
    SupportedFinShapes INTEGER,
    IsLinear INTEGER,
    TubeOD REAL,
    RowPitch REAL,
    TubePitch REAL,
    ConfettiODForFrame REAL,
    ConfettiODForFins REAL,
    StdHeadersHeight REAL,
    MinHeadersHeight REAL,
    StdHeadersHeightWeld REAL,
    MaxTempItems REAL,
    MinTempItems REAL,
    MaxPressItems REAL
);
INSERT INTO ASM_GEOMETRY_TYPES (IdGeometry, Usage, Name, DefaultFinStockCode, DefaultTubeStockCode, SupportedFinShapes, IsLinear, TubeOD, RowPitch, TubePitch, ConfettiODForFrame, ConfettiODForFins, StdHeadersHeight, MinHeadersHeight, StdHeadersHeightWeld, MaxTempItems, MinTempItems, MaxPressItems) VALUES (1, 15, 'P40 25x21.65', 'S02AL012', 'S01CU9535', 2, 0, 9.52, 21.65, 25.0, 10.5, 9.92, 60.0, 40.0, NULL, 200.0, -40.0, 45.0);
INSERT INTO ASM_GEOMETRY_TYPES (IdGeometry, Usage, Name, DefaultFinStockCode, DefaultTubeStockCode, SupportedFinShapes, IsLinear, TubeOD, RowPitch, TubePitch, ConfettiODForFrame, ConfettiODForFins, StdHeadersHeight, MinHeadersHeight, StdHeadersHeightWeld, MaxTempItems, MinTempItems, MaxPressItems) VALUES (-1, 15, 'Not set', 'S02AL012W', 'S01CU9535', 32, 0, 9.52, 21.65, 25.0, 10.5, 9.92, 60.0, 40.0, NULL, 200.0, -40.0, 45.0);
INSERT INTO ASM_GEOMETRY_TYPES (IdGeometry, Usage, Name, DefaultFinStockCode, DefaultTubeStockCode, SupportedFinShapes, IsLinear, TubeOD, RowPitch, TubePitch, ConfettiODForFrame, ConfettiODForFins, StdHeadersHeight, MinHeadersHeight, StdHeadersHeightWeld, MaxTempItems, MinTempItems, MaxPressItems) VALUES (7, 15, 'Smooth round 19', 'S02AL012W', 'S01CU9535', 32, 0, 9.52, 21.65, 25.0, 10.5, 9.92, 60.0, 40.0, NULL, 200.0, -40.0, 45.0);
INSERT INTO ASM_GEOMETRY_TYPES (IdGeometry, Usage, Name, DefaultFinStockCode, DefaultTubeStockCode, SupportedFinShapes, IsLinear, TubeOD, RowPitch, TubePitch, ConfettiODForFrame, ConfettiODForFins, StdHeadersHeight, MinHeadersHeight, StdHeadersHeightWeld, MaxTempItems, MinTempItems, MaxPressItems) VALUES (8, 15, 'Smooth round 38', 'S02AL012W', 'S01CU9535', 32, 0, 9.52, 21.65, 25.0, 10.5, 9.92, 60.0, 40.0, NULL, 200.0, -40.0, 45.0);
INSERT INTO ASM_GEOMETRY_TYPES (IdGeometry, Usage, Name, DefaultFinStockCode, DefaultTubeStockCode, SupportedFinShapes, IsLinear, TubeOD, RowPitch, TubePitch, ConfettiODForFrame, ConfettiODForFins, StdHeadersHeight, MinHeadersHeight, StdHeadersHeightWeld, MaxTempItems, MinTempItems, MaxPressItems) VALUES (9, 15, 'Smooth round 51', 'S02AL012W', 'S01CU9535', 32, 0, 9.52, 21.65, 25.0, 10.5, 9.92, 60.0, 40.0, NULL, 200.0, -40.0, 45.0);
INSERT INTO ASM_GEOMETRY_TYPES (IdGeometry, Usage, Name, DefaultFinStockCode, DefaultTubeStockCode, SupportedFinShapes, IsLinear, TubeOD, RowPitch, TubePitch, ConfettiODForFrame, ConfettiODForFins, StdHeadersHeight, MinHeadersHeight, StdHeadersHeightWeld, MaxTempItems, MinTempItems, MaxPressItems) VALUES (13, 15, 'R27 31.75x27.5', 'S02AL012F', 'S01CU9535', 1, 0, 9.52, 27.5, 31.75, 10.5, 9.92, 60.0, 40.0, NULL, 200.0, -40.0, 45.0);

CREATE TABLE PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (
    IdGeometry INTEGER,
    Usage INTEGER,
    FinPitch REAL,
    MaxVDIRows INTEGER
);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (1, 15, 2.1, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (-1, 15, 2.1, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (7, 15, 2.1, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (8, 15, 2.1, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (9, 15, 2.1, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (1, 15, 2.5, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (-1, 15, 2.5, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (7, 15, 2.5, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (8, 15, 2.5, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (9, 15, 2.5, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (1, 15, 3.0, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (-1, 15, 3.0, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (7, 15, 3.0, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (8, 15, 3.0, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (9, 15, 3.0, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (13, 15, 2.0, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (13, 15, 2.5, 8);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_FINPITCHES_VIEW (IdGeometry, Usage, FinPitch, MaxVDIRows) VALUES (13, 15, 3.0, 8);

CREATE TABLE PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW (
    IdGeometry INTEGER,
    Usage INTEGER,
    TubeStockCode TEXT,
    DefaultBend TEXT,
    DefaultLeg TEXT,
    DefaultCapillarSocket TEXT
);
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW (IdGeometry, Usage, TubeStockCode, DefaultBend, DefaultLeg, DefaultCapillarSocket) VALUES (1, 15, 'S01CU9535', 'S20CU9525', 'S21CU9560', 'S03CU9530');
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW (IdGeometry, Usage, TubeStockCode, DefaultBend, DefaultLeg, DefaultCapillarSocket) VALUES (-1, 15, 'S01CU9535', 'S20CU9525', 'S21CU9560', 'S03CU9530');
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW (IdGeometry, Usage, TubeStockCode, DefaultBend, DefaultLeg, DefaultCapillarSocket) VALUES (7, 15, 'S01CU9535', 'S20CU9525', 'S21CU9560', 'S03CU9530');
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW (IdGeometry, Usage, TubeStockCode, DefaultBend, DefaultLeg, DefaultCapillarSocket) VALUES (8, 15, 'S01CU9535', 'S20CU9525', 'S21CU9560', 'S03CU9530');
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW (IdGeometry, Usage, TubeStockCode, DefaultBend, DefaultLeg, DefaultCapillarSocket) VALUES (9, 15, 'S01CU9535', 'S20CU9525', 'S21CU9560', 'S03CU9530');
INSERT INTO PIVOT_COMPATIBILITY_GEOMETRY_TUBES_VIEW (IdGeometry, Usage, TubeStockCode, DefaultBend, DefaultLeg, DefaultCapillarSocket) VALUES (13, 15, 'S01CU9535', 'S20CU9532', 'S21CU9560', 'S03CU9530');

CREATE TABLE THERM_COEFF_FINS (
    IdGeometry INTEGER,
    RowsNum INTEGER,
    FinsPitch REAL,
    FinsShape INTEGER,
    Adry REAL,
    Bdry REAL,
    Cdry REAL,
    Ddry REAL,
    Awet REAL,
    Bwet REAL,
    Cwet REAL,
    Dwet REAL
);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 1, 2.1, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 1, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 1, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 1, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 1, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 1, 2.5, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 1, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 1, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 1, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 1, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 1, 3.0, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 1, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 1, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 1, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 1, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 2, 2.1, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 2, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 2, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 2, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 2, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 2, 2.5, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 2, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 2, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 2, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 2, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 2, 3.0, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 2, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 2, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 2, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 2, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 3, 2.1, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 3, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 3, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 3, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 3, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 3, 2.5, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 3, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 3, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 3, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 3, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 3, 3.0, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 3, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 3, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 3, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 3, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 4, 2.1, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 4, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 4, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 4, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 4, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 4, 2.5, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 4, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 4, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 4, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 4, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 4, 3.0, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 4, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 4, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 4, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 4, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 5, 2.1, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 5, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 5, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 5, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 5, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 5, 2.5, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 5, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 5, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 5, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 5, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 5, 3.0, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 5, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 5, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 5, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 5, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 6, 2.1, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 6, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 6, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 6, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 6, 2.1, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 6, 2.5, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 6, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 6, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 6, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 6, 2.5, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (1, 6, 3.0, 2, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (-1, 6, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (7, 6, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (8, 6, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (9, 6, 3.0, 32, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 1, 2.0, 1, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 1, 2.5, 1, 0.106, -0.275, 7.736, 1.627, 0.061, -0.13, 11.264, 1.733);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 1, 3.0, 1, 0.086, -0.25, 7.124, 1.613, 0.051, -0.115, 11.137, 1.701);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 2, 2.0, 1, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 2, 2.5, 1, 0.106, -0.275, 7.736, 1.627, 0.061, -0.13, 11.264, 1.733);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 2, 3.0, 1, 0.086, -0.25, 7.124, 1.613, 0.051, -0.115, 11.137, 1.701);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 3, 2.0, 1, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 3, 2.5, 1, 0.106, -0.275, 7.736, 1.627, 0.061, -0.13, 11.264, 1.733);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 3, 3.0, 1, 0.086, -0.25, 7.124, 1.613, 0.051, -0.115, 11.137, 1.701);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 4, 2.0, 1, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 4, 2.5, 1, 0.106, -0.275, 7.736, 1.627, 0.061, -0.13, 11.264, 1.733);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 4, 3.0, 1, 0.086, -0.25, 7.124, 1.613, 0.051, -0.115, 11.137, 1.701);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 5, 2.0, 1, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 5, 2.5, 1, 0.106, -0.275, 7.736, 1.627, 0.061, -0.13, 11.264, 1.733);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 5, 3.0, 1, 0.086, -0.25, 7.124, 1.613, 0.051, -0.115, 11.137, 1.701);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 6, 2.0, 1, 0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 6, 2.5, 1, 0.106, -0.275, 7.736, 1.627, 0.061, -0.13, 11.264, 1.733);
INSERT INTO THERM_COEFF_FINS (IdGeometry, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, Ddry, Awet, Bwet, Cwet, Dwet) VALUES (13, 6, 3.0, 1, 0.086, -0.25, 7.124, 1.613, 0.051, -0.115, 11.137, 1.701);

CREATE TABLE ASM_MACHINERIES (
    IdMachinery INTEGER,
    Sign TEXT,
    Description TEXT,
    CompanyAvailability INTEGER,
    PhaseType INTEGER,
    Cost REAL,
    ResidualValue REAL,
    Interest REAL,
    OperatingLife INTEGER,
    Power REAL,
    ElectricalCost REAL,
    YearlyMaintenanceCost REAL,
    OperatorsCount REAL,
    YearlyWorkDays INTEGER,
    DailyWorkHours INTEGER,
    SetupTime REAL,
    Efficiency REAL,
    Speed REAL,
    LaborHourlyRate REAL,
    LoadingTime REAL,
    UnloadingTime REAL,
    ConcurrentOperations INTEGER
);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (1, 'ACME Fin Press', 'Fin press P40', 7, 0, 500000.0, 50000.0, 0.03, 15, 30.0, 0.2, 10000.0, 1.0, 220, 16, 1800.0, 0.85, 250.0, 30.0, 60.0, 60.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (2, 'ACME Auto Tube Expander', 'Automatic tube expander', 7, 2, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (3, 'ACME Manual Tube Expander', 'Manual tube expander', 7, 1, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (4, 'ACME Hairpins Maker', 'Hairpins maker', 7, 3, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (5, 'ACME Hairpins Make&Cut', 'Hairpins maker and cutter', 7, 4, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (6, 'ACME Punching Machine', 'Metal sheet punching machine', 7, 5, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (7, 'ACME Technical Office', 'Technical office', 7, 6, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (8, 'ACME Quality Office', 'Quality office', 7, 7, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (9, 'ACME Administration Office', 'Administration office', 7, 8, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (10, 'ACME Back Office', 'Back office', 7, 9, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (11, 'ACME Handling', 'Handling', 7, 10, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (12, 'ACME Packing', 'Packing', 7, 11, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (13, 'ACME General Costs', 'General costs', 7, 12, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (14, 'ACME Metal sheets bending', 'Metal sheet bending press', 7, 13, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (15, 'ACME Metal sheets Shear ', 'Metal sheet shear', 7, 15, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (16, 'ACME Cores Assembly Desk', 'Cores assembly desk', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (17, 'ACME Labour only', 'Labour only', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (18, 'ACME Auto Tube Cutter', 'Automatic tube cutter', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (19, 'ACME Manual Tubes Cutter', 'Manual tube cutter', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (20, 'ACME Tubes Spot Facing', 'Tube spot facing', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (21, 'ACME Elimin Blades Saw', 'Drop eliminator blades saw', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (22, 'ACME Headers Drilling', 'Headers drilling', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (23, 'ACME Pipes Saw', 'Pipes saw', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (24, 'ACME Legs Maker', 'Legs maker', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (25, 'ACME Ends Closing Machine', 'Header ends closing machine', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (26, 'ACME Bubble Test', 'Bubble leak test', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);
INSERT INTO ASM_MACHINERIES (IdMachinery, Sign, Description, CompanyAvailability, PhaseType, Cost, ResidualValue, Interest, OperatingLife, Power, ElectricalCost, YearlyMaintenanceCost, OperatorsCount, YearlyWorkDays, DailyWorkHours, SetupTime, Efficiency, Speed, LaborHourlyRate, LoadingTime, UnloadingTime, ConcurrentOperations) VALUES (27, 'ACME Hydro Test', 'Hydraulic pressure test', 7, 25, 50000.0, 5000.0, 0.03, 10, 5.0, 0.2, 2000.0, 1.0, 220, 8, 300.0, 0.85, 100.0, 30.0, 30.0, 30.0, 1);

CREATE TABLE PIVOT_CAPABILITIES_FIN_PRESSES_VIEW (
    IdFinPress INTEGER,
    Usage INTEGER,
    IdGeometry INTEGER,
    FinStockCode TEXT,
    SupportedFinShapes INTEGER,
    RowsForHit INTEGER,
    IsDoubleProgression INTEGER,
    MinFinPitch REAL,
    MaxFinPitchWithCollar REAL,
    MaxFinPitchWithStellar REAL,
    IsElectricDefrostSupported INTEGER
);
INSERT INTO PIVOT_CAPABILITIES_FIN_PRESSES_VIEW (IdFinPress, Usage, IdGeometry, FinStockCode, SupportedFinShapes, RowsForHit, IsDoubleProgression, MinFinPitch, MaxFinPitchWithCollar, MaxFinPitchWithStellar, IsElectricDefrostSupported) VALUES (1, 15, 1, 'S02AL012', 2, 4, 0, 1.6, 3.2, 2.4, 1);
INSERT INTO PIVOT_CAPABILITIES_FIN_PRESSES_VIEW (IdFinPress, Usage, IdGeometry, FinStockCode, SupportedFinShapes, RowsForHit, IsDoubleProgression, MinFinPitch, MaxFinPitchWithCollar, MaxFinPitchWithStellar, IsElectricDefrostSupported) VALUES (1, 15, -1, 'S02AL012W', 32, 4, 0, 1.6, 3.2, 2.4, 1);
INSERT INTO PIVOT_CAPABILITIES_FIN_PRESSES_VIEW (IdFinPress, Usage, IdGeometry, FinStockCode, SupportedFinShapes, RowsForHit, IsDoubleProgression, MinFinPitch, MaxFinPitchWithCollar, MaxFinPitchWithStellar, IsElectricDefrostSupported) VALUES (1, 15, 7, 'S02AL012W', 32, 4, 0, 1.6, 3.2, 2.4, 1);
INSERT INTO PIVOT_CAPABILITIES_FIN_PRESSES_VIEW (IdFinPress, Usage, IdGeometry, FinStockCode, SupportedFinShapes, RowsForHit, IsDoubleProgression, MinFinPitch, MaxFinPitchWithCollar, MaxFinPitchWithStellar, IsElectricDefrostSupported) VALUES (1, 15, 8, 'S02AL012W', 32, 4, 0, 1.6, 3.2, 2.4, 1);
INSERT INTO PIVOT_CAPABILITIES_FIN_PRESSES_VIEW (IdFinPress, Usage, IdGeometry, FinStockCode, SupportedFinShapes, RowsForHit, IsDoubleProgression, MinFinPitch, MaxFinPitchWithCollar, MaxFinPitchWithStellar, IsElectricDefrostSupported) VALUES (1, 15, 9, 'S02AL012W', 32, 4, 0, 1.6, 3.2, 2.4, 1);
INSERT INTO PIVOT_CAPABILITIES_FIN_PRESSES_VIEW (IdFinPress, Usage, IdGeometry, FinStockCode, SupportedFinShapes, RowsForHit, IsDoubleProgression, MinFinPitch, MaxFinPitchWithCollar, MaxFinPitchWithStellar, IsElectricDefrostSupported) VALUES (1, 15, 13, 'S02AL012F', 1, 4, 0, 1.6, 3.2, 2.4, 1);

CREATE TABLE PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (
    IdTubeExpander INTEGER,
    Usage INTEGER,
    TubeMaterial INTEGER,
    IdGeometry INTEGER,
    ConcurrentTubesCount INTEGER,
    TubeThickness REAL,
    StartTime REAL,
    LamTime REAL,
    MinTubeLength REAL,
    MaxTubeLength REAL
);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (2, 15, 5, 1, 10, 0.35, 60.0, 0.01, 200.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (2, 15, 5, -1, 10, 0.35, 60.0, 0.01, 200.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (2, 15, 5, 7, 10, 0.35, 60.0, 0.01, 200.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (2, 15, 5, 8, 10, 0.35, 60.0, 0.01, 200.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (2, 15, 5, 9, 10, 0.35, 60.0, 0.01, 200.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (2, 15, 5, 13, 10, 0.35, 60.0, 0.01, 200.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (3, 15, 5, 1, 1, 0.35, 30.0, 0.02, 100.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (3, 15, 5, -1, 1, 0.35, 30.0, 0.02, 100.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (3, 15, 5, 7, 1, 0.35, 30.0, 0.02, 100.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (3, 15, 5, 8, 1, 0.35, 30.0, 0.02, 100.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (3, 15, 5, 9, 1, 0.35, 30.0, 0.02, 100.0, 6000.0);
INSERT INTO PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW (IdTubeExpander, Usage, TubeMaterial, IdGeometry, ConcurrentTubesCount, TubeThickness, StartTime, LamTime, MinTubeLength, MaxTubeLength) VALUES (3, 15, 5, 13, 1, 0.35, 30.0, 0.02, 100.0, 6000.0);

CREATE TABLE PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (
    IdHairpinMaker INTEGER,
    Usage INTEGER,
    IdGeometry INTEGER,
    TubeStockCode TEXT,
    GoverningLaws INTEGER,
    PedCategory INTEGER,
    MaxHairpinLength REAL,
    MaxTubeLength REAL,
    MaxFedLinesCount INTEGER,
    ConcurrentHairpinsCount INTEGER,
    NeedsHeatTreatment INTEGER,
    IsAutoCutting INTEGER,
    WorkingMode INTEGER
);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (4, 15, 1, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 0, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (4, 15, -1, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 0, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (4, 15, 7, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 0, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (4, 15, 8, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 0, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (4, 15, 9, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 0, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (4, 15, 13, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 0, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (5, 15, 1, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 1, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (5, 15, -1, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 1, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (5, 15, 7, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 1, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (5, 15, 8, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 1, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (5, 15, 9, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 1, 0);
INSERT INTO PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW (IdHairpinMaker, Usage, IdGeometry, TubeStockCode, GoverningLaws, PedCategory, MaxHairpinLength, MaxTubeLength, MaxFedLinesCount, ConcurrentHairpinsCount, NeedsHeatTreatment, IsAutoCutting, WorkingMode) VALUES (5, 15, 13, 'S01CU9535', 7, 4, 6000.0, 12000.0, 8, 4, 0, 1, 0);

CREATE TABLE PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW (
    IdPunchingMachine INTEGER,
    Usage INTEGER,
    MetalSheetMaterial INTEGER,
    IdGeometry INTEGER,
    MetalSheetThickness REAL,
    HolesPerHit INTEGER,
    HitTime REAL
);
INSERT INTO PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW (IdPunchingMachine, Usage, MetalSheetMaterial, IdGeometry, MetalSheetThickness, HolesPerHit, HitTime) VALUES (6, 15, 8, 1, 1.5, 4, 1.0);
INSERT INTO PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW (IdPunchingMachine, Usage, MetalSheetMaterial, IdGeometry, MetalSheetThickness, HolesPerHit, HitTime) VALUES (6, 15, 8, -1, 1.5, 4, 1.0);
INSERT INTO PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW (IdPunchingMachine, Usage, MetalSheetMaterial, IdGeometry, MetalSheetThickness, HolesPerHit, HitTime) VALUES (6, 15, 8, 7, 1.5, 4, 1.0);
INSERT INTO PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW (IdPunchingMachine, Usage, MetalSheetMaterial, IdGeometry, MetalSheetThickness, HolesPerHit, HitTime) VALUES (6, 15, 8, 8, 1.5, 4, 1.0);
INSERT INTO PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW (IdPunchingMachine, Usage, MetalSheetMaterial, IdGeometry, MetalSheetThickness, HolesPerHit, HitTime) VALUES (6, 15, 8, 9, 1.5, 4, 1.0);
INSERT INTO PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW (IdPunchingMachine, Usage, MetalSheetMaterial, IdGeometry, MetalSheetThickness, HolesPerHit, HitTime) VALUES (6, 15, 8, 13, 1.5, 4, 1.0);

