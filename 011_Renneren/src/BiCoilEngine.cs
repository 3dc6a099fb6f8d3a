/*
 * Base for coil engines whose refrigerant condenses or evaporates. It reads the evaporating and
 * condensing pressures from the inputs and keeps a mutable outlet-quality estimate that derived
 * engines read and write. Its overrides change how effectiveness and capacity rates are computed.
 * A volume that is monophase, or whose liquid and vapor temperatures differ by more than 0.1, uses
 * the base behaviour. Otherwise the refrigerant side is treated as isothermal.
 */
using System;

namespace Renneren
{
    public abstract class BiCoilEngine : BaseCoilEngine
    {
        protected const int MAX_ITER = 200;
        protected const double OUTLET_QUALITY_TOLERANCE = 1e-3;
        protected const double SATURATED_VAPOR_QUALITY_THRESHOLD = 0.995;
        protected readonly double evaporationPress;
        protected readonly double condensingPress;
        /// <summary>
        /// Outlet quality estimate for the volume being computed; it is shared state that derived
        /// engines overwrite as each volume is solved.
        /// </summary>
        protected double qualityOut;

        public BiCoilEngine(ThermoInputs inputs, int volumesCount, bool isFine)
                : base(inputs, volumesCount, isFine)
        {
            evaporationPress = inputs.InternalEvaporatingPressure;
            condensingPress = inputs.InternalCondensingPressure;
        }

        internal override double ComputeEffectiveness(FiniteVolume volume, ExternalParameters param)
        {
            if (volume.IsMonophaseOnly || Math.Abs(volume.FluidAverage.LiquidTemperature - volume.FluidAverage.VaporTemperature) > 0.1)
            {
                return base.ComputeEffectiveness(volume, param); //cross
            }
            // With an isothermal refrigerant the capacity ratio is zero, and effectiveness reduces
            // to 1 - exp(-NTU) whatever the flow arrangement.
            return 1 - Math.Exp(-param.NTU); //2p
        }

        internal override double ComputeCMin(FiniteVolume volume, ExternalParameters param, double dhs_dT = 1)
        {
            if (volume.IsMonophaseOnly)
                return base.ComputeCMin(volume, param, 1);
            var dT = Math.Abs(volume.FluidAverage.VaporTemperature - volume.FluidAverage.LiquidTemperature);
            // Treats the latent heat released over the liquid–vapor temperature glide as an
            // equivalent capacity rate, scaled by 1/dhs_dT; with no glide Ci becomes infinite so
            // the external side sets the minimum.
            if (dT > 0.1)
                param.Ci = 1 / dhs_dT * Math.Abs(volume.MassFlowRateInternal * (volume.FluidAverage.VaporLatentHeat / dT));
            else
                param.Ci = double.PositiveInfinity;
            // Co must already be set on param, since only Ci is written here.
            return Math.Min(param.Co, param.Ci);
        }
        internal override double ComputeCi(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
                return base.ComputeCi(volume);
            return volume.MassFlowRateInternal * volume.FluidInlet.SpecificHeat;
        }
    }
}
