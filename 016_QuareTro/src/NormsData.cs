/*
 * Holds the regulatory settings of a heat exchanger: governing laws, PED category, design code,
 * application, typology, classification and the U-stamp flag. Each setter goes through the base
 * class's SetField, and the setters of the values that feed derived flags also call Notify, so
 * bound views re-read flags such as IsAsme or IsEn. An instance can be built from explicit values,
 * from a data reader row, or as a copy of another instance. ComputePed combines these settings
 * with operating conditions, fluid data and volumes and returns a classification from PedRules
 * without storing it.
 */
using System;
using System.Data;
using AlvaNix;

namespace QuareTro
{
    [Serializable]
    public class NormsData : ObservableObject
    {
        #region private fields
        private GoverningLaws governingLaws;
        private PedCategory pedCategory;
        private DesignCode designCode;
        private PedApplication pedApplication;
        private PedTypology pedTypology;
        private PedClassification pedClassification;
        private bool isUStamp;
        #endregion

        #region properties
        public GoverningLaws GoverningLaws
        {
            get => governingLaws;
            set
            {
                SetField(ref governingLaws, value);
                // All five derived flags read GoverningLaws, so each is named here to refresh
                // views bound to them.
                Notify(nameof(IsAsme), nameof(IsPed), nameof(IsAsmeOnly), nameof(IsPedOnly), nameof(IsEn));
            }
        }
        public PedCategory PedCategory
        {
            get => pedCategory;
            set => SetField(ref pedCategory, value);
        }
        public DesignCode DesignCode
        {
            get => designCode;
            // IsEn also depends on DesignCode, so bound views are told to re-read it whenever
            // DesignCode changes.
            set
            {
                SetField(ref designCode, value);
                Notify(nameof(IsEn));
            }
        }
        public PedApplication PedApplication
        {
            get => pedApplication;
            set => SetField(ref pedApplication, value);
        }
        public PedTypology PedTypology
        {
            get => pedTypology;
            set => SetField(ref pedTypology, value);
        }
        public bool IsUStamp
        {
            get => isUStamp;
            set => SetField(ref isUStamp, value);
        }
        public PedClassification PedClassification
        {
            get => pedClassification;
            set => SetField(ref pedClassification, value);
        }
        #endregion

        /// <summary>
        /// HasFlag tests bits, so a value that combines Asme and Ped makes both IsAsme and IsPed
        /// true while IsAsmeOnly and IsPedOnly stay false.
        /// </summary>
        public bool IsAsme => GoverningLaws.HasFlag(GoverningLaws.Asme);
        public bool IsPed => GoverningLaws.HasFlag(GoverningLaws.Ped);
        public bool IsAsmeOnly => GoverningLaws == GoverningLaws.Asme;
        public bool IsPedOnly => GoverningLaws == GoverningLaws.Ped;
        public bool IsEn => IsPed && DesignCode.HasFlag(DesignCode.En);
        /// <summary>
        /// Compares the enum's underlying numeric values, so only categories whose value is greater
        /// than Sep3 count as critical.
        /// </summary>
        public bool IsPedcritical => PedCategory > PedCategory.Sep3;

        #region ctor
        public NormsData(
            GoverningLaws governingLaws,
            PedCategory pedCategory,
            DesignCode designCode,
            PedApplication pedApplication,
            bool isUStamp)
        {
            GoverningLaws = governingLaws;
            DesignCode = designCode;
            PedCategory = pedCategory;
            PedApplication = pedApplication;
            IsUStamp = isUStamp;
            // Built from explicit values, the object starts with the default classification
            // instead of a computed one.
            PedClassification = PedClassification.Default;
        }
        public NormsData(IDataReader reader)
        {
            // These three computed columns are read with a fallback value passed to ConvertTo, and
            // they feed only the classification built at the end of this constructor.
            var assTableNumber = reader["ComputedAssesmentTableNumber"].ConvertTo<AssesmentTableNumber>(AssesmentTableNumber.ZZZ);
            var pedTypology = reader["ComputedPedTypology"].ConvertTo<PedTypology>(PedTypology.Accident);
            var computedPedCategory = reader["ComputedPedCategory"].ConvertTo<PedCategory>(PedCategory.ZZZ);

            GoverningLaws = reader["GoverningLaws"].ConvertTo<GoverningLaws>();
            PedCategory = reader["PedCategory"].ConvertTo<PedCategory>();
            DesignCode = reader["DesignCode"].ConvertTo<DesignCode>();
            PedApplication = reader["PedApplication"].ConvertTo<PedApplication>();
            IsUStamp = reader["IsUStamp"].ConvertTo<bool>();

            // The computed typology goes only into the classification; the PedTypology property is
            // not set from this row.
            PedClassification = new PedClassification(assTableNumber, pedTypology, computedPedCategory);
        }
        internal NormsData(NormsData original)
        {
            GoverningLaws = original.GoverningLaws;
            DesignCode = original.DesignCode;
            PedCategory = original.PedCategory;
            PedApplication = original.PedApplication;
            IsUStamp = original.IsUStamp;
            // The classification reference is shared with the original rather than rebuilt.
            PedClassification = original.PedClassification;
        }
        #endregion

        #region object override
        public override string ToString()
        {
            return $"{GoverningLaws} - {PedCategory} - {DesignCode} - {PedApplication} - {IsUStamp} - {PedClassification}";
        }
        public override bool Equals(object obj)
        {
            if (obj is NormsData data)
            {
                // The six values are compared through a value tuple, so each pair is compared with
                // its own Equals; PedTypology is not among them.
                return
                    ReferenceEquals(this, data)
                    || (GoverningLaws, PedCategory, DesignCode, PedApplication, IsUStamp, PedClassification)
                    .Equals((data.GoverningLaws, data.PedCategory, data.DesignCode, data.PedApplication, data.IsUStamp, data.PedClassification));
            }
            return false;
        }
        public override int GetHashCode()
        {
            // A constant hash keeps equal instances hashing alike even after their settable values
            // change, at the cost of putting every instance in the same hash bucket.
            return 0;
        }
        #endregion

        #region methods
        public AlvaNix.PedClassification ComputePed(OperatingConditions operatingConditions, InternalVector internalFluid,
            ExternalVector externalFluid, double heInnerVolume, double biggestHeaderVolume, double biggestHeaderDn)
        {
            // A fluid still being entered during editing gets the same ZZZ, Accident, ZZZ
            // classification that the reader constructor falls back to, and no rule evaluation
            // takes place.
            if (internalFluid.Id == InternalVectorCode.InsertLocallyDuringEdit)
            {
                return new AlvaNix.PedClassification(AssesmentTableNumber.ZZZ, PedTypology.Accident, PedCategory.ZZZ);
            }
            // The stored PedCategory and DesignCode are not passed; the last argument is true when
            // the external fluid is not flue gas.
            return AlvaNix.PedRules.GetPedClassification(
                PedApplication,
                GoverningLaws,
                heInnerVolume,
                biggestHeaderVolume,
                biggestHeaderDn,
                operatingConditions.MaxPressure,
                operatingConditions.MaxTemp,
                internalFluid.PedGroup,
                internalFluid.VaporTensionLimit,
                internalFluid.FlashPoint,
                !externalFluid.IsFlueGas);
        }
        #endregion
    }
}
