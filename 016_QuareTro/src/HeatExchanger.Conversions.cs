/*
 * Turns a heat exchanger's state into the two input objects handed to native calculation code, and
 * handles version bookkeeping and PED category filtering. ToHeatExchangerInputs copies settings
 * into a HeatExchangerInputs, taking header, gas circuit and connection-end data from the first
 * entry of each list. It then fills the tube-side thermodynamic values according to whether the
 * coil type is mono-phase or bi-phase. ToThermodynamicInputs builds a ThermoInputs instead:
 * lengths are divided by 1000, flow rates are turned into per-second values, fin coefficients are
 * looked up from the geometry, and enums are translated through local dictionaries. Equality and
 * hashing both use only Id, so two instances with the same Id count as the same exchanger in sets
 * and dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ELTERIA.Interop;
using AlvaNix;
using Renneren;

using static AlvaNix.TubeRules;
using static AlvaNix.FrameRules;
using static AlvaNix.HeatExchangerCode;
using static AlvaNix.GasCircuitRules;
using static AlvaNix.HeaderRules;
using static AlvaNix.CircuitRules;
using static AlvaNix.ConnectionEndsRules;
using static System.Math;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// Transform the heat exchanger to the equivalent object that can be transmitted to the native DLL
        /// </summary>
        /// <returns>The heat exchanger always in SI format</returns>
        public HeatExchangerInputs ToHeatExchangerInputs()
        {
            //use the first header as our main header in case of different entering an exit types
            HeaderData mainHeader = HeadersData.FirstOrDefault();
            // FirstOrDefault gives null when a list is empty, and every later read of these locals
            // uses ?. with a fallback, so a missing inlet or outlet header yields zero counts and
            // sizes rather than an exception.
            HeaderData inletHeader = InletsData.FirstOrDefault();
            HeaderData outletHeader = OutletsData.FirstOrDefault();
            GasCircuitData gasCircuitData = GasCircuitsData.FirstOrDefault();
            // Only the outlet header's connection end is read, and it feeds the connection-end
            // type, material and PN of the whole exchanger; with no outlet header the type falls
            // back to Reducer and PN to 0.
            StockConnectionEnd auxConnEnd = outletHeader?.ConnectionData.ConnectionEnd.Item;

            // Besides plain copies, a few fields are derived here. CircuitsCount is sent only for
            // rating or a manual count, otherwise 0. An auto fin pitch sends Metadata.MinFinPitch,
            // or 0 if that is null, instead of FinPitch. The horizontal tray support count is the
            // larger of supports and intermediate trays, and its material comes from the trays
            // only when they strictly outnumber supports: 3 trays and 2 supports send 3 with the
            // tray material, while 2 and 2 send 2 with the support material.
            HeatExchangerInputs heatExchangerInputs = new HeatExchangerInputs
            {
                Reference = this.Reference,
                Notes = this.Description,
                DeliveryDate = this.DeliveryDate ?? new DateTime(),
                BatchCount = this.BatchCount,
                GeometryType = this.Geometry.Code,
                HeatExchangerType = this.Type.Code,
                OperationalPurpose = this.Purpose,

                MinOperatingTemperature = this.OperatingConditions.MinTemp,
                MaxOperatingTemperature = this.OperatingConditions.MaxTemp,
                MaxOperatingPressure = this.OperatingConditions.MaxPressure,

                RowsCount = this.RowsCount,
                CircuitsCount = this.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Rating || this.IsManualCircuitsCount
                                ? this.CircuitsCount : 0, // zero means forced rating
                DimensioningType = this.DimensioningType,

                FinnedLength = this.FinnedLength,
                FinnedHeight = this.FinnedHeight,
                OverallLength = this.OverallLength,
                OverallHeight = this.OverallHeight,

                FinsMaterialType = this.FinsData.Fin?.MaterialType ?? default,
                FinsShape = this.FinsData.Fin?.Shape ?? default,
                FinsThickness = this.FinsData.Fin?.Thickness ?? 0,
                FinsPitch = this.FinsData.IsAutoFinsPitch ? Metadata.MinFinPitch ?? 0d : this.FinsData.FinPitch,
                IsAutoFinsPitch = this.FinsData.IsAutoFinsPitch,

                TubesMaterialType = this.TubesData.Tube.MaterialType,
                TubesThickness = this.TubesData.Tube.Thickness,
                HasBareTubes = this.FinsData.HasBareTubes,

                FrameMaterialType = this.FrameData.Plates.MaterialType,
                IsFrameAutoDepth = this.FrameData.IsFrameAutoDepth,
                IsFrameAutoThickness = this.FrameData.IsFrameAutoThickness,
                IsDuctExecution = this.FrameData.IsDuctExecution,
                FrameThickness = this.FrameData.Plates.Thickness,
                FrameDepth = this.OverallDepth,
                TopFolderLength = this.FrameData.TopFolderLength,
                BottomFolderLength = this.FrameData.BottomFolderLength,

                IsManualHeadersSelection = this.IsManualHeadersSelection,
                HeadersMaterialType = mainHeader?.Header.MaterialType ?? default,

                InletsCount = this.InletsCount,
                InletsConnectionsCount = inletHeader?.ConnectionData.Count ?? 0,
                InletsOD = inletHeader?.Header.OD ?? 0,
                InletsThickness = inletHeader?.Header.Thickness ?? 0,

                OutletsCount = this.OutletsCount,
                OutletsConnectionsCount = outletHeader?.ConnectionData.Count ?? 0,
                OutletsOD = outletHeader?.Header.OD ?? 0,
                OutletsThickness = outletHeader?.Header.Thickness ?? 0,

                IsManualGasCircuitsCount = this.IsManualGasCircuitsCount,
                GasCircuitsCount = this.GasCircuitsCount,
                StackedSections = this.StackedSectionsCount,
                CapillarsOD = gasCircuitData?.Capillar?.OD ?? 0,
                CapillarsLength = gasCircuitData?.CapillarsLength ?? 0,
                CapillarsThickness = gasCircuitData?.Capillar?.Thickness ?? 0,

                UseDefaultConnectionEnd = false,
                ConnectionEndType = auxConnEnd?.Type ?? ConnectionEndType.Reducer,
                ConnectionEndMaterialType = auxConnEnd?.MaterialType ?? default,
                FlangesPN = auxConnEnd?.PN ?? 0,
                CounterFlangeType = outletHeader?.ConnectionData.CounterFlange?.Type ?? ConnectionEndType.Reducer,

                WorkingPositionType = this.WorkingPosition.Type,
                HeadersOrientation = this.WorkingPosition.HeadersOrientation,
                IsCounterFlow = this.WorkingPosition.IsCounterflow,
                IsTopInlet = this.WorkingPosition.IsTopInlet,

                IsAutoHorizontalTraySupportsCount = FrameData.IsHorizontalTraySupportAutoCount,
                IsAutoVerticalSupportsCount = FrameData.IsVerticalSupportsAutoCount,
                HorizontalTraySupportsCount = Max(FrameData.HorizontalSupportsCount, FrameData.IntermediateTraysCount),
                VerticalSupportsCount = FrameData.VerticalSupportsCount,
                HorizontalTraySupportsMaterialType = FrameData.IntermediateTraysCount > FrameData.HorizontalSupportsCount ?
                                                     FrameData.IntermediateTray?.MaterialType ?? default : FrameData.HorizontalSupport?.MaterialType ?? default,
                VerticalSupportsMaterialType = FrameData.VerticalSupport?.MaterialType ?? default,
                DripTrayType = FrameData.DripTrayType,
                DripTrayMaterialType = FrameData.DripTray?.MaterialType ?? default,

                DropEliminatorType = this.DropEliminatorData.Type,
                DropEliminatorFrameMaterialType = this.DropEliminatorData.DropEliminator?.MaterialType ?? default,
                DropEliminatorBladesMaterialType = this.DropEliminatorData.DropEliminator?.Comb?.MaterialType ?? default,

                CoverBoxType = FrameData.CoverBoxType,
                CoverBoxMaterialType = FrameData.CoverBox?.MaterialType ?? default,
                HasInletSideCoverPlate = FrameData.HasInletSideCoverPlate,
                HasOutletSideCoverPlate = FrameData.HasOutletSideCoverPlate,

                PolymericCoatingType = this.PolymericCoating.Code,
                MetallicCoatingType = this.MetallicCoating.Code,

                PicklingType = this.PicklingType,

                IsAdvancedMode = this.ThermodynamicData.IsAdvancedMode,
                NeedsHighEffCircuitation = this.CircuitData.IsHighEfficiencyCircuitation,
                CirculationsCount = this.ThermodynamicData.TubesSide.CirculationsCount,
                ExternalFluidCode = this.ThermodynamicData.FinsSide.Fluid.Id,
                InternalFluidCode = this.ThermodynamicData.TubesSide.Fluid.Id,

                FinsVolumTempCondition = this.ThermodynamicData.FinsSide.VolumTempCondition,
                FinsDryAirFlowRateUnit = this.ThermodynamicData.FinsSide.DryAirFlowRateUnit,
                FinsCalcGoal = this.ThermodynamicData.FinsSide.CalcGoal,
                FinsCapacityTolerance = this.ThermodynamicData.FinsSide.CapacityTolerance,
                FinsTemperatureTolerance = this.ThermodynamicData.FinsSide.TemperatureTolerance,

                TubesFirstInputType = this.ThermodynamicData.TubesSide.FirstInputType,
                TubesSecondInputType = this.ThermodynamicData.TubesSide.SecondInputType,
                TubesGlycolPercType = this.ThermodynamicData.TubesSide.GlycolPercType,
                TubesFlowRateUnit = this.ThermodynamicData.TubesSide.FlowRateInputUoM,

                FinsWorkPressureUnit = this.ThermodynamicData.FinsSide.WorkPressureUnit,
                FinsInletHumidityType = this.ThermodynamicData.FinsSide.InletHumidityType,
                FinsCapacityUnit = this.ThermodynamicData.FinsSide.CapacityUnit,

                FinsInletTemp = this.ThermodynamicData.FinsSide.InletTemp,
                FinsInletHumidity = this.ThermodynamicData.FinsSide.InletHumidity,
                FinsWorkPressure = this.ThermodynamicData.FinsSide.WorkPressureInput,
                FinsDryAirFlowRate = this.ThermodynamicData.FinsSide.MassDryFlowRateToUoM(this.ThermodynamicData.FinsSide.DryAirFlowRate, this.ThermodynamicData.FinsSide.DryAirFlowRateUnit, FinnedLength, FinnedHeight),
                FinsSafetyOnSurface = this.ThermodynamicData.FinsSide.SafetyOnSurface,
                FinsSafetyOnCapacity = this.ThermodynamicData.FinsSide.SafetyOnCapacity,
                FinsFouling = this.ThermodynamicData.FinsSide.Fouling,
                FinsOutletTemp = this.ThermodynamicData.FinsSide.OutletTempDesign,
                FinsCapacity = this.ThermodynamicData.FinsSide.CapacityDesign,
            };
            // A mono-phase coil is described by two tube-side inputs whose meaning comes from
            // FirstInputType and SecondInputType. Each value lands in the field matching its type.
            // For example, InletTemp plus FlowRate sets TubesInletTemp and TubesFlowRate and
            // leaves TubesOutletTemp at its default.
            if (this.Type.IsMonoPhaseCoil)
            {
                switch (this.ThermodynamicData.TubesSide.FirstInputType)
                {
                    case InputType.InletTemp:
                        heatExchangerInputs.TubesInletTemp = this.ThermodynamicData.TubesSide.FirstInput;
                        break;
                    case InputType.OutletTemp:
                        heatExchangerInputs.TubesOutletTemp = this.ThermodynamicData.TubesSide.FirstInput;
                        break;
                    case InputType.FlowRate:
                        heatExchangerInputs.TubesFlowRate = this.ThermodynamicData.TubesSide.FirstInput;
                        break;
                    default:
                        // Any type other than inlet temperature, outlet temperature or flow rate
                        // is rejected for a mono-phase coil, so the whole conversion fails instead
                        // of sending half-filled tube data.
                        throw new ArgumentException();
                }
                // Runs after the first switch, so if both inputs share a type the second value
                // overwrites the first in the same field.
                switch (this.ThermodynamicData.TubesSide.SecondInputType)
                {
                    case InputType.InletTemp:
                        heatExchangerInputs.TubesInletTemp = this.ThermodynamicData.TubesSide.SecondInput;
                        break;
                    case InputType.OutletTemp:
                        heatExchangerInputs.TubesOutletTemp = this.ThermodynamicData.TubesSide.SecondInput;
                        break;
                    case InputType.FlowRate:
                        heatExchangerInputs.TubesFlowRate = this.ThermodynamicData.TubesSide.SecondInput;
                        break;
                    default:
                        throw new ArgumentException();
                }
            }
            else if (this.Type.IsBiPhaseCoil)
            {
                // For a bi-phase coil only FirstInputType matters, and it chooses whether
                // saturation is given as temperatures or as pressures. The condensing value is
                // always sent. The evaporating value is sent only for the Evaporator group and is
                // 0 for every other group.
                switch (this.ThermodynamicData.TubesSide.FirstInputType)
                {
                    case InputType.EvapCondTemp:
                        heatExchangerInputs.TubesCondensingTemperature = this.ThermodynamicData.TubesSide.CondensingTemperature;
                        heatExchangerInputs.TubesEvaporatingTemperature = this.Type.Group == HeatExchangerGroup.Evaporator ? this.ThermodynamicData.TubesSide.EvaporatingTemperature : 0;
                        break;
                    case InputType.EvapCondPress:
                        heatExchangerInputs.TubesCondensingPressure = this.ThermodynamicData.TubesSide.CondensingPressure;
                        heatExchangerInputs.TubesEvaporatingPressure = this.Type.Group == HeatExchangerGroup.Evaporator ? this.ThermodynamicData.TubesSide.EvaporatingPressure : 0;
                        break;
                    default:
                        // The pair of fields not chosen by the switch, pressures or temperatures,
                        // keeps its default value in the inputs object.
                        throw new ArgumentException();
                }
                // Subcooling and superheating are written here for bi-phase coils and again below
                // for every coil type, with the same source values.
                heatExchangerInputs.TubesSubcooling = this.ThermodynamicData.TubesSide.Subcooling;
                heatExchangerInputs.TubesSuperheating = this.ThermodynamicData.TubesSide.Superheating;
            }

            // These four tube-side values are copied whatever the coil type.
            heatExchangerInputs.TubesPressure = this.ThermodynamicData.TubesSide.PressureAtFluidInlet;
            heatExchangerInputs.TubesMaxPressureDrop = this.ThermodynamicData.TubesSide.MaxPressureDrop;
            heatExchangerInputs.TubesFouling = this.ThermodynamicData.TubesSide.Fouling;
            heatExchangerInputs.TubesMixtureConcentration = this.ThermodynamicData.TubesSide.MixtureConcentration;
            // A coil that is not bi-phase gets all four condensing and evaporating values copied
            // raw, with no Evaporator check. A bi-phase coil gets only the pair chosen by the
            // switch above.
            if (!this.Type.IsBiPhaseCoil)
            {
                heatExchangerInputs.TubesCondensingPressure = this.ThermodynamicData.TubesSide.CondensingPressure;
                heatExchangerInputs.TubesCondensingTemperature = this.ThermodynamicData.TubesSide.CondensingTemperature;
                heatExchangerInputs.TubesEvaporatingPressure = this.ThermodynamicData.TubesSide.EvaporatingPressure;
                heatExchangerInputs.TubesEvaporatingTemperature = this.ThermodynamicData.TubesSide.EvaporatingTemperature;
            }
            heatExchangerInputs.TubesSubcooling = this.ThermodynamicData.TubesSide.Subcooling;
            heatExchangerInputs.TubesSuperheating = this.ThermodynamicData.TubesSide.Superheating;
            // User-defined fluid properties are always copied, even when the tube-side fluid is
            // not the user-defined one.
            heatExchangerInputs.UserDefinedFluidSign = this.ThermodynamicData.TubesSide.UserDefinedFluidProperties.Sign;
            heatExchangerInputs.UserDefinedReferenceTemperature = this.ThermodynamicData.TubesSide.UserDefinedFluidProperties.ReferenceTemperature;
            heatExchangerInputs.UserDefinedDensity = this.ThermodynamicData.TubesSide.UserDefinedFluidProperties.Density;
            heatExchangerInputs.UserDefinedDynamicViscosity = this.ThermodynamicData.TubesSide.UserDefinedFluidProperties.DynamicViscosity;
            heatExchangerInputs.UserDefinedSpecificHeat = this.ThermodynamicData.TubesSide.UserDefinedFluidProperties.SpecificHeat;
            heatExchangerInputs.UserDefinedThermalConductivity = this.ThermodynamicData.TubesSide.UserDefinedFluidProperties.ThermalConductivity;

            // Only Custom and RevMode working points go to the native side, each converted by its
            // own ToWorkingPointInputs. With no such points the result is an empty array, not
            // null.
            heatExchangerInputs.WorkingPoints = this.AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.Custom
                                                   || v.Type == WorkingPointType.RevMode).Select(v => v.ToWorkingPointInputs()).ToArray();

            return heatExchangerInputs;
        }

        /// <summary>
        /// Transform the heat exchanger to the equivalent object that can be transmitted to the native DLL (old version)
        /// </summary>
        /// <returns></returns>
        public ThermoInputs ToThermodynamicInputs()
        {
            //Fluid types availables
            var finsFluidTypes = new Dictionary<FinsShapes, FinsShape>
            {
                { FinsShapes.WAVE,          FinsShape.Corrugated},
                { FinsShapes.Sinusoidal,    FinsShape.Corrugated},
                { FinsShapes.CURVED,        FinsShape.Crimped},
                { FinsShapes.Parallel,      FinsShape.Corrugated}, //flat: fictitious, don't exist
                { FinsShapes.InterlockedWavy, FinsShape.Grilled},
                { FinsShapes.LOUVERED,      FinsShape.Louvered},
            };

            // Indexed at the internal-fluid assignment below; a tube-side fluid id missing from
            // this table makes that lookup throw KeyNotFoundException and aborts the conversion.
            var internalFluidTypes = new Dictionary<InternalVectorCode, InternalFluidType>
            {
                { InternalVectorCode.Water, InternalFluidType.Water },
                { InternalVectorCode.Glycol, InternalFluidType.Glycol },
                { InternalVectorCode.PropilGlycol, InternalFluidType.PropilGlycol },
                { InternalVectorCode.Therminol54, InternalFluidType.Therminol54 },
                { InternalVectorCode.Therminol66, InternalFluidType.Therminol66 },
                { InternalVectorCode.TherminolD12, InternalFluidType.TherminolD12 },
                { InternalVectorCode.R407F, InternalFluidType.R407F },
                { InternalVectorCode.Ammonia, InternalFluidType.Ammonia },
                { InternalVectorCode.R32, InternalFluidType.R32 },
                { InternalVectorCode.R134A, InternalFluidType.R134A },
                { InternalVectorCode.R290, InternalFluidType.R290 },
                { InternalVectorCode.R404A, InternalFluidType.R404A },
                { InternalVectorCode.R407C, InternalFluidType.R407C },
                { InternalVectorCode.R410A, InternalFluidType.R410A },
                { InternalVectorCode.R448A, InternalFluidType.R448A },
                { InternalVectorCode.R449A, InternalFluidType.R449A },
                { InternalVectorCode.R450A, InternalFluidType.R450A },
                { InternalVectorCode.R452A, InternalFluidType.R452A },
                { InternalVectorCode.R507, InternalFluidType.R507 },
                { InternalVectorCode.R513A, InternalFluidType.R513A },
                { InternalVectorCode.R600A, InternalFluidType.R600A },
                { InternalVectorCode.R744, InternalFluidType.R744 },
                { InternalVectorCode.R1233ZD, InternalFluidType.R1233ZD },
                { InternalVectorCode.R1234YF, InternalFluidType.R1234YF },
                { InternalVectorCode.R1234ZEe, InternalFluidType.R1234ZEe },
                { InternalVectorCode.R1234ZEz, InternalFluidType.R1234ZEz },
                { InternalVectorCode.R1270, InternalFluidType.R1270 },
                { InternalVectorCode.R1336MZZ, InternalFluidType.R1336MZZ },
                { InternalVectorCode.R134A_R290_75_25_ByMass, InternalFluidType.R134A_R290_75_25_ByMass },
                { InternalVectorCode.R410A_R290_96_4_ByMass, InternalFluidType.R410A_R290_96_4_ByMass },
                { InternalVectorCode.DimethylEther, InternalFluidType.DimethylEther },
                { InternalVectorCode.FC72, InternalFluidType.FC72 },
                { InternalVectorCode.Butane, InternalFluidType.Butane },
                { InternalVectorCode.Pentane, InternalFluidType.Pentane },
                { InternalVectorCode.R32_R134A_25_75_ByMass, InternalFluidType.R32_R134A_25_75_ByMass },
                { InternalVectorCode.R32_R134A_50_50_ByMass, InternalFluidType.R32_R134A_50_50_ByMass },
                { InternalVectorCode.R32_R134A_60_40_ByMass, InternalFluidType.R32_R134A_60_40_ByMass },
                { InternalVectorCode.UserDefined, InternalFluidType.UserDefined },
            };

            // Several ids share one native type: PG23 and PG40 both become DryAir and PG50 becomes
            // Glycol. As with the other tables, an id not listed throws when looked up.
            var ambientFluidTypes = new Dictionary<ExternalVectorCode, ExternalFluidType>
            {
                { ExternalVectorCode.DryAir, ExternalFluidType.DryAir },
                { ExternalVectorCode.HumidAir, ExternalFluidType.HumidAir },
                { ExternalVectorCode.PG23, ExternalFluidType.DryAir },
                { ExternalVectorCode.PG50, ExternalFluidType.Glycol },
                { ExternalVectorCode.PG40, ExternalFluidType.DryAir },
            };

            // Every length read from the exchanger or its geometry is divided by 1000 here and
            // below, so a tube pitch of 25 becomes 0.025. Counts and flags pass through unchanged.
            var thermoInputs = new ThermoInputs
            {
                Configuration = this.Geometry.IsLinear ? TubesArrangement.Linear : TubesArrangement.Staggered,
                FlowDirection = this.WorkingPosition.IsCounterflow ? FlowDirectionType.Counterflow : FlowDirectionType.Cocurrent,
                TubesPerRowCount = this.TubesPerRowCount,
                FinnedLength = this.FinnedLength / 1000,
                TubesPitch = this.Geometry.TubePitch / 1000,
                RowsCount = this.RowsCount,
                RowsPitch = this.Geometry.RowPitch / 1000,
                SafetyOnsurface = this.ThermodynamicData.FinsSide.SafetyOnSurface,
                IsAdvancedMode = this.ThermodynamicData.IsAdvancedMode,
                Circuit = this.CircuitData.Circuit,
                IsHighEfficiencyCircuit = this.CircuitData.IsHighEfficiencyCircuitation,
            };

            // The tube material group defaults to Copper when no tube is set, so the limit can
            // still be computed. The result then limits the circuit combinations computed next.
            var maxConnectionsPerRow = GetMaximumFedLines(this.TubesData.Tube?.MaterialGroup ?? MaterialGroupType.Copper,
                this.Type.Code == HeatExchangerCode.TubeSheetExchanger, this.WorkingPosition.HasOppositeHeaders);
            var maxVelocity = double.PositiveInfinity; //We assume that the user know what he does.
            // HasOppositeHeaders is passed negated, so the rule receives true when headers are on
            // the same side. The infinite velocity limit is passed as is, and ToArray fixes the
            // combinations into the inputs.
            thermoInputs.PossibleCircs = GetAllowableCircuitsCombinations(this.RowsCount, this.TubesPerRowCount, maxConnectionsPerRow, this.FinnedLength,
                maxVelocity, !this.WorkingPosition.HasOppositeHeaders, this.Type.IsBiPhaseCoil).ToArray();

            thermoInputs.InletsCount = this.InletsCount;
            thermoInputs.OutletsCount = this.OutletsCount;
            // A collar is reported only for finned tubes whose geometry supports some collar type
            // for the chosen fin and pitch; bare tubes always report no collar.
            thermoInputs.HasCollar = !this.FinsData.HasBareTubes && this.Geometry.GetSupportedCollarTypes(this.FinsData.Fin, this.FinsData.FinPitch) != FinCollarTypes.None;
            thermoInputs.IsBareTubes = this.FinsData.HasBareTubes;

            //fins
            if ((!this.FinsData.HasBareTubes))
            {
                // A non-null FinsCoeffsCalibration takes precedence over the geometry table.
                // Otherwise the table row must match the fin shape, the fin pitch and the row
                // count capped at 6, so an 8-row coil uses the 6-row coefficients and a 4-row coil
                // its own. First throws if no row matches.
                var finsCoeff = FinsCoeffsCalibration != null ? FinsCoeffsCalibration : this.Geometry.FinsCoefficients
                 .First(fc => fc.RowsNum == Min(6, RowsCount) && fc.FinsShape == this.FinsData.Fin.Shape && fc.FinsPitch == this.FinsData.FinPitch);
                // The eight dry and wet coefficients are copied one to one from the chosen entry.
                // For bare tubes this whole block is skipped and they keep their defaults.
                thermoInputs.ADry = finsCoeff.Adry;
                thermoInputs.BDry = finsCoeff.Bdry;
                thermoInputs.CDry = finsCoeff.Cdry;
                thermoInputs.DDry = finsCoeff.Ddry;
                thermoInputs.AWet = finsCoeff.Awet;
                thermoInputs.BWet = finsCoeff.Bwet;
                thermoInputs.CWet = finsCoeff.Cwet;
                thermoInputs.DWet = finsCoeff.Dwet;
                thermoInputs.FinThickness = this.FinsData.Fin.Thickness / 1000;
                thermoInputs.FinPitch = this.FinsData.FinPitch / 1000;
                thermoInputs.FinConductivity = this.FinsData.Fin.Material.Conductivity;
                // Shapes are mapped to the few native fin shapes by the local table; a shape not
                // in the table throws here.
                thermoInputs.FinsShape = finsFluidTypes[this.FinsData.Fin.Shape];
                thermoInputs.JFactorMethod = JFactorMethod.Model;
            }

            //tubes
            thermoInputs.TubeOD = (this.FinsData.HasBareTubes ? this.TubesData.Tube.OD : this.TubesData.Tube.ODAfterExpansion) / 1000;
            // Tube thickness is scaled like the other lengths, while conductivity comes from the
            // tube material as is. Rugosity is a fixed constant rather than a tube property, and
            // the same constant is used for bends, legs and headers below.
            thermoInputs.TubeThickness = this.TubesData.Tube.Thickness / 1000;
            thermoInputs.TubeConductivity = this.TubesData.Tube.Material.Conductivity;
            thermoInputs.TubeRugosity = 0.0015;

            // Bend and leg thickness are read from the first entry of the geometry's default
            // tables, so an empty table makes First throw.
            thermoInputs.BendThickness = this.Geometry.DefaultBends.Values.First().Thickness / 1000;
            thermoInputs.BendRugosity = 0.0015;

            thermoInputs.LegThickness = this.Geometry.DefaultLegs.Values.First().Thickness / 1000;
            thermoInputs.LegRugosity = 0.0015;

            //inlet headers
            if (InletsCount > 0)
            {
                // Requires InletsData to hold at least one entry whenever InletsCount is positive,
                // since First throws on an empty list. Geometry comes from the first header only.
                thermoInputs.InletHeaderOD = InletsData.First().Header.OD / 1000;
                thermoInputs.InletHeaderThickness = InletsData.First().Header.Thickness / 1000;
                thermoInputs.InletHeaderConductivity = InletsData.First().Header.Material.Conductivity;
                thermoInputs.InletHeaderRugosity = 0.0015;
                thermoInputs.InletConnectionLength = this.QuoteM / 1000;
                // Unlike the geometry, the connection count is summed over all inlet headers: two
                // headers with 3 and 4 connections give 7.
                thermoInputs.InletsConnCount = InletsData.Sum(h => h.ConnectionData.Count);
            }

            //outlet headers
            if (OutletsCount > 0)
            {
                // Same rule as for inlets: OutletsData must not be empty when OutletsCount is
                // positive.
                thermoInputs.OutletHeaderOD = OutletsData.First().Header.OD / 1000;
                thermoInputs.OutletHeaderThickness = OutletsData.First().Header.Thickness / 1000;
                thermoInputs.OutletHeaderConductivity = OutletsData.First().Header.Material.Conductivity;
                thermoInputs.OutletHeaderRugosity = 0.0015;
                thermoInputs.OutletConnectionLength = this.QuoteM / 1000;
                thermoInputs.OutletsConnCount = OutletsData.Sum(h => h.ConnectionData.Count);
            }

            //capillars
            if (GasCircuitsData.Count() > 0)
            {
                // The Count() check ensures FirstOrDefault returns an entry. Its capillars are
                // filtered by norms, operating conditions and tube material, and each allowed one
                // is reduced to an (OD, Thickness) pair.
                thermoInputs.CapillarsInfo = GasCircuitsData
                    .FirstOrDefault()
                    .FilterCapillars(this.NormsData, this.OperatingConditions, this.TubesData.Tube.Material)
                    .Select(v => (v.Item.OD, v.Item.Thickness)).ToArray();

                // The minimum capillar length depends on the first gas circuit's capillar OD, the
                // finned height and the number of stacked sections.
                thermoInputs.MinCapillarsLength = AlvaNix.GasCircuitRules.GetCapillarsLength(GasCircuitsData.FirstOrDefault().Capillar.OD, FinnedHeight, StackedSectionsCount);
            }

            //External fluid
            thermoInputs.ExternalFluid = ambientFluidTypes[this.ThermodynamicData.FinsSide.Fluid.Id];
            // Pressure is multiplied by 1000 and the hourly dry air flow is divided by
            // Utils.HOUR_TO_SECOND, so the native side receives per-second mass flow.
            thermoInputs.ExternalInletPressure = this.ThermodynamicData.FinsSide.WorkPressure * 1000;
            thermoInputs.ExternalInletTemperature = this.ThermodynamicData.FinsSide.InletTemp;
            // The humidity ratio XIn is sent, not the inlet humidity value and type that
            // ToHeatExchangerInputs uses.
            thermoInputs.ExternalInletHumidityRatio = this.ThermodynamicData.FinsSide.XIn;
            thermoInputs.ExternalDryMassFlowrate = this.ThermodynamicData.FinsSide.DryAirFlowRate / Utils.HOUR_TO_SECOND;
            thermoInputs.ExternalFoulingFactor = this.ThermodynamicData.FinsSide.Fouling;

            //Internal fluid
            thermoInputs.InternalFluid = internalFluidTypes[this.ThermodynamicData.TubesSide.Fluid.Id];
            // The fluid fraction is taken by volume while the glycol ratio below is taken by mass,
            // so both forms of the same concentration are sent.
            thermoInputs.InternalFluidFraction = this.ThermodynamicData.TubesSide.MixtureConcentrationByVol;
            thermoInputs.InternalUserDefFluidProp = new UserDefinedFluidProperties(this.ThermodynamicData.TubesSide.UserDefinedFluidProperties);
            // Unlike ToHeatExchangerInputs, which sends PressureAtFluidInlet, this path ignores
            // the tube-side inlet pressure entirely.
            thermoInputs.InternalInletPressure = 500000; //assume inlet pressure constant at 5 bar, the pressure drop may be too important to have an accurate results
            thermoInputs.InternalInletTemperature = this.ThermodynamicData.TubesSide.InletTemp;
            // The tube-side mass flow rate is turned into a per-second value with the same hourly
            // divisor as the air side.
            thermoInputs.InternalMassFlowrate = this.ThermodynamicData.TubesSide.MassFlowRate / Utils.HOUR_TO_SECOND;
            thermoInputs.InternalGlycolRatio = this.ThermodynamicData.TubesSide.MixtureConcentrationByMass;
            // Condensing and evaporating pressures are multiplied by Utils.BAR_TO_PA. They are
            // sent for every coil type, without the coil-type checks used in
            // ToHeatExchangerInputs.
            thermoInputs.InternalCondensingPressure = this.ThermodynamicData.TubesSide.CondensingPressure * Utils.BAR_TO_PA;
            thermoInputs.InternalEvaporatingPressure = this.ThermodynamicData.TubesSide.EvaporatingPressure * Utils.BAR_TO_PA;
            thermoInputs.InternalSubcooling = this.ThermodynamicData.TubesSide.Subcooling;
            thermoInputs.InternalSuperHeating = this.ThermodynamicData.TubesSide.Superheating;
            thermoInputs.InternalFoulingFactor = this.ThermodynamicData.TubesSide.Fouling;
            return thermoInputs;
        }

        /// <summary>
        /// Outputs are built by the HeatExchangerOutputs constructor from the whole exchanger, not
        /// from a copied subset.
        /// </summary>
        public HeatExchangerOutputs ToHeatExchangerOutputs() => new HeatExchangerOutputs(this);

        /// <inheritdoc/>
        public override string ToString() => this.Sign;

        /// <inheritdoc/>
        public override int GetHashCode() => this.Id.GetHashCode();

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is HeatExchanger he && this.Id == he.Id;

        /// <summary>
        /// Makes the exchanger a fresh revision rooted at its current Id. Each optional flag
        /// chooses between keeping a value and resetting it: the order line to 0, the creator to
        /// the current user, the delivery date to the project default, and the status to None. The
        /// creation date is always reset to now.
        /// </summary>
        public void ResetVersion(int newVersion = 0, bool keepOrderLineId = false, bool resetCreator = false,
                                    bool resetDeliveryDate = false, bool resetProjectStatus = false)
        {
            this.FirstVersionId = this.Id;
            this.VersionNumber = newVersion;
            this.MaxVersionNumber = Math.Max(newVersion, this.VersionNumber);
            this.OrderLineId = keepOrderLineId ? this.OrderLineId : 0;
            this.CreationDate = DateTime.UtcNow;
            // NewRevision marks the object as changed until UpdateStatusOnSave sets it back to
            // NotDirty.
            this.DirtyStatus = DirtyStatus.NewRevision;
            this.Creator = resetCreator ? Project.CurrentUser.ToString() : this.Creator;
            this.DeliveryDate = resetDeliveryDate ? Project.DefaultDeliveryDate : this.deliveryDate;
            this.Status = resetProjectStatus ? ProjectStatus.None : this.Status;
        }

        /// <summary>
        /// Called on save: the number from GetNewVersionNumber becomes both the current and the
        /// maximum version, and the dirty mark is cleared.
        /// </summary>
        internal void UpdateStatusOnSave()
        {
            VersionNumber = GetNewVersionNumber();
            MaxVersionNumber = VersionNumber;
            DirtyStatus = DirtyStatus.NotDirty;
        }

        /// <summary>
        /// Starts from every PedCategory value and hands the optional governing laws, design code
        /// and exchanger type to the FilterBy extension. A null argument is passed on as is.
        /// </summary>
        public IEnumerable<PedCategory> FilterPedCategories(GoverningLaws? governingLaws = null,
                                                            DesignCode? designCode = null,
                                                            HeatExchangerType heType = null)
        {
            return ((PedCategory[])Enum.GetValues(typeof(PedCategory)))
                .FilterBy(governingLaws, designCode, heType);
        }
    }
}
