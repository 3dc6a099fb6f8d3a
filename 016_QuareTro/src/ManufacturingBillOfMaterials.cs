/*
 * Builds one bill-of-materials entry for a single manufacturing phase of a stock item, pairing the
 * machine amortisation cost with the labor cost. One constructor takes times and costs already
 * worked out, another derives them from machinery parameters and batch counts, and a third reads
 * stored values back, looking the machinery up by its sign. The first two set TotalCost to labor
 * cost plus machine depreciation. Equality compares phase, machinery, times and costs within
 * tolerances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// ManufacturingBillOfMaterials is a <see cref="BaseBillOfMaterials"/> containing the costs 
    /// of production (labor costs, amortization of machines) of a component, representing it and its cost
    /// in a Bill of Materials list.
    /// </summary>
    [Serializable]
    public sealed class ManufacturingBillOfMaterials : BaseBillOfMaterials
    {
        #region constructors

        /// <summary>
        /// Stores the given times and costs unchanged; only the description is built here.
        /// </summary>
        internal ManufacturingBillOfMaterials(StockItem stockItem, BaseMachinery machinery, StockItemSubType itemSubType, ManufacturingPhaseType phase, int quantity, double machineTime,
                decimal machineDepreciation, double laborTime, decimal laborCost)
                : base(stockItem, itemSubType, quantity, laborCost)
        {
            Machinery = machinery;
            Phase = phase;

            {
                MachineTime = machineTime;
                LaborTime = laborTime;
                MachineDepreciation = machineDepreciation;
                LaborCost = laborCost;
                TotalCost = LaborCost + MachineDepreciation;
                Description = $"{Phase} on {this.StockItem.Description} {(ItemSubType == StockItemSubType.Nozzle ? "" : " as " + ItemSubType.ToString())}";
            }

        }

        internal ManufacturingBillOfMaterials(StockItem stockItem, BaseMachinery machinery, StockItemSubType itemSubType,
                 int heBatchableCount, int loadings, int quantity, double dimensionForProcess, int concurrentOperations,
                double numberOfWorkers, double additionalExecTime, double fixedCycleTime) : base(stockItem, itemSubType, quantity, 0.1m)
        {
            // Quantity is split across concurrent operations and rounded up, so 7 pieces with 3
            // concurrent operations give 3 batches; zero concurrent operations means a single
            // batch.
            int batches = concurrentOperations == 0 ? 1 : (int)Math.Ceiling((double)quantity / concurrentOperations);

            // Machine setup is spread over every batchable piece, e.g. a setup time of 600 with
            // heBatchableCount 2 and quantity 5 gives 60 per piece.
            double setupTimeForPiece = machinery.SetupTime / (heBatchableCount * quantity);
            // An efficiency of 0.8 gives a multiplier of 1.2, inflating setup, cycle and
            // additional time by 20%.
            double inefficiencyMultiplier = 2 - machinery.Efficiency;
            // Each batch costs the processed dimension divided by machine speed plus the fixed
            // cycle time.
            double cycleTime = (batches * ((dimensionForProcess / machinery.Speed) + fixedCycleTime));

            double loadingTime = machinery.LoadingTime * loadings;
            double unloadingTime = machinery.UnloadingTime * loadings;
            // Loading and unloading are added outside the multiplier, so machine efficiency does
            // not scale them.
            double machineTime = loadingTime + unloadingTime + (setupTimeForPiece + cycleTime + additionalExecTime) * inefficiencyMultiplier;

            // The amortisation rate from PriceRules is multiplied by machine time, so its time
            // unit must match machineTime.
            decimal cost = (decimal)machineTime * PriceRules.MachineryAmortisation(machinery.Cost, machinery.ResidualValue, machinery.OperatingLife, machinery.Interest, machinery.Power, machinery.ElectricalCost, machinery.YearlyMaintenanceCost, machinery.YearlyWorkDays, machinery.DailyWorkHours);

            // Labor time grows with both the machine's operator count and the number of workers
            // per operator.
            double laborTime = machineTime * machinery.OperatorsCount * numberOfWorkers;
            // Dividing by 3600 treats laborTime as seconds against an hourly rate: 7200 at a rate
            // of 30 gives a cost of 60.
            decimal laborCost = (decimal)((laborTime * machinery.LaborHourlyRate) / 3600);

            // The phase comes from the machinery, not from a caller argument.
            Phase = machinery.PhaseType;
            Machinery = machinery;
            MachineTime = machineTime;
            LaborTime = laborTime;
            LaborCost = laborCost;
            MachineDepreciation = cost;
            TotalCost = laborCost + cost;
            Description = $"{Phase} on {this.StockItem.Description} {(ItemSubType == StockItemSubType.Nozzle ? "" : " as " + ItemSubType.ToString())}";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingBillOfMaterials"/> class from a <see cref="IDataReader"/>.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="machineries">The machineries.</param>
        /// <param name="stockItems"></param>
        internal ManufacturingBillOfMaterials(IDataReader reader, IReadOnlyDictionary<string, BaseMachinery> machineries, IReadOnlyDictionary<string, StockItem> stockItems) : base(reader, stockItems)
        {
            // The dictionary indexer throws if the stored machinery sign has no entry.
            Machinery = machineries[Utils.ConvertTo<string>(reader["MachinerySign"])];
            Phase = Utils.ConvertTo<ManufacturingPhaseType>(reader["Phase"]);
            MachineTime = Utils.ConvertTo<double>(reader["MachineTime"]);
            LaborTime = Utils.ConvertTo<double>(reader["LaborTime"]);
            LaborCost = Utils.ConvertTo<decimal>(reader["LaborCost"]);
            MachineDepreciation = Utils.ConvertTo<decimal>(reader["MachineDepreciation"]);
        }

        #endregion constructors

        #region properties

        #region public properties

        public ManufacturingPhaseType Phase { get; }

        public BaseMachinery Machinery { get; }

        public double MachineTime { get; }

        public double LaborTime { get; }

        public decimal LaborCost { get; }

        public decimal MachineDepreciation { get; }

        /// <summary>
        /// Reverses the laborTime formula to recover the workers per operator, e.g. 7200 / 3600 / 1
        /// gives 2.
        /// </summary>
        public double WorkersCount => LaborTime / MachineTime / Machinery.OperatorsCount;

        #endregion public properties

        #endregion properties

        #region public methods

        public override string ToString()
        {
            return $"{Description} Machine: {MachineTime}h {MachineDepreciation}€, Labor: {LaborTime}h {LaborCost}€";
        }

        public override bool Equals(object obj)
        {
            if (obj is ManufacturingBillOfMaterials bom)
            {
                if (base.Equals(bom) && Machinery == bom.Machinery)
                {
                    // Times use the default tolerance of AreSimilar, and costs must agree within
                    // 0.01.
                    return Phase.Equals(bom.Phase) && Utils.AreSimilar(MachineTime, bom.MachineTime) &&
                        Utils.AreSimilar(LaborTime, bom.LaborTime) &&
                        Utils.AreSimilar(LaborCost, bom.LaborCost, 0.01m) && Utils.AreSimilar(MachineDepreciation, bom.MachineDepreciation, 0.01m);
                }
                return false;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Only the base hash and Phase are combined; the tolerance-compared values are left
            // out so that entries Equals treats as equal still hash alike.
            return (base.GetHashCode(), Phase).GetHashCode();
        }

        #endregion public methods
    }
}
