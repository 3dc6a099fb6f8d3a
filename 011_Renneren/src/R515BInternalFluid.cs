/*
 * Supplies the R515B data for a two-phase fluid model: saturation pressure and temperature curves,
 * saturated-liquid and saturated-vapor property curves, and single-phase property estimates. Each
 * curve splits its input into a fixed set of bands and evaluates a polynomial or a ratio of
 * polynomials in Horner form on a variable normalized to about −1..1 within that band. GetDensity,
 * GetSpecificHeat, GetThermalConductivity and GetDynamicViscosity call TrySinglePhase.
 * TrySinglePhase uses the saturation temperature at the given pressure to pick either the vapor or
 * the liquid coefficient tables and hands them to EvaluatePieces. Near saturation, or when no
 * temperature is given, those methods defer to the base class. All coefficient data is static and
 * read-only, so every instance shares it.
 */
using System;

namespace Renneren
{
    internal partial class R515BInternalFluid : BiphaseInternalFluid
    {
        #region Piecewise cubic regression coefficients of single-phase supergrid properties
        #region Vapor
        /// <summary>
        /// Grid for the vapor side. TrySinglePhase passes it to EvaluatePieces with every vapor
        /// property, so density, specific heat, conductivity and viscosity are all looked up on
        /// this same grid.
        /// </summary>
        private static readonly double[,] vaporGrid;
        /// <summary>
        /// Passed with vaporGrid to each vapor-side EvaluatePieces call. It is never read directly
        /// in this class.
        /// </summary>
        private static readonly double[] vaporSaturationTemperatures;
        /// <summary>
        /// Passed to every vapor-side EvaluatePieces call, together with the grid and the
        /// saturation temperatures.
        /// </summary>
        private static readonly double[] vaporOffsetLimits;
        /// <summary>
        /// One coefficient table per piece for each vapor property. TrySinglePhase picks which of
        /// the four arrays to pass, and the SHVapor… overrides expose only element 0 of each.
        /// </summary>
        private static readonly double[][,] vaporSpecificHeatPieces;
        private static readonly double[][,] vaporDensityPieces;
        private static readonly double[][,] vaporThermalConductivityPieces;
        private static readonly double[][,] vaporDynamicViscosityPieces;
        #endregion Vapor
        #region Liquid
        /// <summary>
        /// Liquid-side counterpart of vaporGrid. The same grid is shared by all four liquid
        /// properties in every EvaluatePieces call.
        /// </summary>
        private static readonly double[,] liquidGrid;
        private static readonly double[] liquidSaturationTemperatures;
        private static readonly double[] liquidOffsetLimits;
        /// <summary>
        /// One coefficient table per piece for each liquid property, chosen by TrySinglePhase when
        /// the subcooling is large enough. Element 0 of each is also exposed through the SCLiquid…
        /// overrides below.
        /// </summary>
        private static readonly double[][,] liquidSpecificHeatPieces;
        private static readonly double[][,] liquidDensityPieces;
        private static readonly double[][,] liquidThermalConductivityPieces;
        private static readonly double[][,] liquidDynamicViscosityPieces;
        #endregion Liquid
        /// <summary>
        /// These overrides give the base class only the first piece of each vapor table, plus the
        /// full vapor grid. The later pieces are reached only through EvaluatePieces in this class.
        /// </summary>
        protected override double[,] SHVaporSpecificHeatCoeff => vaporSpecificHeatPieces[0];
        protected override double[,] SHVaporDensityCoeff => vaporDensityPieces[0];
        protected override double[,] SHVaporThermalConductivityCoeff => vaporThermalConductivityPieces[0];
        protected override double[,] SHVaporDynamicViscosityCoeff => vaporDynamicViscosityPieces[0];
        protected override double[,] SHVaporGrid => vaporGrid;
        /// <summary>
        /// Same pattern as the vapor overrides: the first piece of each liquid table and the shared
        /// liquid grid.
        /// </summary>
        protected override double[,] SCLiquidSpecificHeatCoeff => liquidSpecificHeatPieces[0];
        protected override double[,] SCLiquidDensityCoeff => liquidDensityPieces[0];
        protected override double[,] SCLiquidThermalConductivityCoeff => liquidThermalConductivityPieces[0];
        protected override double[,] SCLiquidDynamicViscosityCoeff => liquidDynamicViscosityPieces[0];
        protected override double[,] SCLiquidGrid => liquidGrid;
        #endregion Piecewise cubic regression coefficients of single-phase supergrid properties

        /// <summary>
        /// Registers the fluid with the base as a biphase fluid of type R515B. No instance state is
        /// set here, because all data lives in static fields.
        /// </summary>
        internal R515BInternalFluid() : base(InternalFluidCategory.Biphase, InternalFluidType.R515B)
        {
        }

        /// <summary>
        /// Returns a fixed constant rather than computing it. The saturation pressure curves below
        /// stay under this value up to MaxTemperature.
        /// </summary>
        internal override double GetCriticalPressure()
        {
            return 3589421.5235045967;
        }
        internal override double GetMolarMass()
        {
            return 117.48459710024939;
        }

        #region Saturation properties
        #region Pressure
        #region Liquid
        /// <summary>
        /// Takes the larger of the liquid correlation and the vapor curve, so the result is never
        /// below GetVaporSatPressure(t). At t = 30 both central terms apply: the liquid value is
        /// 578132.64 and the vapor value 578128.49, so 578132.64 is returned.
        /// </summary>
        public override double GetLiquidSatPressure(double t)
        {
            return Math.Max(GetLiquidSatPressureCorrelation(t), GetVaporSatPressure(t));
        }
        /// <summary>
        /// Six temperature bands with edges at 0, 60, 90, 100 and 105. Each band maps t onto (t −
        /// centre) / half-width, so a band's edges give −1 and +1. The first band spans −20..0 and
        /// the last spans 105..107.5, which matches MinTemperature and MaxTemperature. Input
        /// outside that range is not clamped; it is fed to the first or last polynomial with a
        /// normalized value beyond ±1.
        /// </summary>
        private double GetLiquidSatPressureCorrelation(double t)
        {
            double excessNormT;
            // The test uses <=, so a temperature exactly on a band edge belongs to the lower band.
            // The neighbouring polynomials agree closely there anyway.
            if (t <= 0)
            {
                // Centre −10, half-width 10. At t = 0 the normalized value is 1, and the quartic
                // gives the sum of its coefficients, 216365.89. That is exactly the first pressure
                // cut-off in GetLiquidSatTemperatureCorrelation, so the two curves share their
                // band edges.
                excessNormT = (t + 10) / 10;
                return (((15.61979247295442 * excessNormT + 660.2865485048824) * excessNormT
                    + 9261.852763248606) * excessNormT + 59155.86179131923) * excessNormT + 147272.2668559068;
            }
            // Centre 30, half-width 30. At t = 60 the quartic evaluates to 1276598.20, which is
            // the second cut-off used by GetLiquidSatTemperatureCorrelation.
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((1260.8719416429954 * excessNormT + 24071.290933859407) * excessNormT
                    + 167088.53628386307) * excessNormT + 506044.8668450852) * excessNormT + 578132.637304891;
            }
            // Centre 75, half-width 15, covering 60..90. At t = 75 only the constant term remains,
            // 1801511.14.
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((334.484203840706 * excessNormT + 4963.723986924879) * excessNormT
                    + 74968.25961839099) * excessNormT + 595251.9519159911) * excessNormT + 1801511.135390026;
            }
            // Centre 95, half-width 5, covering 90..100. The bands narrow as temperature rises, so
            // each quartic covers a smaller span where the curve is steeper.
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((-17.25841057143617 * excessNormT + 361.76716023950974) * excessNormT
                    + 11433.258627314784) * excessNormT + 275636.65708298364) * excessNormT + 2741611.9791416535;
            }
            // Centre 102.5, half-width 2.5, covering 100..105.
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((13.239160018105958 * excessNormT + 112.5732788292083) * excessNormT
                    + 3471.4400148939008) * excessNormT + 156479.04687371934) * excessNormT + 3182133.344579256;
            }
            // Fallback for t above 105. Centre 106.25 and half-width 1.25 give a normalized value
            // of 1 at MaxTemperature 107.5, and the same polynomial keeps being used for any
            // larger t.
            excessNormT = (t - 106.25) / 1.25;
            return (((-7.979645844253664 * excessNormT + 37.708728441573776) * excessNormT
                + 1087.0808343755355) * excessNormT + 83954.10499242721) * excessNormT + 3425122.356439054;
        }
        #endregion Liquid
        #region Vapor
        /// <summary>
        /// Uses the same six bands and normalizations as the liquid correlation, with slightly
        /// different coefficients. At t = 0 the first band gives 216360.78, just under the liquid
        /// value of 216365.89, so GetLiquidSatPressure keeps the liquid one there.
        /// </summary>
        public override double GetVaporSatPressure(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((15.620040895119741 * excessNormT + 660.282133038063) * excessNormT
                    + 9261.921234200914) * excessNormT + 59155.89104357709) * excessNormT + 147267.0664160376;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((1260.874118787687 * excessNormT + 24071.423480014146) * excessNormT
                    + 167089.2261128019) * excessNormT + 506046.3841006188) * excessNormT + 578128.4882167921;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((418.0345989493961 * excessNormT + 4988.793314583314) * excessNormT
                    + 74890.50269121492) * excessNormT + 595227.3442584341) * excessNormT + 1801503.9963118676;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((35.231909064296 * excessNormT + 394.2412438745359) * excessNormT
                    + 11353.983999809743) * excessNormT + 275601.59502141026) * excessNormT + 2741635.2915314604;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((13.260576813830722 * excessNormT + 112.61925856023686) * excessNormT
                    + 3471.2525757635312) * excessNormT + 156476.47840959602) * excessNormT + 3182124.9282211983;
            }
            // Last band, used for every t above 105. At t = 106.25 it returns 3425113.09, compared
            // with 3425122.36 on the liquid side.
            excessNormT = (t - 106.25) / 1.25;
            return (((-0.39134842882133775 * excessNormT + 40.68810192620075) * excessNormT
                + 1081.7388814911042) * excessNormT + 83955.21417260775) * excessNormT + 3425113.0937834033;
        }
        #endregion Vapor
        #endregion Pressure
        #region Temperature
        #region Liquid
        /// <summary>
        /// Takes the smaller of the two, so the liquid saturation temperature never exceeds the
        /// vapor one at the same pressure. TrySinglePhase relies on this ordering: superheat of 0.5
        /// or more and subcooling of 0.5 or more cannot both hold for finite inputs.
        /// </summary>
        public override double GetLiquidSatTemperature(double p)
        {
            return Math.Min(GetLiquidSatTemperatureCorrelation(p), GetVaporSatTemperature(p));
        }
        /// <summary>
        /// Inverse of GetLiquidSatPressureCorrelation. Its pressure cut-offs are that curve's
        /// values at t = 0, 60, 90 and 100, and the fifth is the saturation pressure near t = 105.
        /// Most bands normalize ln p rather than p. As a round trip, p = 216365.89 gives a
        /// normalized value of 1 in the first band, and the coefficient sum is about 0, which
        /// recovers t = 0.
        /// </summary>
        private double GetLiquidSatTemperatureCorrelation(double p)
        {
            double excessNormLnP;
            // The cut-off equals exp(11.8822 + 0.4025), so the normalized value reaches exactly +1
            // at the upper edge of the band. A non-positive p would make Math.Log return NaN or
            // negative infinity, and that value would then go straight into the polynomial.
            if (p <= 216365.88775145248)
            {
                excessNormLnP = (Math.Log(p) - 11.882221086776083) / 0.4025050915930066;
                return (((0.0006403486463411291 * excessNormLnP + 0.018622731511198507) * excessNormLnP
                    + 0.44206141431420465) * excessNormLnP + 9.981377268488801) * excessNormLnP - 10.442701762960546;
            }
            // Centre 13.1722, half-width 0.8875 in ln p, so this band starts where the first ends,
            // at ln p ≈ 12.2847, and ends at exp(14.0597) ≈ 1276598.
            if (p <= 1276598.2033093416)
            {
                excessNormLnP = (Math.Log(p) - 13.172217811384602) / 0.8874916330155118;
                return (((0.00882450645437738 * excessNormLnP + 0.2847005694386779) * excessNormLnP
                    + 3.2207840567067185) * excessNormLnP + 29.715299430561327) * excessNormLnP + 26.770391436838935;
            }
            // Centre 14.3911, half-width 0.3314 in ln p, covering from the 60-degree pressure up
            // to the 90-degree pressure.
            if (p <= 2477029.5551151736)
            {
                excessNormLnP = (Math.Log(p) - 14.391140042309615) / 0.3314305979095016;
                return (((-0.0036039201234160305 * excessNormLnP + 0.0005757678218589481) * excessNormLnP
                    + 0.5926255338069445) * excessNormLnP + 14.999424232178141) * excessNormLnP + 74.41097838631651;
            }
            // This band normalizes p itself rather than ln p and uses a quadratic over a
            // quadratic. The edges 2477029.55 and 3029026.40 lie exactly at centre ± half-width.
            // At −1 the ratio is 10.0994 / 0.1122 ≈ 90.0, at +1 it is 195.999 / 1.960 ≈ 100.0, and
            // at 0 it is 95.21.
            if (p <= 3029026.40360162)
            {
                double excessNormP = (p - 2753027.9793583965) / 275998.42424322315;
                return ((7.84239794876872 * excessNormP + 92.94991886146386) * excessNormP + 95.20691918763272)
                    / ((0.036103948183423995 * excessNormP + 0.9238884117952288) * excessNormP + 1);
            }
            // A quartic over a quartic in ln p, centre 14.9729 and half-width 0.0492, so this band
            // covers about 100 to 105 degrees. At the centre it returns 102.49.
            if (p <= 3342209.6439067167)
            {
                excessNormLnP = (Math.Log(p) - 14.972947261576024) / 0.04919545466782527;
                return ((((-0.005659596258808297 * excessNormLnP - 0.14507188929416304) * excessNormLnP
                    + 7.689339415245903) * excessNormLnP - 55.387134327335154) * excessNormLnP + 102.49414771231555)
                    / ((((2.1830187648674837e-05 * excessNormLnP - 0.0035379544788458617) * excessNormLnP
                    + 0.08874558290759893) * excessNormLnP - 0.5647949699052269) * excessNormLnP + 1);
            }
            // Used for any pressure above the previous cut-off, with no upper limit. At a
            // normalized value of 0 it gives 106.25. At +1 (p ≈ 3.51e6) the numerator is about
            // 0.2741 and the denominator about 0.00255, which gives ≈ 107.5, matching
            // MaxTemperature.
            excessNormLnP = (Math.Log(p) - 15.04666218661611) / 0.024519470372260876;
            return ((((-0.19965472117012006 * excessNormLnP - 18.115430540206916) * excessNormLnP
                + 150.7745098716061) * excessNormLnP - 238.43598023680914) * excessNormLnP + 106.25068868281457)
                / ((((0.0003276071751230347 * excessNormLnP - 0.18751993215731755) * excessNormLnP
                + 1.445599595106529) * excessNormLnP - 2.2558571951826183) * excessNormLnP + 1);
        }
        #endregion Liquid
        #region Vapor
        /// <summary>
        /// Uses the same band layout as the liquid correlation, with cut-offs taken from
        /// GetVaporSatPressure. At p = 216360.78 the first band's coefficients sum to about 0,
        /// giving t = 0. Bands 3 and 4 use rational forms in ln p where the liquid side uses a
        /// quartic and a ratio in p.
        /// </summary>
        public override double GetVaporSatTemperature(double p)
        {
            double excessNormLnP;
            if (p <= 216360.78086774878)
            {
                excessNormLnP = (Math.Log(p) - 11.88218263103186) / 0.40251994406026714;
                return (((0.0006403660706539107 * excessNormLnP + 0.018622766093777) * excessNormLnP
                    + 0.4421234035103209) * excessNormLnP + 9.981377233906219) * excessNormLnP - 10.442763769580996;
            }
            if (p <= 1276596.3960290146)
            {
                excessNormLnP = (Math.Log(p) - 13.17220530189552) / 0.887502726803393;
                return (((0.008828361353519795 * excessNormLnP + 0.2846905372601712) * excessNormLnP
                    + 3.220924896610576) * excessNormLnP + 29.715309462739825) * excessNormLnP + 26.770246742035873;
            }
            // A cubic over a cubic in ln p covering the 60..90 band. At the centre it returns
            // 74.41, close to the liquid side's 74.41.
            if (p <= 2477028.6711750496)
            {
                excessNormLnP = (Math.Log(p) - 14.391139156031535) / 0.33143112733262114;
                return (((0.4530673066702447 * excessNormLnP - 2.2827892033297768) * excessNormLnP
                    - 21.058001170920157) * excessNormLnP + 74.41109392792633)
                    / (((-0.001961474112206485 * excessNormLnP + 0.05901793746453521) * excessNormLnP
                    - 0.4845745649040327) * excessNormLnP + 1);
            }
            // Unlike the liquid side, this band normalizes ln p (centre 14.8232, half-width
            // 0.1006). Its edges still match the vapor pressures at 90 and 100 degrees, and the
            // centre gives 94.95.
            if (p <= 3029020.343705619)
            {
                excessNormLnP = (Math.Log(p) - 14.82316004483092) / 0.10058976146676546;
                return ((-0.5061122528687454 * excessNormLnP - 8.675986089844619) * excessNormLnP + 94.95498759185462)
                    / ((0.0017803430725429337 * excessNormLnP - 0.14405145058113) * excessNormLnP + 1);
            }
            // Quartic over quartic, centre 14.9729 in ln p, returning 102.49 at the centre.
            if (p <= 3342198.5390419317)
            {
                excessNormLnP = (Math.Log(p) - 14.97294459996217) / 0.04919479366448343;
                return ((((-0.005675723327518367 * excessNormLnP - 0.1456495101737357) * excessNormLnP
                    + 7.703688084111059) * excessNormLnP - 55.44205129686882) * excessNormLnP + 102.49414678529168)
                    / ((((2.188380174317217e-05 * excessNormLnP - 0.0035472807583379895) * excessNormLnP
                    + 0.08889864614971543) * excessNormLnP - 0.565330788821381) * excessNormLnP + 1);
            }
            // Open-ended last band, as on the liquid side. The denominator coefficients differ
            // slightly, so the result near the top edge differs slightly from the liquid curve.
            excessNormLnP = (Math.Log(p) - 15.046660108270835) / 0.02452071464418193;
            return ((((-0.23016946837058727 * excessNormLnP - 20.951989285687862) * excessNormLnP
                + 173.00388019492914) * excessNormLnP - 255.86636302639442) * excessNormLnP + 106.25076683373173)
                / ((((0.0003847038793480806 * excessNormLnP - 0.21670384674763232) * excessNormLnP
                + 1.656746962226606) * excessNormLnP - 2.4199057240261546) * excessNormLnP + 1);
        }
        #endregion Vapor
        #endregion Temperature
        #endregion Saturation properties
        #region Single-phase properties estimation
        /// <summary>
        /// Uses the single-phase vapor or liquid density tables when t is at least 0.5 away from
        /// saturation. Otherwise it defers to the base, which also gets the x argument that the
        /// single-phase path ignores. With the default t = NaN, both margin tests in TrySinglePhase
        /// fail, so the base handles the call.
        /// </summary>
        public override double GetDensity(double p, double t = double.NaN, double x = 0)
        {
            if (TrySinglePhase(p, t, vaporDensityPieces, liquidDensityPieces,
                out double value))
                return value;

            return base.GetDensity(p, t, x);
        }
        /// <summary>
        /// Same dispatch as GetDensity, using the specific heat tables.
        /// </summary>
        public override double GetSpecificHeat(double p, double t = double.NaN, double x = 0)
        {
            if (TrySinglePhase(p, t, vaporSpecificHeatPieces, liquidSpecificHeatPieces,
                out double value))
                return value;

            return base.GetSpecificHeat(p, t, x);
        }
        /// <summary>
        /// Same dispatch as GetDensity, using the thermal conductivity tables.
        /// </summary>
        public override double GetThermalConductivity(double p, double t = double.NaN,
            double x = 0)
        {
            if (TrySinglePhase(p, t, vaporThermalConductivityPieces,
                liquidThermalConductivityPieces, out double value))
                return value;

            return base.GetThermalConductivity(p, t, x);
        }
        /// <summary>
        /// Same dispatch as GetDensity, using the dynamic viscosity tables.
        /// </summary>
        public override double GetDynamicViscosity(double p, double t = double.NaN, double x = 0)
        {
            if (TrySinglePhase(p, t, vaporDynamicViscosityPieces,
                liquidDynamicViscosityPieces, out double value))
                return value;

            return base.GetDynamicViscosity(p, t, x);
        }
        /// <summary>
        /// Decides whether (p, t) lies clearly on one side of saturation. Vapor is checked first,
        /// but because GetLiquidSatTemperature never exceeds GetVaporSatTemperature, at most one
        /// branch can match. Example at p = 216365.89, where the liquid saturation temperature is
        /// about 0.0000 and the vapor one about 0.0006: t = 5 takes the vapor path with an offset
        /// of about 5.0, and t = −3 takes the liquid path with an offset of 3. For t = 0.3, the
        /// superheat is about 0.3 and the subcooling about −0.3, so it returns false.
        /// </summary>
        private bool TrySinglePhase(double p, double t, double[][,] vaporPieces, double[][,] liquidPieces,
            out double value)
        {
            // Passes the margin above the vapor saturation temperature as the offset, not t
            // itself. The true flag marks this as the vapor-side call.
            double superheat = t - GetVaporSatTemperature(p);
            if (superheat >= 0.5)
            {
                value = EvaluatePieces(p, superheat, true, vaporPieces, vaporGrid,
                    vaporSaturationTemperatures, vaporOffsetLimits);
                return true;
            }
            // Measured from the liquid saturation temperature, so the liquid offset is positive
            // below saturation. The call for this side passes false as the flag.
            double subcooling = GetLiquidSatTemperature(p) - t;
            if (subcooling >= 0.5)
            {
                value = EvaluatePieces(p, subcooling, false, liquidPieces, liquidGrid,
                    liquidSaturationTemperatures, liquidOffsetLimits);
                return true;
            }
            // A value is required because the parameter is out. The 0 carries no meaning: every
            // caller ignores it and calls the base method when the result is false.
            value = 0;
            return false;
        }
        #endregion Single-phase properties estimation
        /// <summary>
        /// Equal to the outer edges of the temperature bands: the first band's centre −10 minus
        /// half-width 10, and the last band's centre 106.25 plus half-width 1.25.
        /// </summary>
        public override double MinTemperature => -20;
        public override double MaxTemperature => 107.5;

        #region Property evaluation methods

        #region Liquid phase properties at saturation

        /// <summary>
        /// Quartic per band, with the same six bands and normalizations as the saturation pressure
        /// curves. Neighbouring bands agree at their shared edge. At t = 0, the first band (value
        /// 1) and the second band (value −1) both give 1258.12. At t = 75 the result is 971.60.
        /// </summary>
        internal override double GetLiquidDensity(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((-0.0010907682235761365 * excessNormT - 0.03002079703153464) * excessNormT
                    - 0.48916144761459707) * excessNormT - 28.671958708913703) * excessNormT + 1287.3143613129928;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((-0.6557893186125177 * excessNormT - 2.558674529230933) * excessNormT
                    - 9.865299534961444) * excessNormT - 103.67767030134101) * excessNormT + 1162.4068736142112;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((-0.8553615206096424 * excessNormT - 2.8195376299966655) * excessNormT
                    - 10.478610169911882) * excessNormT - 82.56657456471993) * excessNormT + 971.59729942587;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((-0.25946750452808953 * excessNormT - 1.0419475343705733) * excessNormT
                    - 4.948388713735543) * excessNormT - 46.41201097000469) * excessNormT + 832.6311132545203;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((-0.2957986745182063 * excessNormT - 1.0610880901649802) * excessNormT
                    - 4.4235047935949074) * excessNormT - 37.03286012490189) * excessNormT + 746.5946537849277;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((-0.6859308949240474 * excessNormT - 1.7618840331372247) * excessNormT
                - 5.066358532619194) * excessNormT - 32.444695203414206) * excessNormT + 675.3271122927395;
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands. At t = 30 it returns 240395.24,
        /// compared with 398402.71 from GetVaporEnthalpy at the same temperature.
        /// </summary>
        internal override double GetLiquidEnthalpy(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((0.149904453229836 * excessNormT + 4.145929166927787) * excessNormT
                    + 97.26412431769432) * excessNormT + 12832.928676894282) * excessNormT + 187181.96249400562;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((49.998543718406395 * excessNormT + 267.9674924728812) * excessNormT
                    + 1560.6532810472143) * excessNormT + 41621.47488304143) * excessNormT + 240395.2416795864;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((79.74771357305607 * excessNormT + 263.5730651374113) * excessNormT
                    + 1145.5322447863482) * excessNormT + 24674.153115482477) * excessNormT + 307607.78210212686;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((24.00192068353932 * excessNormT + 96.62242733406468) * excessNormT
                    + 479.4040493293703) * excessNormT + 10135.804489478613) * excessNormT + 343499.809187906;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((27.746671936265408 * excessNormT + 98.95318799992886) * excessNormT
                    + 415.7728958487115) * excessNormT + 6381.111735126785) * excessNormT + 360272.1874300733;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((65.8624563773804 * excessNormT + 167.81749213601677) * excessNormT
                + 477.01184934020336) * excessNormT + 4498.145462967879) * excessNormT + 371318.8605703713;
        }

        /// <summary>
        /// A ratio of polynomials per band. The degree varies: quartic over quartic below 60 and
        /// between 100 and 105, quadratic over quadratic for 60..100, and cubic over cubic above
        /// 105. At each band centre the denominator is 1, so t = 30 gives 1386.38 and t = 75 gives
        /// 1696.70.
        /// </summary>
        internal override double GetLiquidSpecificHeat(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return ((((-0.09492030446081562 * excessNormT + 0.06882345695694295) * excessNormT
                    + 46.14212102043927) * excessNormT - 58.27030984107587) * excessNormT + 1281.4090705397855)
                    / ((((-0.0001100423629765146 * excessNormT - 0.00047992087961379326) * excessNormT
                    + 0.035919313527649877) * excessNormT - 0.060366840662297916) * excessNormT + 1);
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return ((((15.872912120931156 * excessNormT - 213.52168553771273) * excessNormT
                    + 466.5147174153568) * excessNormT - 435.07629464562496) * excessNormT + 1386.3820577795655)
                    / ((((0.017783267137048142 * excessNormT - 0.17877845558907524) * excessNormT
                    + 0.34471707089147685) * excessNormT - 0.3924063324907934) * excessNormT + 1);
            }
            // Quadratic over quadratic for 60..90. At t = 90 (value 1) the numerator is 1105.04
            // and the denominator 0.536, giving about 2061.
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return ((10.01646469409139 * excessNormT - 601.6772889438165) * excessNormT + 1696.6990243240612)
                    / ((0.016654838886097423 * excessNormT - 0.48040257517513396) * excessNormT + 1);
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return ((44.39333493642142 * excessNormT - 728.4729622962122) * excessNormT + 2345.1266557054246)
                    / ((0.03856292697207664 * excessNormT - 0.4745347914012683) * excessNormT + 1);
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return ((((0.011201453713688359 * excessNormT - 26.67202870919492) * excessNormT
                    + 455.467248654554) * excessNormT - 2339.8646549683726) * excessNormT + 3605.787551891881)
                    / ((((6.768813796043105e-05 * excessNormT - 0.021050052501095706) * excessNormT
                    + 0.2546583044995714) * excessNormT - 0.9068602696385142) * excessNormT + 1);
            }
            // Cubic over cubic for t above 105, with no clamp above MaxTemperature. At t = 106.25
            // it returns 7259.82.
            excessNormT = (t - 106.25) / 1.25;
            return (((-653.9679776076882 * excessNormT + 7752.864232353361) * excessNormT
                - 14164.00751705589) * excessNormT + 7259.818688804769)
                / (((-0.47763655397238836 * excessNormT + 1.8831473490026838) * excessNormT
                - 2.391831884194289) * excessNormT + 1);
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands. At t = 30 it returns 0.071736. The
        /// last band's linear coefficient is positive, so the curve rises again above 105.
        /// </summary>
        internal override double GetLiquidThermalConductivity(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((2.2274062950900513e-08 * excessNormT + 1.1131125208310485e-06) * excessNormT
                    + 3.111002789965932e-05) * excessNormT - 0.003605220631824928) * excessNormT + 0.08559419484486472;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((-8.185939675360667e-06 * excessNormT - 3.62231492342109e-06) * excessNormT
                    + 0.0003512939768334504) * excessNormT - 0.009938488364732512) * excessNormT + 0.07173600091070921;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((2.7774982115872787e-05 * excessNormT + 3.978608840231256e-05) * excessNormT
                    + 9.872179678943744e-05) * excessNormT - 0.004466589117592979) * excessNormT + 0.05758369846011539;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((4.188185405732578e-05 * excessNormT + 0.00010630119518858212) * excessNormT
                    + 0.00020809885538222752) * excessNormT - 0.0010861333716136708) * excessNormT + 0.0520535793239654;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((9.23045493229014e-05 * excessNormT + 0.0002547852475906474) * excessNormT
                    + 0.0006024871270106416) * excessNormT + 0.0006903837242554956) * excessNormT + 0.051574105152492465;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((0.0016112961244688512 * excessNormT + 0.002253043352361474) * excessNormT
                + 0.0019022953403891546) * excessNormT + 0.003827223331004324) * excessNormT + 0.055780741019179944;
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands. At t = 30 it returns 1.8030e-4, and at
        /// t = 75 it returns 1.0095e-4.
        /// </summary>
        internal override double GetLiquidDynamicViscosity(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((2.10248320186478e-08 * excessNormT - 2.615777211424554e-07) * excessNormT
                    + 3.1841934925283745e-06) * excessNormT - 3.9000590143701166e-05) * excessNormT + 0.00029798653151427116;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((4.3255831814599237e-07 * excessNormT - 2.4204689451325702e-06) * excessNormT
                    + 1.2050982801411207e-05) * excessNormT - 6.672608019744502e-05) * excessNormT + 0.00018029949171183976;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((-4.818441817482155e-08 * excessNormT - 2.800426614077521e-07) * excessNormT
                    + 1.0408171594801249e-06) * excessNormT - 2.140956797529551e-05) * excessNormT + 0.00010095424031081077;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((-1.6804821687898975e-08 * excessNormT - 6.888092569413e-08) * excessNormT
                    - 1.6138698443850979e-07) * excessNormT - 6.978529474013315e-06) * excessNormT + 7.338804382183179e-05;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((-1.1764150802801565e-09 * excessNormT - 1.2907436566775057e-07) * excessNormT
                    - 4.0772672297590105e-07) * excessNormT - 4.25113937692776e-06) * excessNormT + 6.219113101145859e-05;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((-6.026116139261049e-08 * excessNormT - 1.5512445166365458e-07) * excessNormT
                - 4.551906809849703e-07) * excessNormT - 3.3999783209186993e-06) * excessNormT + 5.436236320060213e-05;
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands. At t = 30 it returns 0.0080728, which
        /// is almost equal to GetVaporSurfaceTension's 0.0080712 at the same temperature.
        /// </summary>
        internal override double GetLiquidSurfaceTension(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((4.5521847132445743e-07 * excessNormT - 5.742111052212585e-06) * excessNormT
                    + 6.553548588973668e-05) * excessNormT - 0.0016782390735086267) * excessNormT + 0.014003439060934172;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((1.6866612479441277e-05 * excessNormT - 2.2147314931726202e-05) * excessNormT
                    + 0.0002766673582554185) * excessNormT - 0.003996998314163563) * excessNormT + 0.008072768980904246;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((5.7135348459608815e-06 * excessNormT + 2.788932354116215e-06) * excessNormT
                    + 8.75938464426091e-05) * excessNormT - 0.001547635187847837) * excessNormT + 0.002709003685761525;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((4.0587123128446457e-07 * excessNormT + 2.6582734819956663e-06) * excessNormT
                    + 2.299238477704538e-05) * excessNormT - 0.00040464571551603295) * excessNormT + 0.0008320791135140071;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((1.5000115103434855e-07 * excessNormT + 1.0319127952955168e-06) * excessNormT
                    + 1.0779845685293674e-05) * excessNormT - 0.00015548700627028323) * excessNormT + 0.00028810498717698384;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((1.055490850182017e-07 * excessNormT + 4.980382439234111e-07) * excessNormT
                + 4.782406229244194e-06) * excessNormT - 5.663618706264874e-05) * excessNormT + 8.355363640533642e-05;
        }

        #endregion Liquid phase properties at saturation

        #region Vapor phase properties at saturation

        /// <summary>
        /// Quartic per band on the shared temperature bands. At the band centres it returns 8.37 at
        /// −10, 31.49 at 30, 108.60 at 75 and 324.07 at 106.25, rising toward the liquid values at
        /// the top of the range.
        /// </summary>
        internal override double GetVaporDensity(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((0.0015105396101324424 * excessNormT + 0.03525524086461665) * excessNormT
                    + 0.47684351799691826) * excessNormT + 3.1836175589228004) * excessNormT + 8.369824686451267;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((0.5963795562188249 * excessNormT + 2.521114723187049) * excessNormT
                    + 10.173193146032624) * excessNormT + 27.67283114825206) * excessNormT + 31.491424713033396;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((0.840597174301242 * excessNormT + 2.7680034860717777) * excessNormT
                    + 10.36172461240773) * excessNormT + 44.57922903586788) * excessNormT + 108.59985402195466;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((0.25183582186543574 * excessNormT + 1.0251160505027963) * excessNormT
                    + 4.882861858761087) * excessNormT + 33.491164370035925) * excessNormT + 196.53099107051548;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((0.2945854617967904 * excessNormT + 1.051624829928579) * excessNormT
                    + 4.365822515638147) * excessNormT + 30.377810951788277) * excessNormT + 262.95099697596265;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((0.6531831144680648 * excessNormT + 1.7530937889295708) * excessNormT
                + 5.075105167755739) * excessNormT + 28.999673531666748) * excessNormT + 324.065319773487;
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands. The value rises up to about 95
        /// (422382.69), then falls: 418196.90 at 102.5 and 412218.40 at 106.25.
        /// </summary>
        internal override double GetVaporEnthalpy(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((-0.12088559122481449 * excessNormT - 6.921494016256512) * excessNormT
                    - 52.61085287074154) * excessNormT + 6945.853187083358) * excessNormT + 371957.1365974641;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((-99.00522368219578 * excessNormT - 416.62438262154046) * excessNormT
                    - 1478.322488566541) * excessNormT + 18398.666011578087) * excessNormT + 398402.7058932745;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((-121.13179311305592 * excessNormT - 405.59020011579446) * excessNormT
                    - 1569.6919969268556) * excessNormT + 4518.848899142259) * excessNormT + 420611.5022990487;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((-34.525994570932866 * excessNormT - 143.1251220490283) * excessNormT
                    - 707.0188835397668) * excessNormT - 1249.6653125055266) * excessNormT + 422382.69165159133;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((-39.56746662517011 * excessNormT - 142.8021934292438) * excessNormT
                    - 608.8724609833669) * excessNormT - 2557.0985386524485) * excessNormT + 418196.8955344529;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((-84.37625256540383 * excessNormT - 230.57401134369945) * excessNormT
                - 685.3845253442619) * excessNormT - 3169.3438236094257) * excessNormT + 412218.39781771926;
        }

        /// <summary>
        /// A ratio of polynomials per band: quartic over quartic in most bands, and quadratic over
        /// quadratic for 90..100 and above 105. At the centres it returns 847.14 at −10, 991.96 at
        /// 30 and 10500.23 at 106.25.
        /// </summary>
        internal override double GetVaporSpecificHeat(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return ((((0.013488203601593926 * excessNormT + 0.5246679270737539) * excessNormT
                    - 16.215096619992103) * excessNormT + 1.3495856709365635) * excessNormT + 847.1373362848811)
                    / ((((9.530821049041904e-07 * excessNormT + 0.0011989225162653792) * excessNormT
                    - 0.01957782932110952) * excessNormT - 0.03212571458311177) * excessNormT + 1);
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return ((((-12.49336111594536 * excessNormT - 240.50341516231487) * excessNormT
                    + 1197.901487125664) * excessNormT - 1307.3152438019913) * excessNormT + 991.9588617362969)
                    / ((((0.006534241781878336 * excessNormT - 0.39931144746294933) * excessNormT
                    + 1.379874584062236) * excessNormT - 1.4614071448858965) * excessNormT + 1);
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return ((((-6.385348477301273 * excessNormT - 25.005810879038464) * excessNormT
                    + 130.43389317846248) * excessNormT - 18.920374605925463) * excessNormT + 1420.2252599778992)
                    / ((((-0.007590365904599494 * excessNormT - 0.04787495774636552) * excessNormT
                    + 0.04997081425905314) * excessNormT - 0.23593542865557682) * excessNormT + 1);
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return ((-36.15525583711279 * excessNormT + 25.936051815255485) * excessNormT + 2429.9691393199832)
                    / ((-0.04617808833074122 * excessNormT - 0.2433681331477553) * excessNormT + 1);
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return ((((1.6680744349098149 * excessNormT - 0.04577929034644688) * excessNormT
                    - 342.20715877580176) * excessNormT - 97.22873528349922) * excessNormT + 4495.452089708156)
                    / ((((0.0021318555553762053 * excessNormT + 0.024950679059184466) * excessNormT
                    - 0.09236347527594546) * excessNormT - 0.36365126098759504) * excessNormT + 1);
            }
            excessNormT = (t - 106.25) / 1.25;
            return ((284.49003473340525 * excessNormT - 7966.07282351238) * excessNormT + 10500.227148634905)
                / ((0.3847828927591763 * excessNormT - 1.2541836861678348) * excessNormT + 1);
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands. At t = 30 it returns 0.014030, about a
        /// fifth of the liquid value at the same temperature.
        /// </summary>
        internal override double GetVaporThermalConductivity(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((1.362828808231332e-07 * excessNormT + 1.2781768256608443e-06) * excessNormT
                    + 1.4741542473490167e-06) * excessNormT + 0.0007654205182114505) * excessNormT + 0.010811103084706012;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((7.16569878880809e-05 * excessNormT + 0.00020817425783213568) * excessNormT
                    + 0.00036564437738167776) * excessNormT + 0.002679348543753548) * excessNormT + 0.01402963365318722;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((0.00013497298687402404 * excessNormT + 0.0003879772235519919) * excessNormT
                    + 0.0009993481414043528) * excessNormT + 0.0034968009405853986) * excessNormT + 0.020104914855901677;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((5.859166636856423e-05 * excessNormT + 0.0002020811832722189) * excessNormT
                    + 0.0007366247298067096) * excessNormT + 0.0035180961593599454) * excessNormT + 0.028048975094774338;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((0.00012351677850688518 * excessNormT + 0.000338238436933328) * excessNormT
                    + 0.0009654221785778704) * excessNormT + 0.004284761602895865) * excessNormT + 0.03609842991632621;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((0.0009108707702795624 * excessNormT + 0.0016160953584668136) * excessNormT
                + 0.0022951632293839257) * excessNormT + 0.00670241735844841) * excessNormT + 0.0469228476304919;
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands. At t = 30 it returns 1.2614e-5, and at
        /// t = 106.25 it returns 2.5071e-5.
        /// </summary>
        internal override double GetVaporDynamicViscosity(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((-1.5534227239538258e-10 * excessNormT + 7.60657813629341e-10) * excessNormT
                    + 1.816812442485212e-09) * excessNormT + 4.295175444324482e-07) * excessNormT + 1.0820993961176642e-05;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((2.7305074424232404e-08 * excessNormT + 7.152369664758012e-08) * excessNormT
                    + 1.3041605977376023e-07) * excessNormT + 1.4477161786598577e-06) * excessNormT + 1.2614452374702256e-05;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((5.023396022895564e-08 * excessNormT + 1.439791967739538e-07) * excessNormT
                    + 3.651458232139953e-07) * excessNormT + 1.5010634201524774e-06) * excessNormT + 1.5521076217691164e-05;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((1.7849776449669776e-08 * excessNormT + 6.770443181209916e-08) * excessNormT
                    + 2.6562339035104633e-07) * excessNormT + 1.3624987976305456e-06) * excessNormT + 1.8728228680702478e-05;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((2.2417559437423267e-08 * excessNormT + 7.74177941667759e-08) * excessNormT
                    + 2.882954002471113e-07) * excessNormT + 1.5142602903114858e-06) * excessNormT + 2.1722870201739565e-05;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((5.165354665422462e-08 * excessNormT + 1.364049046104403e-07) * excessNormT
                + 3.753159689492997e-07) * excessNormT + 1.7361067801198696e-06) * excessNormT + 2.5070803415029148e-05;
        }

        /// <summary>
        /// Quartic per band on the shared temperature bands, with coefficients close to
        /// GetLiquidSurfaceTension. At t = 106.25 it returns 8.368e-5, compared with 8.355e-5 on
        /// the liquid side.
        /// </summary>
        internal override double GetVaporSurfaceTension(double t)
        {
            double excessNormT;
            if (t <= 0)
            {
                excessNormT = (t + 10) / 10;
                return (((4.459020373631233e-07 * excessNormT - 5.668762887829689e-06) * excessNormT
                    + 6.508395853996692e-05) * excessNormT - 0.001676061551186282) * excessNormT + 0.013997382716835947;
            }
            if (t <= 60)
            {
                excessNormT = (t - 30) / 30;
                return (((1.6759691093777776e-05 * excessNormT - 2.1833086404762217e-05) * excessNormT
                    + 0.0002759904023739957) * excessNormT - 0.0039954124755064244) * excessNormT + 0.008071186607960208;
            }
            if (t <= 90)
            {
                excessNormT = (t - 75) / 15;
                return (((5.6293217456152416e-06 * excessNormT + 2.7632761099521518e-06) * excessNormT
                    + 8.762405756734461e-05) * excessNormT - 0.0015473122849264348) * excessNormT + 0.002708888751387352;
            }
            if (t <= 100)
            {
                excessNormT = (t - 95) / 5;
                return (((3.663448773099122e-07 * excessNormT + 2.628782474447983e-06) * excessNormT
                    + 2.3035653279460196e-05) * excessNormT - 0.0004045843206443783) * excessNormT + 0.0008322355855571293;
            }
            if (t <= 105)
            {
                excessNormT = (t - 102.5) / 2.5;
                return (((1.4975656049693983e-07 * excessNormT + 1.0306817911258789e-06) * excessNormT
                    + 1.0770471582086366e-05) * excessNormT - 0.0001555068588907697) * excessNormT + 0.00028828564030174207;
            }
            excessNormT = (t - 106.25) / 1.25;
            return (((1.0482273902441422e-07 * excessNormT + 4.972887216213583e-07) * excessNormT
                + 4.777352476594061e-06) * excessNormT - 5.666834838026e-05) * excessNormT + 8.367645647042442e-05;
        }

        #endregion Vapor phase properties at saturation

        #endregion Property evaluation methods
    }
}
