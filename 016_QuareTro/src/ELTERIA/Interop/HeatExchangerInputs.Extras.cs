using System;
using ComponentModel = System.ComponentModel;

namespace ELTERIA.Interop
{
	/// <summary>
	/// The inputs the interop sets beyond the coil itself: frame quotes and norms, extra cost and
	/// packing, documentations, defrost resistors, coated parts and support sheets. Their fields
	/// stand with the others in HeatExchangerInputs.cs, before the working points.
	/// </summary>
	public sealed partial class HeatExchangerInputs
	{
		[ComponentModel.Category("03- Frame Quotes")]
		public Double HeadersPlateFolderLength
		{
			get { return headersPlateFolderLength; }
			set { headersPlateFolderLength = value; }
		}

		[ComponentModel.Category("03- Frame Quotes")]
		public Double QuoteM
		{
			get { return quoteM; }
			set { quoteM = value; }
		}

		[ComponentModel.Category("16- Norms")]
		public String FrameNormCode
		{
			get { return frameNormCode; }
			set { frameNormCode = value; }
		}

		[ComponentModel.Category("16- Norms")]
		public String HeadersNormCode
		{
			get { return headersNormCode; }
			set { headersNormCode = value; }
		}

		[ComponentModel.Category("16- Norms")]
		public String ConnectionEndNormCode
		{
			get { return connectionEndNormCode; }
			set { connectionEndNormCode = value; }
		}

		[ComponentModel.Category("17- Extras and Packing")]
		public Double ExtraCost
		{
			get { return extraCost; }
			set { extraCost = value; }
		}

		[ComponentModel.Category("17- Extras and Packing")]
		public AlvaNix.PackingCode PackingType
		{
			get { return packingType; }
			set { packingType = value; }
		}

		[ComponentModel.Category("17- Extras and Packing")]
		public Boolean IsSinglePacking
		{
			get { return isSinglePacking; }
			set { isSinglePacking = value; }
		}

		[ComponentModel.Category("17- Extras and Packing")]
		public Int32 PackingGroup
		{
			get { return packingGroup; }
			set { packingGroup = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasMechanicalCalculations
		{
			get { return hasMechanicalCalculations; }
			set { hasMechanicalCalculations = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasMaterialCertification
		{
			get { return hasMaterialCertification; }
			set { hasMaterialCertification = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasOperatingManual
		{
			get { return hasOperatingManual; }
			set { hasOperatingManual = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasWeldingBook
		{
			get { return hasWeldingBook; }
			set { hasWeldingBook = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasDrawing2D
		{
			get { return hasDrawing2D; }
			set { hasDrawing2D = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasDrawing3D
		{
			get { return hasDrawing3D; }
			set { hasDrawing3D = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasQCP
		{
			get { return hasQCP; }
			set { hasQCP = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasAHRI410Certification
		{
			get { return hasAHRI410Certification; }
			set { hasAHRI410Certification = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean DeclarationOfEuropeanOriginPreference
		{
			get { return declarationOfEuropeanOriginPreference; }
			set { declarationOfEuropeanOriginPreference = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasOtherProcedures
		{
			get { return hasOtherProcedures; }
			set { hasOtherProcedures = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasStainlessSteelLabel
		{
			get { return hasStainlessSteelLabel; }
			set { hasStainlessSteelLabel = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean IsConstructionAsPerSample
		{
			get { return isConstructionAsPerSample; }
			set { isConstructionAsPerSample = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Boolean HasInspectionSocket
		{
			get { return hasInspectionSocket; }
			set { hasInspectionSocket = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Double Vt
		{
			get { return vt; }
			set { vt = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Double Pt
		{
			get { return pt; }
			set { pt = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Int32 Rt
		{
			get { return rt; }
			set { rt = value; }
		}

		[ComponentModel.Category("18- Documentations")]
		public Double InspectionDays
		{
			get { return inspectionDays; }
			set { inspectionDays = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public Int32 DefrostResistorPairsCount
		{
			get { return defrostResistorPairsCount; }
			set { defrostResistorPairsCount = value; }
		}

		[ComponentModel.Category("14- Coatings and Picklings")]
		public AlvaNix.CoatingApplicability PolymericCoatedParts
		{
			get { return polymericCoatedParts; }
			set { polymericCoatedParts = value; }
		}

		[ComponentModel.Category("14- Coatings and Picklings")]
		public AlvaNix.CoatingApplicability MetallicCoatedParts
		{
			get { return metallicCoatedParts; }
			set { metallicCoatedParts = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public Double DripTrayThickness
		{
			get { return dripTrayThickness; }
			set { dripTrayThickness = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public Double HorizontalTraySupportsThickness
		{
			get { return horizontalTraySupportsThickness; }
			set { horizontalTraySupportsThickness = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public Double VerticalSupportsThickness
		{
			get { return verticalSupportsThickness; }
			set { verticalSupportsThickness = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public Double CornerStiffenersThickness
		{
			get { return cornerStiffenersThickness; }
			set { cornerStiffenersThickness = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public AlvaNix.MaterialType CornerStiffenersMaterialType
		{
			get { return cornerStiffenersMaterialType; }
			set { cornerStiffenersMaterialType = value; }
		}
	}

	public static class InteropValueExtensions
	{
		/// <summary>
		/// A NaN input means "not given": it resolves to the fallback.
		/// </summary>
		public static double Resolve(this double value, double fallback) => double.IsNaN(value) ? fallback : value;
	}
}
