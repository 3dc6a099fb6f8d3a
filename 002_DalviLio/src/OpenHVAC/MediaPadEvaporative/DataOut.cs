namespace DalviLio.OpenHVAC.MediaPadEvaporative
{
    /// <summary>
    /// Result of an evaporative-pad module sizing: the fields of <see cref="DataOutV2"/> (units in
    /// their remarks) and the description of an error. ErrorCode 0 is a sized module; 1 unknown
    /// model, 2 pad thickness not in the catalogue, 3 inlet air or air flow out of range, 4 the
    /// available size holds no pad, 5 face velocity over the maximum (air flow too large for the
    /// size), 6 no pump for the irrigation flow.
    /// </summary>
    public class DataOut : DataOutV2
    {
        public string ErrorDescription { get; set; }

        public bool IsVdi()
        {
            return IsVDI;
        }

        internal DataOut Error(int errorCode, string errorDescription)
        {
            ErrorCode = errorCode;
            ErrorDescription = errorDescription;
            return this;
        }
    }
}
