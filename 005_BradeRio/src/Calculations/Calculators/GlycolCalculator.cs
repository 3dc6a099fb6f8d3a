namespace BradeRio.Calculations.Calculators
{
    /// <summary>
    /// Glycol solution properties for the cooler from the tables BaseCalculator holds: "Propilen"
    /// reads the propylene set, every other type the ethylene set. Units as the heater uses them:
    /// kg/m³, kJ/(kg·K), W/(m·K), mPa·s.
    /// </summary>
    public class GlycolCalculator
    {
        public double GetGlycolro11(string type, double C, double T)
        {
            return BaseCalculator.paieska(type == "Propilen" ? BaseCalculator.TANKIS_P : BaseCalculator.TANKIS, T, C);
        }

        public double GetGlycolCP1(string type, double C, double T)
        {
            return type == "Propilen" ? BaseCalculator.paieska(BaseCalculator.CP_P, T, C) / 1000 : BaseCalculator.paieska(BaseCalculator.CP, T, C);
        }

        public double GetGlycolK11(string type, double C, double T)
        {
            return BaseCalculator.paieska(type == "Propilen" ? BaseCalculator.K_P : BaseCalculator.K, T, C);
        }

        public double GetGlycolM1(string type, double C, double T)
        {
            return BaseCalculator.paieska(type == "Propilen" ? BaseCalculator.DINAMINIS_P : BaseCalculator.DINAMINIS, T, C);
        }
    }
}
