/*
 * Provides the program's root exception type, which turns known message keys into numeric HResult
 * codes. An exception built with a message looks that message up in a static table and stores the
 * matched code. When the message is not a key it falls back to 0, so free-text messages and
 * "UnknownError" end up with the same code. Every derived exception that forwards its message
 * reaches this lookup, so a subclass created with a key such as "SolutionNotFound" carries HResult
 * 9008.
 */
namespace QuareTro
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class T1000Exception : Exception
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive string comparer, so "SolutionNotFound" maps
        /// to 9008 but "solutionnotfound" finds no entry and yields 0. Codes are grouped by their
        /// thousands digit: 1 to 6, 1001 to 1018, 2001 to 2004, 3001 to 3004, 4001 to 4021, 5001 to
        /// 5015, 6001 to 6004 and 9001 to 9016, plus 0. Keys must stay unique, because a duplicate
        /// in the collection initializer would throw when the type is first used.
        /// </summary>
        private static readonly Dictionary<string, int> MESSAGE_TO_HRESULT_MAP = new Dictionary<string, int>
        {
            { "CustomerNotFound", 1 },
            { "ProjectModifiedExternally", 2 },
            { "ExpiredCustomer", 3 },
            { "InvalidCustomerCertificate", 4 },
            { "OrderLineIDLessThanHeMin", 5 },
            { "OrderLineIDLessThanLooseItemsMin", 6 },

            { "InconsistentSignForBareTubes", 1001 },
            { "InvalidBatchCount", 1002 },
            { "InvalidTubesPerRowCount", 1003 },
            { "InvalidRowsCount", 1004 },
            { "InvalidCircuitsCount", 1005 },
            { "InvalidSign", 1006 },
            { "InvalidGeometry", 1007 },
            { "InvalidHeatExchangerType", 1008 },
            { "ReferenceMissing", 1009 },
            { "HeatExchangerConnectedToItself", 1010 },
            { "HeatExchangerNotInRecoverySystem", 1011 },
            { "HeatExchangerNotSupplyOrExhaust", 1012 },
            { "InvalidCircuit", 1013 },
            { "BillOfMaterialError", 1014 },
            { "WorkingPositionNotFound", 1015 },
            { "InvalidTestingMethod", 1016 },
            { "InvalidPolymericCoating", 1017 },
            { "InvalidMetallicCoating", 1018 },

            { "InvalidFinsMaterial", 2001 },
            { "InvalidFinsPitch", 2002 },
            { "InvalidFinsThickness", 2003 },
            { "NoFinsFound", 2004 },

            { "InvalidTubesMaterial", 3001 },
            { "InvalidTubesThickness", 3002 },
            { "NoTubesFound", 3003 },
            { "NoTubeNormFound", 3004 },

            { "NoPlatesFound", 4001 },
            { "NoShouldersFound", 4002 },
            { "InvalidCoverSheetCode", 4003 },
            { "InvalidFinnedLength", 4004 },
            { "InvalidFrameDepth", 4005 },
            { "InvalidFrameMaterial", 4006 },
            { "InvalidFrameThickess", 4007 },
            { "NoFrameNormFound", 4008 },
            { "InvalidDripTrayMaterial", 4009 },
            { "InvalidSupportMaterial", 4010 },
            { "InvalidCoverBoxMaterial", 4011 },
            { "InvalidCoverPlateMaterial", 4012 },
            { "InvalidDropElimMaterial", 4013 },
            { "InvalidDropElimBladesMaterial", 4014 },
            { "DripTrayNotFound", 4015 },
            { "DropEliminatorNotFound", 4016 },
            { "CoverPlateNotFound", 4017 },
            { "CoverBoxNotFound", 4018 },
            { "VerticalSupportNotFound", 4019 },
            { "HorizontalSupportNotFound", 4020 },
            { "IntermediateTrayNotFound", 4021 },

            { "InvalidHeaderMaterial", 5001 },
            { "InvalidHeaderThickness", 5002 },
            { "InvalidConnEndCode", 5003 },
            { "InvalidInletsCount", 5004 },
            { "InvalidInletsOD", 5005 },
            { "InvalidOutletsCount", 5006 },
            { "InvalidOutletsOD", 5007 },
            { "NoInletCounterFlangeFound", 5008 },
            { "NoInletHeaderNormFound", 5009 },
            { "NoOutletCounterFlangeFound", 5010 },
            { "NoOutletNormFound", 5011 },
            { "NoHeaderFound", 5012 },
            { "NoConnectionsFound", 5013 },
            { "InvalidConnectionEndMaterial", 5014 },
            { "InvalidConnectionEndNorm", 5015 },

            { "InvalidDistribHolesCount", 6001 },
            { "InvalidGasCircuitsCount", 6002 },
            { "NoCapillarsFound", 6003 },
            { "NoDistributorFound", 6004 },

            { "ThermoEngineError", 9001 },
            { "ThermoHeadersTooSmall", 9002 },
            { "ThermoHeadersVelocityTooHigh", 9003 },
            { "FluidTempBelowFreezingPoint", 9004 },
            { "CapacityTooHigh", 9005 },
            { "TooManyEngineIterations", 9006 },
            { "NoHeadersFoundForFlowrate", 9007 },
            { "SolutionNotFound", 9008 },
            { "CalcGoalNotSet", 9009 },
            { "AirFlowNotInErpRange", 9010 },
            { "EfficiencyTypeNotExpected", 9011 },
            { "HeRowsProblems", 9012 },
            { "InvalidInternalFluid", 9013 },
            { "InvalidExternalFluid", 9014 },
            { "InvalidFirstInput", 9015 },
            { "InvalidSecondInput", 9016 },

            { "UnknownError", 0 }
        };

        /// <summary>
        /// Leaves HResult as the base Exception constructor set it, since there is no message to
        /// look up.
        /// </summary>
        public T1000Exception()
            : base()
        {
        }

        /// <summary>
        /// Precondition: message must not be null; the base constructor accepts null, but
        /// TryGetValue throws ArgumentNullException on a null key.
        /// </summary>
        public T1000Exception(string message)
            : base(message)
        {
            // Only an exact key yields its code; a message with extra text, such as "InvalidSign:
            // row 3", matches nothing and gives 0.
            this.HResult = MESSAGE_TO_HRESULT_MAP.TryGetValue(message, out int hr) ? hr : 0;
        }

        public T1000Exception(string message, Exception innerException)
            : base(message, innerException)
        {
            // Performs the same lookup as the message-only constructor and never reads the inner
            // exception's own HResult, so an unmatched message gives 0 even when innerException
            // carries a code.
            this.HResult = MESSAGE_TO_HRESULT_MAP.TryGetValue(message, out int hr) ? hr : 0;
        }
    }
}
