/*
 * Holds the parsed parts of a coil model code and rebuilds code strings from them. ToModel joins
 * all parts with '-' after a leading "H", translating the side, collector connection and collector
 * type into a three-letter code with fixed defaults. ToCollectorConnections returns only that
 * code, and ToCollector a shorter collector key. GetCoilType maps the type text to COIL_TYPES.
 */
namespace BradeRio
{
    public class WHModelParts
    {
        public string coilType {get; set;}
        public int length {get; set;}
        public int height {get; set;}
        public int width {get; set;}
        public int rows {get; set;}
        public int tubes {get; set;}
        public int finpitchx10 {get; set;}
        public int flowcycles {get; set;}
        public string collectorcon {get; set;}
        public string dn {get; set;}
        public string nuorcon {get; set;}
        public int frame_material {get; set;}

        public string collectorType { get; set; } // T0, T2, T4
        public string connectionSide { get; set; } // Left, Right


        /// <summary>
        /// New instances default to a WH coil with frame_material 0; other properties stay null or
        /// 0.
        /// </summary>
        public WHModelParts()
        {
            this.coilType = "WH";
            this.frame_material = 0;
        }

        /// <summary>
        /// Only the exact texts "WH" and "WQ" are recognised; anything else, including null, gives
        /// UNKNOWN.
        /// </summary>
        public COIL_TYPES GetCoilType()
        {
            if (this.coilType == "WH")
            {
                return COIL_TYPES.WATER_HEATER;
            }
            else if (this.coilType == "WQ")
            {
                return COIL_TYPES.WATER_COOLER;
            }
            return COIL_TYPES.UNKNOWN;
        }

        /// <summary>
        /// Example: WH, 1000, 500, 200, rows 2, tubes 16, finpitchx10 25, flowcycles 4, side Left,
        /// collectorcon L1 and type T4 give "H-WH-1000-500-200-02-16-25-04-LB4", then the material
        /// text, dn and nuorcon, each after a '-'.
        /// </summary>
        public string ToModel(bool is_deprecated = false)
        {
            string result = "H";
            result = this.Add(result, this.coilType);
            result = this.Add(result, this.length.ToString());
            result = this.Add(result, this.height.ToString());
            result = this.Add(result, this.width.ToString());
            // {0:00} pads to at least two digits: 2 becomes "02", 12 stays "12".
            result = this.Add(result, string.Format("{0:00}", this.rows));
            result = this.Add(result, string.Format("{0:00}", this.tubes));
            result = this.Add(result, this.finpitchx10.ToString());
            result = this.Add(result, string.Format("{0:00}", this.flowcycles));
            result = this.Add(result, this.CollectorConnections(is_deprecated));
            result = this.Add(result, FrameMaterial.GetMaterialString(this.frame_material));
            result = this.Add(result, this.dn);
            result = this.Add(result, this.nuorcon);
            return result;
        }

        /// <summary>
        /// Builds a side letter, a connection letter and a type digit: Right/Left give R/L, T/L1/L2
        /// give T/B/A, and T0/T2/T4 give 0/2/4. Unrecognised or null values fall back to R, T and
        /// 2, so the code always has three characters.
        /// </summary>
        string CollectorConnections(bool is_deprecated)
        {
            string connection_type = "";
            if (this.connectionSide == "Right")
            {
                connection_type = "R";
            }
            else if (this.connectionSide == "Left")
            {
                connection_type = "L";
            }
            else
            {
                connection_type = "R"; // Default type
            }

            if (this.collectorcon == "T")
            {
                connection_type += "T";
            }
            else if (this.collectorcon == "L1")
            {
                connection_type += "B";
            }
            else if (this.collectorcon == "L2")
            {
                connection_type += "A";
            }
            else
            {
                connection_type += "T"; // Default type
            }

            if (this.collectorType == "T0")
            {
                connection_type += "0";
            }
            else if (this.collectorType == "T2")
            {
                connection_type += "2";
            }
            else if (this.collectorType == "T4")
            {
                connection_type += "4";
            }
            else
            {
                connection_type += "2";
            }

            return connection_type;
        }

        /// <summary>
        /// Add prefixes '-', so the result starts with a dash, as in "-LB4".
        /// </summary>
        public string ToCollectorConnections(bool is_deprecated = false)
        {
            string result = "";
            result = this.Add(result, this.CollectorConnections(is_deprecated));
            return result;
        }

        /// <summary>
        /// Also starts with '-', and uses collectorcon as raw text such as "L1" rather than the
        /// letter code; the third part is the fixed text "50".
        /// </summary>
        public string ToCollector()
        {
            string result = "";
            result = this.Add(result, string.Format("{0:00}", this.rows));
            result = this.Add(result, string.Format("{0:00}", this.tubes));
            result = this.Add(result, "50");
            result = this.Add(result, string.Format("{0:00}", this.flowcycles));
            result = this.Add(result, this.collectorcon);
            result = this.Add(result, this.dn);
            result = this.Add(result, this.nuorcon);
            return result;
        }

        /// <summary>
        /// Prefixes a '-' even when input is empty; a null part adds nothing after it.
        /// </summary>
        string Add(string input, string part)
        {
            return input + "-" + part;
        }
    }
}
