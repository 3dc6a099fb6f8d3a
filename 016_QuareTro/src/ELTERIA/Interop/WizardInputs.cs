/*
 * Holds one set of wizard inputs as a class whose fields carry a sequential, Unicode-string
 * layout, so the same type can be filled from native memory, serialized to JSON or copied. Each
 * public property wraps one field, and its Category attribute groups it under the numbered
 * headings in a property grid. Batches move as arrays: ToJson and FromJson convert whole arrays,
 * and FromIntPtr walks a contiguous native array record by record. Most numeric inputs start as
 * NaN, and the JSON settings keep that value intact in both directions.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using AlvaNix;
using Newtonsoft.Json;
using ELTERIA;

using QuareTro;

namespace ELTERIA.Interop
{
    [System.Serializable()]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public sealed class WizardInputs : ICloneable
    {
        /// <summary>
        /// The strings start empty rather than null, so a fresh instance never hands a null
        /// reference to its readers.
        /// </summary>
        string reference = "";
        string notes = "";
        /// <summary>
        /// A new instance counts one batch, not zero.
        /// </summary>
        int batchCount = 1;

        [Category("01- General Data")]
        public string Reference { get => reference; set => reference = value; }

        [Category("01- General Data")]
        public string Notes { get => notes; set => notes = value; }

        [Category("01- General Data")]
        public int BatchCount { get => batchCount; set => batchCount = value; }

        QuareTro.OptimizationType optimizationType;
        [Category("01- General Data")]
        public QuareTro.OptimizationType OptimizationType { get => optimizationType; set => optimizationType = value; }

        QuareTro.DimensioningType dimensioningType;
        [Category("02- Dimensions")]
        public QuareTro.DimensioningType DimensioningType { get => dimensioningType; set => dimensioningType = value; }

        double length;
        [Category("02- Dimensions")]
        public double Length { get => length; set => length = value; }

        double height;
        [Category("02- Dimensions")]
        public double Height { get => height; set => height = value; }

        AlvaNix.MaterialType tubesMaterialType;
        [Category("03- Materials")]
        public AlvaNix.MaterialType TubesMaterialType { get => tubesMaterialType; set => tubesMaterialType = value; }

        AlvaNix.MaterialType finsMaterialType;
        [Category("03- Materials")]
        public AlvaNix.MaterialType FinsMaterialType { get => finsMaterialType; set => finsMaterialType = value; }

        AlvaNix.MaterialType frameMaterialType;
        [Category("03- Materials")]
        public AlvaNix.MaterialType FrameMaterialType { get => frameMaterialType; set => frameMaterialType = value; }

        QuareTro.HeCalculationGoal finsCalcGoal;
        [Category("04- Thermodynamic Fins")]
        public QuareTro.HeCalculationGoal FinsCalcGoal { get => finsCalcGoal; set => finsCalcGoal = value; }

        QuareTro.HumidityInputType finsInletHumidityType;
        [Category("04- Thermodynamic Fins")]
        public QuareTro.HumidityInputType FinsInletHumidityType { get => finsInletHumidityType; set => finsInletHumidityType = value; }

        QuareTro.AirFlowRateUnit finsDryAirFlowRateUnit;
        [Category("04- Thermodynamic Fins")]
        public QuareTro.AirFlowRateUnit FinsDryAirFlowRateUnit { get => finsDryAirFlowRateUnit; set => finsDryAirFlowRateUnit = value; }

        /// <summary>
        /// The thermodynamic doubles start as NaN rather than 0, so a value that was never set
        /// stays distinct from an entered zero.
        /// </summary>
        double finsInletTemp = double.NaN;
        [Category("04- Thermodynamic Fins")]
        public double FinsInletTemp { get => finsInletTemp; set => finsInletTemp = value; }

        double finsOutletTemp = double.NaN;
        [Category("04- Thermodynamic Fins")]
        public double FinsOutletTemp { get => finsOutletTemp; set => finsOutletTemp = value; }

        double finsCapacity = double.NaN;
        [Category("04- Thermodynamic Fins")]
        public double FinsCapacity { get => finsCapacity; set => finsCapacity = value; }

        double finsInletHumidity = double.NaN;
        [Category("04- Thermodynamic Fins")]
        public double FinsInletHumidity { get => finsInletHumidity; set => finsInletHumidity = value; }

        double finsDryAirFlowRate = double.NaN;
        [Category("04- Thermodynamic Fins")]
        public double FinsDryAirFlowRate { get => finsDryAirFlowRate; set => finsDryAirFlowRate = value; }

        double minimumFinsPitch = double.NaN;
        [Category("04- Thermodynamic Fins")]
        public double MinimumFinsPitch { get => minimumFinsPitch; set => minimumFinsPitch = value; }

        AlvaNix.InternalVectorCode internalFluidCode;
        [Category("05- Thermodynamic Tubes")]
        public AlvaNix.InternalVectorCode InternalFluidCode { get => internalFluidCode; set => internalFluidCode = value; }

        double tubesOutletTemp = double.NaN;
        [Category("05- Thermodynamic Tubes")]
        public double TubesOutletTemp { get => tubesOutletTemp; set => tubesOutletTemp = value; }

        double tubesMaxPressureDrop = double.NaN;
        [Category("05- Thermodynamic Tubes")]
        public double TubesMaxPressureDrop { get => tubesMaxPressureDrop; set => tubesMaxPressureDrop = value; }

        double tubesMixtureConcentration = double.NaN;
        [Category("05- Thermodynamic Tubes")]
        public double TubesMixtureConcentration { get => tubesMixtureConcentration; set => tubesMixtureConcentration = value; }

        double tubesInletTemp = double.NaN;
        [Category("05- Thermodynamic Tubes")]
        public double TubesInletTemp { get => tubesInletTemp; set => tubesInletTemp = value; }

        /// <summary>
        /// Defaults to one circuit, like batchCount, rather than the zero an int field would
        /// otherwise get.
        /// </summary>
        int interlacedCircuitsCount = 1;
        [Category("05- Thermodynamic Tubes")]
        public int InterlacedCircuitsCount { get => interlacedCircuitsCount; set => interlacedCircuitsCount = value; }

        AlvaNix.DripTrayType dripTrayType;
        [Category("06- Accessories")]
        public AlvaNix.DripTrayType DripTrayType { get => dripTrayType; set => dripTrayType = value; }

        bool hasCoverPlates;
        [Category("06- Accessories")]
        public bool HasCoverPlates { get => hasCoverPlates; set => hasCoverPlates = value; }

        bool hasCoverBoxes;
        [Category("06- Accessories")]
        public bool HasCoverBoxes { get => hasCoverBoxes; set => hasCoverBoxes = value; }

        bool hasDropEliminator;
        [Category("06- Accessories")]
        public bool HasDropEliminator { get => hasDropEliminator; set => hasDropEliminator = value; }

        /// <summary>
        /// MemberwiseClone copies each field of the layout into a new instance; the two strings end
        /// up shared, which is harmless because strings are immutable.
        /// </summary>
        public object Clone() => MemberwiseClone();

        /// <summary>
        /// Json.NET writes the public properties; FloatFormatHandling.Symbol writes NaN and
        /// infinities as bare symbols instead of quoted strings, so the NaN defaults are kept in
        /// the output.
        /// </summary>
        public static string ToJson(WizardInputs[] wizardInputs) => JsonConvert.SerializeObject(wizardInputs, new JsonSerializerSettings { FloatFormatHandling = FloatFormatHandling.Symbol });

        /// <summary>
        /// Json.NET creates each element with the parameterless constructor before applying values,
        /// so any property missing from the JSON keeps its field default, such as NaN or a count of
        /// 1.
        /// </summary>
        public static WizardInputs[] FromJson(string jsonString) => JsonConvert.DeserializeObject<WizardInputs[]>(jsonString, new JsonSerializerSettings { FloatFormatHandling = FloatFormatHandling.Symbol });

        /// <summary>
        /// nativeWis must point to count records laid out back to back in this type's native form;
        /// a count of zero returns an empty array without reading memory.
        /// </summary>
        public static WizardInputs[] FromIntPtr(System.IntPtr nativeWis, int count)
        {
            System.IntPtr cur = nativeWis;
            WizardInputs[] inputs = new WizardInputs[count];
            // Marshal.SizeOf gives the size of the native record, where each string is a pointer,
            // not the managed object size, so it is the right distance between records.
            long stride = System.Runtime.InteropServices.Marshal.SizeOf<WizardInputs>();

            for (int i = 0; i < inputs.Length; i++)
            {
                // For a class, PtrToStructure builds a new instance and fills its fields from the
                // native record at cur.
                inputs[i] = System.Runtime.InteropServices.Marshal.PtrToStructure<WizardInputs>(cur);
                // The pointer moves one record at a time; if the stride were 200 bytes, the third
                // record would be read from base plus 400.
                cur = new System.IntPtr(cur.ToInt64() + stride);
            }

            return inputs;
        }
    }
}
