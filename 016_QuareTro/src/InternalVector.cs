/*
 * Holds the properties of one internal fluid. It is built either from a data-reader row or as a
 * copy of another instance, and the copy can scale two flow limits by factors. Identity rests on
 * Id alone: Equals and GetHashCode ignore every other property, so a scaled copy still equals its
 * source and shares its hash.
 */
using System;
using System.Data;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// Vettore interno principale del MyHE.dll
    /// </summary>
    [Serializable]
    public sealed class InternalVector : ExchangeVector
    {
        #region [ properties ]

        ///<summary> Id del fluido </summary>
        public InternalVectorCode Id { get; }

        ///<summary> Limite asintotico del flash point del fluido (°C) </summary>
        public double FlashPoint { get; }

        public double VaporTensionLimit { get; }

        public PedFluidGroup PedGroup { get; }

        public int IdFluidForCalculations { get; }

        public int IdGlycolForCalculations { get; }

        public bool IsMonoPhase { get; }

        public MixingType MixingType { get; }

        /// <summary> Peso specifico del liquido (Kg/dm3) </summary> 
        public double SpecificGravity { get; }

        /// <summary> Utilizzo del fluido </summary> 
        public ApplicationTypes Usage { get; }

        public double MaxTemperatureDropEvap { get; }

        public double MaxTubeVaporVelocityCond { get; }
        #endregion

        #region [ construction ]

        /// <summary>
        /// The base constructor reads the same reader row first. Each property here then comes from
        /// its own named column through Utils.ConvertTo, so renaming a column means updating this
        /// list.
        /// </summary>
        public InternalVector(IDataReader reader) : base(reader)
        {
            Id = Utils.ConvertTo<InternalVectorCode>(reader["IdFluid"]);
            Usage = Utils.ConvertTo<ApplicationTypes>(reader["Usage"]);
            PedGroup = Utils.ConvertTo<PedFluidGroup>(reader["PedFluidGroup"]);
            FlashPoint = Utils.ConvertTo<double>(reader["FlashPoint"]);
            VaporTensionLimit = Utils.ConvertTo<double>(reader["VaporTensionLimit"]);
            IdFluidForCalculations = Utils.ConvertTo<int>(reader["IdFluidForCalculations"]);
            IdGlycolForCalculations = Utils.ConvertTo<int>(reader["IdGlycolForCalculations"]);
            IsMonoPhase = Utils.ConvertTo<bool>(reader["IsMonoPhase"]);
            MixingType = Utils.ConvertTo<MixingType>(reader["MixingType"]);
            SpecificGravity = Utils.ConvertTo<double>(reader["SpecificGravity"]);
            MaxTemperatureDropEvap = Utils.ConvertTo<double>(reader["MaxTemperatureDropEvap"]);
            MaxTubeVaporVelocityCond = Utils.ConvertTo<double>(reader["MaxTubeVaporVelocityCond"]);
        }

        /// <summary>
        /// Oggetto per il confrondo di fluidi con parametri di flusso modificati (es. evaporatore water con delta T anti brinamento)
        /// </summary>
        public InternalVector(InternalVector other, double maxTempDropEvapFactor = 1.0, double maxTubeVaporVelFactor = 1.0) : base(other)
        {
            Id = other.Id;
            Usage = other.Usage;
            this.PedGroup = other.PedGroup;
            FlashPoint = other.FlashPoint;
            VaporTensionLimit = other.VaporTensionLimit;
            IdFluidForCalculations = other.IdFluidForCalculations;
            IdGlycolForCalculations = other.IdGlycolForCalculations;
            this.IsMonoPhase = other.IsMonoPhase;
            this.MixingType = other.MixingType;
            SpecificGravity = other.SpecificGravity;

            // Only the two limits below are scaled, and every other value is copied unchanged.
            // With the default factors of 1.0 the copy matches the source; a
            // MaxTubeVaporVelocityCond of 10 with a factor of 0.5 becomes 5.
            this.MaxTubeVaporVelocityCond = other.MaxTubeVaporVelocityCond * maxTubeVaporVelFactor;

            this.MaxTemperatureDropEvap = other.MaxTemperatureDropEvap * maxTempDropEvapFactor;
        }

        #endregion

        #region [ public methods ]

        /// <summary>
        /// After the reference shortcut only Id is checked, so two instances read from different
        /// rows with the same Id compare equal.
        /// </summary>
        public override bool Equals(object obj) => obj is InternalVector other && (ReferenceEquals(this, other) || Id == other.Id);

        /// <summary>
        /// Casting Id to int keeps the hash in line with Equals, which also looks only at Id.
        /// </summary>
        public override int GetHashCode() => (int)Id;

        #endregion
    }
}
