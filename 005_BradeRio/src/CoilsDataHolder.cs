/*
 * One collector row as ReadTable fills it: sizes, connection texts, and the E, F and G values that
 * TubePositionCalculator turns into plate length and tube width offsets.
 */
namespace BradeRio
{
    public class CoilsDataHolder
    {
        public int id { get; set; }
        public int rows { get; set; }
        public string connection { get; set; }
        public string connectionDN { get; set; }
        /// <summary>
        /// Filled from the same column as collector_connection.
        /// </summary>
        public string connectionpressure { get; set; }
        public string material { get; set; }
        public int flowcycles { get; set; }
        public double pipeheight { get; set; }
        public int gabaritas { get; set; }
        public double pipewidth { get; set; }
        public double pipelength { get; set; }
        public double width { get; set; }
        public double E { get; set; }
        public string F { get; set; }
        public string G { get; set; }
        public string Diameter { get; set; }
        public string collector_connection { get; set; }
    }
}
