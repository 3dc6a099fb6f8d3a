using System;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// The switch between the two price sources: the bill of materials (the default) and the
    /// spreadsheet price list read through Excel. The spreadsheet and Excel are not part of this
    /// build, so only the bill-of-materials price is available.
    /// </summary>
    public static class ExcelInterop
    {
        /// <summary>
        /// True prices through the spreadsheet price list; projects store it as !UseBOMPrices.
        /// </summary>
        public static bool USE_EXCEL_PRICE = false;

        /// <summary>
        /// The spreadsheet price of one coil and its breakdown (the pickling cost first).
        /// </summary>
        public static (decimal price, decimal[] pricing) GetPrice(HeatExchangerCode heCode, GeometryType geometry, int rowsCount, int tubesPerRowCount, int circuitsCount,
            double finnedLength, double depth,
            MaterialType finMaterial, double finThickness, double finPitch,
            MaterialType tubeMaterial, double tubeThickness,
            MaterialType frameMaterial, double frameThickness,
            MaterialType headerMaterial, double inletOD, double outletOD,
            ConnectionEndType connectionEndType, int connectionEndPN, MaterialType connectionEndMaterial,
            ConnectionEndType counterFlangeType, int counterFlangePN, MaterialType counterFlangeMaterial,
            DripTrayType dripTrayType, MaterialType dripTrayMaterial,
            bool hasIntermediateTray, MaterialType intermediateTrayMaterial, int intermediateTraysCount,
            DropEliminatorType dropEliminatorType, MaterialType dropEliminatorFrameMaterial,
            CoverBoxType coverBoxType,
            int batchCount, decimal costFactor,
            int connectionsCount, int capillarOD,
            WorkingPosition workingPosition, bool isFrameFloating,
            bool hasCopperCoating, bool hasTinCoating)
            => throw new NotSupportedException("The spreadsheet price list is not available: set USE_EXCEL_PRICE to false to price from the bill of materials.");
    }
}
