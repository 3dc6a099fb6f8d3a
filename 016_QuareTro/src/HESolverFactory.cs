/*
 * Turns a heat exchanger into a solver by its type code and its fins-side calculation goal. Only
 * the three mono codes are handled; any other code throws NotImplementedException naming the code.
 * A goal other than temperature, capacity or rating leaves the result null.
 */
using System.Threading;
using AlvaNix;

namespace QuareTro
{
    public class HESolverFactory
    {
        public static HeatExchangerSolver Create(HeatExchanger he, int startRow = 1, int numFiniteVolumes = 1, int heCount = 1, int endRow = 40)
        {
            // Without a token, the defaults here apply, so numFiniteVolumes defaults to 1 rather
            // than the 10 of the token overload.
            return Create(default(CancellationToken), he, startRow, numFiniteVolumes, heCount, endRow);
        }

        public static HeatExchangerSolver Create(CancellationToken token, HeatExchanger he, int startRow = 1, int numFiniteVolumes = 10, int equivalentHesCount = 1, int endRow = 40)
        {
            HeatExchangerSolver solver = null;
            switch (he.Type.Code)
            {
                case HeatExchangerCode.Mono:
                case HeatExchangerCode.MonoMP:
                case HeatExchangerCode.MonoPrivate:

                    switch (he.ThermodynamicData.FinsSide.CalcGoal)
                    {
                        case HeCalculationGoal.Temperature:
                            solver = new TREXMonoTemperatureSolver(token, numFiniteVolumes, startRow, endRow, equivalentHesCount, he);
                            break;

                        case HeCalculationGoal.Capacity:
                            solver = new TREXMonoCapacitySolver(token, numFiniteVolumes, startRow, endRow, equivalentHesCount, he);
                            break;

                        case HeCalculationGoal.Rating:
                            // The rating solver takes no row range, so startRow and endRow are
                            // dropped here.
                            solver = new TREXMonoRatingSolver(token, numFiniteVolumes, equivalentHesCount, he);
                            break;
                    }

                    break;
                default:
                    throw new System.NotImplementedException(he.Type.Code.ToString());
            }

            return solver;
        }
    }
}
