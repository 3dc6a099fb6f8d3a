/*
 * Pairs a D1 length (leistinasIlgis) with a dn_iki_ratu count (ratukuSk), as
 * ReadPossibleCollectorLengths creates it.
 */
namespace BradeRio
{
    public class CollectorLength
    {
        public double leistinasIlgis { get; set; }
        public double ratukuSk { get; set; }

        public CollectorLength()
        {

        }

        public CollectorLength(double leistinasIlgis, double ratukuSk)
        {
            this.leistinasIlgis = leistinasIlgis;
            this.ratukuSk = ratukuSk;
        }
    }
}
