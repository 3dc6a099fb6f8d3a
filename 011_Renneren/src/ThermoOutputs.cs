/*
 * Gathers the results of one coil calculation and derives the dependent outlet values from those
 * the solver sets. The Set methods write related groups together: the external outlet state, one
 * single-phase internal end with its mean specific heat, an outlet from pressure and quality, a
 * full inlet-to-outlet enthalpy and phase rebuild from capacity, or a superheat or subcooling
 * correction. They read properties set earlier, so InternalMassFlowRate, InternalInletTemperature,
 * InternalOutletPressure and InternalOutletTemperature must be current before
 * SetCondInternalState, and InternalOutletPressure before SetPumpedEvapInternalState. Computed
 * properties rebuild capacity checks and pressure-drop sums on each read, and FiniteVolumeOutputs
 * splits one volume's capacity into subcooling, superheating and two-phase parts.
 */
using System;
using Renneren.Utilities;
using System.Collections.Generic;

namespace Renneren
{
    public sealed class ThermoOutputs
    {
        public double FinnedLength { get; set; }
        public int TubesPerRowCount { get; set; }
        public int RowsCount { get; set; }
        public int CircuitsCount { get; set; }
        public double Capacity { get; internal set; }
        /// <summary>
        /// With InternalMassFlowRate in kg/h and enthalpies in J/kg, dividing by 3600 and 1000
        /// gives kW: 3600 kg/h and a rise of 10000 J/kg give 10 kW.
        /// </summary>
        public double CapacityTubesEN => InternalMassFlowRate * (InternalOutletEnthalpy - InternalInletEnthalpy) / 3600 / 1000; // Must be identical to Capacity computed on dry side
        /// <summary>
        /// The same balance from the mean specific heat and the temperature change; 3600 kg/h, 4180
        /// J/(kg K) and a 5 K rise give 3600*4180*5/3600/1000 = 20.9 kW.
        /// </summary>
        public double CapacityTubesSH => InternalMassFlowRate * InternalAvgLiquidSpecificHeat * (InternalOutletTemperature - InternalInletTemperature) / 3600 / 1000; // Must be identical to Capacity computed on dry side
        public double CapacityLatent { get; internal set; } // Latent heat transfered on external coil
        /// <summary>
        /// Whatever part of Capacity is not latent; 10 kW total with 3 kW latent reads 7 kW.
        /// </summary>
        public double CapacitySensible => Capacity - CapacityLatent; // Sensible heat transfered on external coil
        public double CapacityRating { get; internal set; }
        public double ExternalOutletPressure { get; internal set; }
        public double ExternalOutletTemperature { get; internal set; }
        public double ExternalOutletHumidityRatio { get; internal set; }
        public double ExternalOutletRelHumidity { get; internal set; }
        public double ExternalOutletEnthalpy { get; internal set; }
        public double ExternalPressureDrop { get; internal set; }
        public double ExternalPressureDropDry { get; internal set; }
        public double ExternalCondensateRate { get; internal set; }
        public double InternalInletTemperature { get; internal set; }
        public double InternalInletEnthalpy { get; internal set; }
        public double InternalOutletPressure { get; internal set; }
        public double InternalOutletTemperature { get; internal set; }
        public double InternalOutletEnthalpy { get; internal set; }
        public double InternalAvgLiquidSpecificHeat { get; internal set; }
        public double InternalLiquidVelocityTubes { get; internal set; }
        public double InternalVaporVelocityTubes { get; internal set; }
        public double TubesPressureDrop { get; internal set; }
        public double LegsPressureDrop { get; internal set; }
        public double BendsPressureDrop { get; internal set; }
        public double HeadersPressureDrop { get; internal set; }
        public double ConnectionsPressureDrop { get; internal set; }
        public double CapillarsPressureDrop { get; internal set; }
        public double CapillarsOD { get; internal set; }
        public double CapillarsThk { get; internal set; }
        public double CapillarsLength { get; internal set; }
        /// <summary>
        /// Counts only header and connection drops, not tubes, legs or bends.
        /// </summary>
        public double TotalPipingPressureDrop => HeadersPressureDrop + ConnectionsPressureDrop;
        /// <summary>
        /// Sums five stored drops; CapillarsPressureDrop is kept apart and does not enter this
        /// total.
        /// </summary>
        public double InternalTotalPressureDrop => TubesPressureDrop + LegsPressureDrop + BendsPressureDrop + HeadersPressureDrop + ConnectionsPressureDrop;
        public double InternalTotalTemperatureDrop { get; internal set; }
        public double InternalMassFlowRate { get; set; }
        public double InternalInletQuality { get; internal set; }
        public double InternalOutletQuality { get; internal set; }
        public double InternalSuperHeating { get; internal set; }
        public double InternalSubCooling { get; internal set; }
        public InternalFlowType AverageInternalFlowType { get; internal set; }
        public InternalFlowType InletInternalFlowType { get; internal set; }
        public InternalFlowType OutletInternalFlowType { get; internal set; }
        public double AverageReynoldsNumber { get; internal set; }
        public double InletReynoldsNumber { get; internal set; }
        public double OutletReynoldsNumber { get; internal set; }
        public double CircuitFactor { get; internal set; }
        public List<FiniteVolumeOutputs> FiniteVolumesOutputs { get; internal set; }

        /// <summary>
        /// Only the relative humidity is derived here; every other value is stored as passed.
        /// </summary>
        public void SetExternalOutletState(double capacity, double capacityLatent, double temperature, double humRatio, double enthalpy, double pressure, double condensateRate)
        {
            Capacity = capacity;
            CapacityLatent = capacityLatent;
            ExternalOutletTemperature = temperature;
            ExternalOutletHumidityRatio = humRatio;
            // Any relative humidity above 1 returned for this temperature, humidity ratio and
            // pressure is reported as 1.
            ExternalOutletRelHumidity = Math.Min(1.0, AirUtils.GetRelHumFromHumRatio(temperature, humRatio, pressure));
            ExternalOutletEnthalpy = enthalpy;
            ExternalOutletPressure = pressure;
            ExternalCondensateRate = condensateRate;
        }

        /// <summary>
        /// Writes one end and then recomputes the mean from both ends, so the other end keeps
        /// whatever was set before; after an inlet call alone the average mixes the new inlet with
        /// the old outlet.
        /// </summary>
        public void SetMonoInternalState(bool isInlet, double temperature, double enthalpy)
        {
            if (isInlet)
            {
                InternalInletEnthalpy = enthalpy;
                InternalInletTemperature = temperature;
            }
            else
            {
                InternalOutletEnthalpy = enthalpy;
                InternalOutletTemperature = temperature;
            }
            // Each h/T ratio is the specific heat at that end, as the enthalpy is stored as cp times
            // the temperature. An end at 0 °C gives 0/0, so the other end's ratio stands for it.
            var inletSpecificHeat = InternalInletTemperature != 0.0 ? InternalInletEnthalpy / InternalInletTemperature : InternalOutletEnthalpy / InternalOutletTemperature;
            var outletSpecificHeat = InternalOutletTemperature != 0.0 ? InternalOutletEnthalpy / InternalOutletTemperature : inletSpecificHeat;
            // An inlet at 10 °C with 41800 J/kg and an outlet at 20 °C with 83600 J/kg both give
            // 4180, so the mean is 4180.
            InternalAvgLiquidSpecificHeat = 0.5 * (inletSpecificHeat + outletSpecificHeat);
        }

        /// <summary>
        /// Takes the outlet state from InternalOutletPressure, which must already be set, and the
        /// given quality; superheat and subcooling are set to zero whatever the quality.
        /// </summary>
        public void SetPumpedEvapInternalState(BiphaseInternalFluid refrigerant, double outletQuality)
        {
            var outletState = refrigerant.GetStateFromPressQuality(InternalOutletPressure, outletQuality);
            InternalOutletQuality = outletQuality;
            InternalOutletTemperature = outletState.Temperature;
            InternalOutletEnthalpy = outletState.Enthalpy;
            InternalSuperHeating = 0.0;
            InternalSubCooling = 0.0;
        }

        /// <summary>
        /// Rebuilds the inlet enthalpy from the inlet superheat, moves it by the capacity to get
        /// the outlet enthalpy, then finds outlet temperature and quality by comparing that
        /// enthalpy with the saturated liquid and vapour enthalpies at the outlet pressure.
        /// Example: saturated vapour at 420000 J/kg plus 5 K at 1000 J/(kg K) gives 425000; 10000 W
        /// at 360 kg/h (0.1 kg/s) removes 100000, leaving 325000.
        /// </summary>
        public void SetCondInternalState(BiphaseInternalFluid refrigerant, double inletPressure, double capacityInWatts)
        {
            var inletSatState = refrigerant.GetStateFromPressQuality(inletPressure, 1.0);
            // An inlet at or below the saturated vapour temperature gives zero, so the inlet is
            // taken as saturated vapour.
            var deltaTInSh = Math.Max(0.0, InternalInletTemperature - inletSatState.Temperature);
            var shSpecificHeat = refrigerant.GetSpecificHeat(inletPressure, inletSatState.Temperature + deltaTInSh / 2.0, 1.0);
            InternalInletEnthalpy = inletSatState.Enthalpy + shSpecificHeat * deltaTInSh;
            // Negating the capacity makes a positive capacity lower the enthalpy, and dividing by
            // 3600 turns kg/h into the kg/s that GetOutletEnthalpy expects.
            var estOutletEnth = ThermoUtilities.GetOutletEnthalpy(-capacityInWatts, InternalMassFlowRate / 3600.0, InternalInletEnthalpy);
            var saturatedLiqOutletState = refrigerant.GetStateFromPressQuality(InternalOutletPressure, 0.0);
            var saturatedVapOutletState = refrigerant.GetStateFromPressQuality(InternalOutletPressure, 1.0);
            InternalFluidState outletState;
            if (estOutletEnth < saturatedLiqOutletState.Enthalpy) // Subcooling
            {
                // Finds the temperature where saturated liquid enthalpy plus the mean liquid
                // specific heat times the drop below saturation equals the estimate, searching
                // from 0.1 below the lower of the fluid minimum and the current outlet temperature
                // up to saturation.
                var outletTemp = MathUtils.FindRoot(
                    objFunct: (temp) => saturatedLiqOutletState.Enthalpy + refrigerant.GetSpecificHeat(InternalOutletPressure, (temp + saturatedLiqOutletState.Temperature) / 2.0, 0.0) * (temp - saturatedLiqOutletState.Temperature) - estOutletEnth,
                    leftBound: Math.Min(refrigerant.MinTemperature, InternalOutletTemperature) - 0.1,
                    rightBound: saturatedLiqOutletState.Temperature,
                    1e-10, 0.2, 2.0, 1);
                outletState = refrigerant.GetStateFromPressTempQual(InternalOutletPressure, outletTemp, 0.0);
            }
            else if (estOutletEnth > saturatedVapOutletState.Enthalpy) // Superheating
            {
                // Mirrors the subcooled branch on the vapour side, searching from saturation up to
                // 0.1 above the higher of the fluid maximum and the inlet temperature.
                var outletTemp = MathUtils.FindRoot(
                    objFunct: (temp) => saturatedVapOutletState.Enthalpy + refrigerant.GetSpecificHeat(InternalOutletPressure, (temp + saturatedVapOutletState.Temperature) / 2.0, 1.0) * (temp - saturatedVapOutletState.Temperature) - estOutletEnth,
                    leftBound: saturatedVapOutletState.Temperature,
                    rightBound: Math.Max(refrigerant.MaxTemperature, InternalInletTemperature) + 0.1,
                    1e-10, 0.2, 2.0, 1);
                outletState = refrigerant.GetStateFromPressTempQual(InternalOutletPressure, outletTemp, 1.0);
            }
            else
            {
                // Between the saturated liquid and vapour enthalpies, the quality in 0 to 1 whose
                // saturated enthalpy matches the estimate is found, and the state is read back at
                // that quality.
                var estOutletQual = MathUtils.FindRoot(x => refrigerant.GetStateFromPressQuality(InternalOutletPressure, x).Enthalpy - estOutletEnth, 0.0, 1.0, 1e-10, 0.2, 2.0, 1);
                outletState = refrigerant.GetStateFromPressQuality(InternalOutletPressure, estOutletQual);
            }
            InternalOutletTemperature = outletState.Temperature;
            // Keeps the energy-balance enthalpy rather than the looked-up state's, so
            // CapacityTubesEN returns exactly minus the capacity in kW: 10000 W gives -10 kW.
            InternalOutletEnthalpy = estOutletEnth;
            InternalOutletQuality = outletState.Quality;
            // Zero unless the outlet is below the saturated liquid temperature, so two-phase and
            // superheated outlets report no subcooling.
            InternalSubCooling = Math.Max(0.0, saturatedLiqOutletState.Temperature - outletState.Temperature);
        }

        /// <summary>
        /// Swaps the superheat or subcooling already in the outlet temperature for the design value.
        /// Call it once per design value, because it reads the field it may overwrite.
        /// </summary>
        public void SetEvapInternalState(bool setSuperHeat, double designDeltaTemp)
        {
            if (setSuperHeat)
            {
                // Example: an outlet at 12 °C holding 5 K of superheat with a design of 7 K
                // becomes 14 °C.
                InternalOutletTemperature = InternalOutletTemperature - InternalSuperHeating + designDeltaTemp;  // Update internal fluid outlet temperature based on required super heating
                InternalSuperHeating = designDeltaTemp;
            }
            else
            {
                // When setSuperHeat is false, the outlet temperature is shifted by the subcooling.
                InternalOutletTemperature = InternalOutletTemperature + InternalSubCooling - designDeltaTemp;
                // Example: an outlet at 30 °C holding 3 K of subcooling with a design of 5 K
                // becomes 28 °C.
                InternalSubCooling = designDeltaTemp;
            }
        }
    }

    /// <summary>
    /// Holds one finite volume's inlet, average and outlet states for air and fluid, its Reynolds
    /// numbers and its capacity split by phase zone, filled from a FiniteVolume by the internal
    /// constructor.
    /// </summary>
    public class FiniteVolumeOutputs
    {
        public ExternalFluidState AirInlet { get; set; }
        public ExternalFluidState AirAverage { get; set; }
        public ExternalFluidState AirOutlet { get; set; }
        public InternalFluidState FluidInlet { get; set; }
        public InternalFluidState FluidAverage { get; set; }
        public InternalFluidState FluidOutlet { get; set; }
        public double ReynoldsExternal { get; set; }
        public double Capacity { get; set; }
        public double CapacityLatent { get; set; }
        public double CapacitySensible => Capacity - CapacityLatent;
        public double CapacityCondensate { get; set; }
        public double ReynoldsInternal { get; set; }
        public double SubCoolingFraction { get; set; }
        public double SuperHeatingFraction { get; set; }
        public double CapacityBiphase { get; set; }
        public double CapacitySuperheating { get; set; }
        public double CapacitySubcooling { get; set; }
        internal FiniteVolumeOutputs(FiniteVolume volume)
        {
            this.AirInlet = new ExternalFluidState(volume.AirInlet);
            this.AirAverage = new ExternalFluidState(volume.AirAverage);
            this.AirOutlet = new ExternalFluidState(volume.AirOutlet);
            this.FluidInlet = new InternalFluidState(volume.FluidInlet);
            this.FluidAverage = new InternalFluidState(volume.FluidAverage);
            this.FluidOutlet = new InternalFluidState(volume.FluidOutlet);
            ReynoldsExternal = volume.ReynoldsExternal;
            Capacity = volume.Capacity;
            CapacityLatent = volume.CapacityLatent;
            CapacityCondensate = volume.CapacityCondensate;
            ReynoldsInternal = volume.ReynoldsInternal;
            SubCoolingFraction = volume.SubCooling > 0 ? (volume.OutletMonophaseZone != null ? volume.OutletMonophaseZone.AreaFraction : 1.0) : 0.0;

            // All four split values start at zero, so a volume with neither subcooling nor
            // superheat leaves its whole capacity in CapacityBiphase.
            SubCoolingFraction = 0.0;
            SuperHeatingFraction = 0.0;
            CapacitySubcooling = 0.0;
            CapacitySuperheating = 0.0;
            // Subcooling takes the outlet single-phase zone when one exists, otherwise the whole
            // volume.
            if (volume.SubCooling > 0)
            {
                if (volume.OutletMonophaseZone != null)
                {
                    SubCoolingFraction = volume.OutletMonophaseZone.AreaFraction;
                    CapacitySubcooling = volume.OutletMonophaseZone.Capacity;
                }
                else
                {
                    SubCoolingFraction = 1.0;
                    CapacitySubcooling = volume.Capacity;
                }
            }
            // Superheat prefers the inlet zone; the outlet zone or the whole volume is used only
            // when there is no subcooling, since subcooling already claims those, so with
            // subcooling and no inlet zone superheat stays zero.
            if (volume.SuperHeating > 0)
            {
                if (volume.InletMonophaseZone != null)
                {
                    SuperHeatingFraction = volume.InletMonophaseZone.AreaFraction;
                    CapacitySuperheating = volume.InletMonophaseZone.Capacity;
                }
                else if (volume.OutletMonophaseZone != null && volume.SubCooling <= 0)
                {
                    SuperHeatingFraction = volume.OutletMonophaseZone.AreaFraction;
                    CapacitySuperheating = volume.OutletMonophaseZone.Capacity;
                }
                else if (volume.SubCooling <= 0)
                {
                    SuperHeatingFraction = 1.0;
                    CapacitySuperheating = volume.Capacity;
                }
            }
            // The two-phase part is the remainder: capacity 1000 with 200 subcooling and 300
            // superheating leaves 500.
            CapacityBiphase = volume.Capacity - CapacitySubcooling - CapacitySuperheating;
        }
    }
}
