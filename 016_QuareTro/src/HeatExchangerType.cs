using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// REQ-823    
    /// </summary>
    [Serializable]
    public sealed class HeatExchangerType
    {
        /// <summary>
        /// Calc functions map
        /// </summary>
        private static readonly IDictionary<HeatExchangerCode, CalculationCategory> CODE_TO_CATEGORY_MAP = new ReadOnlyDictionary<HeatExchangerCode, CalculationCategory>(
            new Dictionary<HeatExchangerCode, CalculationCategory>()
            {
                    { HeatExchangerCode.AirAirTypeC, CalculationCategory.Condenser },
                    { HeatExchangerCode.WaterGlycoCoil, CalculationCategory.Condenser },
                    { HeatExchangerCode.SteamCoil, CalculationCategory.Condenser },
                    { HeatExchangerCode.ElectricalDeFrost, CalculationCategory.FreeCooling },
                    { HeatExchangerCode.SuperHeater, CalculationCategory.Freezer },
                    { HeatExchangerCode .DireactExpansionCoolingCoil, CalculationCategory.Evaporator },
                    { HeatExchangerCode .WaterGlycoCoolingCoil, CalculationCategory.MonophaseCoil },
                    { HeatExchangerCode .RotContaggiriAirAirTypeC, CalculationCategory.Defrosting },
                    { HeatExchangerCode .AirAirTypeD, CalculationCategory.ByPass },
                    { HeatExchangerCode .R404aCoil, CalculationCategory.ByPass },
                    { HeatExchangerCode .AirAirTypeB, CalculationCategory.ByPass },
                    { HeatExchangerCode .AirAirTypeA, CalculationCategory.ByPass },
                    { HeatExchangerCode .LiquidAccumulator, CalculationCategory.ByPass }
            }
        );

        /// <summary>
        /// Groups the types which are acknowledged as Monophasic Heating coils
        /// </summary>
        private static readonly HashSet<HeatExchangerCode> heatingCoilTypes = new HashSet<HeatExchangerCode>
        {
            HeatExchangerCode.WaterGlycoCoil, HeatExchangerCode.SteamCoil, HeatExchangerCode.ElectricalDeFrost, HeatExchangerCode.SuperHeater, 
            HeatExchangerCode.DireactExpansionCoolingCoil, HeatExchangerCode.AirAirTypeA, HeatExchangerCode.RotContaggiriAirAirTypeC, HeatExchangerCode.AirAirTypeB
        };

        /// <summary>
        /// Groups the types which are acknowledged as Cooling coils
        /// </summary>
        private static readonly HashSet<HeatExchangerCode> coolingCoilTypes = new HashSet<HeatExchangerCode>
        {
            HeatExchangerCode.AirAirTypeC, HeatExchangerCode.WaterGlycoCoolingCoil, HeatExchangerCode.R404aCoil, HeatExchangerCode.RotContaggiriAirAirTypeC, HeatExchangerCode.AirAirTypeB,
        };

        /// <summary>
        /// Groups the types which are acknowledged as Monophasic coils
        /// </summary>
        private static readonly HashSet<HeatExchangerCode> monophaseCoils = new HashSet<HeatExchangerCode>
        {
            HeatExchangerCode.AirAirTypeC, HeatExchangerCode.WaterGlycoCoil, HeatExchangerCode.SteamCoil, HeatExchangerCode.ElectricalDeFrost, HeatExchangerCode.AirAirTypeB
        };

        /// <summary>
        /// Groups the types which are acknowledged as Biphasic coils
        /// </summary>
        private static readonly HashSet<HeatExchangerCode> biPhaseCoils = new HashSet<HeatExchangerCode>
        {
            HeatExchangerCode.SuperHeater, HeatExchangerCode.DireactExpansionCoolingCoil, HeatExchangerCode.WaterGlycoCoolingCoil, HeatExchangerCode.R404aCoil, HeatExchangerCode.AirAirTypeA, HeatExchangerCode.RotContaggiriAirAirTypeC
        };

        #region	Properties

        /// <summary>
        /// Internal code
        /// </summary>
        public HeatExchangerCode Code { get; }

        /// <summary>
        /// Group
        /// </summary>
        public HeatExchangerGroup Group { get; }

        /// <summary>
        /// Calculation category
        /// </summary>
        public CalculationCategory CalcCategory { get; }

        /// <summary>
        /// Usage
        /// </summary>
        public ApplicationTypes Usage { get; }

        /// <summary>
        /// Max allowable pdrop [DBM14375]
        /// </summary>
        public double TubesMaxPdrop { get; }

        /// <summary>
        /// Default external pitch
        /// </summary>
        public double DefaultFinsPitch { get; }

        /// <summary>
        /// Sign
        /// </summary>
        public string Sign { get; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Default internal fluid
        /// </summary>
        public InternalVector DefaultIntFluid { get; }

        /// <summary>
        /// Default external fluid
        /// </summary>
        public ExternalVector DefaultExtFluid { get; }

        #endregion

        #region	Constructors

        /// <summary>
        /// Primary constructor
        /// </summary>
        /// <param name="reader">Original data reader</param>
        /// <param name="externalFluids">Map which provides raw access to obtain external fluids references from HeExt <see cref="ExternalVector"/> id</param>
        /// <param name="internalFluids">Map which provides raw access to obtain internal fluids references from HeInt <see cref="InternalVector"/> id</param>
        public HeatExchangerType(
            IDataReader reader,
            IDictionary<ExternalVectorCode, ExternalVector> externalFluids,
            IDictionary<InternalVectorCode, InternalVector> internalFluids,
            IEnumerable<HeTypeDefaults> heTypeDefaults)
        {
            // Code must be present in CODE_TO_CATEGORY_MAP, or the constructor throws at line 585.
            Code = reader["IdHeatExchangerType"].ConvertTo<HeatExchangerCode>();
            Usage = reader["Usage"].ConvertTo<ApplicationTypes>();
            // The value is read as an int, so any fractional part in the database is lost before
            // it is stored as a double.
            TubesMaxPdrop = reader["TubesMaxPdrop"].ConvertTo<int>();
            DefaultFinsPitch = reader["DefaultFinsPitch"].ConvertTo<double>();
            Sign = reader["Sign"].ConvertTo<string>();
            Description = reader["Description"].ConvertTo<string>();
            // The calculation category is fixed per code and not read from the row, so adding a
            // code means adding a map entry.
            CalcCategory = CODE_TO_CATEGORY_MAP[Code];
            // The four flags come from static sets, not from the row. A code may be in both the
            // heating and cooling sets, for example AirAirTypeB and RotContaggiriAirAirTypeC, or
            // in neither.
            IsHeatingCoil = heatingCoilTypes.Contains(Code);
            IsCoolingCoil = coolingCoilTypes.Contains(Code);
            IsMonoPhaseCoil = monophaseCoils.Contains(Code);
            IsBiPhaseCoil = biPhaseCoils.Contains(Code);
            Group = reader["HeatExchangerGroup"].ConvertTo<HeatExchangerGroup>();
            // Default fluid ids must exist in the fluid maps, or a KeyNotFoundException stops
            // construction.
            DefaultExtFluid = externalFluids[reader["IdDefaultExternalFluid"].ConvertTo<ExternalVectorCode>()];
            DefaultIntFluid = internalFluids[reader["IdDefaultInternalFluid"].ConvertTo<InternalVectorCode>()];
            // ToDictionary throws if two default rows for this code share an internal fluid. With
            // no rows the type supports no internal fluids.
            DefaultsForInternalFluid = heTypeDefaults.Where(v => v.HeatExchangerCode == Code).ToDictionary(v => v.InternalFluid, v => v);
            // Supported fluids are exactly the fluids that have a defaults row.
            SupportedInternalFluids = new HashSet<InternalVector>(DefaultsForInternalFluid.Keys);
        }

        #endregion

        #region	Properties

        /// <summary>
        /// Is <see langword="true"/> if this type is a Heating only coil
        /// </summary>
        /// <remarks>
        /// [2016/11/17]
        /// See DBM16588
        /// Some types of coils can be used for both heating and cooling (WATER GLYCO COOLING COIL, R404a COOLING COIL, SUPERHEATER, etc..)
        /// </remarks>
        public bool IsHeatingCoilOnly => IsHeatingCoil && !IsCoolingCoil;

        /// <summary>
        /// Is <see langword="true"/> if this type is a Cooling only coil
        /// </summary>
        public bool IsCoolingCoilOnly => IsCoolingCoil && !IsHeatingCoil;

        /// <summary>
        /// Is <see langword="true"/> if this type is a Condensing coil
        /// </summary>
        public bool IsCondensingCoil => Group == HeatExchangerGroup.Condensing;

        /// <summary>
        /// Is <see langword="true"/> if thsi type is a Reversible coil
        /// </summary>
        public bool IsReversibleCoil => Group == HeatExchangerGroup.Reversible;

        /// <summary>
        /// Gets a value indicating if this heat exchanger type is supported with distributors
        /// </summary>
        /// <remarks>
        /// DBM15436
        /// </remarks>
        public bool HasDistributors => Group == HeatExchangerGroup.Directexpansion && Code != HeatExchangerCode.R404aCoil || Group == HeatExchangerGroup.Reversible;

        /// <summary>
        /// 45097421 - R404a Coil management
        /// DBM16724
        /// </summary>        
        public bool HasInletHeaders => Group != HeatExchangerGroup.Directexpansion || Code == HeatExchangerCode.R404aCoil;

        /// <summary>
        /// Gets a value indicating if thsi type needs inlets by default
        /// </summary>
        /// <remarks>
        /// [2016/07/23]
        /// See DBM16088
        /// </remarks>
        public bool HasInletsByDefault => Group == HeatExchangerGroup.Liquid || Group == HeatExchangerGroup.Condensing;

        // All supported internal fluids
        public IEnumerable<InternalVector> SupportedInternalFluids { get; }

        /// <summary>
        /// Keyed by internal fluid; contains only the rows whose HeatExchangerCode equals this
        /// type's Code.
        /// </summary>
        public IReadOnlyDictionary<InternalVector, HeTypeDefaults> DefaultsForInternalFluid { get; } 

        /// <summary>
        /// Returns a value indicating if this type is a Monophase coil
        /// </summary>
        /// <remarks>
        /// Some types can be either MONO or BIPHASE, using, for InternalVector, Acqua o Vapore (Superheater)
        /// In order to avoid a stupid "TypeConverter" hell, we return here a value using alternate collections
        /// </remarks>
        public bool IsMonoPhaseCoil { get; }

        /// <summary>
        /// Returns a value indicating if this type is a Biphase coil
        /// </summary>
        /// <remarks>
        /// Some types can be either MONO or BIPHASE, using, for InternalVector, Acqua o Vapore (Superheater)
        /// In order to avoid a stupid "TypeConverter" hell, we return here a value using alternate collections
        /// </remarks>
        public bool IsBiPhaseCoil { get; }

        /// <summary>
        /// Is <see langword="true"/> if this type is a Heating coil
        /// </summary>
        public bool IsHeatingCoil { get; }

        /// <summary>
        /// Is <see langword="true"/> if this type is a Cooling coil
        /// </summary>
        public bool IsCoolingCoil { get; }

        #endregion

        #region	Methods

        /// <summary>
        /// Chtypes a string representation of this type
        /// </summary>
        /// <returns>String instance</returns>
        public override string ToString() => Sign;

        /// <summary>
        /// Determines an equality between this instance and a given object
        /// </summary>
        /// <param name="obj">Object instance</param>
        /// <returns>Boolean instance</returns>
        public override bool Equals(object obj)
        {
            HeatExchangerType heatExchangerType = obj as HeatExchangerType;

            // Equality and hash rely only on Code, so types loaded separately with the same code
            // are interchangeable as keys.
            return heatExchangerType != null && (ReferenceEquals(this, heatExchangerType) || Code == heatExchangerType.Code);
        }

        /// <summary>
        /// Minimum hashcode implementation
        /// </summary>
        /// <returns>Int32 instance</returns>
        public override int GetHashCode() => Code.GetHashCode();

        #endregion

        #region	Operators

        public static bool operator ==(HeatExchangerType a, HeatExchangerType b)
        {
            if (a is null)
                return b is null;
            else
                return a.Equals(b);
        }

        public static bool operator !=(HeatExchangerType a, HeatExchangerType b)
        {
            return !(a == b);
        }

        #endregion
    }
}
