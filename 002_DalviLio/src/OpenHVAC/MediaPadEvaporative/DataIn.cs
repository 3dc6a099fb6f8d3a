namespace DalviLio.OpenHVAC.MediaPadEvaporative
{
    /// <summary>
    /// Input of an evaporative-pad module sizing. Sizes in mm, air flow in m3/h, altitude in m,
    /// temperature in degC, relative humidity in %. An available size of 0 is taken from the
    /// external size less the casing.
    /// </summary>
    public class DataIn
    {
        public string Model { get; set; }
        public int PadThickness { get; set; }
        /// <summary>1 includes the droplet eliminator even where the face velocity does not need it.</summary>
        public int UseAlwaysDropletEliminator { get; set; }
        public double AvailableWidth { get; set; }
        public double AvailableHeight { get; set; }
        public double ExternalWidth { get; set; }
        public double ExternalHeight { get; set; }
        public double Altitude { get; set; }
        public double AirFlow { get; set; }
        public double DryBulbTemperature { get; set; }
        public double RelativeHumidity { get; set; }

        internal bool MustBeVdi { get; private set; }

        /// <summary>MustBeVDI as read from the input: any value above 0 asks for the VDI variant.</summary>
        public void SetMusBeVdi(int mustBeVdi)
        {
            MustBeVdi = mustBeVdi > 0;
        }
    }
}
