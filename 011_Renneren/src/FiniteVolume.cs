/*
 * Represents one step of a discretised finned-tube exchanger, holding its geometry, the air and
 * internal fluid states at inlet, average and outlet, and the heat transfer, condensate and
 * pressure-drop results written into it. A step can carry an inlet and an outlet sub-zone,
 * themselves FiniteVolume instances, that take single-phase parts of the step, with AreaFraction
 * splitting areas and dry air flow among them. Aggregating getters such as Capacity, AirOutlet,
 * FinTemperature and FluidOutlet combine the step's own values with its sub-zones', while their
 * setters write only the step's own value. Clear resets results and detaches sub-zones, and
 * SetCondSuperHeatZone must run before SetCondSubCoolZone for the subcooled fraction to leave room
 * for the superheated one.
 */
namespace Renneren
{
    /// <summary>
    /// Step of exchanger calculation
    /// </summary>
    internal sealed class FiniteVolume
    {
        /// <summary>
        /// Areas, dry air flow and finned length for the full step; each getter multiplies them by
        /// AreaFraction, so sub-zones share them and report only their own share.
        /// </summary>
        private readonly double areaFinTube;
        private readonly double areaTubeTube;
        private readonly double areaInnerTubesStep;
        private readonly double massFlowExtDryStep;
        private readonly double finnedLengthStep;
        /// <summary>
        /// These fields hold this zone's own values; the matching properties add or mix in sub-zone
        /// values when read.
        /// </summary>
        private FinTempState finTempStep ;
        private ExternalFluidState exAirOutlet ;
        private double capacityStep ;
        private double superHeatingStep ;
        private double subCoolingStep ;
        private InternalFluidState fluidOutletStep ;
        private InternalFluidState fluidInletStep ;
        private double capacityCondensate ;
        
        /// <summary>
        /// Constructor
        /// </summary>
        internal FiniteVolume( int idDiv, ProcessType proType, MonophaseType monoType, InternalFluidCategory fluidCat, BaseExternalFluid extFluid,
            ExternalFluidState airInState,
            BaseInternalFluid intFluid,
            InternalFluidState fluidInState,
            double areaFin, double areaTube, double areaInTubes, double flowRateExt, double flowRateInt, double finnedLength )
        {
            Id = idDiv;
            ProcessType = proType;
            MonophaseType = monoType;
            IntFluidCategory = fluidCat;
            ExternalFluid = extFluid;
            // Inlet, average and outlet air each get a separate object built from the same inlet
            // state, and the internal fluid states below are built the same way.
            AirInlet = new ExternalFluidState(airInState);
            AirAverage = new ExternalFluidState(airInState);
            AirOutlet = new ExternalFluidState(airInState);

            InternalFluid = intFluid;
            FluidInlet = new InternalFluidState(fluidInState);
            FluidAverage = new InternalFluidState(fluidInState);
            FluidOutlet = new InternalFluidState(fluidInState);

            areaFinTube = areaFin;
            areaTubeTube = areaTube;
            areaInnerTubesStep = areaInTubes;
            finnedLengthStep = finnedLength;
            // A new step holds its whole area until a sub-zone split lowers this.
            AreaFraction = 1;

            massFlowExtDryStep = flowRateExt;
            MassFlowRateInternal = flowRateInt;
            DryZoneParam = new ExternalParameters();
            WetZoneParam = new ExternalParameters();
        }
        internal int Id { get; }
        internal ProcessType ProcessType { get; }
        internal MonophaseType MonophaseType { get; set; }
        internal InternalFluidCategory IntFluidCategory { get; }
        internal BaseExternalFluid ExternalFluid { get; }
        internal ExternalFluidState AirInlet { get; set; }
        internal ExternalFluidState AirAverage { get; set; }
        internal ExternalFluidState ZoneAirOutlet => exAirOutlet;
        internal ExternalFluidState AirOutlet
        {
            get
            {
                // Starts from this zone's own outlet and mixes in the outlet sub-zone's, then the
                // inlet sub-zone's, each by dry air flow through the ExternalFluidState
                // constructor. flow accumulates, so the second mix weighs the already combined
                // state by the summed flow.
                ExternalFluidState air = exAirOutlet;
                double flow= MassFlowRateExternalDry;
                if (OutletMonophaseZone != null)
                {
                    air = new ExternalFluidState(ExternalFluid, OutletMonophaseZone.exAirOutlet, OutletMonophaseZone.MassFlowRateExternalDry, air, flow, true);
                    flow+= OutletMonophaseZone.MassFlowRateExternalDry;
                }
                if (InletMonophaseZone != null)
                {
                    air = new ExternalFluidState(ExternalFluid, InletMonophaseZone.exAirOutlet, InletMonophaseZone.MassFlowRateExternalDry, air, flow, true);
                }
                return air;
            }
            set
            {
                exAirOutlet = value;
            }
        }
        /// <summary>
        /// Dry flow scaled by the inlet humidity ratio; 2.0 dry at humidity ratio 0.01 gives 2.02.
        /// </summary>
        internal double MassFlowRateExternalWet => MassFlowRateExternalDry * (1.0 + AirInlet.HumidityRatio);
        internal double MassFlowRateExternalDry => massFlowExtDryStep*AreaFraction;
        /// <summary>
        /// Adds this zone's dry flow to the wet flows of its sub-zones.
        /// </summary>
        internal double MassFlowRateExternalWetVolume => MassFlowRateExternalDry
                                                 + (InletMonophaseZone?.MassFlowRateExternalWet ?? 0.0) +
                                                 (OutletMonophaseZone?.MassFlowRateExternalWet ?? 0.0);
        internal double MassFlowRateInternal { get; }
        internal BaseInternalFluid InternalFluid { get; }
        internal InternalFluidState FluidInlet { get; set; }
        internal InternalFluidState FluidAverage { get; set; }
        internal InternalFluidState FluidOutlet
        {
            get
            {
                // With an outlet sub-zone the fluid leaves through it, so its outlet, read
                // recursively, is returned; the setter still writes only this zone's value.
                if (OutletMonophaseZone != null)
                {
                    return OutletMonophaseZone.FluidOutlet;
                }
                return fluidOutletStep;
            }
            set => fluidOutletStep = value;
        }
        internal double ReynoldsExternal { get; set; }
        /// <summary>
        /// A full fin area of 2.0 with AreaFraction 0.7 gives 1.4 here, and a sub-zone at fraction
        /// 0.3 gives 0.6.
        /// </summary>
        internal double AreaFins => areaFinTube* AreaFraction;
        internal double AreaTubes => areaTubeTube* AreaFraction;
        internal double AreaExchangeInternal => areaInnerTubesStep * AreaFraction;
        internal double AreaExchangeExternal => AreaFins+AreaTubes;
        public double FinnedLength => finnedLengthStep* AreaFraction;
        internal double AreaMin { get; set; }
        internal FinTempState FinTemperature 
        {
            get 
            {
                // Mixes this zone's fin state with the outlet sub-zone's, then the inlet
                // sub-zone's, by fin area through the FinTempState constructor; areaFin
                // accumulates so the inlet zone is mixed against the summed area.
                FinTempState tempFin = finTempStep;
                
                double areaFin = AreaFins;
                if (OutletMonophaseZone != null)
                {
                    tempFin = new FinTempState(tempFin, areaFin, OutletMonophaseZone.finTempStep
                        ,OutletMonophaseZone.AreaFins);
                    areaFin += OutletMonophaseZone.AreaFins;
                }
                if (InletMonophaseZone != null)
                {
                    tempFin = new FinTempState(tempFin, areaFin, InletMonophaseZone.finTempStep
                              , InletMonophaseZone.AreaFins);
                }

                return tempFin;
            }
            set
            {
                finTempStep = value;
            }
        }
        internal ExternalParameters DryZoneParam { get; }
        internal double UAo { get; set; }
        internal double UA { get; set; }
        internal ExternalParameters WetZoneParam { get; }
        internal double KAo { get; set; }
        internal double KA { get; set; }
        /// <summary>
        /// Quantity of condensate generated in exchanger step 
        /// </summary>
        internal double CondensateRate { get; set; }
        /// <summary>
        /// Quantity of condensate retained on exchanger surface in step
        /// </summary>
        internal double CondensateLayer { get; set; }
        /// <summary>
        /// Quantity of frost retained on exchanger surface in step
        /// </summary>
        internal double FrostLayer { get; set; }
        internal double Capacity 
        { 
            // Reads sum this zone and both sub-zones, while writes set only this zone's part.
            get => capacityStep+ (InletMonophaseZone?.Capacity ?? 0.0) + (OutletMonophaseZone?.Capacity ?? 0.0);
            set => capacityStep = value;
        }
        /// <summary>
        /// Total capacity of step and sub-zones minus each zone's sensible part. Each sensible part
        /// comes from that zone's own outlet-minus-inlet air temperature, its average specific heat
        /// and its wet air flow, read through exAirOutlet rather than the mixed AirOutlet.
        /// </summary>
        internal double CapacityLatent => Capacity - ( exAirOutlet.Temperature - AirInlet.Temperature ) * AirAverage.SpecificHeat * MassFlowRateExternalWet 
                                          - (OutletMonophaseZone!=null ?( OutletMonophaseZone.exAirOutlet.Temperature - OutletMonophaseZone.AirInlet.Temperature)
                                              * OutletMonophaseZone.AirAverage.SpecificHeat * OutletMonophaseZone.MassFlowRateExternalWet:0.0)
                                          - (InletMonophaseZone!=null?
                                              (InletMonophaseZone.exAirOutlet.Temperature - InletMonophaseZone.AirInlet.Temperature)
                                              * InletMonophaseZone.AirAverage.SpecificHeat * InletMonophaseZone.MassFlowRateExternalWet :0.0);
        
        internal double CapacityCondensate
        {
            get => capacityCondensate+ (InletMonophaseZone?.CapacityCondensate ?? 0.0) + (OutletMonophaseZone?.CapacityCondensate ?? 0.0);
            set => capacityCondensate = value;
        }
        internal double ZoneCapacityCondensate => capacityCondensate;
        internal double Nusselt { get; set; }
        internal double ReynoldsInternal { get; set; }
        internal InternalFlowType InternalFlowType { get; set; }
        internal double UAi { get; set; }
        internal double InternalHeatTransfCoeff { get; set; }
        internal double InternalPressureDrop => TubesPressureDrop + BendsPressureDrop + LegsPressureDrop;
        internal double TubesPressureDrop { get; set; }
        internal double BendsPressureDrop { get; set; }
        internal double LegsPressureDrop { get; set; }
        internal double TemperatureDropInternal { get; set; }
        internal double VelocityExternal { get; set; }
        internal double VelocityLiquidInternal { get; set; }
        /// <summary>
        /// Secondary velocity of a vapor phase (single-phase or two-phase) in the exchanger
        /// </summary>
        internal double VelocityVaporInternal { get; set; }

        /// <summary>
        /// Outlet zone of the volume
        /// </summary>
        internal FiniteVolume OutletMonophaseZone { get; private set; }
        /// <summary>
        /// Inlet zone of the volume
        /// </summary>
        internal FiniteVolume InletMonophaseZone { get; private set; }

        internal double SuperHeating
        {
            // Superheat and subcooling are totals over the step and its sub-zones, as with
            // Capacity.
            get => superHeatingStep+ (InletMonophaseZone?.SuperHeating ?? 0.0) + (OutletMonophaseZone?.SuperHeating ?? 0.0); 
            set => superHeatingStep = value;
        }

        internal double SubCooling
        {
            get => subCoolingStep+ (InletMonophaseZone?.SubCooling ?? 0.0) + (OutletMonophaseZone?.SubCooling ?? 0.0);
            set
            {
                subCoolingStep = value;
            }
        }

        internal double AreaFraction { get; set; }

        /// <summary>
        /// True when the fluid is single-phase by category, when evaporation enters at quality
        /// above 0.9999, or when condensation enters at quality below 0.0001 or more than 0.1 above
        /// the vapour temperature.
        /// </summary>
        internal bool IsMonophaseOnly=> IntFluidCategory == InternalFluidCategory.Monophase || 
                                        ( ProcessType == ProcessType.Evaporation && FluidInlet.Quality > 0.9999 ) ||
                                        ( ProcessType == ProcessType.Condensation && ( FluidInlet.Quality < 0.0001 ||  FluidInlet.Temperature > FluidInlet.VaporTemperature + 0.1 ) );

        /// <summary>
        /// Entry point for DeepCloneCore.
        /// </summary>
        internal FiniteVolume DeepClone(int newId) => DeepCloneCore(newId);
        /// <summary>
        /// Simulation during step clearing
        /// </summary>
        internal void Clear()
        {
            ReynoldsExternal = 0.0;
            AreaMin = 0.0;
            UAo = 0.0;
            UA = 0.0;
            KAo = 0.0;
            KA = 0.0;
            UAi = 0.0;
            InternalHeatTransfCoeff = 0.0;
            // Parameters, fin state and results go back to zero or null, while geometry, fluids
            // and the inlet, average and outlet states are kept.
            DryZoneParam.Clear();
            WetZoneParam.Clear();
            // Goes through the setter, so only this zone's fin state is cleared; the same holds
            // for Capacity, SuperHeating and SubCooling below.
            FinTemperature = null;
            CondensateRate = 0.0;
            CondensateLayer = 0.0;
            FrostLayer = 0.0;
            Capacity = 0.0;
            CapacityCondensate = 0.0;
            Nusselt = 0.0;
            ReynoldsInternal = 0.0;
            InternalFlowType = InternalFlowType.Undefined;
            TubesPressureDrop = 0.0;
            BendsPressureDrop = 0.0;
            LegsPressureDrop = 0.0;
            TemperatureDropInternal = 0.0;
            SuperHeating = 0.0;
            SubCooling = 0.0;
            VelocityExternal = 0.0;
            VelocityLiquidInternal = 0.0;
            VelocityVaporInternal = 0.0;
            // Restores the full area and detaches both sub-zones, so later aggregate reads cover
            // this zone alone.
            AreaFraction = 1.0;
            OutletMonophaseZone = null;
            InletMonophaseZone = null;
        }
        /// <summary>
        /// It allows to split the zone calculations into two parts
        /// and recalculate results according to new phenomenon separation
        /// </summary>
        internal void ScaleZoneExtensiveResults(double fraction)
        {
            // Scales only this zone's own values and leaves sub-zones untouched; a capacity of
            // 1000 with fraction 0.6 becomes 600.
            capacityStep*= fraction;
            CondensateRate *= fraction;
            capacityCondensate*= fraction;
        }
        internal void ClearOutletMonophaseZone()
        {
            OutletMonophaseZone = null;
        }
        internal void ClearInletMonophaseZone()
        {
            InletMonophaseZone = null;
        }
        /// <summary>
        /// Clone subdivision to calculate the superheat zone
        /// </summary>
        internal void SetEvapSuperHeatZone()
        {
            // The outlet sub-zone starts as saturated vapour (quality 1) at this zone's own outlet
            // pressure. The cast throws InvalidCastException when InternalFluid is not a
            // BiphaseInternalFluid, and fluidOutletStep must be set beforehand.
            var state =((BiphaseInternalFluid) InternalFluid).GetStateFromPressQuality(fluidOutletStep.Pressure, 1.0);
            // Id is offset by 1000; the sub-zone is single-phase superheating with the same air
            // inlet and full-step geometry, scaled by the area this zone does not hold.
            OutletMonophaseZone = new FiniteVolume(1000+Id, ProcessType, MonophaseType.Superheating, 
                InternalFluidCategory.Monophase, ExternalFluid, AirInlet,
                InternalFluid, state, areaFinTube, areaTubeTube, areaInnerTubesStep, massFlowExtDryStep,
                MassFlowRateInternal, finnedLengthStep) {AreaFraction = 1.0 - AreaFraction,};
        }
        /// <summary>
        /// Clone subdivision to calculate the undercooling zone
        /// </summary>
        internal void SetCondSubCoolZone()
        {
            // Saturated liquid (quality 0) at this zone's outlet pressure seeds the subcooled
            // outlet sub-zone.
            var state =((BiphaseInternalFluid) InternalFluid).GetStateFromPressQuality(fluidOutletStep.Pressure, 0.0);
            // Fraction is what remains after this zone and any inlet sub-zone: own 0.6 and inlet
            // 0.15 leave 0.25. If SetCondSuperHeatZone ran afterwards, its 1 − 0.6 = 0.4 would
            // bring the total to 1.4.
            OutletMonophaseZone = new FiniteVolume(1000+Id, ProcessType, MonophaseType.Subcooling, InternalFluidCategory.Monophase, 
                ExternalFluid, AirInlet,InternalFluid, state, areaFinTube, areaTubeTube, areaInnerTubesStep, 
                massFlowExtDryStep,MassFlowRateInternal, finnedLengthStep)
            {
                AreaFraction = 1.0 - AreaFraction -(InletMonophaseZone?.AreaFraction ?? 0.0),
            };
        }

        internal void SetCondSuperHeatZone()
        {
            // Inlet sub-zone is a deep copy of this zone with id offset by −1000, keeping its
            // results, MonophaseType and fluid states, and taking the area this zone does not
            // hold.
            InletMonophaseZone = DeepClone(-1000 + Id);
            InletMonophaseZone.AreaFraction =1.0 - AreaFraction;
        }
        /// <summary>
        /// It performs a deep cloning of FiniteVolume instance 
        /// </summary>
        /// <param name="newId">Defines new id for the clone</param>
        private FiniteVolume DeepCloneCore(int newId)
        {
            // The object initializer can set the private fields because it runs inside the class;
            // sub-zones are not copied, so the clone starts with none.
            FiniteVolume clone = new FiniteVolume(newId, ProcessType, MonophaseType, IntFluidCategory, ExternalFluid, AirInlet, InternalFluid, FluidInlet, 
                areaFinTube, areaTubeTube, areaInnerTubesStep, massFlowExtDryStep, MassFlowRateInternal, finnedLengthStep)
            {

                AreaFraction = AreaFraction,
                ReynoldsExternal = ReynoldsExternal,
                AreaMin = AreaMin,
                UAo = UAo,
                UA = UA,
                KAo = KAo,
                KA = KA,
                CondensateRate = CondensateRate,
                CondensateLayer = CondensateLayer,
                FrostLayer = FrostLayer,
                Nusselt = Nusselt,
                ReynoldsInternal = ReynoldsInternal,
                InternalFlowType = InternalFlowType,
                UAi = UAi,
                InternalHeatTransfCoeff = InternalHeatTransfCoeff,
                TubesPressureDrop = TubesPressureDrop,
                BendsPressureDrop = BendsPressureDrop,
                LegsPressureDrop = LegsPressureDrop,
                TemperatureDropInternal = TemperatureDropInternal,
                VelocityExternal = VelocityExternal,
                VelocityLiquidInternal = VelocityLiquidInternal,
                VelocityVaporInternal = VelocityVaporInternal,
                capacityStep= capacityStep,
                capacityCondensate= capacityCondensate ,
                superHeatingStep= superHeatingStep,
                subCoolingStep= subCoolingStep
            };

            // State objects are replaced with new instances from their copy constructors, and null
            // stays null.
            clone.AirInlet = AirInlet != null ? new ExternalFluidState(AirInlet) : null;
            clone.AirAverage = AirAverage != null ? new ExternalFluidState(AirAverage) : null;
            clone.exAirOutlet = exAirOutlet != null ? new ExternalFluidState(exAirOutlet) : null;

            clone.fluidInletStep = fluidInletStep != null ? new InternalFluidState(fluidInletStep) : null;
            clone.FluidInlet = FluidInlet != null ? new InternalFluidState(FluidInlet) : null;
            clone.FluidAverage = FluidAverage != null ? new InternalFluidState(FluidAverage) : null;
            clone.fluidOutletStep = fluidOutletStep != null ? new InternalFluidState(fluidOutletStep) : null;

            // Only this zone's own fin state is copied; the clone has no sub-zones to mix in.
            clone.finTempStep= finTempStep != null ? new FinTempState(finTempStep) : null;

            // Copies values into the clone's own ExternalParameters instances, which its
            // constructor created.
            clone.DryZoneParam.CopyFrom(DryZoneParam);
            clone.WetZoneParam.CopyFrom(WetZoneParam);

            return clone;
        }
    }
    
}
