/*
 * Models one joining procedure. The main row supplies procedure data, cost, timing and technology,
 * the filler metal is looked up by stock code, and a second reader supplies the norm rows the
 * joint may be used under. The constructor drains that reader into a de-duplicated set, merges the
 * design-code flags of all norms and builds a display sign from them. Callers filter norms against
 * normsData through GetCompatibleNorms or HasMatchingNorm, and price a weld of a given length
 * through GetEffectiveTime and GetEffectiveCost.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using AlvaNix;

using Renneren;

namespace QuareTro
{
    /// <remarks>
    /// Relationships:
    /// [JOINT]-{1}--{*}-[JOINT_NORMS]
    /// </remarks>
    /// <summary>This class describes a type of welding operation.</summary>
    [Serializable]
    public sealed class Joint
    {
        public IReadOnlyCollection<JointNorm>    Norms                   { get; }
        public StockFillerMetal                  FillerMetal             { get; }
        public JointConfiguration                Configuration           { get; }
        public JointType                         Type                    { get; }
        public JointTechnology                   Technology              { get; }
        public string                            Description             { get; }
        public decimal                           Cost                    { get; }
        public double?                           Time                    { get; }
        //greater welds have to be preceded by a run pass with this thickness
        public double                            ThicknessForRun         { get; }
        public double?                           Speed                   { get; }
        public double                            TackWeldsTime           { get; }
        public string                            WpsBps                  { get; }
        public double                            MaxTemp                 { get; }
        public double                            MinTemp                 { get; }
        public string                            NormsSign               { get; }

        /// <summary>
        /// True only for WeldedHF, WeldedTIG and WeldedMIG_MAG. IsBrazed covers just BrazedOven, so
        /// any other technology is neither.
        /// </summary>
        public bool                              IsWelded                => Technology == JointTechnology.WeldedHF ||
                                                                            Technology == JointTechnology.WeldedTIG ||
                                                                            Technology == JointTechnology.WeldedMIG_MAG;

        public bool                              IsBrazed                => Technology == JointTechnology.BrazedOven;

        /// <summary>
        /// reader must sit on the joint's row, and FillerMetalStockCode must be a key of
        /// fillerMetals. jointNormsReader is read to its end, so it must yield only this joint's
        /// norms.
        /// </summary>
        public Joint(IDataReader reader, IDataReader jointNormsReader, IDictionary<string, StockFillerMetal> fillerMetals)
        {
            // The set keeps a single copy of norms that JointNorm's own equality treats as the
            // same.
            var                                  theNorms               = new HashSet<JointNorm>();
            var                                  normsSign              = new StringBuilder();
            var                                  designCodes            = DesignCode.None;

            var                                  stockCode              = reader["FillerMetalStockCode"].ConvertTo<string>();
            WpsBps                              = reader["WpsBps"].ConvertTo<string>();
            Description                         = reader["Description"].ConvertTo<string>();
            Time                                = reader["Time"].ConvertTo<double?>();
            Speed                               = reader["Speed"].ConvertTo<double?>();
            Cost                                = reader["Cost"].ConvertTo<decimal>();
            TackWeldsTime                       = reader["TackWeldsTime"].ConvertTo<double>();
            ThicknessForRun                     = reader["ThicknessForRun"].ConvertTo<double>();
            MinTemp                             = reader["MinTemp"].ConvertTo<double>();
            MaxTemp                             = reader["MaxTemp"].ConvertTo<double>();
            Configuration                       = reader["JointConfiguration"].ConvertTo<JointConfiguration>();
            Type                                = reader["JointType"].ConvertTo<JointType>();
            Technology                          = reader["JointTechnology"].ConvertTo<JointTechnology>();
            FillerMetal                         = fillerMetals[stockCode];

            while(jointNormsReader.Read())
            {
                var                              jointNorm              = new JointNorm(jointNormsReader);
                theNorms.Add(jointNorm);
                // Merges every norm's design-code flags; one En norm and one Asme norm give
                // En|Asme.
                designCodes |= jointNorm.DesignCode;
            }

            // Each non-empty branch appends a trailing separator, and the length is cut by one to
            // drop it. If no En, Asme, AsmePed or Std flag is set, there is nothing to cut.
            if (theNorms.Count > 0)
            {
                Norms = theNorms;

                if (designCodes.HasFlag(DesignCode.En))
                    normsSign.Append("En").Append('/');

                // AsmePed takes precedence over Asme, so flags En|Asme|AsmePed produce
                // "En/AsmePed" once the trailing separator is cut.
                if (designCodes.HasFlag(DesignCode.AsmePed))
                    normsSign.Append("AsmePed").Append('/');
                else if (designCodes.HasFlag(DesignCode.Asme))
                    normsSign.Append("Asme").Append('/');

                if (designCodes.HasFlag(DesignCode.Std))
                    normsSign.Append("Std").Append('/');

                if (normsSign.Length > 0)
                    normsSign.Length--;
                normsSign.Append(" | ");

                // Lists each distinct WeldingNorm value once, followed by a comma. For values N1
                // and N2 with flags En|Std the result is "En/Std | N1,N2" after the last comma is
                // cut below.
                foreach (var norm in Norms.SelectDistinct(v => v.WeldingNorm))
                    normsSign.Append(norm).Append(',');

                normsSign.Length--;
                NormsSign = normsSign.ToString();
            }
            else
            {
                // A joint with no norm rows gets an empty collection and an empty sign, so Norms
                // is never null.
                Norms = new JointNorm[] { };
                NormsSign = string.Empty;
            }
        }

        public IEnumerable<JointNorm> GetCompatibleNorms(NormsData normsData, bool ignorePed = false)
        {
            // Filtering is left to FilterBy, which receives the governing laws, design code and
            // PedCategory from normsData; ignorePed is passed through unchanged.
            return Norms.FilterBy(ignorePed, normsData.GoverningLaws, normsData.DesignCode, normsData.PedCategory);
        }

        public bool HasMatchingNorm(NormsData normsData, bool ignorePed = false)
        {
            // Any stops at the first compatible norm instead of enumerating the whole filter.
            return GetCompatibleNorms(normsData, ignorePed).Any();
        }

        public override bool Equals(object obj)
        {
            return obj is Joint j && (ReferenceEquals(this, j) || WpsBps == j.WpsBps);
        }
        /// <summary>
        /// Hashes the same WpsBps string that Equals compares, so a null WpsBps makes this throw.
        /// </summary>
        public override int GetHashCode() => WpsBps.GetHashCode();
        public override string ToString() => Description;

        /// <summary>
        /// With Speed set, Cost is charged per 3,600 units of effective time. Distance 600, Speed
        /// 10 and tack time 30 give time 90, and with Cost 72 the result is 90 × 72 / 3,600 = 1.8.
        /// Without Speed, Cost is returned flat regardless of distance.
        /// </summary>
        public decimal GetEffectiveCost(double weldingDistance)
        {
            if (Speed.HasValue)
                return (decimal)GetEffectiveTime(weldingDistance) * Cost / 3_600.0m;
            else
                return Cost;
        }
        /// <summary>
        /// With Speed set, time is distance divided by Speed plus tack-weld time; otherwise it is
        /// Time plus tack-weld time. In that case Time must hold a value or Value throws
        /// InvalidOperationException.
        /// </summary>
        public double GetEffectiveTime(double weldingDistance)
        {
            if (Speed.HasValue)
                return ((weldingDistance / Speed.Value) + TackWeldsTime);
            else
                return Time.Value + TackWeldsTime;
        }

        public static bool operator ==(Joint a, Joint b) => a is Joint asJoint1 ? asJoint1.Equals(b) : b is null;
        public static bool operator !=(Joint a, Joint b) => !(a == b);
    }
}
