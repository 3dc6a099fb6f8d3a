/*
 * Holds the documentation, certification and inspection choices as flags and numeric amounts, and
 * maps the chosen ones to ExtraCost entries from a lookup passed in at construction. Instances are
 * built empty, from a data-reader row, or from another instance, whose lookup is reused.
 * ExtraCosts is worked out on demand from the current values. ToString, Equals and
 * CheckIfSameRevision describe or compare the same flags and amounts.
 */
using System;
using System.Collections.Generic;

using System.Data;

using AlvaNix;

namespace QuareTro
{
    public sealed class ExtraData : ObservableObject
    {
        /// <summary>
        /// Maps each cost type to its ExtraCost. ExtraCosts reads it with the indexer, so every
        /// type reachable from a set flag or positive amount must be present, or enumeration throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly IReadOnlyDictionary<ExtraCostType, ExtraCost> extraCosts;

        /// <summary>
        /// Each flag selects one ExtraCost type in ExtraCosts, except hasStainlessSteelLabel, which
        /// only shows in ToString and in the equality checks.
        /// </summary>
        private bool hasMaterialCertification;
        private bool hasMechanicalCalculations;
        private bool hasWeldingBook;
        private bool hasOtherProcedures;
        private bool hasOperatingManual;
        private bool hasQCP;
        private bool hasStainlessSteelLabel;
        private bool isConstructionAsPerSample;
        private bool hasInspectionSocket;

        private bool hasDrawing2D;
        private bool hasDrawing3D;
        private bool hasAHRI410Certification;

        /// <summary>
        /// A value above zero in vt, pt, rt or inspectionDays adds the matching cost entry. ut
        /// never adds one.
        /// </summary>
        private double vt;
        private double pt;
        private int rt;
        private double ut;
        private double inspectionDays;
        private bool hasOriginCertification;

        public bool HasMechanicalCalculations { get => hasMechanicalCalculations; set => SetField(ref hasMechanicalCalculations, value); }
        public bool HasMaterialCertification { get => hasMaterialCertification; set => SetField(ref hasMaterialCertification, value); }
        public bool HasWeldingBook { get => hasWeldingBook; set => SetField(ref hasWeldingBook, value); }
        public bool HasOtherProcedures { get => hasOtherProcedures; set => SetField(ref hasOtherProcedures, value); }
        public bool HasOperatingManual { get => hasOperatingManual; set => SetField(ref hasOperatingManual, value); }
        public bool HasQCP { get => hasQCP; set => SetField(ref hasQCP, value); }

        public double Vt { get => vt; set => SetField(ref vt, value); }
        public double Pt { get => pt; set => SetField(ref pt, value); }
        public int Rt { get => rt; set => SetField(ref rt, value); }
        public double Ut { get => ut; set => SetField(ref ut, value); }
        public double InspectionDays { get => inspectionDays; set => SetField(ref inspectionDays, value); }
        public bool IsConstructionAsPerSample { get => isConstructionAsPerSample; set => SetField(ref isConstructionAsPerSample, value); }
        public bool HasStainlessSteelLabel { get => hasStainlessSteelLabel; set => SetField(ref hasStainlessSteelLabel, value); }
        public bool HasInspectionSocket { get => hasInspectionSocket; set => SetField(ref hasInspectionSocket, value); }

        public bool HasDrawing2D { get => hasDrawing2D; set => SetField(ref hasDrawing2D, value); }
        public bool HasDrawing3D { get => hasDrawing3D; set => SetField(ref hasDrawing3D, value); }

        public bool HasAHRI410Certification { get => hasAHRI410Certification; set => SetField(ref hasAHRI410Certification, value); }

        public bool HasOriginCertification { get => hasOriginCertification; set => SetField(ref hasOriginCertification, value); }

        /// <summary>
        /// Re-evaluated on every enumeration, in a fixed order, with at most one entry per flag or
        /// amount. HasMaterialCertification maps to MaterialsCertificates and
        /// HasOriginCertification to MaterialsOriginCertification. HasStainlessSteelLabel and Ut
        /// are not consulted. Zero or negative amounts add nothing.
        /// </summary>
        public IEnumerable<ExtraCost> ExtraCosts
        {

            get
            {
                if (this.HasMechanicalCalculations) yield return this.extraCosts[ExtraCostType.MechanicalCalculations];
                if (this.HasMaterialCertification) yield return this.extraCosts[ExtraCostType.MaterialsCertificates];
                if (this.HasWeldingBook) yield return this.extraCosts[ExtraCostType.WeldingBook];
                if (this.HasOperatingManual) yield return extraCosts[ExtraCostType.OperatingManual];
                if (this.HasQCP) yield return this.extraCosts[ExtraCostType.QCP];
                if (this.HasOtherProcedures) yield return this.extraCosts[ExtraCostType.OtherProcedures];
                if (this.IsConstructionAsPerSample) yield return this.extraCosts[ExtraCostType.ConstructionAsPerSample];
                if (this.HasInspectionSocket) yield return this.extraCosts[ExtraCostType.InspectionSocket];
                if (this.HasDrawing2D) yield return this.extraCosts[ExtraCostType.Drawing2D];
                if (this.HasDrawing3D) yield return this.extraCosts[ExtraCostType.Drawing3D];
                if (this.HasAHRI410Certification) yield return this.extraCosts[ExtraCostType.AHRI410Certification];
                if (this.HasOriginCertification) yield return this.extraCosts[ExtraCostType.MaterialsOriginCertification];
                if (this.Vt > 0) yield return this.extraCosts[ExtraCostType.VT];
                if (this.Pt > 0) yield return this.extraCosts[ExtraCostType.PT];
                if (this.Rt > 0) yield return this.extraCosts[ExtraCostType.RT];
                if (this.InspectionDays > 0) yield return this.extraCosts[ExtraCostType.InspectionDay];
            }

        }

        /// <summary>
        /// Starts with every flag false and every amount zero, keeping the given lookup.
        /// </summary>
        public ExtraData(IReadOnlyDictionary<ExtraCostType, ExtraCost> extraCosts)
        {
            this.extraCosts = extraCosts;
            this.HasMechanicalCalculations = false;
            this.HasMaterialCertification = false;
            this.HasWeldingBook = false;
            this.HasOtherProcedures = false;
            this.HasOperatingManual = false;
            this.HasQCP = false;
            this.HasStainlessSteelLabel = false;
            this.IsConstructionAsPerSample = false;
            this.HasInspectionSocket = false;
            this.HasDrawing2D = false;
            this.HasDrawing3D = false;
            this.HasAHRI410Certification = false;
            this.HasOriginCertification = false;
            this.Vt = 0;
            this.Pt = 0;
            this.Rt = 0;
            this.Ut = 0;
            this.InspectionDays = 0;
        }

        /// <summary>
        /// Reads each flag and amount from the current row of heReader, using column names that
        /// match the property names. Flags are read with ConvertTo(false), Rt as int, and the other
        /// amounts as double.
        /// </summary>
        public ExtraData(IDataReader heReader, IReadOnlyDictionary<ExtraCostType, ExtraCost> extraCosts)
        {
            this.extraCosts = extraCosts;
            this.HasMechanicalCalculations = heReader["HasMechanicalCalculations"].ConvertTo(false);
            this.HasMaterialCertification = heReader["HasMaterialCertification"].ConvertTo(false);
            this.HasWeldingBook = heReader["HasWeldingBook"].ConvertTo(false);
            this.HasOtherProcedures = heReader["HasOtherProcedures"].ConvertTo(false);
            this.HasOperatingManual = heReader["HasOperatingManual"].ConvertTo(false);
            this.HasQCP = heReader["HasQCP"].ConvertTo(false);
            this.HasStainlessSteelLabel = heReader["HasStainlessSteelLabel"].ConvertTo(false);
            this.IsConstructionAsPerSample = heReader["IsConstructionAsPerSample"].ConvertTo(false);
            this.HasInspectionSocket = heReader["HasInspectionSocket"].ConvertTo(false);
            this.HasDrawing2D = heReader["HasDrawing2D"].ConvertTo(false);
            this.HasDrawing3D = heReader["HasDrawing3D"].ConvertTo(false);
            this.HasAHRI410Certification = heReader["HasAHRI410Certification"].ConvertTo(false);
            this.HasOriginCertification = heReader["HasOriginCertification"].ConvertTo(false);
            this.Rt = heReader["Rt"].ConvertTo<int>();
            this.Vt = heReader["Vt"].ConvertTo<double>();
            this.Pt = heReader["Pt"].ConvertTo<double>();
            this.Ut = heReader["Ut"].ConvertTo<double>();
            this.InspectionDays = heReader["InspectionDays"].ConvertTo<double>();
        }

        /// <summary>
        /// Takes every flag and amount from other and reuses its cost lookup. other must not be
        /// null.
        /// </summary>
        public ExtraData(ExtraData other)
        {
            this.extraCosts = other.extraCosts;
            this.HasMechanicalCalculations = other.HasMechanicalCalculations;
            this.HasMaterialCertification = other.HasMaterialCertification;
            this.HasWeldingBook = other.HasWeldingBook;
            this.HasOtherProcedures = other.HasOtherProcedures;
            this.HasOperatingManual = other.HasOperatingManual;
            this.HasQCP = other.HasQCP;
            this.HasStainlessSteelLabel = other.HasStainlessSteelLabel;

            this.HasDrawing2D = other.HasDrawing2D;
            this.HasDrawing3D = other.HasDrawing3D;
            this.HasAHRI410Certification = other.HasAHRI410Certification;
            this.HasOriginCertification = other.HasOriginCertification;

            this.HasInspectionSocket = other.HasInspectionSocket;
            this.IsConstructionAsPerSample = other.IsConstructionAsPerSample;
            this.InspectionDays = other.InspectionDays;
            this.Vt = other.Vt;
            this.Pt = other.Pt;
            this.Rt = other.Rt;
            this.Ut = other.Ut;
        }

        /// <summary>
        /// Each set flag adds its label with a trailing separator, and the amounts are always
        /// appended. An instance with nothing set therefore yields "VT:0%, PT:0%, RT:0, UT:0%,
        /// Inspection days:0". Vt, Pt and Ut are printed with a percent sign, Rt without.
        /// </summary>
        public override string ToString()
        {
            return $"{(this.HasMechanicalCalculations ? "Mechanical calculations, " : "")}" +
                $"{(this.HasMaterialCertification ? "Material certification, " : "")}" +
                $"{(this.HasWeldingBook ? "Welding Book, " : "")}" +
                $"{(this.HasOperatingManual ? "Operating Manual, " : "")}" +
                $"{(this.HasQCP ? "QCP, " : "")}" +
                $"{(this.HasOtherProcedures ? "Other Procedures," : "")}" +
                $"{(this.IsConstructionAsPerSample ? "IsConstructionAsPerSample, " : "")}" +
                $"{(this.HasStainlessSteelLabel ? "StainlessSteelLabel, " : "")}" +
                $"{(this.HasInspectionSocket ? "HasInspectionSocket, " : "")}" +
                $"{(this.hasDrawing2D ? "HasDrawing2D, " : "")}" +
                $"{(this.hasDrawing3D ? "HasDrawing3D, " : "")}" +
                $"{(this.hasAHRI410Certification ? "HasAHRI410Certification, " : "")}" +
                $"{(this.hasOriginCertification ? "HasOriginCertification, " : "")}" +
                $"VT:{this.Vt}%, PT:{this.Pt}%, RT:{this.Rt}, UT:{this.Ut}%, Inspection days:{this.InspectionDays}";
        }

        /// <summary>
        /// Compares the double amounts with AreSimilar, Rt with ==, and all thirteen flags as one
        /// tuple. The cost lookup is not compared. Any argument that is not an ExtraData, including
        /// null, gives false, so a null argument never throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            var extra = obj as ExtraData;
            if (extra == null) return false;

            return this.Vt.AreSimilar(extra.Vt) && this.Pt.AreSimilar(extra.Pt)
                && this.Rt == extra.Rt && this.Ut.AreSimilar(extra.Ut) && this.InspectionDays.AreSimilar(extra.InspectionDays) &&
            (this.HasMechanicalCalculations, this.HasMaterialCertification, this.HasWeldingBook, this.HasOperatingManual, this.HasQCP, this.HasOtherProcedures, this.HasStainlessSteelLabel,
                    this.IsConstructionAsPerSample, this.HasInspectionSocket, this.HasDrawing2D, this.HasDrawing3D, this.HasAHRI410Certification, this.HasOriginCertification)
            .Equals((extra.HasMechanicalCalculations, extra.HasMaterialCertification, extra.HasWeldingBook, extra.HasOperatingManual, extra.HasQCP, extra.HasOtherProcedures, extra.HasStainlessSteelLabel,
                    extra.IsConstructionAsPerSample, extra.HasInspectionSocket, extra.HasDrawing2D, extra.HasDrawing3D, extra.HasAHRI410Certification, extra.HasOriginCertification));
        }

        /// <summary>
        /// Runs the same test as Equals, except that HasDrawing2D is left out of the tuple, so two
        /// instances that differ only in that flag count as the same revision. that must not be
        /// null, because its members are read directly without a check.
        /// </summary>
        public bool CheckIfSameRevision(ExtraData that)
        {
            return this.Vt.AreSimilar(that.Vt) && this.Pt.AreSimilar(that.Pt)
                && this.Rt == that.Rt && this.Ut.AreSimilar(that.Ut) && this.InspectionDays.AreSimilar(that.InspectionDays) &&
            (this.HasMechanicalCalculations, this.HasMaterialCertification, this.HasWeldingBook, this.HasOperatingManual, this.HasQCP, this.HasOtherProcedures, this.HasStainlessSteelLabel,
                    this.IsConstructionAsPerSample, this.HasInspectionSocket, this.HasDrawing3D, this.HasAHRI410Certification, this.HasOriginCertification)
            .Equals((that.HasMechanicalCalculations, that.HasMaterialCertification, that.HasWeldingBook, that.HasOperatingManual, that.HasQCP, that.HasOtherProcedures, that.HasStainlessSteelLabel,
                    that.IsConstructionAsPerSample, that.HasInspectionSocket, that.HasDrawing3D, that.HasAHRI410Certification, that.HasOriginCertification));

        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
