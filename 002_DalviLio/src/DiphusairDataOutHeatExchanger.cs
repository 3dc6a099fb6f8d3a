/*
 * Result type for the heat-exchanger humidifier variant: the shared base fields plus product code,
 * exchanger kind and integer ASC and VxV figures, filled by name-based mapping and then
 * SaveHeatExchangerDiphusairDataOut before XML serialization.
 */
using System;

namespace DalviLio
{
    [Serializable]
    public class DiphusairDataOutHeatExchanger : DiphusairDataOutBase
    {
        public string HeatExchangerType { get; set; }
        public string HeatExchangerWaterType { get; set; }
        public string HeatExchangerProductCode { get; set; }
        public int AscWorkingTemp { get; set; }
        public int AscQintLperMin { get; set; }
        public int AscMextKgPerH { get; set; }
        public int AscDpKpa { get; set; }
        public int AscDt { get; set; }
        public int VxVworkingPressureKpaG { get; set; }
        public int VxVsteamKgPerH { get; set; }
    }
}
