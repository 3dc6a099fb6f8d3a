using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuareTro
{
    public abstract partial class BaseDataManager
    {
        [ProjectPatcher("0.3.16.0", "0.3.16.5")]
        protected void PatchFrom0_3_16_0To0_3_15_5(JObject projectJson)
        {
            // Both arrays must exist, since a missing key gives a null source and Concat then
            // throws.
            foreach(var hex in
                ((JArray)projectJson["HeatExchangers"])
                .Concat(
                    ((JArray)projectJson["RecoverySystems"])
                    .SelectMany(rs => (JArray)rs["HeatExchangers"])
                    )
                )
            {
                foreach (var wp in hex["WorkingPoints"])
                {
                    // Indexer assignment adds or overwrites, so every working point ends with goal
                    // 3 and zeroed liquid values whatever it held before.
                    wp["CalculationGoal"] = new JValue(3);
                    wp["LiquidCondTemp"] = new JValue(0.0);
                    wp["LiquidCondPress"] = new JValue(0.0);
                    wp["LiquidSubcooling"] = new JValue(0.0);
                    wp["LiquidSuperheating"] = new JValue(0.0);
                    wp["RevSafetyMargin"] = new JValue(0.0);
                }
            }
        }

        [ProjectPatcher("0.3.16.5", "0.3.17.0")]
        protected void PatchFrom0_3_16_5To0_3_17_0(JObject projectJson)
        {
            foreach (var hex in
                ((JArray)projectJson["HeatExchangers"])
                .Concat(
                    ((JArray)projectJson["RecoverySystems"])
                    .SelectMany(rs => (JArray)rs["HeatExchangers"])
                    )
                )
            {
                // These are exchanger-level fields, unlike the per-working-point ones set in the
                // previous step.
                hex["IsAutoFinsPitch"] = new JValue(false);
                hex["OutputTubesVaporVelocity"] = new JValue(0.0);
                hex["OutputTubesLiquidVelocity"] = new JValue(0.0);
                hex["OutputHeaderVaporVelocity"] = new JValue(0.0);
                hex["OutputFreonPressureDropInC"] = new JValue(0.0);
            }
        }

        [ProjectPatcher("0.3.17.0", "0.3.18.0")]
        protected void PatchFrom0_3_17_0To0_3_18_0(JObject projectJson)
        {
            foreach (var hex in
                ((JArray)projectJson["HeatExchangers"])
                .Concat(
                    ((JArray)projectJson["RecoverySystems"])
                    .SelectMany(rs => (JArray)rs["HeatExchangers"])
                    )
                )
            {
                // Each exchanger needs a nested HeatExchanger object; it is marked as one coil
                // section with id 0.
                hex["HeatExchanger"]["CoilSectionsCount"] = new JValue(1);
                hex["HeatExchanger"]["CoilSectionId"] = new JValue(0);
            }
        }
    }
}
