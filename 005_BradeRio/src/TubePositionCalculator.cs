/*
 * Computes the collector tube offsets and collector plate sizes for a coil model string and
 * returns them in a BaseGeometry. Each Calculate call clears the shared state, then FindPositions
 * asks ModelHandler to check the model. Only on success are the collector row and model parts
 * loaded, the plate, width, height and length steps run, and the model and size data copied. All
 * steps write into the one data field and read the collector_data and model_parts set by TryLoad.
 * Offsets are kept as text, with the current culture's decimal separator replaced by a period.
 */
using BradeRio.Calculations.DataObjects;
using System;
using System.Globalization;
namespace BradeRio
{
    public class TubePositionCalculator
    {
        /// <summary>
        /// Upper limit for the side plate length, applied in CalculateCollectorData.
        /// </summary>
        public const double max_collector_depth = 95;
        /// <summary>
        /// The current culture's decimal separator, replaced by '.' in every offset string written
        /// below.
        /// </summary>
        char culture;
        Handler handler;
        CoilsDataHolder collector_data;
        WHModelParts model_parts;
        BaseGeometry data;

        public TubePositionCalculator(Handler handler)
        {
            this.handler = handler;
            // Read once here, so a later change of the current culture does not affect this
            // instance.
            culture = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }

        public BaseGeometry Calculate(string model)
        {
            this.Clear();
            return this.FindPositions(model);
        }

        public BaseGeometry Calculate(BaseGeometry input)
        {
            // Clear runs first and resets collector_data and model_parts; the caller's object then
            // receives all writes.
            this.Clear();
            this.data = input;
            return this.FindPositions(input.model);
        }

        BaseGeometry FindPositions(string model)
        {
            // When checkModel fails nothing is calculated: the string overload returns a new empty
            // BaseGeometry, and the BaseGeometry overload returns its input as given.
            if (!this.TryLoad(model))
            {
                return this.data;
            }
            // These steps need collector_data and model_parts from TryLoad; an unknown connection
            // type throws in the width step, after the plate values are already written.
            this.CalculateCollectorData();
            this.CalculateWidth();
            this.CalculateHeight();
            this.CalculateLengths();
            this.MapOtherData(model);

            return this.data;
        }

        void CalculateCollectorData()
        {
            this.data.pipe_length = 130;
            this.data.collector_plate_length = this.collector_data.E;
            this.data.coil_left_length = Constants.EXTRA_LENGTH;
            this.data.collector_bottom_plate_length = this.collector_data.pipelength;
            // The side plate length is capped at max_collector_depth: pipelength 120 gives 95,
            // pipelength 80 stays 80.
            this.data.collector_side_plate_length = this.collector_data.pipelength > max_collector_depth ? max_collector_depth : this.collector_data.pipelength;
        }

        void MapOtherData(string model)
        {
            this.data.model = model;
            // Inner sizes come from ModelHandler, outer sizes from the parsed model parts.
            this.data.inner_length = this.handler.ModelHandler.getInnerLength();
            this.data.inner_height = this.handler.ModelHandler.getInnerHeight(COIL_TYPES.WATER_HEATER);
            this.data.outter_length = this.model_parts.length;
            this.data.outter_height = this.model_parts.height;
            this.data.outter_width = this.model_parts.width;
            this.data.rows = this.model_parts.rows;
            this.data.flowcycles = this.model_parts.flowcycles;
            // finpitchx10 holds the pitch times ten: 25 becomes 2.5.
            this.data.fin_pitch = (double)this.model_parts.finpitchx10 / 10;
            this.data.connection_dn = this.collector_data.connectionDN;
            this.data.connection_inches = this.collector_data.connection;
        }

        void CalculateWidth()
        {
            // For T, tube 1 is offset by F alone and tube 2 by F + G; L1 and L2 swap the two, and
            // any other type throws.
            string collector_connection_type = CollectorConnections.GetCollectorConnectionType(this.model_parts.collectorcon);
            switch (collector_connection_type)
            {
                case "T":
                    this.data.collector_tube_1_offset_width = this.GetWidth(collector_data.F, "0").Replace(this.culture, '.');
                    this.data.collector_tube_2_offset_width = this.GetWidth(collector_data.F, collector_data.G).Replace(this.culture, '.');
                    break;
                case "L1":
                case "L2":
                    this.data.collector_tube_1_offset_width = this.GetWidth(collector_data.F, collector_data.G).Replace(this.culture, '.');
                    this.data.collector_tube_2_offset_width = this.GetWidth(collector_data.F, "0").Replace(this.culture, '.');
                    break;
                default:
                    throw new Exception("Invalid collector connection!");
            }
            if (this.HasFourTubes())
            {
                this.data.collector_tube_3_offset_width = this.data.collector_tube_1_offset_width;
                this.data.collector_tube_4_offset_width = this.data.collector_tube_2_offset_width;
            }
        }

        void CalculateHeight()
        {
            string collector_connection_type = CollectorConnections.GetCollectorConnectionType(this.model_parts.collectorcon);
            switch (collector_connection_type)
            {
                case "T":
                case "L1":
                case "L2":
                    // The tubes sit symmetrically: tube 1 at (height - gap) / 2, and tube 2 one
                    // gap above it. Height 403 gives gap 120, so 141.5 and 261.5; height 500 gives
                    // gap 200, so 150 and 350.
                    this.data.collector_tube_1_offset_height = this.GetHoleHeight().ToString().Replace(this.culture, '.');
                    this.data.collector_tube_2_offset_height = (this.GetHoleHeight() + this.GetMiddleHoleHeight()).ToString().Replace(this.culture, '.');

                    if (this.HasFourTubes())
                    {
                        this.data.collector_tube_3_offset_height = (this.GetHoleHeight() + 100).ToString().Replace(this.culture, '.');
                        this.data.collector_tube_4_offset_height = (this.GetHoleHeight() + this.GetMiddleHoleHeight() - 100).ToString().Replace(this.culture, '.');
                    }
                    break;
                default:
                    throw new Exception("Invalid collector connection!");
            }
        }

        void CalculateLengths()
        {
            // T connections get a length offset of 0; L1 and L2 get 130.
            int default_length = 0;
            string collector_connection_type = CollectorConnections.GetCollectorConnectionType(this.model_parts.collectorcon);
            switch (collector_connection_type)
            {
                case "T":
                    default_length = 0;
                    break;
                case "L1":
                case "L2":
                    default_length = 130;
                    break;
                default:
                    throw new Exception("Invalid collector connection!");
            }
            this.data.collector_tube_1_offset_length = default_length.ToString().Replace(this.culture, '.');
            this.data.collector_tube_2_offset_length = default_length.ToString().Replace(this.culture, '.');
            if (this.HasFourTubes())
            {
                this.data.collector_tube_3_offset_length = default_length.ToString().Replace(this.culture, '.');
                this.data.collector_tube_4_offset_length = default_length.ToString().Replace(this.culture, '.');
            }
        }

        /// <summary>
        /// Adds F and G as numbers. When both hold '/'-separated parts, the parts are summed
        /// pairwise with a '/' after the first sum: "10/20" and "5/5" give "15/25". If only F
        /// contains '/', F is returned unchanged; otherwise "40" and "25" give "65". Parsing and
        /// output use the current culture, which the callers then normalise to '.'.
        /// </summary>
        string GetWidth(string F, string G)
        {
            string result = "";
            
            if (F.Contains("/") && G.Contains("/"))
            {
                string[] f_widths = F.Split('/');
                string[] g_widths = G.Split('/');

                string seperator = "/";

                for (int i = 0; i < f_widths.Length; i++)
                {
                    double f_width = Convert.ToDouble(f_widths[i]);
                    double g_width = Convert.ToDouble(g_widths[i]);

                    result += (f_width + g_width).ToString() + seperator;

                    seperator = "";
                }
            }
            else
            {
                if (F.Contains("/"))
                {
                    return F;
                }
                double F2 = Convert.ToDouble(F);
                double G2 = Convert.ToDouble(G);
                result = (F2 + G2).ToString();
            }

            return result;
        }

        double GetMiddleHoleHeight()
        {
            // Gap between the two tubes: 120 up to height 403, 200 above it.
            if (this.model_parts.height <= 403)
            {
                return 120;
            }
            else
            {
                return 200;
            }
        }

        double GetHoleHeight()
        {
            // height is an int but the gap is a double, so the division keeps halves: (403 - 120)
            // / 2 = 141.5.
            return (this.model_parts.height - this.GetMiddleHoleHeight()) / 2;
        }

        void Clear()
        {
            this.data = new BaseGeometry();
            this.collector_data = null;
            this.model_parts = null;
        }

        bool TryLoad(string model)
        {
            // A result of 0 is taken as success; only then are the selected collector and the
            // model parts fetched, so after a failed check they stay null.
            if (this.handler.ModelHandler.checkModel(model, CALCULATION_MODES.NORMAL, null) == 0)
            {
                this.collector_data = this.handler.ModelHandler.GetCurrentlySelectedCoil();
                this.model_parts = this.handler.ModelHandler.GetCurrentModelParts();
                return true;
            }
            return false;
        }

        bool HasFourTubes()
        {
            switch (this.model_parts.tubes)
            {
                default:
                    return false;
            }
        }
    }
}
