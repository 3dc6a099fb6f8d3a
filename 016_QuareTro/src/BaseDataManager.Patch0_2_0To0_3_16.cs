using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;

namespace QuareTro
{
    public abstract partial class BaseDataManager
    {
        #region ProjectPatcher
        [ProjectPatcher("0.2.15.0", "0.2.26.0")]
        protected void PatchFrom0_2_0_0To0_2_26_0(JObject projectJson)
        {
            // Concat joins the top-level exchangers with those flattened out of every recovery
            // system, so one loop updates both groups the same way.
            foreach (JToken component in projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"])))
            {
                // Assigning by key replaces any existing Metadata value with an empty object
                // rather than merging into it.
                component["Metadata"] = new JObject();
            }
        }
        
        [ProjectPatcher("0.2.26.0", "0.2.48.0")]
        protected void PatchFrom0_2_26_0To0_2_48_0(JObject projectJson)
        {
            foreach (JToken component in projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"])))
            {
                // Upgraded exchangers are all marked as not duct execution.
                component["IsDuctExecution"] = false;
            }
        }
        
        [ProjectPatcher("0.2.48.0", "0.3.01.0")]
        protected void PatchFrom0_2_48_0To0_3_01_0(JObject projectJson)
        {
            foreach (JToken component in projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"])))
            {
                // Both coating fields get the same default, stored as a long integer token.
                component["CoatedParts"] = 32L;
                component["MetallicCoatedParts"] = 32L;
            }
        }

        [ProjectPatcher("0.3.01.0", "0.3.10.0")]
        protected void PatchFrom0_3_01_0To0_3_10_0(JObject projectJson)
        {
            foreach (JToken component in projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"])))
            {
                // The 0.0 literal makes this a float token rather than an integer one.
                component["OutputFinsCondensate"] = 0.0;
            }
        }

        [ProjectPatcher("0.3.10.0", "0.3.16.0")]
        protected void PatchFrom0_3_10_0To0_3_16_0(JObject projectJson)
        {
            foreach (JToken component in projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"])))
            {
                component["OutputTubesPressureDrop"] = 0.0;
                component["TubesCondensingTemperature"] = 0.0;
                component["TubesEvaporatingTemperature"] = 0.0;
                component["TubesEvaporatingPressure"] = 0.0;
                component["TubesCondensingPressure"] = 0.0;
                component["TubesSubcooling"] = 0.0;
                component["TubesSuperheating"] = 0.0;
                component["TubesCapillarsPressureDrop"] = 0.0;
                // Unlike the zeroed numeric fields, this flag is set to true, so upgraded
                // exchangers are marked as having a manual gas circuit count.
                component["IsManualGasCircuitsCount"] = true;
            }
        }
        #endregion
    }
}
