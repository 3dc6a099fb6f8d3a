/*
 * Extension predicates that sort input types, air and tube flow units and dimensioning choices
 * into categories; each is a plain membership test on the enum value and keeps no state.
 */
namespace QuareTro
{
    public static class EnumsHelper
    {
        public static bool IsTemperature(this InputType input) => input == InputType.TempDiff || input == InputType.OutletTemp;

        public static bool IsFlowRate(this InputType input) => input == InputType.FlowRate || input == InputType.FlowRateParent;

        public static bool IsBiphase(this InputType input) => input == InputType.EvapCondTemp || input == InputType.EvapCondPress;

        /// <summary>
        /// The three per-hour units include KgPerHour, a mass unit, which IsVolumetric leaves out.
        /// </summary>
        public static bool IsByHour(this AirFlowRateUnit input) => input == AirFlowRateUnit.KgPerHour || input == AirFlowRateUnit.CubeFeetPerHour || input == AirFlowRateUnit.CubeMeterPerHour;
        
        /// <summary>
        /// Each dimensioning choice fixes one length and one height. OverallLengthOnly gives
        /// overall length and finned height, OverallHeightOnly gives overall height and finned
        /// length, OverallLengthHeight gives both overall values, and FinnedLengthHeihgt gives both
        /// finned ones.
        /// </summary>
        public static bool HasOverallLength(this DimensioningType input) => input == DimensioningType.OverallLengthHeight || input == DimensioningType.OverallLengthOnly;

        public static bool HasOverallHeight(this DimensioningType input) => input == DimensioningType.OverallLengthHeight || input == DimensioningType.OverallHeightOnly;

        public static bool HasFinnedLength(this DimensioningType input) => input == DimensioningType.FinnedLengthHeihgt || input == DimensioningType.OverallHeightOnly;

        public static bool HasFinnedHeight(this DimensioningType input) => input == DimensioningType.FinnedLengthHeihgt || input == DimensioningType.OverallLengthOnly;

        /// <summary>
        /// Six cubic units count as volumetric; KgPerHour and MeterPerSec do not, and MeterPerSec
        /// is reported by IsVelocity instead.
        /// </summary>
        public static bool IsVolumetric(this AirFlowRateUnit input) =>
            input == AirFlowRateUnit.CubeMeterPerHour || input == AirFlowRateUnit.CubeFeetPerHour ||
            input == AirFlowRateUnit.CubeMeterPerSec || input == AirFlowRateUnit.CubeFeetPerSec ||
            input == AirFlowRateUnit.CubeMeterPerMin || input == AirFlowRateUnit.CubeFeetPerMin;

        public static bool IsVelocity(this AirFlowRateUnit input) => input == AirFlowRateUnit.MeterPerSec;

        /// <summary>
        /// Units not listed here, including any added to the enum later, return false.
        /// </summary>
        public static bool IsVolumetric(this TubesFlowRateUnit input)
        {
            switch (input)
            {
                case TubesFlowRateUnit.CubeDecimeterPerHour:
                case TubesFlowRateUnit.CubeDecimeterPerSec:
                case TubesFlowRateUnit.CubeFeetPerHour:
                case TubesFlowRateUnit.CubeFeetPerMin:
                case TubesFlowRateUnit.GallonPerHour:
                case TubesFlowRateUnit.GallonPerMin:
                    return true;

                default:
                    return false;
            }
        }
    }
}
