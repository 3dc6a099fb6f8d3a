/*
 * Models a defrost resistor stock item with its length limits, electrical rating, fin constraints
 * and a length-based price table. The main reader supplies the item's own fields. A separate cost
 * reader is drained in the constructor to build the (length, price) list, which GetCost scans in
 * read order. Power consumption is derived linearly from length and the rated Power.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;

namespace QuareTro
{
    [Serializable]
    public class StockDefrostResistor : StockItem
    {
        /// <summary>
        /// Holds price steps in the order the cost reader returned them. GetCost relies on that
        /// order being ascending by length.
        /// </summary>
        private readonly List<(double Length, decimal Price)> lengthForPrice = null;

        public double MaxLength { get; }
        public double MinLength { get; }
        public double BendsMinHeight { get; }
        public int BatchSize { get; }
        public int MinPairsCount { get; }
        public double Weight { get; }
        public int ID { get; }
        public DefrostResistorType Type { get; }
        public double OD { get; }
        public double Voltage { get; }
        public double Power { get; }
        public double MinFinPitch { get; }
        public double MinFinThk { get; }
        public double LengthForPrices { get; }

        public StockDefrostResistor(IDataReader reader, IDataReader costReader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            Type = reader["Type"].ConvertTo<DefrostResistorType>();
            BatchSize = reader["BatchSize"].ConvertTo<int>();
            MinPairsCount = reader["MinPairsCount"].ConvertTo<int>();
            MinLength = reader["MinLength"].ConvertTo<double>();
            MaxLength = reader["MaxLength"].ConvertTo<double>();
            OD = reader["OD"].ConvertTo<double>();
            Voltage = reader["Voltage"].ConvertTo<double>();
            Power = reader["Power"].ConvertTo<double>();
            MinFinPitch = reader["MinFinPitch"].ConvertTo<double>();
            MinFinThk = reader["MinFinThk"].ConvertTo<double>();
            BendsMinHeight = reader["BendsMinHeight"].ConvertTo<double>();
            Weight = reader["Weight"].ConvertTo<double>();
            lengthForPrice = new List<(double Length, decimal Price)>();
            // Consumes every remaining row of costReader. If the reader has no rows, every later
            // GetCost call throws.
            while (costReader.Read())
                lengthForPrice.Add((costReader["LengthForPrices"].ConvertTo<double>(),
                                    costReader["Cost"].ConvertTo<decimal>()));
        }

        /// <summary>
        /// Returns the price of the first step whose length is at least the requested one. With
        /// steps (1000, 10) and (2000, 15), a length of 1500 costs 15 and 1000 costs 10, while 2500
        /// throws ArgumentException.
        /// </summary>
        public decimal GetCost(double resistorLength)
        {
            foreach (var (l, p) in lengthForPrice)
                if (l >= resistorLength)
                    return p;
            throw new ArgumentException($"No price found for a resistor of type {Description} and length {resistorLength}");
        }

        /// <summary>
        /// Length is divided by 1000 and doubled before multiplying by Power. For example, 1500
        /// gives 1.5 × 2 × Power, which is 3 × Power.
        /// </summary>
        public double GetPowerConsumption(double resistorLength) => resistorLength / 1000 * 2 * Power;
    }
}
