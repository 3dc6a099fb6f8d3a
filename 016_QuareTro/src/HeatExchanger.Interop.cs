using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using ELTERIA.Interop;

namespace QuareTro
{
    /// <summary>
    /// What the interop asks of a heat exchanger beyond the coil itself: the documentations,
    /// extras and packing it applies, and the joints and components it checks against the
    /// request.
    /// </summary>
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// The requested documentations replace those the heat exchanger holds; NaN test and
        /// inspection quantities count as none.
        /// </summary>
        public void ApplyInteropDocumentations(HeatExchangerInputs inputs)
        {
            ExtraData.HasMechanicalCalculations = inputs.HasMechanicalCalculations;
            ExtraData.HasMaterialCertification = inputs.HasMaterialCertification;
            ExtraData.HasOperatingManual = inputs.HasOperatingManual;
            ExtraData.HasWeldingBook = inputs.HasWeldingBook;
            ExtraData.HasDrawing2D = inputs.HasDrawing2D;
            ExtraData.HasDrawing3D = inputs.HasDrawing3D;
            ExtraData.HasQCP = inputs.HasQCP;
            ExtraData.HasAHRI410Certification = inputs.HasAHRI410Certification;
            ExtraData.HasOriginCertification = inputs.DeclarationOfEuropeanOriginPreference;
            ExtraData.HasOtherProcedures = inputs.HasOtherProcedures;
            ExtraData.Vt = inputs.Vt.Resolve(0.0);
            ExtraData.Pt = inputs.Pt.Resolve(0.0);
            ExtraData.Rt = inputs.Rt;
            ExtraData.InspectionDays = inputs.InspectionDays.Resolve(0.0);
        }

        /// <summary>
        /// Extra cost, labels, sample construction, inspection socket, defrost resistor pairs and
        /// coated parts. A coated-parts request of None keeps the coating's own applicability.
        /// </summary>
        public void ApplyInteropExtras(HeatExchangerInputs inputs)
        {
            ExtraCost = (decimal)inputs.ExtraCost.Resolve(0.0);
            ExtraData.HasStainlessSteelLabel = inputs.HasStainlessSteelLabel;
            ExtraData.IsConstructionAsPerSample = inputs.IsConstructionAsPerSample;
            ExtraData.HasInspectionSocket = inputs.HasInspectionSocket;

            if (inputs.DefrostResistorPairsCount > 0)
            {
                if (!Geometry.IsElectricDefrostSupported || FinsData.HasBareTubes)
                    throw new HeatExchangerException("DefrostResistorNotFound");
                // The resistor is set first, so the pair count is rounded to its minimum pairs.
                DefrostResistorsData.DefrostResistor = FilterDefrostResistors(FinnedLength, FinsData.Fin.Thickness, FinsData.FinPitch).FirstOrDefault() ?? throw new HeatExchangerException("DefrostResistorNotFound");
                DefrostResistorsData.ResistorsCount = inputs.DefrostResistorPairsCount;
            }
            else
            {
                DefrostResistorsData.ResistorsCount = 0;
                DefrostResistorsData.DefrostResistor = null;
            }

            PolymericCoatedParts = inputs.PolymericCoatedParts != CoatingApplicability.None ? inputs.PolymericCoatedParts : PolymericCoating.Applicability;
            MetallicCoatedParts = inputs.MetallicCoatedParts != CoatingApplicability.None ? inputs.MetallicCoatedParts : MetallicCoating.Applicability;
        }

        /// <summary>
        /// The packing type is looked up as CustomerData reads it: NONE stands for the
        /// no-inspection-document packing.
        /// </summary>
        public void ApplyInteropPacking(HeatExchangerInputs inputs)
        {
            PackingCode id = inputs.PackingType == PackingCode.NONE ? PackingCode.NoInspectionDocument : inputs.PackingType;
            if (!dataProvider.PackingTypes.TryGetValue(id, out PackingType packingType))
                throw new HeatExchangerException("InvalidPackingType");
            PackingType = packingType;
            IsSinglePacking = inputs.IsSinglePacking;
            PackingGroup = inputs.PackingGroup;
        }

        /// <summary>
        /// Every joint the heat exchanger holds must carry a norm matching its norms data and stand
        /// the requested operating temperatures.
        /// </summary>
        public void ValidateInteropJoints(HeatExchangerInputs inputs)
        {
            var joints = new List<Joint> { TubesData.BendTubeJoint, TubesData.LegHeaderJoint };
            foreach (var header in HeadersData)
            {
                joints.Add(header.ConnectionData.Connection.Joint);
                if (header.ConnectionData.ConnectionEnd.HasItem)
                    joints.Add(header.ConnectionData.ConnectionEnd.Joint);
            }

            foreach (var joint in joints.Where(v => v != null))
            {
                if (!joint.HasMatchingNorm(NormsData) || (!double.IsNaN(inputs.MinOperatingTemperature) && inputs.MinOperatingTemperature < joint.MinTemp) || (!double.IsNaN(inputs.MaxOperatingTemperature) && inputs.MaxOperatingTemperature > joint.MaxTemp))
                    throw new HeatExchangerException("InvalidJoint");
            }
        }

        /// <summary>
        /// The tubes, fins and frame chosen must meet what the request fixed: a thickness or pitch
        /// of 0 (or NaN) was left to the engine. Headers may be resized by the circuit sizing.
        /// </summary>
        public void ValidateInteropComponentCriteria(HeatExchangerInputs inputs)
        {
            if (inputs.TubesThickness > 0 && !Utils.AreSimilar(TubesData.Tube.Thickness, inputs.TubesThickness))
                throw new HeatExchangerException("TubesNotPreserved");
            if (!inputs.HasBareTubes && inputs.FinsThickness > 0 && !Utils.AreSimilar(FinsData.Fin.Thickness, inputs.FinsThickness))
                throw new HeatExchangerException("FinsNotPreserved");
            if (!inputs.HasBareTubes && !inputs.IsAutoFinsPitch && inputs.FinsPitch > 0 && !Utils.AreSimilar(FinsData.FinPitch, inputs.FinsPitch))
                throw new HeatExchangerException("FinsPitchNotPreserved");
            if (!inputs.IsFrameAutoThickness && inputs.FrameThickness > 0 && !Utils.AreSimilar(FrameData.Plates.Thickness, inputs.FrameThickness))
                throw new HeatExchangerException("FrameThicknessNotPreserved");
        }
    }
}
