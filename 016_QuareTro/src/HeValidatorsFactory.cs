/*
 * Maps each known ProjectType to the shared validator instance for that kind of project. Any other
 * value, including an undefined number cast to ProjectType, throws ArgumentException naming the
 * value.
 */
using System;

namespace QuareTro
{
    public static class HeValidatorsFactory
    {
        public static BaseHeatExchangerValidator GetInstance(ProjectType projectType)
        {
            return projectType switch
            {
                ProjectType.ThermCalc => HeThermValidator.Instance,
                ProjectType.Recovery => HeRsValidator.Instance,
                ProjectType.PriceList => HePricelistValidator.Instance,
                ProjectType.Other => HeDummyValidator.Instance,

                _ => throw new ArgumentException(string.Format("No validator available for {0} {1}", nameof(ProjectType), projectType)),
            };
        }
    }
}
