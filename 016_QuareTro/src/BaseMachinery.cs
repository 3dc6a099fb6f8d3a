/*
 * Describes one machine as read-only cost, time, capacity and calendar values, all filled once
 * from the current row of a data reader and never changed afterwards. Derived machine classes pass
 * their reader to this constructor first and then read their own capability rows. Identity rests
 * only on Id, so equality, hashing and the == operators ignore every other field. Instances of
 * different derived classes with the same Id therefore compare equal.
 */
using AlvaNix;

using System;
using System.Data;

namespace QuareTro
{
    /// <summary>This class describes machinery recources.</summary>
    [Serializable]
    public class BaseMachinery
    {
        public string                            Sign                    { get; }
        public string                            Description             { get; }
        public ProductionCompanies               Availability            { get; }
        public ManufacturingPhaseType            PhaseType               { get; }
        public decimal                           Cost                    { get; }
        public decimal                           ResidualValue           { get; }
        public decimal                           Interest                { get; }
        public decimal                           ElectricalCost          { get; }
        public decimal                           YearlyMaintenanceCost   { get; }
        public double                            Power                   { get; }
        public double                            SetupTime               { get; }
        public double                            Efficiency              { get; }
        public double                            Speed                   { get; }
        public double                            LaborHourlyRate         { get; }
        public double                            LoadingTime             { get; }
        public double                            UnloadingTime           { get; }
        /// <summary>
        /// Read from the IdMachinery column, and the only value used by Equals and GetHashCode.
        /// </summary>
        public int                               Id                      { get; }
        public int                               OperatingLife           { get; }
        public int                               YearlyWorkDays          { get; }
        public int                               DailyWorkHours          { get; }
        /// <summary>
        /// Unlike the other count properties this is a double, so a fractional value in the record
        /// is kept.
        /// </summary>
        public double                            OperatorsCount          { get; }
        public int                               ConcurrentOperationsCount { get; }

        /// <summary>
        /// Reads columns by name, so their order in the query does not matter, but the reader must
        /// already be positioned on a row by Read. A column absent from the result makes the
        /// indexer throw.
        /// </summary>
        public BaseMachinery(IDataReader reader)
        {
            Id                                  = reader["IdMachinery"          ].ConvertTo<int>();
            Sign                                = reader["Sign"                 ].ConvertTo<string>();
            Description                         = reader["Description"          ].ConvertTo<string>();
            // The value comes from the CompanyAvailability column, not from a column named after
            // the property.
            Availability                        = reader["CompanyAvailability"  ].ConvertTo<ProductionCompanies>();
            PhaseType                           = reader["PhaseType"            ].ConvertTo<ManufacturingPhaseType>();
            Cost                                = reader["Cost"                 ].ConvertTo<decimal>();
            ResidualValue                       = reader["ResidualValue"        ].ConvertTo<decimal>();
            Interest                            = reader["Interest"             ].ConvertTo<decimal>();
            OperatingLife                       = reader["OperatingLife"        ].ConvertTo<int>();
            Power                               = reader["Power"                ].ConvertTo<double>();
            ElectricalCost                      = reader["ElectricalCost"       ].ConvertTo<decimal>();
            YearlyMaintenanceCost               = reader["YearlyMaintenanceCost"].ConvertTo<decimal>();
            OperatorsCount                      = reader["OperatorsCount"       ].ConvertTo<double>();
            YearlyWorkDays                      = reader["YearlyWorkDays"       ].ConvertTo<int>();
            DailyWorkHours                      = reader["DailyWorkHours"       ].ConvertTo<int>();
            SetupTime                           = reader["SetupTime"            ].ConvertTo<double>();
            Efficiency                          = reader["Efficiency"           ].ConvertTo<double>();
            Speed                               = reader["Speed"                ].ConvertTo<double>();
            LaborHourlyRate                     = reader["LaborHourlyRate"      ].ConvertTo<double>();
            LoadingTime                         = reader["LoadingTime"          ].ConvertTo<double>();
            UnloadingTime                       = reader["UnloadingTime"        ].ConvertTo<double>();
            // The column here is ConcurrentOperations, and passing 0 to ConvertTo fixes the target
            // type as int rather than naming it as the calls above do.
            ConcurrentOperationsCount           = reader["ConcurrentOperations" ].ConvertTo(0);
        }

        public override string ToString()  => Description;
        /// <summary>
        /// Only Id is compared, so two objects with the same Id but different descriptions or costs
        /// are equal.
        /// </summary>
        public override bool Equals(object obj) => obj is BaseMachinery m && Id == m.Id;
        public override int GetHashCode() => Id;

        /// <summary>
        /// A null left side is equal only to a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(BaseMachinery a, BaseMachinery b) => a is BaseMachinery asMachinery ? asMachinery.Equals(b) : b is null;
        public static bool operator !=(BaseMachinery a, BaseMachinery b) => !(a == b);
    }
}
