/*
 * Holds four settable integers with no logic: a length in millimetres, a flow-cycle range, and
 * collector.
 */
namespace BradeRio
{
    public class LengthByFlowCycles
    {
        public int allowed_length_in_mm { get; set; }
        public int min_flowcycle { get; set; }
        public int max_flowcycle { get; set; }
        public int collector { get; set; }

        public LengthByFlowCycles()
        {

        }
    }
}
