/*
 * Describes the placement of a heat exchanger or part of one: a code, usage, position type, header
 * orientation and flow flags read from one data row. A shared UNDEFINED instance carries fixed
 * defaults. Orientation is derived once from the position type in the constructor. XInlet,
 * IsTopInlet, IsFrontInlet and HasOppositeHeaders are recomputed on each read from the stored
 * fields. Equality and hashing rest only on Code.
 */
using System;
using System.Data;

using AlvaNix;

using Renneren;

namespace QuareTro
{
    /// <remarks>
    /// Relationships:
    /// [WORKING_POSITION]-{1}--{*}-[OFFER_CONFIGURATIONS]
    /// [WORKING_POSITION]-{1}--{*}-[OFFER_TUBESHEETS]
    /// </remarks>
    /// <summary>This class describes a working position for a heat exchanger or for a part of it.</summary>
    [Serializable]
    public sealed class WorkingPosition
    {
        /// <summary>
        /// One instance shared by every user; because Type has a setter, a change made to it is
        /// seen by every holder.
        /// </summary>
        public static readonly WorkingPosition
                                                 UNDEFINED               = new WorkingPosition();

        public string                            Code                    { get; }
        public ApplicationTypes                  Usage                   { get; }
        /// <summary>
        /// The only settable property. IsTopInlet and ToString follow a new value, but Orientation
        /// keeps the one derived at construction.
        /// </summary>
        public WorkingPositionType               Type                    { get; set; }
        public HeatExchangerGroup                HeatExchangerGroup      { get; }
        public WpOrientation                     Orientation             { get; }
        public WpHeadersOrientation              HeadersOrientation      { get; }
        public int                               XAir                    { get; }
        public int                               YInlet                  { get; }
        /// <summary>
        /// Counterflow flips the air side: with XAir 0, a counterflow position gives 1 and a
        /// non-counterflow one gives 0. The flip assumes XAir is 0 or 1.
        /// </summary>
        public int                               XInlet
        {
            get
            {
                if (!IsCounterflow)
                    return XAir;
                else
                    return 1 - XAir;
            }
        }
        public bool                              IsCounterflow           { get; }
        public bool                              IsStandardPosition      { get; }
        /// <summary>
        /// Types from OV through OVL, by their numeric order in the enum, test XInlet for 1; all
        /// other types test YInlet for 0.
        /// </summary>
        public bool                              IsTopInlet              => Type >= WorkingPositionType.OV && Type <= WorkingPositionType.OVL ? XInlet == 1 : YInlet == 0;
        public bool                              IsForThermodynamics     { get; }
        /// <summary>
        /// For XAir of 0 or 1 this equals XInlet being 0: counterflow with XAir 1, or
        /// non-counterflow with XAir 0.
        /// </summary>
        public bool                              IsFrontInlet            => (XAir == 1 && IsCounterflow) || (XAir == 0 && !IsCounterflow);
        /// <summary>
        /// True only for the two opposite and the two rear header orientations.
        /// </summary>
        public bool                              HasOppositeHeaders      => HeadersOrientation == WpHeadersOrientation.RightOpposite || HeadersOrientation == WpHeadersOrientation.LeftOpposite
                                                                         || HeadersOrientation == WpHeadersOrientation.RightRear || HeadersOrientation == WpHeadersOrientation.LeftRear;

        /// <summary>
        /// Builds the UNDEFINED sentinel: counterflow with XAir 0, so XInlet is 1, and YInlet 1. It
        /// is neither a standard position nor one for thermodynamics.
        /// </summary>
        private WorkingPosition()
        {
            Code                                = "00000000";
            Type                                = default(WorkingPositionType);
            HeatExchangerGroup                  = HeatExchangerGroup.STR1;
            Usage                               = ApplicationTypes.All;
            HeadersOrientation                  = WpHeadersOrientation.RightStraight;
            XAir                                = 0;
            YInlet                              = 1;
            IsCounterflow                       = true;
            IsStandardPosition                  = false;
            IsForThermodynamics                 = false;
            Orientation                         = default(WpOrientation);
        }

        public WorkingPosition(IDataReader reader)
        {
            Code                                = reader["WpCode"             ].ConvertTo<string>();
            Type                                = reader["WpType"             ].ConvertTo<WorkingPositionType>();
            Usage                               = reader["Usage"              ].ConvertTo<ApplicationTypes>();
            HeatExchangerGroup                  = reader["HeatExchangerGroup" ].ConvertTo<HeatExchangerGroup>();
            HeadersOrientation                  = reader["WpHeadersOrientation"].ConvertTo<WpHeadersOrientation>();
            XAir                                = reader["XAir"               ].ConvertTo<int>();
            YInlet                              = reader["YInlet"             ].ConvertTo<int>();
            IsCounterflow                       = reader["IsCounterflow"      ].ConvertTo<bool>();
            IsStandardPosition                  = reader["IsStandardPosition" ].ConvertTo<bool>();
            IsForThermodynamics                 = reader["IsForThermodynamics"].ConvertTo<bool>();

            // Types not listed here leave Orientation at default(WpOrientation).
            switch (Type)
            {
                case WorkingPositionType.VL:
                case WorkingPositionType.VLUT:
                case WorkingPositionType.VLUFL:
                case WorkingPositionType.VUFL:
                    Orientation                 = WpOrientation.Vertical;
                    break;
                case WorkingPositionType.OV:
                case WorkingPositionType.OVUT:
                case WorkingPositionType.OVUFL:
                case WorkingPositionType.OVL:
                    Orientation                 = WpOrientation.Horizontal;
                    break;
                case WorkingPositionType.RSC:
                    Orientation                 = WpOrientation.ReverseOrientation;
                    break;
                case WorkingPositionType.SR:
                    Orientation                 = WpOrientation.ReverseOrientationOblique;
                    break;
            }
        }

        /// <summary>
        /// Only Code is compared, so a position read with code "00000000" equals UNDEFINED.
        /// </summary>
        public override bool Equals(object obj) => obj is WorkingPosition p && (ReferenceEquals(this, p) || Code == p.Code);
        public override int GetHashCode() => Code.GetHashCode();
        /// <summary>
        /// Counterflow prints CF and otherwise PF; a true IsTopInlet prints TI and otherwise BI. A
        /// counterflow top-inlet VL position of group STR1 prints "STR1-POS:VL-CF-TI".
        /// </summary>
        public override string ToString() => $"{HeatExchangerGroup}-POS:{Type}-{(IsCounterflow ? "CF" : "PF")}-{(IsTopInlet ? "TI" : "BI")}";

        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(WorkingPosition a, WorkingPosition b) => a is WorkingPosition asPosition ? asPosition.Equals(b) : b is null;
        public static bool operator !=(WorkingPosition a, WorkingPosition b) => !(a == b);
    }
}
